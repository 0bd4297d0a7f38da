/*
 * Computes the MD5 digest of text as a lowercase hexadecimal string.
 */
using System.Text;

namespace BradeNex.Framework.Util
{
    public static class UtilSecurity
    {
        /// <summary>
        /// UTF-8 字节的 MD5，小写十六进制
        /// </summary>
        public static string MD5(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // Null text hashes like an empty string, and "x2" writes each of the 16 hash bytes
                // as two digits, giving 32 characters.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
