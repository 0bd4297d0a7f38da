namespace Dalreza.Test
{
    partial class FormABC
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
            // FormABC
            // 
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Name = "FormABC";
            this.Text = "FormABC";
            this.ResumeLayout(false);
        }
    }
}
