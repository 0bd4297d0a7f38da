/*
 * Sets up a throwaway copy of the built program in a temporary folder, runs it under mono and
 * talks to it over HTTP. The constructor copies the DLLs, the Dalreza.exe files and the upgrade
 * program, then writes config.ini with this instance's prefix. Start launches processes, and Post
 * and Answers send requests. Restarted reads the upgrade log, and Dispose kills both the started
 * and the restarted programs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Dalreza.Tests
{
    /// <summary>
    /// The program as a user runs it: "mono Dalreza.exe [start]" in a folder of its own, with the
    /// upgrade stand-in in upgrade\ and its own HTTP port.
    /// </summary>
    public class ChildProgram : IDisposable
    {
        /// <summary>
        /// A new GUID folder for each instance keeps separate runs from sharing config or logs.
        /// </summary>
        public readonly string App = Path.Combine(Path.GetTempPath(), "dalreza-app-" + Guid.NewGuid().ToString("N"));
        public readonly string Prefix = "http://127.0.0.1:" + Workstation.FreePort() + "/";
        private readonly List<Process> processes = new List<Process>();

        public ChildProgram()
        {
            string build = Path.GetDirectoryName(typeof(Dalreza.PrintWorker.FormPrintWorkstation).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(App, "config"));
            Directory.CreateDirectory(Path.Combine(App, "upgrade"));
            // StartsWith also picks up files such as Dalreza.exe.config that sit next to the
            // executable.
            foreach (string file in Directory.GetFiles(build).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("Dalreza.exe")))
            {
                File.Copy(file, Path.Combine(App, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(build, "AutoUpgrade.exe"), Path.Combine(App, "upgrade", "AutoUpgrade.exe"));
            File.WriteAllText(Path.Combine(App, "config", "config.ini"), "auto_hide_to_tray=false\nprefix=" + Prefix + "\n");
        }

        public Process Start(string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo("mono", arguments) { WorkingDirectory = App, UseShellExecute = false });
            processes.Add(process);
            return process;
        }

        /// <summary>
        /// The ids of the programs that the upgrade stand-in started.
        /// </summary>
        public int[] Restarted()
        {
            string log = Path.Combine(App, "upgrade", "AutoUpgrade.log");
            // Each "started <pid>" line that the upgrade program appends yields one id; with no
            // log yet the result is empty.
            return File.Exists(log) ? Regex.Matches(File.ReadAllText(log), @"started (\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray() : new int[0];
        }

        public bool Answers()
        {
            try
            {
                // Any reply containing "ok":true counts as running; a refused connection or an
                // HTTP error status raises WebException and gives false.
                return Post("demo/abc", "").Contains("\"ok\":true");
            }
            catch (WebException)
            {
                return false;
            }
        }

        public string Post(string path, string form)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(Prefix + path, form);
            }
        }

        public void Dispose()
        {
            // Restarted programs are not in processes because the upgrade program launched them,
            // so they are looked up by id; one that has already exited makes GetProcessById throw,
            // and that is ignored.
            foreach (int id in Restarted())
            {
                try { Process.GetProcessById(id).Kill(); } catch (Exception) { }
            }
            // HasExited is checked first because Kill on a process that has exited throws.
            foreach (Process process in processes.Where(p => !p.HasExited))
            {
                process.Kill();
            }
        }
    }
}
