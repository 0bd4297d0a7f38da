/*
 * Base for controllers, with one instance per request. HttpServer passes the parsed parameters in
 * through SetRequest and then runs the mapped method. That method reads input through the Para
 * helpers and records results with Ok or Err, and GetAnswer finally builds the dictionary that is
 * serialized as the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace BradeNex.Framework.Http
{
    /// <summary>
    /// 控制器基类：读取请求参数（查询串、表单或 JSON 对象正文），
    /// 生成应答 {"ok": true, key: value, ...} 或 {"ok": false, "error": "..."}
    /// </summary>
    public class HttpServletBase
    {
        /// <summary>
        /// Starts as an empty case-insensitive table so the Para helpers work before SetRequest;
        /// SetRequest replaces it with the caller's table.
        /// </summary>
        private Hashtable request = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keeps Ok calls in order; in GetAnswer a repeated key keeps its last value, and Ok("ok",
        /// ...) would overwrite the ok flag.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> answer = new List<KeyValuePair<string, object>>();
        private string error;

        internal void SetRequest(Hashtable parameters)
        {
            request = parameters;
        }

        /// <summary>
        /// 应答的内容
        /// </summary>
        internal Dictionary<string, object> GetAnswer()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result["ok"] = error == null;
            // Once Err has been called, all Ok values are dropped from the reply.
            if (error != null)
            {
                result["error"] = error;
                return result;
            }
            foreach (KeyValuePair<string, object> item in answer)
            {
                result[item.Key] = item.Value;
            }
            return result;
        }

        public Hashtable GetRequest()
        {
            return request;
        }

        public string Para(string name, string defaultValue)
        {
            // A missing name or a non-string value gives defaultValue.
            string value = request[name] as string;
            return value ?? defaultValue;
        }

        public int ParaInt(string name, int defaultValue)
        {
            // Parsing uses the invariant culture, so "12.5" or " 12x" fall back to defaultValue.
            return int.TryParse(Para(name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public float ParaFloat(string name, float defaultValue)
        {
            return float.TryParse(Para(name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }

        /// <summary>
        /// true/1 为 true，false/0 为 false
        /// </summary>
        public bool ParaBool(string name, bool defaultValue)
        {
            // A missing name gives "", which matches neither branch and returns defaultValue, as
            // does "yes".
            string value = Para(name, "");
            if (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1") return true;
            if (value.Equals("false", StringComparison.OrdinalIgnoreCase) || value == "0") return false;
            return defaultValue;
        }

        public void Ok(string key, object value)
        {
            answer.Add(new KeyValuePair<string, object>(key, value));
        }

        public void Err(string message)
        {
            // A null message still marks the reply as failed, because error becomes "" and not
            // null. A later Err replaces an earlier one.
            error = message ?? "";
        }

        public void Err(Exception e)
        {
            Err(e.Message);
        }
    }
}
