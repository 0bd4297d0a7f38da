/*
 * Small string helpers: ordinal equality that tolerates null, an emptiness test, and splitting
 * text into one-character strings.
 */
using System;

namespace BradeNex.Framework.Util
{
    public static class UtilString
    {
        /// <summary>
        /// 区分大小写的比较，null 视为 ""
        /// </summary>
        public static bool Equals(string a, string b)
        {
            // Ordinal comparison works by code unit, so "a" and "A" differ, while null and ""
            // compare equal.
            return string.Equals(a ?? "", b ?? "", StringComparison.Ordinal);
        }

        /// <summary>
        /// null 或 ""
        /// </summary>
        public static bool IsEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// 每个字符一个字符串
        /// </summary>
        public static string[] ToArray(string s)
        {
            if (s == null) return new string[0];
            string[] array = new string[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                // This works per UTF-16 code unit, so a character outside the basic plane gives
                // two entries.
                array[i] = s[i].ToString();
            }
            return array;
        }
    }
}
