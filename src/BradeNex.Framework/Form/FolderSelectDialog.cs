/*
 * Lets the user pick a folder with a file-open dialog. Name validation and file-existence checks
 * are turned off, and a placeholder file name is pre-filled so the user can step into a folder and
 * confirm.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BradeNex.Framework.Form
{
    /// <summary>
    /// 选择文件夹的对话框：打开文件对话框，进入目标文件夹后确定（也可直接输入文件夹路径）
    /// </summary>
    public class FolderSelectDialog
    {
        private const string FOLDER_SELECTION = "选择此文件夹";

        public string Title { get; set; }

        /// <summary>
        /// 选中的文件夹
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 选中文件夹时为 true
        /// </summary>
        public bool ShowDialog()
        {
            // 在主窗体的界面线程上显示：打印线程不是 STA 线程
            System.Windows.Forms.Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            // Calls from a non-UI thread re-run ShowDialog on the first open form's thread and
            // return its result.
            if (main != null && main.InvokeRequired) return (bool)main.Invoke(new Func<bool>(ShowDialog));

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Title;
                dialog.CheckFileExists = false;
                dialog.CheckPathExists = true;
                dialog.ValidateNames = false;
                dialog.FileName = FOLDER_SELECTION;
                // The previous selection becomes the starting folder.
                if (!string.IsNullOrEmpty(FileName)) dialog.InitialDirectory = FileName;
                if (dialog.ShowDialog() != DialogResult.OK) return false;
                // A typed folder path that exists is taken as is. Otherwise the placeholder name
                // is stripped, leaving its parent folder.
                FileName = Directory.Exists(dialog.FileName) ? dialog.FileName : Path.GetDirectoryName(dialog.FileName);
                return true;
            }
        }
    }
}
