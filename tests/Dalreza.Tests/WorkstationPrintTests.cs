/*
 * Sends print jobs to the shared program over HTTP, the way its web pages do, and checks what
 * comes out. The outputs are bitmaps from the image writer, PDF text, lines logged by the device
 * helpers, a printed CSV file and the program's own log. Jobs that open a dialog are answered
 * through the Workstation. Results are found by polling, because printing goes on after the HTTP
 * answer. The device log and program log keep lines from earlier tests, so checks look for a
 * matching line rather than an exact set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BrireNor.Config;
using Xunit;

namespace Dalreza.Tests
{
    /// <summary>
    /// The print jobs, each from its HTTP request as the web pages send it, against the stand-ins.
    /// </summary>
    public partial class WorkstationTests
    {
        /// <summary>
        /// The folder where CUPS-PDF writes the PDF printer's files. With HOME unset, this becomes
        /// the relative folder PDF.
        /// </summary>
        private static readonly string PDF_DIR = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", "PDF");
        /// <summary>
        /// A header row naming the columns, then two records.
        /// </summary>
        private static readonly string RAW_ROWS = "[[\"name\",\"code\",\"$id\"],[\"Widget A\",\"A-001\",\"1\"],[\"Widget B\",\"B-002\",\"2\"]]";

        public static string RepoRoot()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            return root;
        }

        internal static string Label()
        {
            return File.ReadAllText(Path.Combine(RepoRoot(), "stubs", "print_cloud", "files", "demo_label.json"));
        }

        /// <summary>
        /// Prints to the image writer and answers its folder dialog with a new folder.
        /// </summary>
        private string PrintToImages(string path, Dictionary<string, string> para, string lastImage)
        {
            string dir = Path.Combine(ws.WorkDir, "images-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Print has to return before the folder dialog is answered, so the request is expected
            // to answer without waiting for the images.
            Print(path, ProjectConfig.ValdalioPrintToImage, para);
            // A path inside the new folder is typed in. The wait below finds lastImage only if the
            // images were saved into that folder.
            ws.AnswerFileDialog("请选择打印图片的输出目录...", Path.Combine(dir, "选择此文件夹"));
            Workstation.WaitFor(() => File.Exists(Path.Combine(dir, lastImage)), "bitmaps");
            return dir;
        }

        private static string Record(string name, string code, string logo)
        {
            // code is itself serialized JSON holding value and text, nested inside each record.
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "name", name }, { "code", JsonSerializer.Serialize(new { value = code, text = code }) }, { "logo", logo } });
        }

        private JsonElement Print(string path, string printerName, Dictionary<string, string> para)
        {
            // Adds printerName to the caller's own dictionary.
            para["printerName"] = printerName;
            return ws.Call(path, para);
        }

        /// <summary>
        /// The text of the first PDF that CUPS-PDF writes after the start time.
        /// </summary>
        public static string PdfText(DateTime since)
        {
            string pdf = null;
            // Takes the earliest PDF written no earlier than one second before since, which allows
            // for coarse file times.
            Workstation.WaitFor(() => Directory.Exists(PDF_DIR) && (pdf = Directory.GetFiles(PDF_DIR, "*.pdf").Where(f => File.GetLastWriteTime(f) >= since.AddSeconds(-1))
                .OrderBy(File.GetLastWriteTime).FirstOrDefault()) != null, "a PDF in " + PDF_DIR);
            // Half a second more lets the writer finish the file before it is read.
            Thread.Sleep(500);
            // Given - as its output, pdftotext writes the text to standard output.
            Process process = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // Deleted so that a later call does not pick the same PDF.
            File.Delete(pdf);
            return text;
        }

        private string[] DeviceLines(string device, int count)
        {
            string[] lines = new string[0];
            // Device lines start with the device name and a space. The wait needs at least count
            // of them, and every match is returned, including matches from earlier jobs.
            Workstation.WaitFor(() => File.Exists(ws.DevicesLog) && (lines = File.ReadAllLines(ws.DevicesLog).Where(l => l.StartsWith(device + " ")).ToArray()).Length >= count, device + " lines");
            return lines;
        }

        [Fact]
        public void PrintDLabelToTheImageWriterSavesOneBitmapASheet()
        {
            string data = "[" + Record("Image 1", "IMG-1", ws.Cloud + "/files/logo.png") + "," + Record("Image 2", "IMG-2", ws.Cloud + "/files/logo.png") + "]";
            // the elements leave out textAlign and verticalAlign, and the logo is zoomed
            string label = Regex.Replace(Label(), "\"(textAlign|verticalAlign)\": \"\\w+\",\\s*", "").Replace("\"stretch\"", "\"zoom\"");
            string dir = PrintToImages("WebPrint/PrintDLabel", new Dictionary<string, string> { { "labelString", label }, { "dataString", data } }, "2.bmp");
            // One bitmap is written for each record, numbered from 1, so waiting for 2.bmp makes
            // both present.
            Assert.Equal(new[] { "1.bmp", "2.bmp" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("IMG-2", DecodeImage(Path.Combine(dir, "2.bmp")));
        }

        private static string DecodeImage(string file)
        {
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(file))
            {
                return DecodeText(image);
            }
        }

        private static string DecodeText(System.Drawing.Bitmap image)
        {
            // No format is set, so any barcode the reader knows can be found. The result is null
            // when none is found.
            ZXing.Result result = Code128Tests.DecodeFramed(image, new ZXing.Common.DecodingOptions { TryHarder = true });
            return result == null ? null : result.Text;
        }

        [Fact]
        public void PrintDLabelRawTurnsRowsIntoElementDataThroughThePreviewPage()
        {
            // The first row names the columns, and the one data row should become one record.
            string rows = "[[\"name\",\"code\",\"logo\"],[\"Raw row\",\"RAW-777\",\"" + ws.Cloud + "/files/logo.png\"]]";
            string dir = PrintToImages("WebPrint/PrintDLabelRaw", new Dictionary<string, string> { { "labelCode", "DEMO-RAW" }, { "labelString", Label() }, { "dataString", rows } }, "1.bmp");
            Assert.Equal("RAW-777", DecodeImage(Path.Combine(dir, "1.bmp")));
            // The stored task keeps the converted record, with code turned into nested JSON like
            // the JSON that Record builds.
            string stored = BradeNex.Framework.Data.UtilSqlite.getString(ProjectConfig.DB_PrintWorker,
                "SELECT data_string FROM task WHERE label_id = @code", new BradeNex.Framework.Data.SqlParameters { { "code", "DEMO-RAW" } });
            JsonElement record = JsonDocument.Parse(stored).RootElement[0];
            Assert.Equal("Raw row", record.GetProperty("name").GetString());
            Assert.Equal("RAW-777", JsonDocument.Parse(record.GetProperty("code").GetString()).RootElement.GetProperty("value").GetString());
        }

        [Fact]
        public void PrintDLabelRawReachesEachDedicatedPrinter()
        {
            // Each of these printers gets the same rows, and the device helper logs what each one
            // receives or prints.
            foreach (string printer in new[] { "VideoJet Laser", "Hans Laser", "Hans PrisaTor" })
            {
                Print("WebPrint/PrintDLabelRaw", printer, new Dictionary<string, string> { { "labelCode", "RAW-1" }, { "labelString", "{}" }, { "dataString", RAW_ROWS } });
            }
            // outputTemplet maps the device's template fields T1 and T2 to the name and code
            // columns.
            Print("WebPrint/PrintDLabelRaw", "GXY UV", new Dictionary<string, string> {
                { "labelCode", "RAW-GXY" }, { "labelString", "{}" }, { "outputTemplet", "{\"T1\":\"name\",\"T2\":\"code\"}" }, { "dataString", RAW_ROWS } });

            Assert.Contains("VideoJet received \"SetVars;name;Widget A;code;A-001\\r\\n\"", DeviceLines("VideoJet", 2));
            string[] hans = DeviceLines("Hans", 7);
            Assert.Contains("Hans printed \"ICD正面: Widget A,A-001\"", hans);
            Assert.Contains("Hans received \"[Widget A,A-001,1]\\r\\n[Widget B,B-002,2]\"", hans);
            string[] gxy = DeviceLines("GXY", 6);
            Assert.Contains("GXY received \"{\\\"KEY\\\": 66}\"", gxy);
            Assert.Contains("GXY printed \"{\\\"T1\\\": \\\"Widget B\\\", \\\"T2\\\": \\\"B-002\\\"}\"", gxy);
            // Waits for the program to log the feedback that the device helper sends back.
            ws.WaitForLog("收到打印机反馈信息：\u0006;0000;");

            string file = Path.Combine(ws.WorkDir, "printed.csv");
            Print("WebPrint/PrintDLabelRaw", "File Printer", new Dictionary<string, string> { { "labelString", "{}" }, { "dataString", RAW_ROWS } });
            ws.AnswerFileDialog("请选择打印数据文件位置...", file);
            Workstation.WaitFor(() => File.Exists(file), "the printed file");
            // The separator and the dropped header follow the File Printer entry in printer.ini. A
            // UTF-8 byte order mark on the first line is trimmed before comparing.
            Assert.Equal(new[] { "Widget A;A-001;1", "Widget B;B-002;2" }, File.ReadAllLines(file).Select(l => l.TrimStart('\uFEFF')));
        }

        [Fact]
        public void DedicatedPrintPathsLogWhatTheyCannotPrint()
        {
            // An unsupported brand, an unsupported model, an empty value, rows with only a header
            // and a template that is not JSON each end in a logged message rather than a device
            // line.
            Print("WebPrint/PrintDLabelRaw", "Zebra ZT", new Dictionary<string, string> { { "labelString", "{}" }, { "dataString", RAW_ROWS } });
            Assert.Contains("打印失败", ws.WaitForLog("打印设备（Zebra ZT）的设备品牌（Zebra）暂不支持"));
            Print("WebPrint/PrintDLabelRaw", "Hans Dot", new Dictionary<string, string> { { "labelString", "{}" }, { "dataString", RAW_ROWS } });
            ws.WaitForLog("打印设备（Hans Dot）的设备类型（Dot）暂不支持");
            Print("WebPrint/PrintDLabelRaw", "Hans Laser", new Dictionary<string, string> { { "labelString", "{}" }, { "dataString", "[[\"name\"],[\"\"]]" } });
            Assert.Contains("[ERROR]", ws.WaitForLog("打印数据发送失败：数据非法或格式不正确"));
            Print("WebPrint/PrintDLabelRaw", "VideoJet Laser", new Dictionary<string, string> { { "labelString", "{}" }, { "dataString", "[[\"name\"]]" } });
            ws.WaitForLog("没有有效的打印数据");
            Print("WebPrint/PrintDLabelRaw", "GXY UV", new Dictionary<string, string> {
                { "labelCode", "RAW-GXY-BAD" }, { "labelString", "{}" }, { "outputTemplet", "name-code" }, { "dataString", RAW_ROWS } });
            ws.WaitForLog("2: 命令执行失败");

            // A labelCode with no cached label and no labelString is expected to fail in the
            // answer.
            JsonElement unknown = Print("WebPrint/PrintDLabel", "PDF", new Dictionary<string, string> { { "labelCode", "NOT-CACHED" }, { "dataString", "[]" } });
            Assert.False(unknown.GetProperty("ok").GetBoolean());
            // A label code the print cloud does not have fails, and the error names the code.
            JsonElement missing = ws.Call("LabelPrint/Print", new Dictionary<string, string> { { "server", ws.Cloud + "/BradeNexSV" }, { "tenantId", "T1" }, { "code", "NOPE" } });
            Assert.False(missing.GetProperty("ok").GetBoolean());
            Assert.Contains("NOPE", missing.GetProperty("error").GetString());
        }

        [Fact]
        public void BarTenderJobsPreviewAndPrintEveryRecord()
        {
            DateTime start = DateTime.Now;
            JsonElement answer = Print("WebPrint/PrintBarTender", "PDF", new Dictionary<string, string> {
                { "labelId", "1001" }, { "labelSummary", "Demo summary" }, { "copies", "2" },
                { "urlLabelFile", ws.Cloud + "/BradeNexSV/files/demo.btw" }, { "urlDataFile", ws.Cloud + "/BradeNexSV/files/demo.csv" },
                { "dataString", "[[\"name\",\"code\",\"qty\",\"id\"],[\"Bolt\",\"B-6\",\"10\",\"7\"],[\"Nut\",\"N-6\",\"20\",\"8\"]]" } });
            Assert.True(answer.GetProperty("ok").GetBoolean(), answer.ToString());
            string text = PdfText(start);
            // Splitting on the text and subtracting one counts its occurrences, and 2 copies of
            // the Bolt record give 2.
            Assert.Equal(2, text.Split(new[] { "name: Bolt" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("qty: 20", text);
            Form preview = Dalreza.Config.BarTenderPreview.frmBtPreview;
            // The preview form is a Windows Forms control, so it is read on the UI thread.
            ws.OnUi(() => Assert.Equal("1001", preview.Controls["lblLabelId"].Text));

            start = DateTime.Now;
            // The same kind of job requested by label code through the print cloud. The preview
            // then shows the summary of the cloud's label.
            JsonElement server = ws.Call("LabelPrint/Print", new Dictionary<string, string> {
                { "server", ws.Cloud + "/BradeNexSV" }, { "tenantId", "T1" }, { "code", "BT-001" }, { "printerName", "PDF" }, { "print", "true" },
                { "data", "[[\"name\",\"code\",\"qty\"],[\"Washer\",\"W-1\",\"5\"]]" } });
            Assert.True(server.GetProperty("ok").GetBoolean(), server.ToString());
            Assert.Contains("name: Washer", PdfText(start));
            ws.OnUi(() => Assert.Equal("Demo BarTender label", preview.Controls["lblLabelSummary"].Text));

            // The flag is restored before the assertion, so a failed check does not leave later
            // calls with the flag cleared.
            Dalreza.Config.BarTenderPreview.frmBtPreview.FLAG_BARTENDER_OK = false;
            JsonElement noEngine = ws.Call("LabelPrint/Print", new Dictionary<string, string> {
                { "server", ws.Cloud + "/BradeNexSV" }, { "tenantId", "T1" }, { "code", "BT-001" }, { "printerName", "PDF" }, { "data", "[[\"name\"],[\"Nut\"]]" } });
            Dalreza.Config.BarTenderPreview.frmBtPreview.FLAG_BARTENDER_OK = true;
            Assert.False(noEngine.GetProperty("ok").GetBoolean());

            Assert.True(ws.Call("LabelPrint/ClosePreview", new Dictionary<string, string>()).GetProperty("ok").GetBoolean());
            ws.OnUi(() => Assert.False(preview.Visible));
        }

        [Fact]
        public void OpenDraftFileDownloadsIntoTheDraftFolder()
        {
            ws.Call("WebDraft/OpenDraftFile", new Dictionary<string, string> {
                { "tenantId", "7" }, { "extName", ".txt" }, { "urlDraftFile", ws.Cloud + "/files/draft.txt?v=1" } });
            // The draft is saved as the tenantId, an underscore and the file name taken from the
            // URL, without its query string.
            Assert.Equal("Draft for the demo label\n", File.ReadAllText(Path.Combine(ws.AppPath, "data", "draft_file", "7_draft.txt")));
            // A file the cloud does not have gives ok false.
            Assert.False(ws.Call("WebDraft/OpenDraftFile", new Dictionary<string, string> { { "urlDraftFile", ws.Cloud + "/files/none.txt" } }).GetProperty("ok").GetBoolean());
            // a draft that is not on the print cloud is neither downloaded nor opened
            string local = Path.Combine(ws.WorkDir, "local.txt");
            File.WriteAllText(local, "local");
            // A file URI is refused, and nothing is saved under tenant 8.
            Assert.False(ws.Call("WebDraft/OpenDraftFile", new Dictionary<string, string> { { "tenantId", "8" }, { "urlDraftFile", new Uri(local).AbsoluteUri } }).GetProperty("ok").GetBoolean());
            Assert.False(File.Exists(Path.Combine(ws.AppPath, "data", "draft_file", "8_local.txt")));
        }

        [Fact]
        public void ShareLoginRunsNetUseForEachConfiguredShare()
        {
            // Two shares: the first uses capitalized keys, and the second uses lowercase keys and
            // a short path that net is expected to fail on.
            File.WriteAllText(Path.Combine(ws.AppPath, "config", "share_folder.ini"), "[{\"Path\":\"\\\\\\\\nas.example\\\\labels\",\"User\":\"printer\",\"Pass\":\"secret\"},{\"path\":\"nas\",\"user\":\"x\",\"pass\":\"y\"}]");
            Button button2 = Workstation.Field<Button>(ws.Form, "button2");
            // button2 is hidden on the form, and PerformClick only clicks a visible button. It is
            // shown just long enough to be clicked on the UI thread.
            ws.OnUi(() => { button2.Visible = true; button2.PerformClick(); button2.Visible = false; });
            ws.WaitForLog("登录网络共享目录 \\\\nas.example\\labels 成功");
            ws.WaitForLog("The network name cannot be found: nas");
            // The net log holds the arguments of each call, and the first share's line ends with
            // its path and user.
            Assert.Contains(File.ReadAllLines(ws.NetUseLog), l => l.EndsWith("nas.example\\labels printer"));
        }
    }
}
