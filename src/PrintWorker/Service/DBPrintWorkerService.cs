/*
 * Keeps the print worker's SQLite database at ProjectConfig.DB_PrintWorker. InitPrintWorkerDB
 * creates the label and task tables. The other methods store, look up and clear cached label
 * templates keyed by code. InitPrintWorkerDB has to run before them, since they expect the label
 * table to exist.
 */
using System.Data;
using BradeNex.Framework.Data;
using BrireNor.Config;
using PrintWorker.Entity.a1;

namespace PrintWorker.Service
{
    /// <summary>
    /// data\PrintWorker.db：标签模板缓存（label）与打印任务（task）
    /// </summary>
    public static class DBPrintWorkerService
    {
        /// <summary>
        /// 数据表不存在时创建
        /// </summary>
        public static void InitPrintWorkerDB()
        {
            // IF NOT EXISTS lets this run at every start without error; an existing table keeps
            // its old columns even if this definition changes.
            UtilSqlite.Execute(ProjectConfig.DB_PrintWorker,
                "CREATE TABLE IF NOT EXISTS label(code TEXT PRIMARY KEY, type TEXT, content TEXT, output_templet TEXT)");
            UtilSqlite.Execute(ProjectConfig.DB_PrintWorker,
                "CREATE TABLE IF NOT EXISTS task(id INTEGER PRIMARY KEY AUTOINCREMENT, label_id TEXT, label_string TEXT, data_string TEXT, " +
                "printer_name TEXT, copies INTEGER, creator TEXT, cdate TEXT, flag_printed INTEGER, qty_printed INTEGER)");
        }

        /// <summary>
        /// 清空标签模板缓存
        /// </summary>
        public static void ClearCache()
        {
            UtilSqlite.Execute(ProjectConfig.DB_PrintWorker, "DELETE FROM label");
        }

        public static void SaveDLabelTemplet(string code, string content, string outputTemplet)
        {
            // INSERT OR REPLACE on the primary key code overwrites an earlier template with the
            // same code instead of failing, and type is always stored as 'DLabel'.
            UtilSqlite.Execute(ProjectConfig.DB_PrintWorker,
                "INSERT OR REPLACE INTO label(code, type, content, output_templet) VALUES (@code, 'DLabel', @content, @outputTemplet)",
                new SqlParameters { { "code", code }, { "content", content }, { "outputTemplet", outputTemplet } });
        }

        /// <summary>
        /// 缓存的标签模板，没有时为 null
        /// </summary>
        public static Label GetDLabelTemplet(string code)
        {
            DataTable dt = UtilSqlite.GetDataTable(ProjectConfig.DB_PrintWorker,
                "SELECT code, type, content, output_templet FROM label WHERE code = @code", new SqlParameters { { "code", code } });
            // Because code is the primary key, at most one row can match, so only Rows[0] is read.
            if (dt.Rows.Count == 0) return null;
            // The 'as string' casts turn a NULL column, which arrives as DBNull, into null instead
            // of throwing.
            return new Label(code)
            {
                type = dt.Rows[0]["type"] as string,
                content = dt.Rows[0]["content"] as string,
                output_templet = dt.Rows[0]["output_templet"] as string
            };
        }
    }
}
