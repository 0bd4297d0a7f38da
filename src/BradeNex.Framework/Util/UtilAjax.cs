/*
 * Sends a HashMap as a UTF-8 JSON POST body through WebClient and returns the reply parsed by
 * UtilJson. Any exception thrown while sending or parsing is logged and turned into a failure map.
 */
using System;
using System.Net;
using System.Text;
using System.Text.Json;
using BradeNex.Framework.Misc;

namespace BradeNex.Framework.Util
{
    public static class UtilAjax
    {
        /// <summary>
        /// 以 JSON 正文 POST 参数，返回 JSON 应答；失败时返回 ok 为 false、error 为原因的 HashMap
        /// </summary>
        public static HashMap Post(string url, HashMap para)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                    string answer = client.UploadString(url, "POST", JsonSerializer.Serialize(para));
                    return UtilJson.DeserializeToHashMap(answer);
                }
            }
            catch (Exception e)
            {
                Log.Error("POST " + url + " 失败：" + e.Message);
                // Uses the same ok/error shape as HttpServletBase replies, so callers check "ok"
                // the same way.
                return new HashMap { { "ok", false }, { "error", e.Message } };
            }
        }
    }
}
