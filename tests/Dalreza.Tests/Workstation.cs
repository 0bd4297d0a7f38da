/*
 * Runs the real program inside the test process as one fixture shared by the Workstation
 * collection. The constructor lays fresh config, data and upgrade folders beside Dalreza.exe. It
 * starts Python helper servers for the print cloud and the TCP devices, puts a net script first on
 * PATH, and writes config.ini and printer.ini pointing at them. It then runs the program's entry
 * point on an STA thread and waits for the HTTP server. Tests drive the program through Get and
 * Call, act on forms through OnUi and Answer, and read its log through WaitForLog. Parallelization
 * is off for the whole assembly, so one test runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using BrireNor.Config;
using Dalreza.PrintWorker;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalreza.Tests
{
    /// <summary>
    /// Starts the program once, as "mono Dalreza.exe start" does, in the folder of the Dalreza.exe
    /// that the tests reference (its config\, data\ and upgrade\ are laid anew), with the HTTP
    /// server on a free port.
    /// </summary>
    public class Workstation : IDisposable
    {
        /// <summary>
        /// Mono's Application.ExecutablePath is the process's first argument: the test host is made
        /// to read as Dalreza.exe, so the program finds its folder and its controllers.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void mono_runtime_set_main_args(int argc, string[] argv);

        public readonly string AppPath;
        public readonly string Prefix;
        public readonly string RepoRoot;
        public readonly string Cloud;
        public readonly string WorkDir = Path.Combine(Path.GetTempPath(), "dalreza-ws-" + Guid.NewGuid().ToString("N"));
        public readonly string DevicesLog;
        public readonly string NetUseLog;
        public readonly Thread UiThread;
        /// <summary>
        /// The log interceptor fills this list from program threads, so every read and write locks
        /// on it. It is never cleared, so lines from earlier tests stay in it.
        /// </summary>
        public readonly List<string> LogLines = new List<string>();
        private readonly List<Process> standIns = new List<Process>();
        /// <summary>
        /// Holds the dialogs already handled, so Answer never acts twice on a dialog that is still
        /// closing.
        /// </summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();
        public FormPrintWorkstation Form { get { return ProjectConfig.FormPW; } }

        public Workstation()
        {
            // argv[0] becomes the program assembly's path, so Application.StartupPath below is its
            // folder.
            mono_runtime_set_main_args(2, new[] { typeof(FormPrintWorkstation).Assembly.Location, "start" });
            AppPath = Application.StartupPath;
            foreach (string dir in new[] { "config", "data", "upgrade" })
            {
                // Folders left by an earlier run are removed, so each run starts from the same
                // state.
                if (Directory.Exists(Path.Combine(AppPath, dir))) Directory.Delete(Path.Combine(AppPath, dir), true);
            }
            Directory.CreateDirectory(Path.Combine(AppPath, "config"));
            Directory.CreateDirectory(WorkDir);
            RepoRoot = WorkstationTests.RepoRoot();

            // the stand-ins: the print cloud, the TCP devices and net.exe on PATH
            int cloudPort = FreePort(), videoJet = FreePort(), hans = FreePort(), gxy = FreePort();
            Cloud = "http://127.0.0.1:" + cloudPort;
            DevicesLog = Path.Combine(WorkDir, "devices.log");
            NetUseLog = Path.Combine(WorkDir, "net_use.log");
            StartStandIn("stubs/print_cloud/server.py " + cloudPort, cloudPort);
            // Only the gxy port is probed before going on.
            StartStandIn("stubs/devices/devices.py --videojet " + videoJet + " --hans " + hans + " --gxy " + gxy + " --log " + DevicesLog, gxy);
            // Put first on PATH so the script named net runs in place of any other. It logs its
            // calls to the file named by NET_USE_LOG.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepoRoot, "stubs", "net") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("NET_USE_LOG", NetUseLog);

            Prefix = "http://127.0.0.1:" + FreePort() + "/";
            File.WriteAllText(Path.Combine(AppPath, "config", "config.ini"), "auto_hide_to_tray=false\nprefix=" + Prefix + "\n"
                + "BradeNexSV=" + Cloud + "/BradeNexSV\nBradeNexUI=" + Cloud + "/BradeNexUI\n"
                + "url_preview_pw=" + Cloud + "/BradeNexUI/framework/control/DLabel/form/preview_pw.html\n");
            // printer.ini holds a JSON array. The device entries point at the helper ports,
            // several of them at the same port, and the file printer writes into WorkDir.
            File.WriteAllText(Path.Combine(AppPath, "config", "printer.ini"), JsonSerializer.Serialize(new object[] {
                new { Name = "File Printer", Brand = "File", Model = "text", DataFormat = "Raw", Path = WorkDir, FileType = "csv", Separator = ";", IgnoreHeader = true, CharSet = "UTF-8" },
                new { Name = "VideoJet Laser", Brand = "VideoJet", Model = "Laser", DataFormat = "Raw", Ip = "127.0.0.1", Port = videoJet },
                new { Name = "Hans Laser", Brand = "Hans", Model = "Laser", DataFormat = "Raw", Ip = "127.0.0.1", Port = hans },
                new { Name = "Hans PrisaTor", Brand = "Hans", Model = "Laser_PrisaTor", DataFormat = "Raw", Ip = "127.0.0.1", Port = hans },
                new { Name = "GXY UV", Brand = "GXY", Model = "UV", DataFormat = "Raw", Ip = "127.0.0.1", Port = gxy, AutoClear = true, AutoPrint = true },
                new { Name = "Hans Laser", Brand = "Hans", Model = "Laser_PrisaTor", DataFormat = "Raw", Ip = "127.0.0.1", Port = hans },
                new { Brand = "File", Model = "text", DataFormat = "Raw" },
                new { Name = "Hans Dot", Brand = "Hans", Model = "Dot", DataFormat = "Raw", Ip = "127.0.0.1", Port = hans },
                new { Name = "Zebra ZT", Brand = "Zebra", Model = "ZT", DataFormat = "Raw" } }));
            BradeNex.Framework.Util.Log.RegistLogInterceptor((type, line) => { lock (LogLines) LogLines.Add(line); });

            // The entry point gets the same start argument it would get on the command line.
            // Windows Forms needs an STA thread for its message loop.
            UiThread = new Thread(() => typeof(FormPrintWorkstation).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "start" } }));
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
            // A request that fails while the server is still starting counts as not ready.
            WaitFor(() => { try { return Get("demo/abc").Contains("true"); } catch (Exception) { return false; } }, "the HTTP server");
        }

        private void StartStandIn(string script, int port)
        {
            Process process = Process.Start(new ProcessStartInfo("python3", script) { WorkingDirectory = RepoRoot, UseShellExecute = false });
            standIns.Add(process);
            WaitFor(() => { try { using (new TcpClient("127.0.0.1", port)) return true; } catch (SocketException) { return false; } }, script);
        }

        /// <summary>
        /// Waits for a log line that holds the text.
        /// </summary>
        public string WaitForLog(string text)
        {
            string found = null;
            // found is set inside the lock and returned after the wait. The first matching line in
            // the log wins.
            WaitFor(() => { lock (LogLines) found = LogLines.FirstOrDefault(l => l.Contains(text)); return found != null; }, "log: " + text);
            return found;
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port, which is read back before the listener stops.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitFor(Func<bool> done, string what, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // done runs before the deadline check, so a condition that already holds returns at
            // once. Otherwise it polls every 100 ms and, once the given seconds have passed,
            // throws a TimeoutException naming what.
            while (!done())
            {
                if (DateTime.Now > end) throw new TimeoutException("waited for " + what);
                Thread.Sleep(100);
            }
        }

        public string Get(string pathAndQuery)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(Prefix + pathAndQuery);
            }
        }

        public JsonElement Call(string path, Dictionary<string, string> para)
        {
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            {
                // Posts the fields as a form and parses the answer as JSON, waiting up to 60
                // seconds. An answer that is not JSON throws.
                string text = client.PostAsync(Prefix + path, new FormUrlEncodedContent(para)).Result.Content.ReadAsStringAsync().Result;
                return JsonDocument.Parse(text).RootElement;
            }
        }

        public static T Field<T>(object target, string name)
        {
            // A Type target reads a static field, and any other object reads an instance field,
            // public or not. An unknown name makes GetField return null, and the GetValue call
            // then throws.
            Type type = target as Type ?? target.GetType();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | (target is Type ? BindingFlags.Static : BindingFlags.Instance);
            return (T)type.GetField(name, flags).GetValue(target is Type ? null : target);
        }

        public void OnUi(Action action)
        {
            // Invoke runs the action on the UI thread and waits until it finishes.
            Form.Invoke(action);
        }

        /// <summary>
        /// Waits for an open form that fits, then acts on it on the UI thread.
        /// </summary>
        public void Answer(Func<Form, bool> fits, Action<Form> act)
        {
            Form found = null;
            try
            {
                // The most recently opened match wins. The main form and any dialog already
                // answered, disposed or hidden are left out.
                WaitFor(() => (found = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && !answered.Contains(f) && !f.IsDisposed && f.Visible && fits(f))) != null, "a dialog");
            }
            catch (TimeoutException)
            {
                // The timeout message lists every open form with its type, title, visibility and
                // whether it was answered.
                throw new TimeoutException("no dialog among " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.Text + ":" + f.Visible + ":" + answered.Contains(f))));
            }
            answered.Add(found);
            // Under Mono a modal loop may wait for a wake-up that another thread's message loop
            // took first: the dialog is nudged until it closes.
            found.BeginInvoke(new Action(() => act(found)));
            WaitFor(() =>
            {
                try
                {
                    if (found.IsDisposed || !found.Visible) return true;
                    // An empty call posted to the dialog is the nudge. Once the dialog's handle is
                    // gone, BeginInvoke throws InvalidOperationException, which counts as closed.
                    found.BeginInvoke(new Action(() => { }));
                    return false;
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }, "the dialog to close");
        }

        public void AnswerMessageBox(DialogResult result)
        {
            Answer(f => f.GetType().Name.Contains("MessageBox"), f => f.DialogResult = result);
        }

        /// <summary>
        /// Types the path into an open or save file dialog and confirms it.
        /// </summary>
        public void AnswerFileDialog(string title, string path)
        {
            Answer(f => f.Text == title, f =>
            {
                List<Control> controls = new List<Control>();
                Action<Control> walk = null;
                // Collects every control at any depth. The file name box is the editable combo
                // box, and the confirm button reads Save or Open once its mnemonic ampersand is
                // removed.
                walk = c => { foreach (Control child in c.Controls) { controls.Add(child); walk(child); } };
                walk(f);
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save" || b.Text.Replace("&", "") == "Open").PerformClick();
            });
        }

        public void Dispose()
        {
            if (UiThread.IsAlive)
            {
                ProjectConfig.FLAG_SYSTEM_CLOSE = true;
                OnUi(() => Form.Close());
                // Waits at most 10 seconds for the UI thread, then kills any helper process still
                // running.
                UiThread.Join(10000);
            }
            foreach (Process process in standIns)
            {
                if (!process.HasExited) process.Kill();
            }
        }
    }

    /// <summary>
    /// Tests in this collection share one Workstation, which is made before the first of them and
    /// disposed after the last.
    /// </summary>
    [CollectionDefinition("Workstation")]
    public class WorkstationCollection : ICollectionFixture<Workstation>
    {
    }

    /// <summary>
    /// Runs the test that closes the program after all the others.
    /// </summary>
    public class ClosingLastOrderer : ITestCaseOrderer
    {
        public const string CLOSING = "ClosingAsksToConfirmAndStopsPrintMonitors";

        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // false sorts before true, so the closing test runs last and the others run by name.
            return testCases.OrderBy(t => t.TestMethod.Method.Name == CLOSING).ThenBy(t => t.TestMethod.Method.Name);
        }
    }
}
