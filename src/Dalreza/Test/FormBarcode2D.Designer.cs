namespace Dalreza.Test
{
    partial class FormBarcode2D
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
            // FormBarcode2D
            // 
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Name = "FormBarcode2D";
            this.Text = "FormBarcode2D";
            this.ResumeLayout(false);
        }
    }
}
