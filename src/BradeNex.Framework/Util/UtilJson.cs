/*
 * Converts between JSON text and HashMap values with System.Text.Json. Null or whitespace input
 * gives an empty map or an empty array instead of an exception.
 */
using System.Collections;
using System.Text.Json;
using BradeNex.Framework.Misc;

namespace BradeNex.Framework.Util
{
    public static class UtilJson
    {
        /// <summary>
        /// 空白文字得到空的 HashMap；非法的 JSON 抛出异常
        /// </summary>
        public static HashMap DeserializeToHashMap(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new HashMap();
            // A JSON literal null makes Deserialize return null, which is replaced by an empty
            // map.
            return JsonSerializer.Deserialize<HashMap>(json) ?? new HashMap();
        }

        public static HashMap[] DeserializeToHashMaps(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new HashMap[0];
            return JsonSerializer.Deserialize<HashMap[]>(json) ?? new HashMap[0];
        }

        public static string SerializeHashtable(Hashtable hashtable)
        {
            return JsonSerializer.Serialize(hashtable);
        }
    }
}
