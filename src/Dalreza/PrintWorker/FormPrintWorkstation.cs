/*
 * Main window of the label print service. On load it routes the shared Log output into a 100-entry
 * ring buffer shown in the log tab, prepares the print-worker database, starts the HTTP server
 * when a prefix is configured, and checks the licence at once and then hourly. Each preview tab
 * holds a WebView2, and GetWebView hands callers the tab whose text matches a printer name. Layout
 * is recomputed on a short timer after size changes. Closing asks for confirmation unless Windows
 * is ending the session, then stops the printer monitor and the cloud-listen thread.
 */
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using BrireNor.Config;
using Microsoft.Web.WebView2.WinForms;
using PrintWorker.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Seagull.BarTender.Print;

namespace Dalreza.PrintWorker
{
    public partial class FormPrintWorkstation : Form
    {
        /// <summary>
        /// Capacity of the log ring buffer; once full, each new line overwrites the oldest.
        /// </summary>
        const int MAX = 100;
        /// <summary>
        /// Slot the next log line is written to; wraps from MAX-1 back to 0.
        /// </summary>
        private int nIdx = 0;
        /// <summary>
        /// Number of filled slots, capped at MAX; while below MAX it equals nIdx.
        /// </summary>
        private int nIdxEnd = 0;
        private readonly String[] logs = new String[MAX];

        private HttpServer webServer;
        private Thread tCloudListen;
        /// <summary>
        /// Set by the listen thread while its loop runs; StopCloudListen polls it to know when the
        /// thread has left.
        /// </summary>
        private Boolean FLAG_CLOUD_LISTEN_RUNNING;
        /// <summary>
        /// Raised by StopCloudListen; the listen loop checks it once per pass and then exits.
        /// </summary>
        private Boolean FLAG_STOP_CLOUD_LISTEN;

        public FormPrintWorkstation()
        {
            InitializeComponent();
        }

        private void FormPrintWorkstation_Load(object sender, EventArgs e)
        {
            this.Text = "Alpsw - always label print service workstation  -  V" + ProjectConfig.Version;
            // Turned off so that Log calls from worker threads can write into rtbLog directly from
            // the interceptor.
            Control.CheckForIllegalCrossThreadCalls = false;
            // From here on every Log call also passes through WriteLog, so the log tab mirrors the
            // shared log.
            Log.RegistLogInterceptor(WriteLog);

            if (ProjectConfig.AUTO_HIDE_TO_TRAY)
            {
                // Hidden once the form has been shown: a Hide during Load is undone by the show.
                Shown += delegate { Hide(); };
            }

            if (ProjectConfig.DEBUG)
            {
                Log.Info("调试模式开启");
            }
            else
            {
                // The share-login test button is shown only in debug mode.
                button2.Visible = false;
            }

            // The database is initialised before its cache is cleared, so ClearCache runs against
            // an initialised store.
            DBPrintWorkerService.InitPrintWorkerDB();
            DBPrintWorkerService.ClearCache();

            ProjectConfig.WebView2Installed();

            // The HTTP server starts only when a non-empty prefix is configured; otherwise no
            // listener is opened.
            if (!UtilString.Equals(ProjectConfig.Prefix, ""))
            {
                StartHttpServer();
            }

            // Runs the licence check once at startup instead of waiting for the first hourly tick.
            timer1_Tick(null, null);
        }

        protected override void WndProc(ref Message message)
        {
            // Windows sends this message when the session is ending (logoff or shutdown).
            const int WM_QUERYENDSESSION = 0x0011;

            if (message.Msg == WM_QUERYENDSESSION)
            {
                // Marks the close as system-initiated so FormClosing skips the confirmation prompt
                // and Windows is not held up.
                ProjectConfig.FLAG_SYSTEM_CLOSE = true;
            }

            base.WndProc(ref message);
        }

        private void FormPrintWorkstation_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!ProjectConfig.FLAG_SYSTEM_CLOSE)
            {
                DialogResult rst = UtilMessage.ShowConfirm("确定要退出打印服务吗？");
                if (rst == DialogResult.No)
                {
                    // Cancelling here keeps the form open and skips the shutdown of the monitor
                    // and the listen thread.
                    e.Cancel = true;
                    return;
                }
            }
		    
