using System;
using System.Collections.Generic;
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
        public readonly Dictionary<string, int> DevicePorts = new Dictionary<string, int>();
        public readonly Thread UiThread;
        public FormPrintWorkstation Form { get { return ProjectConfig.FormPW; } }

        public Workstation()
        {
            mono_runtime_set_main_args(2, new[] { typeof(FormPrintWorkstation).Assembly.Location, "start" });
            AppPath = Application.StartupPath;
            foreach (string dir in new[] { "config", "data", "upgrade" })
            {
                if (Directory.Exists(Path.Combine(AppPath, dir))) Directory.Delete(Path.Combine(AppPath, dir), true);
            }
            Directory.CreateDirectory(Path.Combine(AppPath, "config"));
            Prefix = "http://127.0.0.1:" + FreePort() + "/";
            File.WriteAllText(Path.Combine(AppPath, "config", "config.ini"), "auto_hide_to_tray=false\nprefix=" + Prefix + "\n");

            UiThread = new Thread(() => typeof(FormPrintWorkstation).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "start" } }));
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
            WaitFor(() => { try { return Get("demo/abc").Contains("true"); } catch (Exception) { return false; } }, "the HTTP server");
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitFor(Func<bool> done, string what, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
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
                string text = client.PostAsync(Prefix + path, new FormUrlEncodedContent(para)).Result.Content.ReadAsStringAsync().Result;
                return JsonDocument.Parse(text).RootElement;
            }
        }

        public static T Field<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | (target is Type ? BindingFlags.Static : BindingFlags.Instance);
            return (T)type.GetField(name, flags).GetValue(target is Type ? null : target);
        }

        public void OnUi(Action action)
        {
            Form.Invoke(action);
        }

        /// <summary>
        /// Waits for an open form that fits, then acts on it on the UI thread.
        /// </summary>
        public void Answer(Func<Form, bool> fits, Action<Form> act)
        {
            Form found = null;
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && fits(f))) != null, "a dialog");
            found.Invoke(new Action(() => act(found)));
        }

        public void AnswerMessageBox(DialogResult result)
        {
            Answer(f => f.GetType().Name.Contains("MessageBox"), f => f.DialogResult = result);
        }

        public void Dispose()
        {
            if (UiThread.IsAlive)
            {
                ProjectConfig.FLAG_SYSTEM_CLOSE = true;
                OnUi(() => Form.Close());
                UiThread.Join(10000);
            }
        }
    }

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
            return testCases.OrderBy(t => t.TestMethod.Method.Name == CLOSING).ThenBy(t => t.TestMethod.Method.Name);
        }
    }
}
