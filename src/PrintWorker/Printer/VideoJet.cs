/*
 * Sends one record to a laser device over TCP as a SetVars text command. Print parses the JSON
 * rows, requires a header and a data row, and passes printers with model "Laser" to LaserPrint.
 * LaserPrint builds the command from the first data row and sends it on the calling thread. It
 * then hands the open connection to a new thread that waits for the reply, logs it and closes the
 * connection. Print therefore returns without waiting for the device.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;


namespace PrintWorker.Printer
{
    public static class VideoJet
    {
        private const int READ_TIMEOUT = 5000; // 读超时时间，单位：毫秒，值设为 0表示无限等待
        private const int WRITE_TIMEOUT = 5000; // 发送数据超时时间，单位：毫秒，值设为0表示无限等待

        private const string RECEIVE_OK = "\u0006;0000;\r\n";//ACK

        public static void Print(BradenexPrinter dPrinter, string dataString)
        {
            // 二维数组，提取激光喷码机数据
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
            else
            {
                Log.Error("打印设备（" + dPrinter.Name + "）的设备类型（" + dPrinter.Model + "）暂不支持，请与软件提供商联系。");
            }
        }

        private static void LaserPrint(BradenexPrinter dPrinter, string[][] array2D)
        {
            // 模板中字段名必须相应
            int fieldNum = array2D[0].Length;

            string fmtName, fmtValue;
            string[] fmtNames = array2D[0];
            string[] fmtValues = array2D[1];

            StringBuilder sb = new StringBuilder();
            // A header of code, $x, lot with the row A;1, z, L2 yields SetVars;code;A\;1;lot;L2
            // followed by CRLF. Fields starting with $ are skipped, and semicolons in values are
            // escaped because ; separates names from values.
            sb.Append("SetVars");

            for (int i = 0; i < fieldNum; i++)
            {
                fmtName = fmtNames[i];
                fmtValue = fmtValues[i].Replace(";", "\\;");
                if (fmtName.StartsWith("$")) continue;
                sb.Append(";" + fmtName + ";" + fmtValue);
            }

            sb.Append("\r\n");
            string cmd = sb.ToString();
            Log.Info("生成打印指令：" + cmd);

            // A null client means nothing is sent and no thread is started.
            TcpClient tcpClient = UtilTcpClient.GetTcpClient(dPrinter.Ip, dPrinter.Port);
            if (tcpClient != null)
            {
                try
                {
                    UtilTcpClient.SendData(tcpClient, cmd);
                }
                catch
                {
                    // If sending fails, the connection is closed here and the exception goes to
                    // the caller, because Print has no catch.
                    UtilTcpClient.CloseTcpClient(tcpClient);
                    throw;
                }
                Log.Info("成功发送打印数据");

                // The receive thread takes over the client and is the one that closes it.
                Thread receiveThread = new Thread(new ParameterizedThreadStart(ReceiveThread));
                receiveThread.Start(tcpClient);
            }
        }

        private static void ReceiveThread(Object objClient)
        {
            TcpClient tcpClient = null;
            NetworkStream ns = null;
            Byte[] recBuffer = new Byte[128];

            try
            {
                tcpClient = (TcpClient)objClient;
                ns = tcpClient.GetStream();
                ns.ReadTimeout = READ_TIMEOUT;
                // A single read of at most 128 bytes that waits up to READ_TIMEOUT milliseconds;
                // only what that read returns is logged.
                int rLen = ns.Read(recBuffer, 0, recBuffer.Length);
                string rs = Encoding.UTF8.GetString(recBuffer, 0, rLen);
                Log.Info("收到打印机反馈信息：" + rs);
            }
            catch (Exception ex)
            {
                Log.Error("接收打印机反馈数据失败：" + ex.Message);
            }

            // Closing runs after the read whether the read succeeded or failed.
            try
            {
                if (ns != null) ns.Close();
                if (tcpClient != null) tcpClient.Close();
                Log.Info("关闭TcpClient连接。");
            }
            catch (Exception ex)
            {
                Log.Error("关闭Tcp发生错误：" + ex.Message);
            }
        }
    }


}
