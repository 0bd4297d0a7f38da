/*
 * Gives two paths taken from the running application: the auto-upgrade executable under its
 * startup folder, and the file name of the running executable.
 */
using System.IO;
using System.Windows.Forms;

namespace BradeNex.Framework.Util
{
    public static class UtilEnv
    {
        /// <summary>
        /// 自动升级程序，程序目录下的 upgrade\AutoUpgrade.exe（与 upgrade\local.ini 同目录）
        /// </summary>
        public static string AutoUpgradeExeFile
        {
            get { return UtilFile.Combine(Application.StartupPath, "upgrade\\AutoUpgrade.exe"); }
        }

        /// <summary>
        /// 当前运行的 exe 文件名
        /// </summary>
        public static string ApplicationExeName
        {
            // For example "C:\app\Demo.exe" gives "Demo.exe".
            get { return Path.GetFileName(Application.ExecutablePath); }
        }
    }
}
