/*
 * Drives two kinds of marking device over TCP from JSON row data. Print parses the rows, requires
 * a header and at least one data row, and dispatches on the printer model. LaserPrint runs a
 * three-step exchange of framed text commands: initialize a template, send the field values, start
 * marking. It checks each reply against an exact expected string. LaserPrint_PrisaTor instead
 * sends all data rows in one bracketed text block and logs whatever comes back. Both close the
 * connection in a finally block.
 */
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace PrintWorker.Printer
{
    public static class HansLaser
    {
        public static void Print(BradenexPrinter dPrinter, string dataString)
        {
            // 二维数组，提取打印机数据
            string[][] array2D = JsonSerializer.Deserialize<string[][]>(dataString);
            if (array2D.Length < 2)
            {
                Log.Error("没有有效的打印数据，请检查。");
                return;
            }

            if (UtilString.Equals(dPrinter.Model, "Laser"))
            {
                LaserPrint(dPrinter, array2D);
            }
            else if (UtilString.Equals(dPrinter.Model, "Laser_PrisaTor"))
            {
                LaserPrint_PrisaTor(dPrinter, array2D);
            }
            else
            {
                Log.Error("打印设备（" + dPrinter.Name + "）的设备类型（" + dPrinter.Model + "）暂不支持，请与软件提供商联系。");
            }
        }

        /// <summary>
        /// Only the first data row is sent. The template name defaults to a fixed value, and Print
        /// never passes another.
        /// </summary>
        private static void LaserPrint(BradenexPrinter dPrinter, string[][] array2D,string labelCode= "ICD正面")
        {
            bool isFirst = true;
            int fieldNum = array2D[0].Length;

            string cmd, rs, data, fmtName, fmtValue;
            string[] fmtNames = array2D[0];
            string[] fmtValues = array2D[1];

            StringBuilder sb = new StringBuilder();

            TcpClient tcpClient = null;
            try
            {
                tcpClient = UtilTcpClient.GetTcpClient(dPrinter.Ip, dPrinter.Port);
                if (tcpClient == null) return;

                // 发送指令，激光雕刻机初始化指定模板
                cmd = "\u0002$Initialize_" + labelCode + "\u0003";
                UtilTcpClient.SendData(tcpClient, cmd);
                Log.Info("发送初始化模板指令：" + cmd);
                rs = UtilTcpClient.ReceiveData(tcpClient);
                if (rs.Equals("\u0002$Initialize_OK\u0003"))
                {
                    Log.Info("初始化模板成功");
                }
                else
                {
                    Log.Error("初始化模板失败："+rs);
                    return;
                }

                sb.Append( "\u0002$Data_");
                // Fields whose name starts with $ are skipped, and the comma goes before each kept
                // value after the first, so skipped fields leave no empty slot. A header of a, $b,
                // c with the row x;y, q, z gives $Data_x\;y,z inside the frame.
                for (int i = 0; i < fieldNum; i++)
                {
                    fmtName = fmtNames[i];
                    // Semicolons in values are escaped with a backslash before the value is
                    // appended.
                    fmtValue = fmtValues[i].Replace(";", "\\;");
                    if (fmtName.StartsWith("$")) continue;

                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        sb.Append(",");
                    }

                    sb.Append(fmtValue);
                }

                sb.Append("\u0003");
                data = sb.ToString();
                // 发送指令，激光雕刻机数据录入
                UtilTcpClient.SendData(tcpClient, data);
                Log.Info("发送打印数据：" + data);
                rs = UtilTcpClient.ReceiveData(tcpClient);
                // Two known failure replies get their own log text, and any other reply is logged
                // as received. Each failure returns before the mark command is sent.
                if (rs.Equals("\u0002$Receive_OK\u0003"))
                {
                    Log.Info("打印数据发送成功");
                }
                else if (rs.Equals("\u0002$Receive_Error\u0003"))
                {
                    Log.Error("打印数据发送失败：数据非法或格式不正确");
                    return;
                }
                else if (rs.Equals("\u0002$SysNoReady\u0003"))
                {
                    Log.Error("打印数据发送失败：系统已退出打标对话框");
                    return;
                }
                else
                {
                    Log.Error("打印数据发送失败：" + rs);
                    return;
                }

                // 激光雕刻机发送指令，启动打标
                cmd = "\u0002$MarkStart_\u0003";
                UtilTcpClient.SendData(tcpClient, cmd);
                Log.Info("发送启动打标指令：" + cmd);
                rs = UtilTcpClient.ReceiveData(tcpClient);
                if (rs.Equals("\u0002$MarkStart_OK\u0003"))
                {
                    Log.Info("打标成功完成");
                }
                else
                {
                    Log.Error("打标失败：" + rs);
                    return;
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
                UtilTcpClient.CloseTcpClient(tcpClient);
            }

            return;
        }

        private static void LaserPrint_PrisaTor(BradenexPrinter dPrinter, string[][] array2D)
        {
            string sendData, returnData;

            TcpClient tcpClient = null; 
            try
            {
                // 生成打印机打印数据
                StringBuilder sb = new StringBuilder();
                // Row 0 is the header and is left out. Each data row becomes [v1,v2], and rows are
                // joined by CRLF, so the rows 1,2 and 3,4 give [1,2] and then [3,4] on the next
                // line. Values are neither escaped nor quoted.
                for (int indexRow = 1; indexRow < array2D.Length; indexRow++)
                {
                    if (indexRow > 1) { sb.Append("\r\n"); }

                    string[] rowData = array2D[indexRow];
                    sb.Append("[");
                    for (int indexColumn = 0; indexColumn < rowData.Length; indexColumn++)
                    {
                        if (indexColumn > 0) { sb.Append(","); }
                        sb.Append(rowData[indexColumn]);
                    }
                    sb.Append("]");
                }
                sendData = sb.ToString();
                Log.Info("待发送打印数据：\r\n" + sendData);

                tcpClient = UtilTcpClient.GetTcpClient(dPrinter.Ip, dPrinter.Port);
                if (tcpClient == null) return;

                UtilTcpClient.SendData(tcpClient, sendData);
                Log.Info("打印数据发送成功");
                // The wait scales with the total row count including the header, so three rows
                // allow 15000.
                returnData = UtilTcpClient.ReceiveData(tcpClient, array2D.Length * 5000);//5秒/条
                Log.Info("收到打印设备反馈信息：" + returnData);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the method returns without passing the
                // error on.
                Log.Error(ex.Message);
                return;
            }
            finally
            {
                UtilTcpClient.CloseTcpClient(tcpClient);
            }
        }
    }
}
