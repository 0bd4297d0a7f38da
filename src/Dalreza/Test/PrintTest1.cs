/*
 * A test form for printing and barcode output. The print entry points build a PrintDocument with a
 * fixed paper size and a fixed printer name and print synchronously, while the PrintPage handlers
 * draw coloured lines on each page and decide when to stop through the shared page and pages
 * fields. Only button1_Click reads the page count from txtMaxPages; the other print paths reuse
 * whatever pages already holds. The barcode buttons render ZXing Data Matrix and EAN-13 bitmaps
 * into the picture boxes, and another button fetches a device web page and pulls out the text
 * after an S/N: marker.
 */
using BradeNex.Framework.Util;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ZXing;
using ZXing.Common;

namespace Dalreza.Test
{
    public partial class PrintTest1 : Form
    {
        public PrintTest1()
        {
            InitializeComponent();
        }

        private void PrintTest1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 1-based number of the page being drawn; each print entry point resets it to 1 and the
        /// PrintPage handlers advance it.
        /// </summary>
        int page = 0;

        /// <summary>
        /// Last page to print. Only button1_Click sets it, so button2_Click and Print use the last
        /// value set, or 1 if none was.
        /// </summary>
        int pages = 1;

        /// <summary>
        /// Start time for the elapsed-time title; onPd_PrintPage resets it when it draws page 1.
        /// </summary>
        DateTime dtStart = System.DateTime.Now;

        private void button1_Click(object sender, EventArgs e)
        {
            page = 1;
            // Convert.ToInt32 throws FormatException for empty or non-numeric text, and nothing in
            // this handler catches it.
            pages = Convert.ToInt32(this.txtMaxPages.Text);

            // The converted values become PaperSize dimensions, which PaperSize takes in
            // hundredths of an inch; the size name is just both numbers joined by an asterisk.
            int w = BradeNex.Framework.Util.UtilPrinter.GetPaperSizeByMM(100);
            int h = BradeNex.Framework.Util.UtilPrinter.GetPaperSizeByMM(80);

            PaperSize ps = new PaperSize(w.ToString() + "*" + h.ToString(), w, h);

            System.Drawing.Printing.PrintDocument pd = new PrintDocument();

            pd.DefaultPageSettings.PaperSize = ps;

            pd.PrinterSettings.PrinterName = "Microsoft XPS Document Writer";

            pd.DocumentName = "我的打印任务-" + System.DateTime.Now.ToString("HH:mm:ss");
            pd.PrintPage += onPd_PrintPage;
            // Print raises PrintPage for every page before it returns, so the title set next
            // covers the whole job, timed from the first page.
            pd.Print();

            this.Text = (System.DateTime.Now - this.dtStart).TotalSeconds.ToString() + "秒";
        }

        private void button2_Click(object sender, EventArgs e)
        {
            page = 1;
            int w = BradeNex.Framework.Util.UtilPrinter.GetPaperSizeByMM(100);
            int h = BradeNex.Framework.Util.UtilPrinter.GetPaperSizeByMM(80);

            PaperSize ps = new PaperSize(w.ToString() + "*" + h.ToString(), w, h);

            System.Drawing.Printing.PrintDocument pd = new PrintDocument();

            pd.DefaultPageSettings.PaperSize = ps;

            pd.PrinterSettings.PrinterName = "Microsoft XPS Document Writer";
            pd.DocumentName = "我的打印任务-" + System.DateTime.Now.ToString("HH:mm:ss");
            pd.PrintPage += Pd_PrintPage;
            pd.Print();
        }

        private void onPd_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (page == 1)
            {
                dtStart = System.DateTime.Now;
            }

            // On page 6 the job is looked up by DocumentName, which carries an HH:mm:ss time
            // stamp, and a message reports either the job's TotalPages or that no job was found.
            if (page == 6)
            {
                BradeNex.Framework.Util.PrintJob job = BradeNex.Framework.Util.UtilPrinter.GetPrintJob(((PrintDocument)sender).DocumentName);
                if (job != null)
                {
                    BradeNex.Framework.Util.UtilMessage.ShowMessage("找到打印任务，当前任务已经打印到第 " + job.TotalPages.ToString() + "页。");
                }
                else
                {
                    BradeNex.Framework.Util.UtilMessage.ShowMessage("找不到打印任务，理论上打印任务已完成。");
                }
            }

