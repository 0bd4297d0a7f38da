namespace Dalreza.BarTender
{
    partial class FormBarTenderPreview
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
            this.lblLabelId = new System.Windows.Forms.Label();
            this.lblLabelSummary = new System.Windows.Forms.Label();
            this.picPreview = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLabelId
            // 
            this.lblLabelId.Location = new System.Drawing.Point(12, 9);
            this.lblLabelId.Name = "lblLabelId";
            this.lblLabelId.Size = new System.Drawing.Size(160, 23);
            // 
            // lblLabelSummary
            // 
            this.lblLabelSummary.Location = new System.Drawing.Point(178, 9);
            this.lblLabelSummary.Name = "lblLabelSummary";
            this.lblLabelSummary.Size = new System.Drawing.Size(410, 23);
            // 
            // picPreview
            // 
            this.picPreview.Location = new System.Drawing.Point(12, 38);
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new System.Drawing.Size(576, 400);
            this.picPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // FormBarTenderPreview
            // 
            this.ClientSize = new System.Drawing.Size(600, 450);
            this.Controls.Add(this.lblLabelId);
            this.Controls.Add(this.lblLabelSummary);
            this.Controls.Add(this.picPreview);
            this.Name = "FormBarTenderPreview";
            this.Text = "标签预览";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormBarTenderPreview_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblLabelId;
        private System.Windows.Forms.Label lblLabelSummary;
        private System.Windows.Forms.PictureBox picPreview;
    }
}
