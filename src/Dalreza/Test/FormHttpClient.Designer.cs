namespace Dalreza.Test
{
    partial class FormHttpClient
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
            this.SuspendLayout();
            // 
            // FormHttpClient
            // 
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Name = "FormHttpClient";
            this.Text = "FormHttpClient";
            this.ResumeLayout(false);
        }
    }
}
