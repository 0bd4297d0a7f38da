/*
 * Holds process-wide settings as static members. Most values come from config\config.ini through
 * GetIniValue, which opens that file on first use and writes any key it does not find back with
 * its default, so the file fills itself in as properties are read. Upgrade settings come from
 * upgrade\local.ini, and dedicated printers come from a JSON array in config\printer.ini. Getters
 * cache what they read in static fields, and setters write changes back to the same files.
 * ApplicationExit ends the process and can launch the upgrade program first.
 */
using Dalreza.PrintWorker;
using BradeNex.Framework.Config;
using BradeNex.Framework.Entity;
using BradeNex.Framework.Util;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;

namespace BrireNor.Config
{
    static class ProjectConfig
    {
        /// <summary>
        /// 客户端打印工作站界面窗体
        /// </summary>
        public static FormPrintWorkstation FormPW;

        /// <summary>
        /// 客户端版本号
        /// </summary>
        public static string Version
        {
            get { return Application.ProductVersion; }
        }

        private static string _debug;
        /// <summary>
        /// 是否调试模块，可以在config.ini中设置，1 或 true 是调试模式，0 或 false 是发行版本
        /// </summary>
        public static bool DEBUG
        {
            get
            {
                // The raw ini text is cached. Only the exact strings "true" and "1" turn debug on,
                // compared case-sensitively, so "True" leaves it off.
                if (_debug == null)
                {
                    _debug = GetIniValue("debug", "false");
                }
                return _debug.Equals("true") || _debug.Equals("1");
            }

            // The setter changes only the cached value for this run; it does not write config.ini.
            set
            {
                _debug = value ? "true" : "false";
            }
        }

        /// <summary>
        /// 程序启动时是否自动隐藏到任务栏
        /// </summary>
        private static string _auto_hide_to_tray = "";
        /// <summary>
        ///  true 隐藏到任务栏，false 不隐藏到任务栏
        /// </summary>
        public static bool AUTO_HIDE_TO_TRAY
        {
            get
            {
                // An empty string marks not-yet-read. The ini value is normalised once: true, T or
                // 1, as UtilString.Equals compares them, become "true" and anything else becomes
                // "false". The key defaults to true when absent.
                if (_auto_hide_to_tray.Equals(""))
                {
                    _auto_hide_to_tray = GetIniValue("auto_hide_to_tray", "true");
                    if (UtilString.Equals(_auto_hide_to_tray, "true") || UtilString.Equals(_auto_hide_to_tray, "T")
                        || UtilString.Equals(_auto_hide_to_tray, "1"))
                    {
                        _auto_hide_to_tray = "true";
                    }
                    else
                    {
                        _auto_hide_to_tray = "false";
                    }
                }
                return _auto_hide_to_tray.Equals("true");
            }

            // Persists through SetIniValue, which needs INI_CONFIG to exist already; that holds
            // once any GetIniValue call has run.
            set
            {
                _auto_hide_to_tray = value ? "true" : "false";
                SetIniValue("auto_hide_to_tray", _auto_hide_to_tray);
            }
        }



        //判断用户电脑WebView2是否已安装,如未安装则提示用户需要安装WebView2
        private static string _webView2Installed = "";
        ///<summary>
        /// WebView2 是否已安装，换言之，就是客户端是否可以正常打开 loginui.html ，如果不能正常打开，需要提示用户安装 WebView2 Runtime
        /// </summary>
        public static bool WebView2Installed()
        {
            try
            {
                // Queries the runtime version once. An empty version string or any exception is
                // recorded as not installed, and later calls reuse the recorded answer.
                if (_webView2Installed.Equals(""))
                {
                    //增加现场的WebView2判断，如果未安装，则记录错误信息。
                    string browserVersion = CoreWebView2Environment.GetAvailableBrowserVersionString();
                    Log.Info("WebView2Environment.BrowserVersion = " + browserVersion);

                    if (UtilString.IsEmpty(browserVersion))
                    {
                        _webView2Installed = "false";
                    }
                    else
                    {
                        _webView2Installed = "true";
                    }
                }
            }
            catch (Exception e)
            {
                _webView2Installed = "false";
                Log.Error(e);
            }

            //webView2Installed.Equals("true")表示已经安装
            if (UtilString.Equals(_webView2Installed, "true"))
            {
                return true;
            }
            else
            {
                // Logged on every call that returns false, not only the first.
                Log.Error("缺少WebView2 Runtime，请安装。");
                return false;
            }
        }


