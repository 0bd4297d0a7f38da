/*
 * Writes print data to a file the user chooses instead of sending it to a device. Print parses the
 * JSON data into rows and requires a header row plus at least one data row. It passes only
 * printers with model "text" on to TextPrint. TextPrint builds a save-dialog filter from the
 * printer's file type and shows the dialog on the workstation form's thread. It then writes the
 * rows using the printer's separator, header and charset settings.
 */
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;
using BrireNor.Config;
using System;
using System.Text.Json;

namespace PrintWorker.Printer
{
    public static class BradenexFile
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

            if (UtilString.Equals(dPrinter.Model, "text"))
            {
                TextPrint(dPrinter, array2D);
            }
            else
            {
                Log.Error("打印设备（" + dPrinter.Name + "）的设备类型（" + dPrinter.Model + "）暂不支持，请与软件提供商联系。");
            }
        }

        private static void TextPrint(BradenexPrinter dPrinter, string[][] array2D)
        {
            string path = dPrinter.Path;
            try
            {
                string fileType;
                // A blank type offers both txt and csv, while any other unknown value builds its
                // own filter, so "dat" gives "dat(*.dat)|*.dat".
                if(dPrinter.FileType == null || dPrinter.FileType.Trim().Equals(""))
                {
                    fileType = "文本文档(*.txt)|*.txt|CSV(*.csv)|*.csv";
                }
                else if(dPrinter.FileType.Equals("txt"))
                {
                    fileType = "文本文档(*.txt)|*.txt";
                }
                else if(dPrinter.FileType.Equals("csv"))
                {
                    fileType = "CSV(*.csv)|*.csv";
                }
                else
                {
                    fileType = dPrinter.FileType+ "(*."+ dPrinter.FileType+ ")|"+"*."+dPrinter.FileType;
                }

                // 弹出对话框，输出前确认文件
                ProjectConfig.FormPW.TopMost = true;
                // The dialog opens in the printer's configured path and proposes a file name built
                // from the current time.
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Title = "请选择打印数据文件位置...",
                    InitialDirectory = path,
                    Filter = fileType,
                    FileName = System.DateTime.Now.ToString("MM-dd HH_mm_ss")
                };
                string fileName;
                // 对话框在工作站的界面线程上显示：打印线程不是 STA 线程
                if ((System.Windows.Forms.DialogResult)ProjectConfig.FormPW.Invoke(new Func<System.Windows.Forms.DialogResult>(
                    () => saveFileDialog.ShowDialog(ProjectConfig.FormPW))) == System.Windows.Forms.DialogResult.OK)
                {
                    fileName = saveFileDialog.FileName;
                }
                else
                {
                    // Cancelling writes nothing, and the finally block still resets TopMost.
                    return;
                }

                UtilFile.WriteFile(fileName, array2D, dPrinter.Separator, dPrinter.IgnoreHeader, dPrinter.CharSet);
            }
            catch (Exception ex)
            {
                Log.Error("输出待打印的文本文件遇到意外错误：");
                Log.Error(ex);
                return;
            }
            finally
            {
                // Runs on every exit, including cancel and failure, so the form is never left
                // topmost.
                ProjectConfig.FormPW.TopMost = false;
            }
        }
    }
}
