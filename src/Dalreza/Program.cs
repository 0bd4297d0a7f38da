/*
 * Starts the desktop application. It allows one running process per name, then handles the
 * optional "start" argument and the auto-upgrade launcher. On a change of the configured script
 * version it clears WebView2 caches, and finally runs a chosen form. Main can return early at
 * three points: another instance is running, the upgrader was launched, or the arguments were
 * wrong.
 */
using Dalreza.BarTender;
using BradeNex.Framework.Util;
using BrireNor.Config;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Windows.Forms;

namespace Dalreza
{

	internal static class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			string name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
			// The list includes this process, so more than one entry means another copy is
			// running; Main then shows a notice and returns without starting any UI.
			Process[] processesByName = System.Diagnostics.Process.GetProcessesByName(name);
			if (processesByName.Length > 1)
			{
				if (UtilString.Equals(name, "PrintWorker"))
				{
					UtilMessage.ShowMessage("程序已运行，位于Windows桌面右下角任务栏的系统托盘区。");
				}
				else
				{
					UtilMessage.ShowError("程序已启动，不能启动多实例。");
				}
			}
			else
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
				{
				}

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				// "start" as the only argument sets the development flag and bypasses the upgrader
				// launch below.
				if (args.Length == 1 && args[0].Equals("start"))
				{
					//非对接启动模式
					ProjectConfig.IS_DEV_ENV = true;
				}

				if (!ProjectConfig.IS_DEV_ENV)
				{
					Console.WriteLine(ProjectConfig.URL_CLIENT_UPGRADE);
				}


				//启动自动升级程序
				try
				{
					// With no arguments, an existing upgrader is started with this exe's name and
					// Main returns; if it is absent, startup continues. Any other arguments,
					// including "start" with extras, show an error and return.
					if (args.Length == 0)
					{
						if (File.Exists(UtilEnv.AutoUpgradeExeFile))
						{
							System.Diagnostics.Process.Start(UtilEnv.AutoUpgradeExeFile, UtilEnv.ApplicationExeName);
							return;
						}
					}
					else if (args.Length == 1 && args[0].Equals("start"))
					{
						//do nothing
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("调用参数 " + args[0] + " 错误。");
						return;
					}
				}
				catch (Exception ex)
				{
					// Failures in the upgrade step are reported, then startup carries on.
					System.Windows.Forms.MessageBox.Show("自动升级过程遇到未知错误: " + ex.Message);
				}
                finally
                {
    
                }


                //版本升级了需要清除缓存
                var js_version = ProjectConfig.GetIniValue("js_version", "", false);
				// When the stored js_version differs, the WebView2 cache folders are deleted
				// (children before parent) and the new version is written, so cleanup runs once
				// per version change; deletion errors are not caught here.
				if (!UtilString.Equals(js_version, ProjectConfig.PW_JS_VERSION))
				{
					var versionDirs = new string[]
					{
					"Dalreza.exe.WebView2\\EBWebView\\Default\\Cache",
					"Dalreza.exe.WebView2\\EBWebView\\Default\\Code Cache",
					"Dalreza.exe.WebView2\\EBWebView"
					};
					for (int i = 0; i < versionDirs.Length; i++)
					{
						var full_path = UtilFile.Combine(ProjectConfig.AppPath, versionDirs[i]);
						if (Directory.Exists(full_path))
						{
							Directory.Delete(full_path, true);
						}
					}

					//写入
					ProjectConfig.SetIniValue("js_version", ProjectConfig.PW_JS_VERSION);
				}

				//参数判断
				var c_form = "";
				// c_form picks the form to run; as set to an empty string it matches no name, so
				// the workstation branch runs.
				if (c_form.Equals("Dalreza"))
				{
					//旧版本跳转
					UtilMessage.ShowWarning("当前版本即将下线，不再提供支持。\n\n请至系统主页下载并安装新版本，谢谢！\n\nwww.labelhub.example");
					Application.Run(new FormMain());
				}
				else if (c_form.Equals("FormBarTenderPreview"))
				{
					try
					{
						Dalreza.BarTender.FormBarTenderPreview form = new Dalreza.BarTender.FormBarTenderPreview();
						form.ShowDialog();
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.ToString());
					}
				}
				else if (c_form.Equals("FormBarcode2D"))
				{
					Application.Run(new Dalreza.Test.FormBarcode2D());
				}
				else if (c_form.Equals("PrintTest1"))
				{
					Application.Run(new Dalreza.Test.PrintTest1());

				}
				else if (c_form.Equals("ABC"))
				{
					Application.Run(new Dalreza.Test.FormABC());
				}
				else if (c_form.Equals("FormHttpClient"))
				{
					Application.Run(new Dalreza.Test.FormHttpClient());
				}
				else if (c_form.Equals("BradenexBarcode"))
				{
					Application.Run(new Dalreza.Test.FormBradenexBarcode());
				}
				else
				{
					//起动work station
					ProjectConfig.FormPW = new PrintWorker.FormPrintWorkstation();
					Application.Run(ProjectConfig.FormPW);
				}
			}
		}
	}
}