        public static bool IS_DEV_ENV { get; set; }

        

        /// <summary>
        /// 退出工作站打印客户端
        /// </summary>
        /// <param name="objRestart">传入true则重启；传入其他则只是关闭客户端</param>
        public static void ApplicationExit(object objRestart)
        {
            // Only a boxed bool true requests a restart; null, false or any other object, such as
            // the string "true", just closes the program.
            bool blRestart = objRestart != null && objRestart.Equals(true);

            if (blRestart)
            {
                Log.Info("客户端即将重启以完成升级，请稍后...");
            }
            else
            {
                Log.Info("退出客户端程序");
            }
            // Both paths pause one second after logging, before starting any process or exiting.
            System.Threading.Thread.Sleep(1000);

            if (blRestart)
            {
                // The upgrade program starts only if its file exists, and it receives the
                // application's exe name as its argument. When that file is missing, the program
                // still exits without restarting.
                if (File.Exists(UtilEnv.AutoUpgradeExeFile))
                {
                    System.Diagnostics.Process.Start(UtilEnv.AutoUpgradeExeFile, UtilEnv.ApplicationExeName);
                }
            }

            // The flag is raised before Exit, so anything that checks FLAG_SYSTEM_CLOSE while
            // forms close already sees it.
            FLAG_SYSTEM_CLOSE = true;
            // Exit runs on the workstation's UI thread: Mono's Application.Exit closes only the
            // calling thread's message loop.
            if (FormPW != null && FormPW.InvokeRequired) FormPW.Invoke(new Action(Application.Exit));
            else Application.Exit();
        }

        #region config.ini
        public static bool FLAG_SYSTEM_CLOSE = false;

        private static string _BradeNexSV;
        public static string BradeNexSV
        {
            get
            {
                // Null or empty triggers a reload. A key stored empty in config.ini is therefore
                // read again on each get and returns the empty string, because GetIniValue applies
                // the default here only to missing keys.
                if (_BradeNexSV == null || _BradeNexSV.Equals(""))
                {
                    _BradeNexSV = GetIniValue("BradeNexSV", "http://print-cloud.example/BradeNexSV");
                }
                return _BradeNexSV;
            }
            set
            {
                // Comparing through the getter first makes sure INI_CONFIG exists, since the
                // getter loads through GetIniValue; the value is written and saved only when it
                // actually changes.
                if (BradeNexSV != value)
                {
                    _BradeNexSV = value;
                    INI_CONFIG.setValue("BradeNexSV", value);
                    INI_CONFIG.Save();
                }
            }
        }

        private static string _BradeNexUI;
        public static string BradeNexUI
        {
            get
            {
                if (_BradeNexUI == null || _BradeNexUI.Equals(""))
                {
                    _BradeNexUI = GetIniValue("BradeNexUI", "http://print-cloud.example/BradeNexUI");
                }
                return _BradeNexUI;
            }
            set
            {
                if (BradeNexUI != value)
                {
                    _BradeNexUI = value;
                    INI_CONFIG.setValue("BradeNexUI", value);
                    INI_CONFIG.Save();
                }
            }
        }

        private static string ui_js_ver;
        public static string UI_JS_VER
        {
            get
            {
                if (ui_js_ver == null || ui_js_ver.Equals(""))
                {
                    // No default is given, so a missing key is written to config.ini with an empty
                    // value, and the getter keeps re-reading it until a non-empty value is set.
                    ui_js_ver = GetIniValue("ui_js_ver");
                }
                return ui_js_ver;
            }
            set
            {
                if (UI_JS_VER != value)
                {
                    ui_js_ver = value;
                    SetIniValue("ui_js_ver", value);
                    INI_CONFIG.Save();
                }
            }
        }

