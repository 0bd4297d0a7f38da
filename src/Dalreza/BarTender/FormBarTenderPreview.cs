/*
 * A form that drives a BarTender print engine; the constructor starts the engine. PreviewLabel
 * opens a label template, points its first database connection at a preview data file and shows an
 * exported PNG. PrintLabel points that same open template at a print data file and prints it, so
 * PreviewLabel must run first. Closing the form disposes the engine.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BradeNex.Framework.Util;
using BrireNor.Config;
using Seagull.BarTender.Print;

namespace Dalreza.BarTender
{
    /// <summary>
    /// BarTender 标签预览与打印
    /// </summary>
    public partial class FormBarTenderPreview : Form
    {
        /// <summary>
        /// BarTender 引擎已启动
        /// </summary>
        public bool FLAG_BARTENDER_OK = false;

        /// <summary>
        /// Stays null if the engine failed to start; PreviewLabel then fails inside its try and
        /// returns the message.
        /// </summary>
        private Engine engine;
        /// <summary>
        /// The template opened by the latest PreviewLabel call; PrintLabel prints this document.
        /// </summary>
        private LabelFormatDocument format;

        public FormBarTenderPreview()
        {
            InitializeComponent();
            try
            {
                // FLAG_BARTENDER_OK stays false when the engine cannot start, so callers can check
                // it first.
                engine = new Engine(true);
                FLAG_BARTENDER_OK = true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// 打开标签模板，读取预览数据文件，导出并显示预览图片；成功返回 ""，否则返回错误信息
        /// </summary>
        public string PreviewLabel(string labelFile, string dataFilePreview, string labelId, string labelSummary, string printerName)
        {
            try
            {
                format = engine.Documents.Open(labelFile);
                // An empty printerName keeps the printer stored in the template.
                if (!UtilString.IsEmpty(printerName)) format.PrintSetup.PrinterName = printerName;
                ((TextFile)format.DatabaseConnections[0]).FileName = dataFilePreview;

                string imageFile = UtilFile.Combine(ProjectConfig.BarTenderWorkPath, "preview.png");
                format.ExportImageToFile(imageFile, ImageType.PNG, Seagull.BarTender.Print.ColorDepth.ColorDepth24bit, new Resolution(96), OverwriteOptions.Overwrite);

                Image old = picPreview.Image;
                // Loading from an in-memory copy of the bytes leaves preview.png unlocked, so the
                // next export can overwrite it.
                picPreview.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(imageFile)));
                // The old image is disposed only after the box already shows the new one.
                if (old != null) old.Dispose();
                lblLabelId.Text = labelId;
                lblLabelSummary.Text = labelSummary;
                Text = "标签预览 - " + printerName;
                return "";
            }
            catch (Exception e)
            {
                Log.Error(e);
                return e.Message;
            }
        }

        /// <summary>
        /// 打印数据文件中的每条记录
        /// </summary>
        public void PrintLabel(string dataFilePrint)
        {
            try
            {
                if (format == null) throw new Exception("请先预览标签。");
                ((TextFile)format.DatabaseConnections[0]).FileName = dataFilePrint;
                // Print returns a Result. Failures are only logged, never thrown to the caller.
                Result result = format.Print("Dalreza");
                if (result == Result.Success)
                {
                    Log.Info("BarTender标签已发送到打印机 " + format.PrintSetup.PrinterName);
                }
                else
                {
                    Log.Error("BarTender标签打印失败：" + result);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void FormBarTenderPreview_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (engine != null) engine.Dispose();
        }
    }
}
