/*
 * Static helpers for local paths and text files: joining two path segments with the platform
 * separator, reading text in a chosen encoding, making sure a directory exists, and writing rows
 * of fields as delimited lines. GetExtName and GetPreName both start from GetUrlName. That way
 * query strings, fragments and directories are dropped before the last dot is looked for.
 */
using System;
using System.IO;
using System.Text;

namespace BradeNex.Framework.Util
{
    public static class UtilFile
    {
        /// <summary>
        /// Both slash kinds count as separators on every platform, so Windows-style and URL-style
        /// paths trim and split the same way.
        /// </summary>
        private static readonly char[] SEPARATORS = new char[] { '\\', '/' };

        /// <summary>
        /// 用一个分隔符连接两段路径，返回使用本平台分隔符的完整路径。
        /// 例如 Combine("C:\\app\\", "\\config\\printer.ini") 为 C:\app\config\printer.ini
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            string first = (path1 ?? "").TrimEnd(SEPARATORS);
            string second = (path2 ?? "").TrimStart(SEPARATORS);
            string path = first + Path.DirectorySeparatorChar + second;
            // A path1 made only of separators, such as "/", still yields a rooted result:
            // Combine("/", "x") gives a leading separator before "x". A null or empty path1 gives
            // path2 alone, with its separators normalized.
            if (first.Length == 0) path = (path1 ?? "").Length > 0 ? Path.DirectorySeparatorChar + second : second;
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        public static string ReadFile(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// 文件不能读取时返回 defaultValue
        /// </summary>
        public static string ReadFile(string path, string encodingName, string defaultValue)
        {
            try
            {
                // An unknown encoding name makes Encoding.GetEncoding throw, which is also caught
                // and turned into defaultValue.
                return File.ReadAllText(path, Encoding.GetEncoding(encodingName));
            }
            catch (Exception e)
            {
                Log.Error("读取文件 " + path + " 失败：" + e.Message);
                return defaultValue;
            }
        }

        public static bool CheckDirectory(string path, bool create)
        {
            if (Directory.Exists(path)) return true;
            if (!create) return false;
            Directory.CreateDirectory(path);
            return true;
        }

        /// <summary>
        /// 扩展名，含点，忽略查询串；没有扩展名时为 ""
        /// </summary>
        public static string GetExtName(string pathOrUrl)
        {
            string name = GetUrlName(pathOrUrl);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot);
        }

        /// <summary>
        /// 不含扩展名的文件名
        /// </summary>
        public static string GetPreName(string path)
        {
            string name = GetUrlName(path);
            int dot = name.LastIndexOf('.');
            // For "b.tar.gz" only the last extension is cut, giving "b.tar".
            return dot < 0 ? name : name.Substring(0, dot);
        }

        /// <summary>
        /// 路径或URL的最后一段，不含查询串
        /// </summary>
        public static string GetUrlName(string url)
        {
            string path = (url ?? "").Split('?', '#')[0];
            return path.Substring(path.LastIndexOfAny(SEPARATORS) + 1);
        }

        /// <summary>
        /// 每行的字段以 separator 连接，ignoreHeader 时不写第 0 行；默认 "," 与 UTF-8
        /// </summary>
        public static void WriteFile(string fileName, string[][] rows, string separator, bool ignoreHeader, string charSet)
        {
            if (UtilString.IsEmpty(separator)) separator = ",";
            // The default UTF-8 encoding writes no byte order mark.
            Encoding encoding = UtilString.IsEmpty(charSet) ? new UTF8Encoding(false) : Encoding.GetEncoding(charSet);
            StringBuilder sb = new StringBuilder();
            for (int i = ignoreHeader ? 1 : 0; i < rows.Length; i++)
            {
                // Every row, the last one included, ends with CRLF.
                sb.Append(string.Join(separator, rows[i])).Append("\r\n");
            }
            File.WriteAllText(fileName, sb.ToString(), encoding);
        }
    }
}