        private static String url_preview_pw;
        /// <summary>
        /// 部组件临时预览文件的URL，在设计器的 component 界面中打开。
        /// </summary>
        public static string URL_PREVIEW_PW
        {
            get
            {
                if (url_preview_pw == null || url_preview_pw.Equals(""))
                {
                    url_preview_pw = GetIniValue("url_preview_pw", "http://print-cloud.example/BradeNexUI/framework/control/DLabel/form/preview_pw.html");
                }
                return url_preview_pw;
            }
            set
            {
                if (URL_PREVIEW_PW != value)
                {
                    url_preview_pw = value;
                    SetIniValue("url_preview_pw", value);
                    INI_CONFIG.Save();
                }
            }
        }

        public static string PW_JS_VERSION = "2021-03-30";

        private static IniFile INI_CONFIG;
        public static string GetIniValue(string itemKey, string defaultValue = "", bool notNullOrEmpty = false)
        {
            // Opens config\config.ini under the startup folder on first use; the setters that call
            // INI_CONFIG directly, and SetIniValue, rely on this having happened.
            if (INI_CONFIG == null)
            {
                INI_CONFIG = new IniFile(ProjectConfig.AppPath + "\\config\\config.ini");
            }
            if (INI_CONFIG.ExistKey(itemKey))
            {
                string retString = INI_CONFIG.getValue(itemKey);
                // An existing but empty value is returned as empty unless notNullOrEmpty is true,
                // in which case defaultValue replaces it; the file itself is not changed.
                if (UtilString.Equals(retString, ""))
                {
                    if (notNullOrEmpty)
                    {
                        retString = defaultValue;
                    }
                }
                return retString;
            }
            else
            {
                // A missing key is added with defaultValue and the file is saved at once, so the
                // next read finds it; reading prefix for the first time, for example, stores the
                // default prefix address.
                IniResItem iniResItem = new IniResItem();
                iniResItem.key = itemKey;
                iniResItem.value = defaultValue;
                INI_CONFIG.addInIResItem(iniResItem);
                INI_CONFIG.Save();
                return defaultValue;
            }
        }

        /// <summary>
        /// Writes and saves one key and reports errors in a message box instead of throwing. It
        /// returns true in every case, including when nothing was written.
        /// </summary>
        public static bool SetIniValue(string itemKey, string itemValue)
        {
            try
            {
                if (INI_CONFIG != null)
                {
                    INI_CONFIG.setValue(itemKey, itemValue);
                    INI_CONFIG.Save();
                }
                else
                {
                    UtilMessage.ShowError("IniFile 尚未实例化，调用时机不正确，请检查。");
                }
            }
            catch (Exception e)
            {
                UtilMessage.ShowError(e);
            }
            return true;
        }
        #endregion

        #region 自动升级

        /// <summary>
        /// 自动升级 local.ini
        /// </summary>
        private static IniFile _ini_local;
        public static IniFile INI_LOCAL
        {
            get
            {
                if (_ini_local == null)
                {
                    string LOCAL_INI_FILE = UtilFile.Combine(AppPath, "\\upgrade\\local.ini");
                    _ini_local = new IniFile(LOCAL_INI_FILE, 1);
                }
                return _ini_local;
            }
        }

        private static string _URL_CLIENT_UPGRADE;
        public static string URL_CLIENT_UPGRADE
        {

            get
            {
                // Read from upgrade\local.ini rather than config.ini; the setter saves back to
                // that file only when the value changes.
                if (_URL_CLIENT_UPGRADE == null || _URL_CLIENT_UPGRADE.Equals(""))
                {
                    _URL_CLIENT_UPGRADE = INI_LOCAL.getValue("url_upgrade_path", "http://print-cloud.example/PrintWorkerUpgrade");
                }
                return _URL_CLIENT_UPGRADE;
            }
            set
            {
                if (URL_CLIENT_UPGRADE != value)
                {
                    _URL_CLIENT_UPGRADE = value;
                    INI_LOCAL.setValue("url_upgrade_path", value);
                    INI_LOCAL.Save();
                }
            }
        }
        #endregion

        #region 监听端口
        private static String _prefix;
        public static String Prefix
        {
            get
            {
                if (_prefix == null)
                {
                    // Unlike the other settings, an empty stored prefix is replaced by the default
                    // on every get, so the returned address is the default whenever config.ini
                    // holds an empty value.
                    _prefix = GetIniValue("prefix", "http://127.0.0.1:4195/");
                }
                if (_prefix.Equals(""))
                {
                    _prefix = "http://127.0.0.1:4195/";
                }
                return _prefix;
            }
        }
        #endregion

