/*
 * Saves label print tasks to the local SQLite database. SavePrintData resolves the printer first.
 * When the printer's data format is "DLabel", it converts the field data to element data through a
 * script in that printer's WebView, via GetElementDataByFieldData. It then inserts a task row and
 * returns the new row id, or -1 on any failure.
 */
using BradeNex.Framework.Data;
using BradeNex.Framework.Util;
using BrireNor.Config;
using System;
using System.Collections;
using System.Text.Json;

namespace PrintWorker.Service
{
    public static class PrintApiService
    {
        // 存储标签打印任务数据
        public static async System.Threading.Tasks.Task<long> SavePrintData(string printerName, string labelCode, string labelString, string dataString, int copies)
        {
            string dataFormat = "DLabel";//BarTender/DLabel
            long taskId;
            string sql;
            SqlParameters parameters;
            BradeNex.Framework.Entity.BradenexPrinter dp;

            try
            {
                // An empty printer name is replaced by UtilPrinter.DefaultPrinterName, and that
                // name is what gets stored with the task.
                if (printerName.Equals(""))
                {
                    printerName = UtilPrinter.DefaultPrinterName;
                }

                dp = ProjectConfig.GetDedicatedPrinter(printerName);
                // Only a dedicated printer can change the format; any other printer keeps the
                // "DLabel" default and goes through the conversion.
                if (dp != null)
                {
                    dataFormat = dp.DataFormat;
                }

                if (UtilString.Equals(dataFormat, "DLabel"))
                {
                    dataString = await GetElementDataByFieldData(printerName, labelString, dataString);
                }

                sql = @"INSERT INTO TASK(label_id, label_string, data_string, printer_name, copies, creator, cdate, flag_printed, qty_printed)
                             VALUES (@labelCode, @labelString, @dataString, @printerName, @copies, 'system', @cdate, 0, 0)";
                // The label code is written to the label_id column, and the creation time includes
                // milliseconds.
                parameters = new SqlParameters {
                      { "labelCode",labelCode},
                      { "labelString",labelString},
                      {"dataString",dataString },
                      { "printerName",printerName},
                      {"copies",copies },
                      {"cdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}
                     };
                // Anything other than exactly one inserted row counts as a failure and returns -1.
                if (UtilSqlite.Execute(ProjectConfig.DB_PrintWorker, sql, parameters) != 1)
                {
                    Log.Error("保存标签打印任务数据失败，请检查。");
                    return -1;
                }
                else
                {
                    parameters = new SqlParameters();
                    sql = "SELECT last_insert_rowid() FROM task";
                    // The id is read through getInt, so it arrives as an int and is widened to
                    // long.
                    taskId = UtilSqlite.getInt(ProjectConfig.DB_PrintWorker, sql, parameters);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return -1;
            }

            return taskId;
        }

        public static async System.Threading.Tasks.Task<string> GetElementDataByFieldData(string printerName, string labelString, string dataStringRaw)
        {
            Hashtable htPara = new Hashtable { { "labelString", labelString },{ "dataString", dataStringRaw } };
            string para = UtilJson.SerializeHashtable(htPara);
            var webView = ProjectConfig.FormPW.GetWebView(printerName);
            // The argument is the JSON of both values, so the script call reads
            // getElementDataByFieldData({...}). ExecuteScriptAsync returns the script's result
            // encoded as JSON, so a string result arrives quoted and escaped.
            return await webView.CoreWebView2.ExecuteScriptAsync("getElementDataByFieldData(" + para + ")");
        }
    }
}
