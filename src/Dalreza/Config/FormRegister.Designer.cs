namespace Dalreza.Config
{
    partial class FormRegister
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
            this.lblDeviceDigest = new System.Windows.Forms.Label();
            this.txtDeviceDigest = new System.Windows.Forms.TextBox();
            this.lblRegisterCode = new System.Windows.Forms.Label();
            this.txtRegisterCode = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDeviceDigest
            // 
            this.lblDeviceDigest.Location = new System.Drawing.Point(12, 15);
            this.lblDeviceDigest.Name = "lblDeviceDigest";
            this.lblDeviceDigest.Size = new System.Drawing.Size(80, 23);
            this.lblDeviceDigest.Text = "本机标识";
            // 
            // txtDeviceDigest
            // 
            this.txtDeviceDigest.Location = new System.Drawing.Point(98, 12);
            this.txtDeviceDigest.Name = "txtDeviceDigest";
            this.txtDeviceDigest.ReadOnly = true;
            this.txtDeviceDigest.Size = new System.Drawing.Size(320, 23);
            this.txtDeviceDigest.TabIndex = 0;
            // 
            // lblRegisterCode
            // 
            this.lblRegisterCode.Location = new System.Drawing.Point(12, 48);
            this.lblRegisterCode.Name = "lblRegisterCode";
            this.lblRegisterCode.Size = new System.Drawing.Size(80, 23);
            this.lblRegisterCode.Text = "注册码";
            // 
            // txtRegisterCode
            // 
            this.txtRegisterCode.Location = new System.Drawing.Point(98, 45);
            this.txtRegisterCode.Name = "txtRegisterCode";
            this.txtRegisterCode.Size = new System.Drawing.Size(320, 23);
            this.txtRegisterCode.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(338, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "注册";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // FormRegister
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(432, 120);
            this.Controls.Add(this.lblDeviceDigest);
            this.Controls.Add(this.txtDeviceDigest);
            this.Controls.Add(this.lblRegisterCode);
            this.Controls.Add(this.txtRegisterCode);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRegister";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "注册";
            this.Load += new System.EventHandler(this.FormRegister_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblDeviceDigest;
        private System.Windows.Forms.TextBox txtDeviceDigest;
        private System.Windows.Forms.Label lblRegisterCode;
        private System.Windows.Forms.TextBox txtRegisterCode;
        private System.Windows.Forms.Button btnOK;
    }
}
