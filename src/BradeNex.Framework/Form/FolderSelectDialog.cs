using System.Windows.Forms;

namespace BradeNex.Framework.Form
{
    /// <summary>
    /// 选择文件夹的对话框
    /// </summary>
    public class FolderSelectDialog
    {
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
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = FileName ?? "";
                if (dialog.ShowDialog() != DialogResult.OK) return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
