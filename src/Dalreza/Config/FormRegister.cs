/*
 * Registration dialog. On load it shows the machine digest from License and the register_code
 * stored in the ini. The button saves the trimmed code, then asks License whether that code is
 * valid.
 */
using System;
using System.Windows.Forms;
using BradeNex.Framework.Util;
using BrireNor.Config;

namespace Dalreza.Config
{
    /// <summary>
    /// 注册：显示本机标识，保存注册码并提示是否有效
    /// </summary>
    public partial class FormRegister : Form
    {
        public FormRegister()
        {
            InitializeComponent();
        }

        private void FormRegister_Load(object sender, EventArgs e)
        {
            txtDeviceDigest.Text = License.DEVICE_DIGEST;
            txtRegisterCode.Text = ProjectConfig.GetIniValue("register_code", "");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The code is saved before the check because License reads register_code from the ini
            // on each access. An invalid code therefore stays stored, and the form stays open.
            ProjectConfig.SetIniValue("register_code", txtRegisterCode.Text.Trim());
            if (License.IS_VALID)
            {
                UtilMessage.ShowMessage("注册成功，授权剩余 " + License.EXP_DAYS + " 天。");
                Close();
            }
            else
            {
                UtilMessage.ShowError("注册码无效，请检查。");
            }
        }
    }
}
