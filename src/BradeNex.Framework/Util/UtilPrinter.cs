/*
 * Printer helpers: read the default and installed printer names through PrinterSettings, and
 * convert millimetres, mils and points to device pixels or hundredths of an inch. A queued job's
 * page count is found through a WMI query. Failures while reading the default printer or the queue
 * are logged and come back as "" or null.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Management;

namespace BradeNex.Framework.Util
{
    public static class UtilPrinter
    {
        /// <summary>
        /// 系统默认打印机，没有时为 ""
        /// </summary>
        public static string DefaultPrinterName
        {
            get
            {
                try
                {
                    PrinterSettings settings = new PrinterSettings();
                    // The name is returned only when IsDefaultPrinter reports that the new
                    // settings point at the system default.
                    return settings.IsDefaultPrinter ? settings.PrinterName ?? "" : "";
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                    return "";
                }
            }
        }

        /// <summary>
        /// 已安装的打印机
        /// </summary>
        public static List<string> GetPrinters()
        {
            List<string> list = new List<string>();
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                list.Add(printer);
            }
            return list;
        }

        public static int GetPrintPixelByMM(float mm, float dpi)
        {
            // There are 25.4 mm per inch: 10 mm at 203 dpi is 79.9, rounded to 80 pixels.
            return (int)Math.Round(mm * dpi / 25.4);
        }

        public static int GetPrintPixelByMil(int mil, float dpi)
        {
            // A mil is a thousandth of an inch: 10 mil at 300 dpi gives 3 pixels.
            return (int)Math.Round(mil * dpi / 1000.0);
        }

        public static float GetPrintPixelByFont(float points, float dpi)
        {
            // There are 72 points per inch: 12 pt at 96 dpi is 16 pixels, left unrounded.
            return points * dpi / 72f;
        }

        /// <summary>
        /// 纸张尺寸，单位：百分之一英寸
        /// </summary>
        public static int GetPaperSizeByMM(float mm)
        {
            // 100 mm gives 393.7, rounded to 394.
            return (int)Math.Round(mm * 100 / 25.4);
        }

        /// <summary>
        /// 指定文档名的打印队列作业，没有或队列不能读取时为 null
        /// </summary>
        public static PrintJob GetPrintJob(string documentName)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Document, TotalPages FROM Win32_PrintJob"))
                {
                    foreach (ManagementObject job in searcher.Get())
                    {
                        // The first job whose document name matches exactly, with case, is
                        // returned; a null name counts as "".
                        if (UtilString.Equals(Convert.ToString(job["Document"]), documentName))
                        {
                            return new PrintJob { TotalPages = Convert.ToInt32(job["TotalPages"]) };
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("读取打印队列失败：" + e.Message);
            }
            return null;
        }
    }
}
