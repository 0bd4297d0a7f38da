namespace Dalreza.Test
{
    partial class FormBradenexBarcode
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
            // FormBradenexBarcode
            // 
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Name = "FormBradenexBarcode";
            this.Text = "FormBradenexBarcode";
            this.ResumeLayout(false);
        }
    }
}