        #region DB File
        /// <summary>
        /// fileName含目录
        /// </summary>
        public static String DB_PrintWorker
        {
            get
            {
                return UtilFile.Combine(AppPath, "data\\PrintWorker.db");
            }
        }
        #endregion

        #region work path
        /// <summary>
        /// 打印客户端目录
        /// </summary>
        public static string AppPath
        {
            get
            {
                return Application.StartupPath;
            }
        }

        /// <summary>
        /// 2019-10-17 用于写打印映射文件的文件夹
        /// </summary>
        public static string LabelPath
        {
            get
            {
                return AppPath + "\\data\\label\\";
            }
        }

        /// <summary>
        /// bitmap images
        /// </summary>
        public static string LabelImagePath
        {
            get
            {
                return AppPath + "\\data\\label\\images\\";
            }
        }

        /// <summary>
        /// BarTender工作目录
        /// </summary>
        public static string BarTenderWorkPath
        {
            get
            {
                // Recomputed on every access, and the folder is created whenever it is missing,
                // unlike the label paths, which only build the string.
                string path = AppPath + "\\data\\BarTender\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        #endregion

        #region draft_file
        private static string _draftFilePath;
        //省配图草稿文件
        public static string DRAFT_FILE_PATH
        {
            get
            {
                // Built once, and the folder check runs only on that first get; later gets return
                // the cached path without checking again.
                if (_draftFilePath == null)
                {
                    _draftFilePath = AppPath + "\\data\\draft_file\\";
                    UtilFile.CheckDirectory(_draftFilePath, true);
                }                
                return _draftFilePath;
            }
        }
        #endregion

        #region doysprinter
        private static Dictionary<string, BradenexPrinter> _dosyPrinters;
        public static Dictionary<string, BradenexPrinter> BradenexPrinters
        {
            get
            {
                if (_dosyPrinters == null)
                {
                    // Loaded once. The dictionary is created before reading, so callers get an
                    // empty one when printer.ini is absent. If reading or parsing fails, the error
                    // is logged and the dictionary keeps only the printers added before the
                    // failure.
                    try
                    {
                        _dosyPrinters = new Dictionary<string, BradenexPrinter>();

                        string ini_file = UtilFile.Combine(ProjectConfig.AppPath, "\\config\\printer.ini");

                        if (File.Exists(ini_file))
                        {
                            string iniContent = UtilFile.ReadFile(ini_file);
                            BradenexPrinter[] printers = JsonSerializer.Deserialize<BradenexPrinter[]>(iniContent, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                            foreach (BradenexPrinter printer in printers)
                            {
                                // An entry without a name, or with the name of an earlier one, is
                                // logged and skipped; the printers after it still load.
                                if (UtilString.IsEmpty(printer.Name) || _dosyPrinters.ContainsKey(printer.Name))
                                {
                                    Log.Error("printer.ini 中的打印设备名称为空或重复，已忽略：" + printer.Name);
                                    continue;
                                }
                                _dosyPrinters.Add(printer.Name, printer);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
                return _dosyPrinters;
            }
        }
        #endregion

        /// <summary>
        /// Looks a printer up by exact, case-sensitive name and returns null for an unknown name; a
        /// null name makes ContainsKey throw.
        /// </summary>
        public static BradenexPrinter GetDedicatedPrinter(string printerName)
        {
            if (BradenexPrinters.ContainsKey(printerName))
            {
                return BradenexPrinters[printerName];
            }
            else
                return null;
        }

        /// <summary>
        /// 可设置的 URL_LOGIN
        /// </summary>
        public static string URL_LOGIN
        {
            get
            {
                // Read on every access. A value not starting with http, such as the relative
                // default, is combined with the startup folder, while http and https addresses
                // pass through unchanged.
                String url = GetIniValue("url_login", "..\\..\\html\\page1.html");
                if (!url.StartsWith("http"))
                {
                    url = UtilFile.Combine(ProjectConfig.AppPath, url);
                }
                return url;
            }
        }

        public static string ValdalioPrintToImage = "VALDALIO Image Document Writer";
    }
}