            try
            {
			    PrinterMonitorFactory.StopMonitor ();
                // Blocks until the listen thread reports it has stopped; returns at once if that
                // thread is not running.
                StopCloudListen();
            }
            catch (Exception ex)
           {
                UtilMessage.ShowError(ex);
            }
        }

        private void FormPrintWorkstation_SizeChanged(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                if (ProjectConfig.AUTO_HIDE_TO_TRAY)
                {
                    // Minimising with auto-hide removes the window from view; the tray icon brings
                    // it back.
                    Hide();
                }
            }
            else
                timerResize.Enabled = true;
        }

        /// <summary>
        /// Tab to show again after a layout pass; null until the first pass, which falls back to
        /// the log tab.
        /// </summary>
        TabPage tabActive = null;
        private void TimerResize_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer is disabled before laying out, so it fires once per enable.
            timerResize.Enabled = false;

            FormResize();
        }

        private void FormResize()
        {
            // Clamped to at least 600×480 so computed sizes stay positive on small windows.
            int pw = Math.Max(this.Width, 600);
            int ph = Math.Max(this.Height, 480);
            int newWidth = pw - 2 * tabMain.Left - 16;
            int newHeight = ph - tabMain.Top - statusStrip1.Height - 38;

            // Skips the pass when the tab control already has the target size. The check uses the
            // current Left, which on the first pass is still the designer value 12.
            if (newWidth == tabMain.Width && newHeight == tabMain.Height)
            {
                return;
            }

            if (tabActive == null)
            {
                tabActive = tabLog;
            }
            else
            {
                tabActive = tabMain.SelectedTab;
            }

            // Example: menu height 27 gives Top 29; a 1280×720 window with a 22 px status strip
            // gives 1264 wide and 720-29-22-38 = 631 high.
            tabMain.Top = menuMain.Height + 2;
            tabMain.Left = 0;

            tabMain.Width = pw - 2 * tabMain.Left - 16;
            tabMain.Height = ph - tabMain.Top - statusStrip1.Height - 38;


            // Each page is selected before its child is sized from that page's dimensions, then
            // the previously active tab is restored below.
            tabMain.SelectedTab = tabPreview;

            tabPreviewArray.Top = 8;
            tabPreviewArray.Left = 8;
            tabPreviewArray.Width = tabPreview.Width - 2 * tabPreviewArray.Left;
            tabPreviewArray.Height = tabPreview.Height - tabPreviewArray.Top - 8;

            if (tabPreviewArray.TabCount == 0)
            {
                // Guarantees at least one preview tab, which GetWebView relies on when it reuses
                // the last tab.
                AddBlankWebView();
            }

            tabMain.SelectedTab = tabLog;
            rtbLog.Top = 8;
            rtbLog.Left = 8;
            rtbLog.Width = tabLog.Width - 2 * rtbLog.Left;
            rtbLog.Height = tabLog.Height - rtbLog.Top - 8;

            tabMain.SelectedTab = tabActive;

        }

        private void mnuConfigSystem_Click(object sender, EventArgs e)
        {
            Config.FormConfig frm = new Config.FormConfig();
            frm.ShowDialog();
        }

        private void mnuConfigClearCache_Click(object sender, EventArgs e)
        {
            DBPrintWorkerService.ClearCache();
        }

        private void mnuRegister_Click(object sender, EventArgs e)
        {
            Config.FormRegister frm = new Config.FormRegister();
            frm.ShowDialog();
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Label Print Workstation\n\n");
            sb.Append("Copyright © 2003-2022, All Rights Reserved");
            MessageBox.Show(sb.ToString(), "About ...", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void mnuNotifyExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (Visible)
                {
                    Hide();
                }
                else
                {
                    WindowState = FormWindowState.Maximized;
                    Show();
                    this.Activate();
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                menuNotifyRight.Show();
            }
        }

        private void splitterLog_SplitterMoved(object sender, SplitterEventArgs e)
        {
            FormResize();
        }

        private void rtbLog_DoubleClick(object sender, EventArgs e)
        {
            // Resets the buffer and both indices so the next WriteLog starts again at slot 0 with
            // an empty view.
            Array.Clear(logs, 0, logs.Length);
            nIdx = 0;
            nIdxEnd = 0;
            rtbLog.Text = "";
        }

        private void StartHttpServer()
        {
            String runningPath = System.Windows.Forms.Application.ExecutablePath;

            // Static files are served from data\WebRoot under the application folder.
            String webRoot = UtilFile.Combine(ProjectConfig.AppPath, "data\\WebRoot");
            List<String> prefixes = new List<String>();
            prefixes.Add(ProjectConfig.Prefix);

            webServer = new HttpServer();
            // The running executable's own assembly is loaded by path and handed to the server
            // together with the prefix list.
            Assembly assembly = Assembly.LoadFrom(runningPath);
            webServer.Start(prefixes, assembly, webRoot);
        }

        private void WriteLog(String logType, String logString)
        {
            // The new line is stored first, so the rebuild below already includes it.
            logs[nIdx] = logString;

            int start;
            if (nIdxEnd < MAX)
            {
                start = 0;
            }
            else
            {
                // Once full, the slot after the one just written holds the oldest line. Example:
                // the 101st line goes to slot 0, so output runs 1..99 and then 0, newest last.
                start = nIdx + 1;
                if (start >= MAX)
                {
                    start = 0;
                }
            }

            StringBuilder sb = new StringBuilder();
            // While not full, nIdx equals nIdxEnd, so this covers slots 0 through the new line.
            for (int i = start; i <= nIdxEnd && i < MAX; i++)
            {
                sb.Append(logs[i] + "\r\n");
            }

            if (start > 0)
            {
                for (int i = 0; i < start; i++)
                {
                    sb.Append(logs[i] + "\r\n");
                }
            }

            // nIdxEnd stops growing at MAX, which keeps the buffer in wrap-around mode from then
            // on.
            if (nIdxEnd < MAX)
            {
                nIdxEnd++;
            }

            nIdx++;
            if (nIdx >= MAX)
            {
                nIdx = 0;
            }

            try
            {
                String text = sb.ToString();
                // The whole text is replaced each call, then the caret moves to the end so the
                // newest line scrolls into view.
                rtbLog.Text = text;
                rtbLog.Select(rtbLog.TextLength, 0);
                rtbLog.ScrollToCaret();

                // Pumps pending messages so the log box repaints even while a long UI-thread
                // operation keeps logging.
                Application.DoEvents();

            }
            catch (Exception e)
            {
                // Display failures go to the console rather than to Log, which would call back
                // into this method.
                Console.WriteLine(e.ToString());
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Dalreza.Config.License.IS_VALID)
            {
                // Runs hourly (interval 3600000 ms): expired or within 30 days of expiry logs an
                // error each tick, and more than 30 days left stops the timer.
                if (Dalreza.Config.License.EXP_DAYS <= 0)
                {
                    Log.Error("软件授权已过期，请尽快更新授权。");
                }
                else if (Dalreza.Config.License.EXP_DAYS <= 30)
                {
                    Log.Error("软件授权距离到期日期只有" + Dalreza.Config.License.EXP_DAYS + "天，请尽快更新授权。");
                }
                else
                {
                    timer1.Enabled = false;
                }
            }
            else
            {
                // An unregistered licence keeps the timer running, so this error repeats every
                // hour.
                Log.Error("软件尚未注册，请注册后再使用。");
            }
        }

        private void InitCloudListen()
        {
            tCloudListen = new Thread(new ThreadStart(ThreadCloudListen));
            tCloudListen.Start();
        }

        private void ThreadCloudListen()
        {
            this.FLAG_CLOUD_LISTEN_RUNNING = true;

            Log.Info("云端监听开始...");

            // Polls about once per second, so a stop request can take up to roughly a second to be
            // seen.
            while (true)
            {
                if (FLAG_STOP_CLOUD_LISTEN)
                {
                    this.FLAG_CLOUD_LISTEN_RUNNING = false;
                    return;
                }

                try
                {
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                Log.Info("ThreadCloudListen running ... ");
                Thread.Sleep(1000);
            }
        }

        private void StopCloudListen()
        {
            this.FLAG_STOP_CLOUD_LISTEN = true;

            //等待线程停止 
            while (this.FLAG_CLOUD_LISTEN_RUNNING)
            {
                Thread.Sleep(100);
            }

            Log.Info("云端监听已停止。");
        }

        public WebView2 GetWebView(String printName)
        {
            try
            {
                if (!ProjectConfig.WebView2Installed())
                {
                    throw new Exception("缺少WebView2 Runtime，请安装。");
                }

                TabPage target = null;

                // Matches tabs by exact text; a printer's tab keeps its name for the life of the
                // window.
                for (int i = 0; i < this.tabPreviewArray.TabPages.Count; i++)
                {
                    TabPage page = tabPreviewArray.TabPages[i];
                    if (page.Text == printName)
                    {
                        target = page;
                        break;
                    }
                }

                if (target == null)
                {
                    // Unknown printer: the trailing blank tab is renamed to it and a fresh blank
                    // tab is appended, so one unnamed tab is always last. With no tabs at all this
                    // index is -1 and throws.
                    target = tabPreviewArray.TabPages[tabPreviewArray.TabCount - 1];
                    target.Text = printName;
                    AddBlankWebView();
                }

                this.tabPreviewArray.SelectedTab = target;

                // Each preview tab holds its WebView2 as its only child; a different first control
                // yields null.
                return target.Controls[0] as WebView2;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void AddBlankWebView()
        {
            try
            {
                int n = this.tabPreviewArray.TabCount;
                // Adds a tab only when none exist or the last one already has a name, so repeated
                // calls never stack blank tabs.
                if (n == 0 || !this.tabPreviewArray.TabPages[n - 1].Text.Equals(""))
                {
                    // The UI version is appended as a query value so a new version requests a
                    // fresh page.
                    String url = ProjectConfig.URL_PREVIEW_PW + "?v=" + ProjectConfig.UI_JS_VER;
                    WebView2 webView2 = new WebView2
                    {
                        Source = new Uri(url, UriKind.Absolute),
                        Dock = DockStyle.Fill
                    };
                    TabPage tabPage = new TabPage();
                    tabPreviewArray.TabPages.Add(tabPage);

                    tabPage.Controls.Add(webView2);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            String driveLetter, username, password;

            String path = UtilFile.Combine(ProjectConfig.AppPath, @"\config\share_folder.ini");
            if (!File.Exists(path)) return;

            String content = UtilFile.ReadFile(path, "UTF-8", "");
            // Expects a JSON array of objects with path, user and pass keys; property names match
            // without regard to case.
            var hashMaps = JsonSerializer.Deserialize<HashMap[]>(content, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            for (int i = 0; i < hashMaps.Length; i++)
            {
                HashMap item = hashMaps[i];
                driveLetter = item.GetString("path", "");
                username = item.GetString("user", "");
                password = item.GetString("pass", "");

                // Each entry is tried independently; one failure is logged and does not stop the
                // rest.
                if (connectState(driveLetter, username, password))
                {
                    Log.Info("登录网络共享目录 " + driveLetter + " 成功");
                }
                else
                {
                    Log.Error("登录网络共享目录失败");
                }
            }

            if (connectState(@"\\fileserver.example\Images\快速图片", "administrator", "<password>"))
            {
                Log.Info("登录网络共享目录成功");
            }
            else
            {
                Log.Error("登录网络共享目录失败");
            }
        }

        public static bool connectState(string path, string userName, string passWord)
        {
            bool Flag = false;
            Process proc = new Process();
            try
            {
                proc.StartInfo.FileName = "net.exe";
                // Runs "net use <path> <password> /user:<name>", each value passed through
                // QuoteArgument.
                proc.StartInfo.Arguments = "use " + QuoteArgument(path) + " " + QuoteArgument(passWord) + " /user:" + QuoteArgument(userName);
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();

                // Waits in one-second steps until net.exe exits before reading its error stream.
                while (!proc.HasExited)
                {
                    proc.WaitForExit(1000);
                }
                string errormsg = proc.StandardError.ReadToEnd();
                proc.StandardError.Close();
                // Success means net.exe wrote nothing to standard error. Any error text is thrown,
                // logged in the catch and reported as false.
                if (string.IsNullOrEmpty(errormsg))
                {
                    Flag = true;
                }
                else
                {
                    throw new Exception(errormsg);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                proc.Close();
                proc.Dispose();
            }

            return Flag;
        }

        private static String QuoteArgument(String value)
        {
            // Embedded double quotes are removed and null becomes empty, so the result is always
            // one quoted token.
            String text = (value ?? "").Replace("\"", "");
            // Trailing backslashes are doubled so the closing quote is not read as escaped.
            // Example: \\srv\share\ becomes "\\srv\share\\".
            int trailing = text.Length - text.TrimEnd('\\').Length;
            return "\"" + text + new String('\\', trailing) + "\"";
        }

    }
}
