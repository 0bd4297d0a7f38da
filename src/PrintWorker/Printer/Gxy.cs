/*
 * Sends label data to a network device as JSON commands over TCP. Print looks up the label's
 * output template in the local SQLite database, parses the JSON rows, and hands printers with
 * model "UV" to UVPrint. UVPrint first builds one command per data row by filling the template. It
 * then connects, optionally clears the device buffer, sends each command and waits for its reply,
 * and optionally starts printing. Each reply is parsed into UV_RS, and any non-zero RS logs the
 * message and stops the sequence.
 */
using BradeNex.Framework.Data;
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;
using BrireNor.Config;
using System;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows.Forms;

namespace PrintWorker.Printer
{
    public static class Gxy
    {
        public static void Print(BradenexPrinter dPrinter, string labelCode, string dataString)
        {
            // 根据标签code读取打印机数据模板
            string sql = "SELECT output_templet FROM label WHERE code = @labelCode";
            SqlParameters parameters = new SqlParameters { { "labelCode", labelCode } };
            // The template is read before the data is checked, so the query runs even when the
            // data is then rejected.
            string outputTemplet = UtilSqlite.getString(ProjectConfig.DB_PrintWorker, sql, parameters);

            // 二维数组，提取打印机数据
            string[][] array2D = JsonSerializer.Deserialize<string[][]>(dataString);
            if (array2D.Length < 2)
            {
                Log.Error("没有有效的打印数据，请检查。");
                return;
            }

            if (UtilString.Equals(dPrinter.Model, "UV"))
            {
                UVPrint(dPrinter, array2D, outputTemplet);
            }
            else
            {
                Log.Error("打印设备（" + dPrinter.Name + "）的设备类型（" + dPrinter.Model + "）暂不支持，请与软件提供商联系。");
            }
        }

        private static void UVPrint(BradenexPrinter dPrinter, string[][] array2D, string outputTemplet)
        {
            // Row 0 holds the field names used as placeholders and the remaining rows are records,
            // so three rows give two commands.
            int dataLength = array2D.Length - 1;
            int fieldNum = array2D[0].Length;

            string cmd, rs, data;
            string[] fields = array2D[0];
            string[] fieldValues;
            string[] cmds = new string[dataLength];

            TcpClient tcpClient = null;
            try
            {
                UV_RS uv_rs;
                // 生成打印机打印数据
                for (int indexData = 0; indexData < dataLength; indexData++)
                {
                    fieldValues = array2D[indexData + 1];

                    data = outputTemplet;
                    for (int indexField = 0; indexField < fieldNum; indexField++)
                    {
                        // Each field name in the template is replaced by its value escaped for
                        // JSON without added quotes, so the template must supply any quotes; field
                        // name with value a"b becomes a\"b. Replacement runs in header order over
                        // the whole text.
                        data = data.Replace(fields[indexField], JsonEncodedText.Encode(fieldValues[indexField], JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString());
                    }

                    // Each command wraps the filled template as the DATA member of an object whose
                    // KEY is 67.
                    cmds[indexData] = "{\"KEY\": 67, \"DATA\": " + data + "}";
                }

                // Commands are built before connecting, so a row shorter than the header fails in
                // the catch without a socket being opened.
                tcpClient = UtilTcpClient.GetTcpClient(dPrinter.Ip, dPrinter.Port, ProjectConfig.DEBUG? 15000:0);
                // A null client ends the method without logging here, and the finally block still
                // runs.
                if (tcpClient == null) return;

                if (dPrinter.AutoClear)
                {
                    // 发送指令，清空缓存区
                    cmd = "{\"KEY\": 66}";
                    UtilTcpClient.SendData(tcpClient, cmd);
                    Log.Info("发送清空缓存区命令：" + cmd);
                    rs = UtilTcpClient.ReceiveData(tcpClient);
                    uv_rs = JsonSerializer.Deserialize<UV_RS>(rs);
                    if (uv_rs.RS == 0)
                    {
                        Log.Info("发送清空缓存区命令反馈成功");
                    }
                    else
                    {
                        Log.Error(uv_rs.GetMessage());
                        return;
                    }
                }

                // Commands go one at a time, each followed by a read of its reply, and the first
                // failed reply stops the rest.
                for (int indexData = 0; indexData < dataLength; indexData++)
                {
                    cmd = cmds[indexData];
                    UtilTcpClient.SendData(tcpClient, cmd);
                    Log.Info("发送内容缓存命令：" + cmd);
                    rs = UtilTcpClient.ReceiveData(tcpClient);
                    uv_rs = JsonSerializer.Deserialize<UV_RS>(rs);
                    if (uv_rs.RS == 0)
                    {
                        Log.Info("发送内容缓存命令反馈成功");
                    }
                    else
                    {
                        Log.Error(uv_rs.GetMessage());
                        return;
                    }
                }
                Log.Info("累计发送标签数据记录条数：" + dataLength.ToString());

                if (dPrinter.AutoPrint)
                {
                    // 发送指令，开始打印
                    cmd = "{\"KEY\": 83}";
                    UtilTcpClient.SendData(tcpClient, cmd);
                    Log.Info("发送开始打印命令：" + cmd);
                    rs = UtilTcpClient.ReceiveData(tcpClient);
                    uv_rs = JsonSerializer.Deserialize<UV_RS>(rs);
                    if (uv_rs.RS == 0)
                    {
                        Log.Info("发送开始打印命令反馈成功");
                    }
                    else
                    {
                        Log.Error(uv_rs.GetMessage());
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("与打印设备通讯发生错误：");
                Log.Error(ex);
                return;
            }
            finally
            {
                // Closes the connection on every path, including the early returns after a failed
                // reply.
                UtilTcpClient.CloseTcpClient(tcpClient);
            }

            return;
        }

    }

    /// <summary>
    /// Reply object deserialized from each device answer; the property names must match the JSON
    /// keys KEY and RS.
    /// </summary>
    class UV_RS
    {
        public int KEY { get; set; }
        public int RS { get; set; }
        public string GetMessage()
        {
            string msg;
            if (RS == 0) msg = "命令执行正确";
            else if (RS == 1) msg = "无效命令号";
            else if (RS == 2) msg = "命令执行失败";
            else msg = "unknown result";
            // For example, RS 1 gives "1: " followed by its text, and any code other than 0 to 2
            // falls back to unknown result.
            return RS.ToString() + ": " + msg;
        }
    }
}
