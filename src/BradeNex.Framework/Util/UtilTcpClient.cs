/*
 * Opens TCP connections with an optional timeout and exchanges UTF-8 text over them. SendData
 * writes and flushes a whole string, and ReceiveData returns what a single read delivers. A caller
 * gets a client from GetTcpClient and releases it with CloseTcpClient. GetTcpClient returns null
 * instead of throwing when it cannot connect.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace BradeNex.Framework.Util
{
    /// <summary>
    /// TCP 文本通讯（UTF-8）
    /// </summary>
    public static class UtilTcpClient
    {
        public static TcpClient GetTcpClient(string ip, int port)
        {
            return GetTcpClient(ip, port, 0);
        }

        /// <summary>
        /// 连接成功的 TcpClient，读写超时为 timeoutMs（0 表示无限等待）；连接失败时记录原因并返回 null
        /// </summary>
        public static TcpClient GetTcpClient(string ip, int port, int timeoutMs)
        {
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult connecting = client.BeginConnect(ip, port, null, null);
                // -1 waits with no limit. A timeout throws inside the try, so the catch logs it
                // and closes the unconnected client.
                if (!connecting.AsyncWaitHandle.WaitOne(timeoutMs > 0 ? timeoutMs : -1))
                {
                    throw new TimeoutException("连接超时");
                }
                // EndConnect rethrows any connection error, such as a refused port.
                client.EndConnect(connecting);
                // A timeout of 0 leaves reads and writes with no limit.
                client.ReceiveTimeout = timeoutMs;
                client.SendTimeout = timeoutMs;
                return client;
            }
            catch (Exception e)
            {
                Log.Error("连接打印设备 " + ip + ":" + port + " 失败：" + e.Message);
                client.Close();
                return null;
            }
        }

        public static void SendData(TcpClient client, string data)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(data);
            NetworkStream stream = client.GetStream();
            stream.Write(buffer, 0, buffer.Length);
            stream.Flush();
        }

        public static string ReceiveData(TcpClient client)
        {
            // Reuses the receive timeout set when the client was connected.
            return ReceiveData(client, client.ReceiveTimeout);
        }

        /// <summary>
        /// 对方的下一次应答；超时或连接关闭时抛出异常
        /// </summary>
        public static string ReceiveData(TcpClient client, int timeoutMs)
        {
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = timeoutMs > 0 ? timeoutMs : System.Threading.Timeout.Infinite;
            byte[] buffer = new byte[4096];
            // One Read returns at most 4096 bytes of what has arrived, so a longer reply needs
            // further calls.
            int length = stream.Read(buffer, 0, buffer.Length);
            // Zero bytes from Read means the peer closed the connection.
            if (length == 0) throw new IOException("打印设备已关闭连接");
            return Encoding.UTF8.GetString(buffer, 0, length);
        }

        public static void CloseTcpClient(TcpClient client)
        {
            if (client != null) client.Close();
        }
    }
}
