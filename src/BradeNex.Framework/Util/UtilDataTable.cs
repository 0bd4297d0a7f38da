/*
 * Converts between CSV files and DataTables. CsvToDataTable reads the whole file and splits it
 * into records with ParseCsv. It takes the first record as string column names and the rest as
 * rows. DataTableToCsv writes the header and rows back, quoting fields only when needed, as UTF-8
 * with a byte-order mark.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace BradeNex.Framework.Util
{
    /// <summary>
    /// CSV 与 DataTable 互转（UTF-8，字段可用双引号包围）
    /// </summary>
    public static class UtilDataTable
    {
        public static DataTable CsvToDataTable(string file)
        {
            DataTable dt = new DataTable();
            List<List<string>> records = ParseCsv(File.ReadAllText(file, Encoding.UTF8));
            // An empty file gives a table with no columns.
            if (records.Count == 0) return dt;
            foreach (string name in records[0])
            {
                // A repeated header name makes Columns.Add throw.
                dt.Columns.Add(name, typeof(string));
            }
            for (int i = 1; i < records.Count; i++)
            {
                DataRow row = dt.NewRow();
                // Short records leave their trailing cells DBNull, and extra fields beyond the
                // header are dropped.
                for (int j = 0; j < dt.Columns.Count && j < records[i].Count; j++)
                {
                    row[j] = records[i][j];
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// 先写表头，再把每行写 copies 次
        /// </summary>
        public static void DataTableToCsv(DataTable dt, string file, int copies)
        {
            StringBuilder sb = new StringBuilder();
            string[] fields = new string[dt.Columns.Count];
            for (int j = 0; j < fields.Length; j++)
            {
                fields[j] = Quote(dt.Columns[j].ColumnName);
            }
            sb.Append(string.Join(",", fields)).Append("\r\n");
            foreach (DataRow row in dt.Rows)
            {
                for (int j = 0; j < fields.Length; j++)
                {
                    // DBNull cells are written as empty fields.
                    fields[j] = Quote(row[j].ToString());
                }
                // For example copies = 3 with 2 rows writes 7 lines; copies of 0 or less writes
                // only the header.
                for (int n = 0; n < copies; n++)
                {
                    sb.Append(string.Join(",", fields)).Append("\r\n");
                }
            }
            File.WriteAllText(file, sb.ToString(), new UTF8Encoding(true));
        }

        private static string Quote(string field)
        {
            // A field with a comma, quote or line break is wrapped in quotes with inner quotes
            // doubled, so a"b becomes "a""b".
            if (field.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0) return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }

        private static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> record = new List<string>();
            StringBuilder field = new StringBuilder();
            // While quoted, commas and line breaks are kept as part of the field.
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Inside quotes, "" adds one quote and a single quote closes the field. Characters
                // after a closing quote are simply appended, so "ab"c reads as abc.
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',')
                {
                    record.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF counts as one break. A blank line produces a record with one empty
                    // field, which becomes a row with an empty first cell.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    record.Add(field.ToString());
                    field.Clear();
                    records.Add(record);
                    record = new List<string>();
                }
                else field.Append(c);
            }
            // Adds a last record that has no trailing line break; text ending in a line break adds
            // nothing more.
            if (field.Length > 0 || record.Count > 0)
            {
                record.Add(field.ToString());
                records.Add(record);
            }
            return records;
        }
    }
}
