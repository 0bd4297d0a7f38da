/*
 * Reads and edits a key=value text file line by line. The constructor loads every line into
 * memory, and does nothing when the file is missing. Lookups and setValue then search those lines
 * for the first one whose trimmed key matches. Nothing reaches disk until Save rewrites the whole
 * file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BradeNex.Framework.Config
{
    /// <summary>
    /// key=value 形式的 ini 文件，其他行原样保留。
    /// mode 1 为系统 ANSI 代码页（升级程序的 local.ini），默认为 UTF-8。
    /// </summary>
    public class IniFile
    {
        private readonly string path;
        private readonly Encoding encoding;
        /// <summary>
        /// Every line is kept, including comments, blanks and [section] headers, so Save writes
        /// them back unchanged. Section headers are ordinary lines here, so a key is found
        /// whichever section it sits in.
        /// </summary>
        private readonly List<string> lines = new List<string>();

        public IniFile(string path) : this(path, 0)
        {
        }

        public IniFile(string path, int mode)
        {
            this.path = path;
            // Any mode other than 1 gives UTF-8 without a byte-order mark on save.
            this.encoding = mode == 1 ? Encoding.Default : new UTF8Encoding(false);
            if (File.Exists(path))
            {
                lines.AddRange(File.ReadAllLines(path, encoding));
            }
        }

        private int IndexOf(string key)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                int eq = lines[i].IndexOf('=');
                // eq > 0 skips lines with no '=' or starting with '='. The match is case-sensitive
                // on the trimmed key, so " port = 80" matches "port".
                if (eq > 0 && lines[i].Substring(0, eq).Trim() == key) return i;
            }
            return -1;
        }

        public bool ExistKey(string key)
        {
            return IndexOf(key) >= 0;
        }

        public string getValue(string key)
        {
            return getValue(key, "");
        }

        public string getValue(string key, string defaultValue)
        {
            int i = IndexOf(key);
            if (i < 0) return defaultValue;
            // Only the first '=' splits the line, so "url=a=b" yields "a=b".
            return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 替换已有的项，或追加到末尾
        /// </summary>
        public void setValue(string key, string value)
        {
            int i = IndexOf(key);
            // The replaced line loses its original spacing and becomes exactly key=value.
            if (i < 0) lines.Add(key + "=" + value);
            else lines[i] = key + "=" + value;
        }

        public void addInIResItem(IniResItem item)
        {
            setValue(item.key, item.value);
        }

        public void Save()
        {
            string dir = Path.GetDirectoryName(path);
            // The folder is created only when the path has a directory part.
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(path, lines, encoding);
        }
    }
}
