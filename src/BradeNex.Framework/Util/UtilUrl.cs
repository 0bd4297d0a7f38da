/*
 * Downloads a URL into a temporary ".download" file, which replaces the target only once it is
 * complete; on failure the temporary file is removed. SmartDownloadFile names the target after the
 * URL's last segment and turns a false result into an exception.
 */
using System;
using System.IO;
using System.Net;

namespace BradeNex.Framework.Util
{
    public static class UtilUrl
    {
        /// <summary>
        /// 下载 http(s) 或 file URL 到本地文件；失败时记录并返回 false，不留下不完整的文件
        /// </summary>
        public static bool DownloadFile(string url, string localFile)
        {
            string tempFile = localFile + ".download";
            try
            {
                string dir = Path.GetDirectoryName(localFile);
                if (!UtilString.IsEmpty(dir)) Directory.CreateDirectory(dir);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(new Uri(url), tempFile);
                }
                // File.Move does not overwrite, so an existing target is deleted first.
                if (File.Exists(localFile)) File.Delete(localFile);
                File.Move(tempFile, localFile);
                return true;
            }
            catch (Exception e)
            {
                Log.Error("下载文件 " + url + " 失败：" + e.Message);
                if (File.Exists(tempFile)) File.Delete(tempFile);
                return false;
            }
        }

        /// <summary>
        /// 以URL中的文件名下载到 destDir，返回文件名（不含目录）
        /// </summary>
        public static string SmartDownloadFile(string url, string destDir)
        {
            string fileName = UtilFile.GetUrlName(url);
            if (!DownloadFile(url, UtilFile.Combine(destDir, fileName)))
            {
                throw new Exception("文件下载失败：" + url);
            }
            return fileName;
        }
    }
}
