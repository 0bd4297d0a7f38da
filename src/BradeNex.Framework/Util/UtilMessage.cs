/*
 * Shows modal Windows Forms message boxes with a fixed caption and icon for each kind:
 * information, warning, error, or a yes/no question whose DialogResult goes back to the caller.
 * Each call blocks until the user closes the box.
 */
using System;
using System.Windows.Forms;

namespace BradeNex.Framework.Util
{
    /// <summary>
    /// 消息对话框
    /// </summary>
    public static class UtilMessage
    {
        public static void ShowMessage(string message)
        {
            MessageBox.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowError(Exception e)
        {
            // Only the exception message is shown, not its type or stack trace.
            ShowError(e.Message);
        }

        public static DialogResult ShowConfirm(string message)
        {
            return MessageBox.Show(message, "确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
