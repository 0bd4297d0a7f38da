namespace Dalreza.Test
{
    partial class PrintTest1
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
            this.button1 = new System.Windows.Forms.Button();
            this.txtMaxPages = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnCode128 = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button2 = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btnGetHoneywellSN = new System.Windows.Forms.Button();
            this.btnEan13 = new System.Windows.Forms.Button();
            this.picBarcode1D = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBarcode1D)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button1.Location = new System.Drawing.Point(168, 13);
            this.button1.Margin = new System.Windows.Forms.Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(128, 45);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // txtMaxPages
            // 
            this.txtMaxPages.Location = new System.Drawing.Point(12, 13);
            this.txtMaxPages.Margin = new System.Windows.Forms.Padding(4);
            this.txtMaxPages.Name = "txtMaxPages";
            this.txtMaxPages.Size = new System.Drawing.Size(148, 27);
            this.txtMaxPages.TabIndex = 1;
            this.txtMaxPages.Text = "1";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 74);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(284, 348);
            this.textBox1.TabIndex = 2;
            // 
            // btnCode128
            // 
            this.btnCode128.Location = new System.Drawing.Point(568, 74);
            this.btnCode128.Name = "btnCode128";
            this.btnCode128.Size = new System.Drawing.Size(141, 42);
            this.btnCode128.TabIndex = 3;
            this.btnCode128.Text = "Code128";
            this.btnCode128.UseVisualStyleBackColor = true;
            this.btnCode128.Click += new System.EventHandler(this.btnCode128_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(303, 74);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 240);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button2.Location = new System.Drawing.Point(304, 13);
            this.button2.Margin = new System.Windows.Forms.Padding(4);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(128, 45);
            this.button2.TabIndex = 5;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(972, 74);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(240, 240);
            this.pictureBox2.TabIndex = 6;
            this.pictureBox2.TabStop = false;
            // 
            // btnGetHoneywellSN
            // 
            this.btnGetHoneywellSN.Location = new System.Drawing.Point(682, 352);
            this.btnGetHoneywellSN.Name = "btnGetHoneywellSN";
            this.btnGetHoneywellSN.Size = new System.Drawing.Size(207, 42);
            this.btnGetHoneywellSN.TabIndex = 7;
            this.btnGetHoneywellSN.Text = "GetHoneywellSN";
            this.btnGetHoneywellSN.UseVisualStyleBackColor = true;
            this.btnGetHoneywellSN.Click += new System.EventHandler(this.btnGetHoneywellSN_Click);
            // 
            // btnEan13
            // 
            this.btnEan13.Location = new System.Drawing.Point(568, 144);
            this.btnEan13.Name = "btnEan13";
            this.btnEan13.Size = new System.Drawing.Size(141, 42);
            this.btnEan13.TabIndex = 8;
            this.btnEan13.Text = "EAN-13";
            this.btnEan13.UseVisualStyleBackColor = true;
            this.btnEan13.Click += new System.EventHandler(this.btnEan13_Click);
            // 
            // picBarcode1D
            // 
            this.picBarcode1D.Location = new System.Drawing.Point(12, 400);
            this.picBarcode1D.Name = "picBarcode1D";
            this.picBarcode1D.Size = new System.Drawing.Size(697, 161);
            this.picBarcode1D.TabIndex = 9;
            this.picBarcode1D.TabStop = false;
            // 
            // PrintTest1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1224, 573);
            this.Controls.Add(this.picBarcode1D);
            this.Controls.Add(this.btnEan13);
            this.Controls.Add(this.btnGetHoneywellSN);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnCode128);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.txtMaxPages);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("微软雅黑", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "PrintTest1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "b";
            this.Load += new System.EventHandler(this.PrintTest1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBarcode1D)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox txtMaxPages;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btnCode128;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Button btnGetHoneywellSN;
        private System.Windows.Forms.Button btnEan13;
        private System.Windows.Forms.PictureBox picBarcode1D;
    }
}
