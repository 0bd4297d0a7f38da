/*
 * Runs the program as separate processes through ChildProgram and checks it from outside: a plain
 * start that comes back up through the upgrade program, a restart after an upgrade is posted to
 * its HTTP server, windows that stay hidden when the config asks for tray hiding, and a label
 * printed to the PDF printer. Each test disposes its ChildProgram at the end of its using block.
 * The window checks read the X display through xwininfo.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Dalreza.Tests
{
    public class ChildProgramTests
    {
        [Fact]
        public void PlainStartAndNewVersionComeBackUpThroughTheUpgradeProgram()
        {
            using (ChildProgram program = new ChildProgram())
            {
                // The process started without the start argument is expected to exit within 30
                // seconds and to leave exactly one restarted process that answers HTTP.
                Assert.True(program.Start("Dalreza.exe").WaitForExit(30000));
                Workstation.WaitFor(() => program.Restarted().Length == 1 && program.Answers(), "the program started by the upgrade program");

                // The version and the empty URLs go as one form body. The answer must report an
                // upgrade, and a second restarted process must follow.
                string answer = program.Post("Common/SetUpgrade", "version=9.9.9&urlUpgradePath=&BradeNexSV=&BradeNexUI=&jsVer=&urlPreviewPW=");
                Assert.Contains("\"upgrade\":true", answer);
                Workstation.WaitFor(() => program.Restarted().Length == 2, "the second start");
                int first = program.Restarted()[0];
                // GetProcessById throws ArgumentException once no process has that id, which
                // counts as exited too.
                Workstation.WaitFor(() => { try { return Process.GetProcessById(first).HasExited; } catch (ArgumentException) { return true; } }, "the old program to exit");
                Workstation.WaitFor(program.Answers, "the program to come back up");
            }
        }

        [Fact]
        public void AutoHideToTrayKeepsTheWindowHidden()
        {
            using (ChildProgram program = new ChildProgram())
            {
                // Written before the start, so the program reads tray hiding from its first run,
                // with its own prefix.
                File.WriteAllText(Path.Combine(program.App, "config", "config.ini"), "auto_hide_to_tray=true\nprefix=" + program.Prefix + "\n");
                // Windows already open are taken out below, so only the program's own windows are
                // checked.
                string[] others = Windows();
                program.Start("Dalreza.exe start");
                Workstation.WaitFor(program.Answers, "the program");
                // Answering HTTP can come before the windows are hidden, so the check waits two
                // more seconds.
                Thread.Sleep(2000);
                string[] mine = Windows().Except(others).ToArray();
                Assert.NotEmpty(mine);
                foreach (string window in mine)
                {
                    Assert.Contains("IsUnMapped", Run("xwininfo", "-id " + window));
                }
            }
        }

        /// <summary>
        /// The ids of the workstation's windows on the display.
        /// </summary>
        private static string[] Windows()
        {
            // Takes the hex id that xwininfo prints before each window name that starts with the
            // quoted text.
            return Regex.Matches(Run("xwininfo", "-root -tree"), @"(0x[0-9a-f]+) ""Alpsw").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        private static string Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                return process.StandardOutput.ReadToEnd();
            }
        }

        [Fact]
        public void PrintDLabelPrintsTheLabelToThePdfPrinter()
        {
            using (ChildProgram program = new ChildProgram())
            {
                program.Start("Dalreza.exe start");
                Workstation.WaitFor(program.Answers, "the program");
                // PdfText only takes PDFs written after this moment.
                DateTime start = DateTime.Now;
                string label = WorkstationTests.Label();
                // The code field is itself a JSON string holding value and text, escaped once more
                // inside the array.
                string data = "[{\"name\":\"Hello PDF\",\"code\":\"{\\\"value\\\":\\\"PDF-123\\\",\\\"text\\\":\\\"PDF-123\\\"}\"}]";
                string answer = program.Post("WebPrint/PrintDLabel", "printerName=PDF&labelCode=DEMO&labelString=" + WebUtility.UrlEncode(label) + "&dataString=" + WebUtility.UrlEncode(data));
                Assert.Contains("\"ok\":true", answer);
                string text = WorkstationTests.PdfText(start);
                Assert.Contains("Hello PDF", text);
                Assert.Contains("PDF-123", text);
            }
        }
    }
}
