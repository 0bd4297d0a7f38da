/*
 * Runs SQL against SQLite database files. Every public call takes one shared lock and builds a
 * command through CreateCommand. CreateCommand gets the cached connection for the file from
 * GetConnection, which opens it on first use. The call then runs the command and disposes it.
 * Connections stay in the dictionary, and nothing in this class closes them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace BradeNex.Framework.Data
{
    /// <summary>
    /// 每个数据库文件保持一个打开的连接，由所有线程在锁内共用，
    /// 因此一次调用的 INSERT 之后，下一次调用的 last_insert_rowid() 仍能看到它。
    /// </summary>
    public static class UtilSqlite
    {
        /// <summary>
        /// A single lock covers all database files, so calls on different files also run one at a
        /// time.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Keyed by full path, so "data\a.db" and ".\data\a.db" share one connection.
        /// </summary>
        private static readonly Dictionary<string, SqliteConnection> connections = new Dictionary<string, SqliteConnection>();
        /// <summary>
        /// Read and written only inside GetConnection, which runs under the callers' lock.
        /// </summary>
        private static bool initialized = false;

        public static int Execute(string db, string sql)
        {
            return Execute(db, sql, null);
        }

        /// <summary>
        /// 返回改变的行数
        /// </summary>
        public static int Execute(string db, string sql, SqlParameters parameters)
        {
            lock (locker)
            {
                using (SqliteCommand command = CreateCommand(db, sql, parameters))
                {
                    // Only the command is disposed; the connection stays open for later calls.
                    return command.ExecuteNonQuery();
                }
            }
        }

        public static DataTable GetDataTable(string db, string sql, SqlParameters parameters = null)
        {
            lock (locker)
            {
                using (SqliteCommand command = CreateCommand(db, sql, parameters))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    DataTable dt = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns are typed object, so each cell keeps whatever type the reader
                        // returns, with SQL NULL as DBNull.
                        dt.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    // One buffer is refilled for every row; GetValues overwrites all FieldCount
                    // slots each time.
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        dt.Rows.Add(values);
                    }
                    return dt;
                }
            }
        }

        /// <summary>
        /// 第一行第一列
        /// </summary>
        public static long getInt(string db, string sql, SqlParameters parameters)
        {
            object value = GetScalar(db, sql, parameters);
            // For example "SELECT COUNT(*) ..." returns the count. No row or a NULL value gives 0,
            // and text that is not a number makes Convert.ToInt64 throw.
            return value == null ? 0 : Convert.ToInt64(value);
        }

        public static string getString(string db, string sql, SqlParameters parameters)
        {
            object value = GetScalar(db, sql, parameters);
            return value == null ? null : value.ToString();
        }

        private static object GetScalar(string db, string sql, SqlParameters parameters)
        {
            lock (locker)
            {
                using (SqliteCommand command = CreateCommand(db, sql, parameters))
                {
                    object value = command.ExecuteScalar();
                    // DBNull becomes null, so "no row" and "NULL value" look the same to getInt
                    // and getString.
                    return value is DBNull ? null : value;
                }
            }
        }

        private static SqliteCommand CreateCommand(string db, string sql, SqlParameters parameters)
        {
            SqliteCommand command = GetConnection(db).CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    // For example {"id": 5} binds @id = 5, and a C# null value binds as SQL NULL.
                    command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }

        private static SqliteConnection GetConnection(string db)
        {
            // A relative path is resolved against the current directory.
            string file = Path.GetFullPath(db);
            if (!connections.TryGetValue(file, out SqliteConnection connection))
            {
                if (!initialized)
                {
                    // The SQLitePCL provider is initialized once, before the first connection is
                    // opened.
                    SQLitePCL.Batteries_V2.Init();
                    initialized = true;
                }
                // The folder is created first so that opening the connection can create a new
                // database file.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
                connection.Open();
                connections.Add(file, connection);
            }
            return connection;
        }
    }
}
