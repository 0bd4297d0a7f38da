/*
 * Dictionary with case-insensitive keys and typed getters. Every getter goes through GetString,
 * which turns JsonElement, string, bool and other IConvertible values into invariant-culture text.
 * GetInt, GetFloat and GetBool then parse that text and fall back to their default when it is
 * missing or does not parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace BradeNex.Framework.Misc
{
    /// <summary>
    /// 键不区分大小写的字典。由 System.Text.Json 反序列化时，值为 JsonElement。
    /// </summary>
    public class HashMap : Dictionary<string, object>
    {
        public HashMap() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public string GetString(string key)
        {
            return GetString(key, null);
        }

        /// <summary>
        /// 字符串原样返回，数字和布尔为其文字，对象和数组为其 JSON 原文；缺少或为 null 时返回 defaultValue
        /// </summary>
        public string GetString(string key, string defaultValue)
        {
            // A missing key and a stored null both give defaultValue.
            if (!TryGetValue(key, out object value) || value == null) return defaultValue;
            if (value is JsonElement element)
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    case JsonValueKind.Null:
                    // JSON null is treated like a missing key.
                    case JsonValueKind.Undefined: return defaultValue;
                    // Numbers keep their JSON text, so 3.50 gives "3.50"; objects and arrays give
                    // their raw JSON.
                    default: return element.GetRawText();
                }
            }
            if (value is string text) return text;
            if (value is bool flag) return flag ? "true" : "false";
            // Numbers and dates are formatted with the invariant culture, so 1.5 gives "1.5" on
            // any locale.
            if (value is IConvertible convertible) return convertible.ToString(CultureInfo.InvariantCulture);
            // Any other object is serialized to JSON text.
            return JsonSerializer.Serialize(value);
        }

        public int GetInt(string key, int defaultValue)
        {
            // A missing key yields null, which both TryParse calls reject, so defaultValue is
            // returned.
            string text = GetString(key);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            // A decimal value is truncated toward zero: "3.9" fails the int parse, parses as 3.9
            // and gives 3, while "-3.9" gives -3.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return (int)d;
            return defaultValue;
        }

        public float GetFloat(string key)
        {
            return GetFloat(key, 0);
        }

        public float GetFloat(string key, float defaultValue)
        {
            string text = GetString(key);
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            return defaultValue;
        }

        public bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        /// <summary>
        /// "true"/"1" 为 true，"false"/"0" 为 false，其他为 defaultValue
        /// </summary>
        public bool GetBool(string key, bool defaultValue)
        {
            string text = GetString(key);
            // JSON true/false reach here as "true"/"false" through GetString, and a JSON number 1
            // as "1".
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1") return true;
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0") return false;
            return defaultValue;
        }
    }
}
