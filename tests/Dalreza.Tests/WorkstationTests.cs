/*
 * End-to-end tests that drive a running workstation fixture, shared through the "Workstation"
 * collection: its main form, HTTP endpoints, config files, SQLite database and license state. Each
 * test reads and writes the same process-wide state, such as config.ini, ProjectConfig flags and
 * the database, so tests put back any flag they change. The closing test ends the UI thread, so
 * every other test must run before it; the TestCaseOrderer attribute names the orderer xUnit uses
 * to set that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using BrireNor.Config;
using Dalreza.Config;
using Dalreza.PrintWorker;
using PrintWorker.Service;
using Xunit;

namespace Dalreza.Tests
{
    [Collection("Workstation")]
    [TestCaseOrderer("Dalreza.Tests.ClosingLastOrderer", "Dalreza.Tests")]
    public partial class WorkstationTests
    {
        /// <summary>
        /// Fixture injected by xUnit for the collection, holding the form, UI thread, app path and
        /// cloud URL used by every test.
        /// </summary>
        private readonly Workstation ws;

        public WorkstationTests(Workstation ws)
        {
            this.ws = ws;
        }

        private string ConfigIni()
        {
            // Re-read from disk on each call, so a test sees what the program has written by then.
            return File.ReadAllText(Path.Combine(ws.AppPath, "config", "config.ini"));
        }

        [Fact]
        public void ProgramStartsWithDefaultsDatabaseAndHttpServer()
        {
            string ini = ConfigIni();
            Assert.Contains("debug=false", ini);
            Assert.Contains("js_version=" + ProjectConfig.PW_JS_VERSION, ini);
            Assert.Contains("url_preview_pw=http", ini);
            Assert.True(File.Exists(Path.Combine(ws.AppPath, "data", "PrintWorker.db")));
            // Counts how many of the two tables 'label' and 'task' exist, so 2 means both were
            // created.
            Assert.Equal(2, BradeNex.Framework.Data.UtilSqlite.getInt(ProjectConfig.DB_PrintWorker,
                "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('label', 'task')", null));

            JsonElement abc = JsonDocument.Parse(ws.Get("demo/abc")).RootElement;
            Assert.True(abc.GetProperty("ok").GetBoolean());
            Assert.Equal("非常棒", abc.GetProperty("result1").GetString());
            Assert.Equal("very good", abc.GetProperty("result2").GetString());
            Assert.Equal(22.5, abc.GetProperty("result-age").GetDouble());
            Assert.True(abc.GetProperty("result-bool").GetBoolean());
        }

        [Fact]
        public void LogTabKeepsLast100LinesOldestFirstAndDoubleClickClears()
        {
            RichTextBox rtbLog = Workstation.Field<RichTextBox>(ws.Form, "rtbLog");
            for (int i = 0; i < 105; i++)
            {
                BradeNex.Framework.Util.Log.Info("line " + i + ".");
            }
            string[] lines = null;
            ws.OnUi(() => lines = rtbLog.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(100, lines.Length);
            Assert.EndsWith("line 5.", lines[0]);
            Assert.EndsWith("line 104.", lines[99]);

            // OnDoubleClick is protected on Control, so reflection raises the DoubleClick event
            // the way a user's double click would.
            ws.OnUi(() => typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(rtbLog, new object[] { EventArgs.Empty }));
            BradeNex.Framework.Util.Log.Info("after clear");
            string text = null;
            ws.OnUi(() => text = rtbLog.Text);
            Assert.EndsWith("after clear", text.Trim());
            // After the clear, only the one new line should remain.
            Assert.Single(text.Trim().Split('\n'));
        }

        [Fact]
        public void SystemConfigDialogWritesSettings()
        {
            ToolStripMenuItem menu = Workstation.Field<ToolStripMenuItem>(ws.Form, "mnuConfigSystem");
            // BeginInvoke queues the click on the UI thread and returns at once, so this thread is
            // not blocked while the dialog the click opens is filled in.
            ws.Form.BeginInvoke(new Action(() => menu.PerformClick()));
            ws.Answer(f => f is FormConfig, f =>
            {
                ((CheckBox)f.Controls["chkDebug"]).Checked = true;
                f.Controls["txtBradeNexSV"].Text = ws.Cloud + "/SV";
                f.Controls["txtUrlClientUpgrade"].Text = ws.Cloud + "/upgrade";
                ((Button)f.Controls["btnOK"]).PerformClick();
            });
            // The write may land after the dialog closes, so the check repeats on the file until
            // the new server URL appears.
            Workstation.WaitFor(() => ConfigIni().Contains("BradeNexSV=" + ws.Cloud + "/SV"), "config.ini");
            Assert.Contains("auto_hide_to_tray=false", ConfigIni());
            // chkDebug was checked, yet config.ini still holds debug=false while the in-memory
            // ProjectConfig.DEBUG is true.
            Assert.Contains("debug=false", ConfigIni());
            Assert.True(ProjectConfig.DEBUG);
            Assert.Contains("url_upgrade_path=" + ws.Cloud + "/upgrade", File.ReadAllText(Path.Combine(ws.AppPath, "upgrade", "local.ini")));
            // Put back so later tests in the shared process do not run with debug on.
            ProjectConfig.DEBUG = false;
        }

        [Fact]
        public void SayHiEchoesTheRequest()
        {
            JsonElement hi = JsonDocument.Parse(ws.Get("demo/sayHi?who=test")).RootElement;
            Assert.True(hi.GetProperty("ok").GetBoolean());
            Assert.Equal("test", hi.GetProperty("request").GetProperty("who").GetString());
            Assert.Equal(JsonValueKind.Array, hi.GetProperty("printers").ValueKind);
        }

        [Fact]
        public void DeviceDigestIsServed()
        {
            JsonElement digest = JsonDocument.Parse(ws.Get("Common/Get_DEVICE_DIGEST")).RootElement;
            Assert.Equal(License.DEVICE_DIGEST, digest.GetProperty("device_digest").GetString());
            // The digest must be exactly 32 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{32}$", License.DEVICE_DIGEST);
        }

        private string DecodeBarcode(Dictionary<string, string> para)
        {
            JsonElement answer = ws.Call("BarcodeGenerator/GetBarcodeBase64", para);
            Assert.True(answer.GetProperty("ok").GetBoolean(), answer.ToString());
            // The answer is a data URI, so its PNG prefix is cut off before the rest is decoded as
            // base64.
            string base64 = answer.GetProperty("base64").GetString().Substring("data:image/png;base64,".Length);
            // The bitmap is disposed after decoding, and the decoded text is returned.
            using (Bitmap image = new Bitmap(new MemoryStream(Convert.FromBase64String(base64))))
            {
                return DecodeText(image);
            }
        }

        [Fact]
        public void BarcodeGeneratorDrawsDecodableBarcodes()
        {
            // Only 12 digits go in, and the decoded value adds check digit 2: odd positions
            // 6+0+2+4+6+8=26, even positions (9+1+3+5+7+9)×3=102, total 128, and (10−8) mod 10 =
            // 2.
            Assert.Equal("6901234567892", DecodeBarcode(new Dictionary<string, string> {
                { "barcodeType", "EAN_13_D" }, { "barcodeValue", "690123456789" }, { "width", "40" }, { "height", "20" }, { "point", "300" },
                { "elementFont", "{\"name\":\"DejaVu Sans\",\"size\":\"8\",\"fontHeight\":\"11\",\"lineHeight\":\"11\",\"textHeight\":\"12\"}" } }));
            Assert.Equal("AB-12345678", DecodeBarcode(new Dictionary<string, string> {
                { "barcodeType", "CODE_128_D" }, { "barcodeValue", "AB-12345678" }, { "width", "60" }, { "height", "10" }, { "point", "300" } }));
            // The non-ASCII character checks that the UTF-8 character set survives the round trip
            // through the QR code.
            Assert.Equal("qr-值", DecodeBarcode(new Dictionary<string, string> {
                { "barcodeType", "QR_CODE" }, { "barcodeValue", "qr-值" }, { "width", "20" }, { "height", "20" }, { "point", "300" }, { "characterSet", "UTF-8" } }));
        }

        [Fact]
        public void CachedTemplateIsReadBack()
        {
            JsonElement answer = ws.Call("Label/CacheTemplet", new Dictionary<string, string> { { "labelCode", "L-cache" }, { "labelString", "{\"page\":{}}" } });
            Assert.True(answer.GetProperty("ok").GetBoolean());
            Assert.Equal("{\"page\":{}}", DBPrintWorkerService.GetDLabelTemplet("L-cache").content);
            Assert.Null(DBPrintWorkerService.GetDLabelTemplet("L-unknown"));
            // Without labelString the call fails, even for a code already cached.
            Assert.False(ws.Call("Label/CacheTemplet", new Dictionary<string, string> { { "labelCode", "L-cache" } }).GetProperty("ok").GetBoolean());
        }

        [Fact]
        public void PrinterAndFontListsAreServed()
        {
            JsonElement list = JsonDocument.Parse(ws.Get("WebPrint/GetPrinterList")).RootElement.GetProperty("printers");
            List<string> names = list.EnumerateArray().Select(e => e.GetString()).ToList();
            Assert.Contains(ProjectConfig.ValdalioPrintToImage, names);
            // Each key of BradenexPrinters must appear in the plain list, along with the
            // print-to-image printer.
            foreach (string dedicated in ProjectConfig.BradenexPrinters.Keys) Assert.Contains(dedicated, names);

            JsonElement pro = JsonDocument.Parse(ws.Get("WebPrint/GetPrinterListPro")).RootElement.GetProperty("printers");
            // Single throws unless exactly one entry carries the print-to-image name.
            JsonElement image = pro.EnumerateArray().Single(e => e.GetProperty("Name").GetString() == ProjectConfig.ValdalioPrintToImage);
            Assert.Equal("DLabel", image.GetProperty("DataFormat").GetString());

            JsonElement fonts = JsonDocument.Parse(ws.Get("WebPrint/GetFontList")).RootElement;
            Assert.True(fonts.GetProperty("ok").GetBoolean());
            Assert.NotEqual(0, fonts.GetProperty("fonts").GetArrayLength());
        }

        [Fact]
        public void SetUpgradeWithTheSameVersionWritesSettings()
        {
            JsonElement answer = ws.Call("Common/SetUpgrade", new Dictionary<string, string> {
                { "version", "1.0.0.0" }, { "urlUpgradePath", ws.Cloud + "/up2" }, { "BradeNexSV", ws.Cloud + "/sv" },
                { "BradeNexUI", ws.Cloud + "/ui" }, { "jsVer", "7" }, { "urlPreviewPW", ws.Cloud + "/ui/preview_pw.html" } });
            Assert.True(answer.GetProperty("ok").GetBoolean());
            // No upgrade is reported for this version, yet every passed setting is still written
            // to config.ini and upgrade/local.ini.
            Assert.False(answer.GetProperty("upgrade").GetBoolean());
            string ini = ConfigIni();
            Assert.Contains("BradeNexSV=" + ws.Cloud + "/sv", ini);
            Assert.Contains("BradeNexUI=" + ws.Cloud + "/ui", ini);
            Assert.Contains("ui_js_ver=7", ini);
            Assert.Contains("url_preview_pw=" + ws.Cloud + "/ui/preview_pw.html", ini);
            Assert.Contains("url_upgrade_path=" + ws.Cloud + "/up2", File.ReadAllText(Path.Combine(ws.AppPath, "upgrade", "local.ini")));
        }

        [Fact]
        public void LicenseStaysUnregisteredWhateverDtLastValidHolds()
        {
            // A fresh dtLastValid alone does not make the license valid.
            License.dtLastValid = DateTime.Now;
            Assert.False(License.IS_VALID);
            Assert.Equal(0, License.EXP_DAYS);
            // A register_code of a date one year ahead, a colon and 32 characters still leaves the
            // license invalid with 0 days left.
            ProjectConfig.SetIniValue("register_code", DateTime.Today.AddYears(1).ToString("yyyy-MM-dd") + ":" + new string('0', 32));
            Assert.False(License.IS_VALID);
            Assert.Equal(0, License.EXP_DAYS);
            // Cleared so later tests see the setting empty again.
            ProjectConfig.SetIniValue("register_code", "");
        }

        [Fact]
        public void PrintMonitorStopsRightAfterItIsMade()
        {
            // Creating and at once stopping a monitor 20 times passes only if none of the calls
            // throws or hangs.
            for (int i = 0; i < 20; i++)
            {
                new PrinterMonitor().Stop();
            }
        }

        [Fact]
        public void PrintTest1ShowsTheEan13BarcodeAndSavesItAsABitmap()
        {
            string file = Path.Combine(Path.GetTempPath(), "EAN_13.bmp");
            // Deleted first so that the check below proves the click wrote the file anew.
            File.Delete(file);
            // The form and its controls are made and used on the UI thread, as WinForms requires.
            ws.OnUi(() =>
            {
                using (Dalreza.Test.PrintTest1 form = new Dalreza.Test.PrintTest1())
                {
                    // The handler is non-public, so it is reached by reflection and called with a
                    // null sender.
                    typeof(Dalreza.Test.PrintTest1).GetMethod("btnEan13_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                    Assert.NotNull(Workstation.Field<PictureBox>(form, "picBarcode1D").Image);
                }
            });
            // "BM" is the two-byte signature that starts every Windows bitmap file.
            Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 2));
        }

        [Fact]
        public void ClosingAsksToConfirmAndStopsPrintMonitors()
        {
            PrinterMonitorFactory.AddPrintTask("closing-test", 987654321);
            // Cleared before closing, since the test expects the close to ask for confirmation.
            ProjectConfig.FLAG_SYSTEM_CLOSE = false;

            ws.Form.BeginInvoke(new Action(() => ws.Form.Close()));
            // Answering No cancels the close, so 300 ms later the UI thread must still be alive.
            ws.AnswerMessageBox(DialogResult.No);
            System.Threading.Thread.Sleep(300);
            Assert.True(ws.UiThread.IsAlive);

            ws.Form.BeginInvoke(new Action(() => ws.Form.Close()));
            ws.AnswerMessageBox(DialogResult.Yes);
            // Answering Yes lets the form close, and the UI thread must end within 10 seconds.
            Assert.True(ws.UiThread.Join(10000));
            // Once closing is done, the factory refuses new print tasks.
            Assert.ThrowsAny<Exception>(() => PrinterMonitorFactory.AddPrintTask("closing-test", 1));
        }
    }
}