            // With Pixel units the coordinates below are device pixels, so millimetre values are
            // converted with the device DPI; DpiX is used even for the vertical offset pxBM.
            e.Graphics.PageUnit = GraphicsUnit.Pixel;

            int y = 1;
            int x = 50;
            int span = 98;

            int pyLeft = BradeNex.Framework.Util.UtilPrinter.GetPrintPixelByMM(y, e.Graphics.DpiX);
            int pyRight = BradeNex.Framework.Util.UtilPrinter.GetPrintPixelByMM(span, e.Graphics.DpiX);
            int pxBM = BradeNex.Framework.Util.UtilPrinter.GetPrintPixelByMM(x, e.Graphics.DpiX);

            using (System.Drawing.Pen penRed = new System.Drawing.Pen(System.Drawing.Color.Red, 3), penBlue = new System.Drawing.Pen(System.Drawing.Color.Blue, 3))
            {
                // The red line is horizontal at pixel row 150, starting 1 mm in and spanning 98
                // mm; the blue line is horizontal at 50 mm down, from the left edge.
                e.Graphics.DrawLine(penRed, pyLeft, 150, pyLeft + pyRight, 150);
                e.Graphics.DrawLine(penBlue, 0, pxBM, pyRight, pxBM);
            }

            // Post-increment: with pages = 3 the calls see page 1, 2 and 3; the first two set
            // HasMorePages, the third compares 3 < 3 and ends the job after three pages.
            if (page++ < this.pages)
            {
                e.HasMorePages = true;
            }

            // Seconds is only the seconds component of the elapsed TimeSpan, whereas button1_Click
            // shows TotalSeconds.
            this.Text = (System.DateTime.Now - this.dtStart).Seconds.ToString() + "秒";
        }

        private void btnCode128_Click(object sender, EventArgs e)
        {
            string sn = "<GS>2401234567890<GS>10AA12345<GS>11123456211<GS>961234567";
            // Replaces the placeholder above with real 0x1D group separator characters. Each \x1D
            // is its own literal because a C# \x escape takes up to four hex digits, so "\x1D2401"
            // would read \x1D24 as a single character.
            sn = "\x1D" + "2401234567890" + "\x1D" + "10AA12345" + "\x1D" + "11123456" + "\x1D" + "211" + "\x1D" + "961234567";

            // Both bitmaps encode the same string at the same size; only GS1Format differs, false
            // here and true for pictureBox2, so the two boxes compare that flag.
            EncodingOptions encodeOptions = new EncodingOptions
            {
                Height = 200,
                Width = 200,
                GS1Format = false,
                PureBarcode = true
            };

            BarcodeWriter writer = new BarcodeWriter
            {
                Options = encodeOptions,
                Format = BarcodeFormat.DATA_MATRIX
            };
            System.Drawing.Bitmap bitmap = writer.Write(sn);

            this.pictureBox1.Image = bitmap;

            EncodingOptions encodeOptions2 = new EncodingOptions
            {
                Height = 200,
                Width = 200,
                GS1Format = true,
                PureBarcode = true
            };

             // A new writer replaces the first one, so the first bitmap keeps the non-GS1 options.
             writer = new BarcodeWriter
            {
     
                 Options = encodeOptions2,
                 Format = BarcodeFormat.DATA_MATRIX
             };

            System.Drawing.Bitmap bitmap2 = writer.Write(sn);

            this.pictureBox2.Image = bitmap2;
        }

