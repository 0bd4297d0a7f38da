/*
 * Dialog for the settings held in ProjectConfig: on load each control is filled from the current
 * property values, and they are written back only when OK is pressed, while Cancel closes without
 * writing anything.
 */
using System;
using System.Windows.Forms;
using BrireNor.Config;

namespace Dalreza.Config
{
    /// <summary>
    /// 系统配置：确定时通过 ProjectConfig 的属性写入设置
    /// </summary>
    public partial class FormConfig : Form
    {
        public FormConfig()
        {
            InitializeComponent();
        }

        private void FormConfig_Load(object sender, EventArgs e)
        {
            chkAutoHideToTray.Checked = ProjectConfig.AUTO_HIDE_TO_TRAY;
            chkDebug.Checked = ProjectConfig.DEBUG;
            txtBradeNexSV.Text = ProjectConfig.BradeNexSV;
            txtBradeNexUI.Text = ProjectConfig.BradeNexUI;
            txtUrlPreviewPW.Text = ProjectConfig.URL_PREVIEW_PW;
            txtUrlClientUpgrade.Text = ProjectConfig.URL_CLIENT_UPGRADE;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            ProjectConfig.AUTO_HIDE_TO_TRAY = chkAutoHideToTray.Checked;
            ProjectConfig.DEBUG = chkDebug.Checked;
            // Text values are trimmed before they are stored, so spaces typed at either end of a
            // box are not saved.
            ProjectConfig.BradeNexSV = txtBradeNexSV.Text.Trim();
            ProjectConfig.BradeNexUI = txtBradeNexUI.Text.Trim();
            ProjectConfig.URL_PREVIEW_PW = txtUrlPreviewPW.Text.Trim();
            ProjectConfig.URL_CLIENT_UPGRADE = txtUrlClientUpgrade.Text.Trim();
            // Setting DialogResult to OK lets a caller that used ShowDialog tell a confirmed save
            // from Cancel, since Close on a modal form otherwise returns Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
