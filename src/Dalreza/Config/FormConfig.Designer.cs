namespace Dalreza.Config
{
    partial class FormConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chkAutoHideToTray = new System.Windows.Forms.CheckBox();
            this.chkDebug = new System.Windows.Forms.CheckBox();
            this.txtBradeNexSV = new System.Windows.Forms.TextBox();
            this.lblBradeNexSV = new System.Windows.Forms.Label();
            this.txtBradeNexUI = new System.Windows.Forms.TextBox();
            this.lblBradeNexUI = new System.Windows.Forms.Label();
            this.txtUrlPreviewPW = new System.Windows.Forms.TextBox();
            this.lblUrlPreviewPW = new System.Windows.Forms.Label();
            this.txtUrlClientUpgrade = new System.Windows.Forms.TextBox();
            this.lblUrlClientUpgrade = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkAutoHideToTray
            // 
            this.chkAutoHideToTray.Location = new System.Drawing.Point(12, 12);
            this.chkAutoHideToTray.Name = "chkAutoHideToTray";
            this.chkAutoHideToTray.Size = new System.Drawing.Size(300, 23);
            this.chkAutoHideToTray.TabIndex = 0;
            this.chkAutoHideToTray.Text = "启动时隐藏到任务栏";
            // 
            // chkDebug
            // 
            this.chkDebug.Location = new System.Drawing.Point(12, 44);
            this.chkDebug.Name = "chkDebug";
            this.chkDebug.Size = new System.Drawing.Size(300, 23);
            this.chkDebug.TabIndex = 1;
            this.chkDebug.Text = "调试模式（仅本次运行）";
            // 
            // lblBradeNexSV
            // 
            this.lblBradeNexSV.Location = new System.Drawing.Point(12, 79);
            this.lblBradeNexSV.Name = "lblBradeNexSV";
            this.lblBradeNexSV.Size = new System.Drawing.Size(110, 23);
            this.lblBradeNexSV.Text = "BradeNexSV";
            // 
            // txtBradeNexSV
            // 
            this.txtBradeNexSV.Location = new System.Drawing.Point(128, 76);
            this.txtBradeNexSV.Name = "txtBradeNexSV";
            this.txtBradeNexSV.Size = new System.Drawing.Size(420, 23);
            this.txtBradeNexSV.TabIndex = 2;
            // 
            // lblBradeNexUI
            // 
            this.lblBradeNexUI.Location = new System.Drawing.Point(12, 111);
            this.lblBradeNexUI.Name = "lblBradeNexUI";
            this.lblBradeNexUI.Size = new System.Drawing.Size(110, 23);
            this.lblBradeNexUI.Text = "BradeNexUI";
            // 
            // txtBradeNexUI
            // 
            this.txtBradeNexUI.Location = new System.Drawing.Point(128, 108);
            this.txtBradeNexUI.Name = "txtBradeNexUI";
            this.txtBradeNexUI.Size = new System.Drawing.Size(420, 23);
            this.txtBradeNexUI.TabIndex = 3;
            // 
            // lblUrlPreviewPW
            // 
            this.lblUrlPreviewPW.Location = new System.Drawing.Point(12, 143);
            this.lblUrlPreviewPW.Name = "lblUrlPreviewPW";
            this.lblUrlPreviewPW.Size = new System.Drawing.Size(110, 23);
            this.lblUrlPreviewPW.Text = "标签预览页面";
            // 
            // txtUrlPreviewPW
            // 
            this.txtUrlPreviewPW.Location = new System.Drawing.Point(128, 140);
            this.txtUrlPreviewPW.Name = "txtUrlPreviewPW";
            this.txtUrlPreviewPW.Size = new System.Drawing.Size(420, 23);
            this.txtUrlPreviewPW.TabIndex = 4;
            // 
            // lblUrlClientUpgrade
            // 
            this.lblUrlClientUpgrade.Location = new System.Drawing.Point(12, 175);
            this.lblUrlClientUpgrade.Name = "lblUrlClientUpgrade";
            this.lblUrlClientUpgrade.Size = new System.Drawing.Size(110, 23);
            this.lblUrlClientUpgrade.Text = "升级地址";
            // 
            // txtUrlClientUpgrade
            // 
            this.txtUrlClientUpgrade.Location = new System.Drawing.Point(128, 172);
            this.txtUrlClientUpgrade.Name = "txtUrlClientUpgrade";
            this.txtUrlClientUpgrade.Size = new System.Drawing.Size(420, 23);
            this.txtUrlClientUpgrade.TabIndex = 5;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(388, 204);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 28);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(472, 204);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 28);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FormConfig
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(560, 244);
            this.Controls.Add(this.chkAutoHideToTray);
            this.Controls.Add(this.chkDebug);
            this.Controls.Add(this.lblBradeNexSV);
            this.Controls.Add(this.txtBradeNexSV);
            this.Controls.Add(this.lblBradeNexUI);
            this.Controls.Add(this.txtBradeNexUI);
            this.Controls.Add(this.lblUrlPreviewPW);
            this.Controls.Add(this.txtUrlPreviewPW);
            this.Controls.Add(this.lblUrlClientUpgrade);
            this.Controls.Add(this.txtUrlClientUpgrade);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "系统配置";
            this.Load += new System.EventHandler(this.FormConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkAutoHideToTray;
        private System.Windows.Forms.CheckBox chkDebug;
        private System.Windows.Forms.Label lblBradeNexSV;
        private System.Windows.Forms.TextBox txtBradeNexSV;
        private System.Windows.Forms.Label lblBradeNexUI;
        private System.Windows.Forms.TextBox txtBradeNexUI;
        private System.Windows.Forms.Label lblUrlPreviewPW;
        private System.Windows.Forms.TextBox txtUrlPreviewPW;
        private System.Windows.Forms.Label lblUrlClientUpgrade;
        private System.Windows.Forms.TextBox txtUrlClientUpgrade;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