        /// <summary>
        /// 用于生成一维条码的方法
        /// 生成EAN-13码条码，使用ZXing
        /// </summary>
        private void btnEan13_Click(object sender, EventArgs e)
        {
            //6 914973 607828
            string sn = "6914973607828";

            // A 600 by 100 target gives a wide strip for picBarcode1D, and PureBarcode draws only
            // the bars, without the digits beneath.
            EncodingOptions encodeOptions = new EncodingOptions
            {
                Height = 100,
                Width = 600,
                GS1Format = true,
                PureBarcode = true
            };               
            BarcodeWriter writer = new BarcodeWriter
            {

                Options = encodeOptions,
                Format = BarcodeFormat.EAN_13
            };
            System.Drawing.Bitmap bitmap = writer.Write(sn);
            // Saved as a bitmap file in the user's temporary folder, which the user may write to.
            bitmap.Save(Path.Combine(Path.GetTempPath(), "EAN_13.bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
            this.picBarcode1D.Image = bitmap;
        }

        public void Print(string[,] data)
        {
            page = 1;
            int w = BradeNex.Framework.Util.UtilPrinter.GetPaperSizeByMM(100);
            int h = BradeNex.Framework.Util.UtilPrinter.GetPaperSizeByMM(80);

            PaperSize ps = new PaperSize(w.ToString() + "*" + h.ToString(), w, h);

            System.Drawing.Printing.PrintDocument pd = new PrintDocument();

            pd.DefaultPageSettings.PaperSize = ps;

            pd.PrinterSettings.PrinterName = "Microsoft XPS Document Writer";
            pd.DocumentName = "我的打印任务-" + System.DateTime.Now.ToString("HH:mm:ss");
            pd.PrintPage += Pd_PrintPage;
            pd.Print();
        }
        /// <summary>
        /// Same layout as onPd_PrintPage, except that the blue line runs diagonally from the red
        /// line's start up to the top edge above its end; there is no timing and no job lookup.
        /// </summary>
        private void Pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.PageUnit = GraphicsUnit.Pixel;
            int y = 1;
            int x = 50;
            int span = 98;
            int pyLeft = BradeNex.Framework.Util.UtilPrinter.GetPrintPixelByMM(y, e.Graphics.DpiX);
            int pyRight = BradeNex.Framework.Util.UtilPrinter.GetPrintPixelByMM(span, e.Graphics.DpiX);
            int pxBM = BradeNex.Framework.Util.UtilPrinter.GetPrintPixelByMM(x, e.Graphics.DpiX);

            using (System.Drawing.Pen penRed = new System.Drawing.Pen(System.Drawing.Color.Red, 3), penBlue = new System.Drawing.Pen(System.Drawing.Color.Blue, 3))
            {
                e.Graphics.DrawLine(penRed, pyLeft, 150, pyLeft + pyRight, 150);
                e.Graphics.DrawLine(penBlue, pyLeft, 150, pyLeft + pyRight, 0);
            }
            // Same paging rule as onPd_PrintPage, driven by whatever pages was last set.
            if (page++ < this.pages)
            {
                e.HasMorePages = true;
            }
        }

        private void btnGetHoneywellSN_Click(object sender, EventArgs e)
        {
            string ip = "192.168.1.47";
            // GetHoneywellSN returns an empty string on any failure after it has already shown an
            // error, so this message can be blank.
            string sn = GetHoneywellSN(ip);
            UtilMessage.ShowMessage(sn);
        }

        /// <summary>
        /// Sends an HTTP GET for the device home page, reads the body as UTF-8 and returns the
        /// trimmed text between "S/N:" and the next '&lt;'. Example: "...S/N: 12345&lt;/td&gt;"
        /// leaves " 12345&lt;/td&gt;", which is cut at index 6 to " 12345" and trimmed to "12345".
        /// </summary>
        private string GetHoneywellSN(string ip)
        {
            Stream stream = null;
            StreamReader streamRead = null;
            try
            {
                int ptr = 0;
                string result = null;

                string url = "http://" + ip + "/main/main.lua?pageid=Home&#";
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(url);

                webRequest.Method = "GET";

                //获取响应
                System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
                stream = webResponse.GetResponseStream();
                streamRead = new StreamReader(stream, System.Text.Encoding.UTF8);
                result = streamRead.ReadToEnd();
                ptr = result.IndexOf("S/N:");
                if (ptr > 0)
                {
                    // Skips the four characters of the "S/N:" marker itself.
                    result = result.Substring(ptr + 4);
                    ptr = result.IndexOf("<");
                    if (ptr > 0)
                    {
                        result = result.Substring(0, ptr);
                        return result.Trim();
                    }
                    else
                    {
                        UtilMessage.ShowError("S/N标识格式错误，请检查。");
                    }
                }
                else
                {
                    UtilMessage.ShowError("未能读到S/N标识，请检查。");
                }
            }
            catch (Exception error)
            {
                // Network and HTTP errors are shown here, and control then falls through to the
                // empty-string return.
                UtilMessage.ShowError(error);
               
            }
            finally
            {
                // The stream is closed before the reader that wraps it; both checks allow for a
                // failure before either was assigned.
                if (stream != null)
                {
                    stream.Close();
                }
                if (streamRead != null)
                {
                    streamRead.Close();
                }
            }
            return "";
        }

    }
}
