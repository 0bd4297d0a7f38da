// Stand-in for the upgrade program upgrade\AutoUpgrade.exe that the workstation hands control to
// (UtilEnv.AutoUpgradeExeFile). It fetches no upgrade: it waits until the program that started it
// has exited, then starts that program again with "start", and notes each run in
// upgrade\AutoUpgrade.log.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace AutoUpgrade
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string upgradeDir = AppDomain.CurrentDomain.BaseDirectory;
            string log = Path.Combine(upgradeDir, "AutoUpgrade.log");
            if (args.Length != 1)
            {
                File.AppendAllText(log, DateTime.Now.ToString("s") + " usage: AutoUpgrade.exe <program exe name>" + Environment.NewLine);
                return 1;
            }

            string exe = Path.GetFullPath(Path.Combine(upgradeDir, "..", args[0]));
            string name = Path.GetFileNameWithoutExtension(exe);
            File.AppendAllText(log, DateTime.Now.ToString("s") + " restarting " + exe + Environment.NewLine);

            // The program allows one copy only, so the old one must be gone first.
            for (int i = 0; i < 300 && IsRunning(name, exe); i++)
            {
                Thread.Sleep(100);
            }
            Process started = Process.Start(exe, "start");
            File.AppendAllText(log, DateTime.Now.ToString("s") + " started " + started.Id + Environment.NewLine);
            return 0;
        }

        /// <summary>
        /// Under Mono every other program is named mono-sgen, so its command line is read instead.
        /// </summary>
        private static bool IsRunning(string name, string exe)
        {
            if (Process.GetProcessesByName(name).Length > 0) return true;
            if (!Directory.Exists("/proc")) return false;
            string self = Process.GetCurrentProcess().Id.ToString();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                string pid = Path.GetFileName(dir);
                if (pid == self || !int.TryParse(pid, out _)) continue;
                try
                {
                    string[] argv = File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0');
                    if (Array.Exists(argv, a => a.Length > 0 && Path.GetFullPath(a) == exe)) return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
    }
}
