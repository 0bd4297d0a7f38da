namespace Dalreza.PrintWorker
{
    partial class FormPrintWorkstation
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox rtbLog;
        private System.Windows.Forms.MenuStrip menuMain;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ToolStripMenuItem mnuConfig;
        private System.Windows.Forms.ContextMenuStrip menuNotifyRight;
        private System.Windows.Forms.ToolStripMenuItem mnuNotifyExit;
        private System.Windows.Forms.ToolStripMenuItem mnuRegister;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripMenuItem mnuConfigSystem;
        private System.Windows.Forms.ToolStripMenuItem mnuConfigClearCache;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabPreview;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.TabControl tabPreviewArray;
        private System.Windows.Forms.Timer timerResize;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPrintWorkstation));
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.mnuConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConfigSystem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConfigClearCache = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.menuNotifyRight = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuNotifyExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.button2 = new System.Windows.Forms.Button();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabPreview = new System.Windows.Forms.TabPage();
            this.tabPreviewArray = new System.Windows.Forms.TabControl();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.timerResize = new System.Windows.Forms.Timer(this.components);
            this.menuMain.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.menuNotifyRight.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tabPreview.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtbLog
            // 
            this.rtbLog.Font = new System.Drawing.Font("Consolas", 10.5F);
            this.rtbLog.Location = new System.Drawing.Point(35, 43);
            this.rtbLog.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.Size = new System.Drawing.Size(324, 74);
            this.rtbLog.TabIndex = 9;
            this.rtbLog.TabStop = false;
            this.rtbLog.Text = "rtbLog";
            this.rtbLog.DoubleClick += new System.EventHandler(this.rtbLog_DoubleClick);
            // 
            // menuMain
            // 
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConfig,
            this.帮助ToolStripMenuItem});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Padding = new System.Windows.Forms.Padding(7, 3, 0, 3);
            this.menuMain.Size = new System.Drawing.Size(1066, 27);
            this.menuMain.TabIndex = 10;
            this.menuMain.Text = "menuStrip1";
            // 
            // mnuConfig
            // 
            this.mnuConfig.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConfigSystem,
            this.mnuConfigClearCache});
            this.mnuConfig.Name = "mnuConfig";
            this.mnuConfig.Size = new System.Drawing.Size(60, 21);
            this.mnuConfig.Text = "配置(&C)";
            // 
            // mnuConfigSystem
            // 
            this.mnuConfigSystem.Name = "mnuConfigSystem";
            this.mnuConfigSystem.Size = new System.Drawing.Size(124, 22);
            this.mnuConfigSystem.Text = "系统配置";
            this.mnuConfigSystem.Click += new System.EventHandler(this.mnuConfigSystem_Click);
            // 
            // mnuConfigClearCache
            // 
            this.mnuConfigClearCache.Name = "mnuConfigClearCache";
            this.mnuConfigClearCache.Size = new System.Drawing.Size(124, 22);
            this.mnuConfigClearCache.Text = "清除缓存";
            this.mnuConfigClearCache.Visible = false;
            this.mnuConfigClearCache.Click += new System.EventHandler(this.mnuConfigClearCache_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuRegister,
            this.toolStripSeparator1,
            this.mnuAbout});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(61, 21);
            this.帮助ToolStripMenuItem.Text = "帮助(&H)";
            // 
            // mnuRegister
            // 
            this.mnuRegister.Name = "mnuRegister";
            this.mnuRegister.Size = new System.Drawing.Size(100, 22);
            this.mnuRegister.Text = "注册";
            this.mnuRegister.Visible = false;
            this.mnuRegister.Click += new System.EventHandler(this.mnuRegister_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(97, 6);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.Size = new System.Drawing.Size(100, 22);
            this.mnuAbout.Text = "关于";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 520);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
            this.statusStrip1.Size = new System.Drawing.Size(1066, 22);
            this.statusStrip1.TabIndex = 11;
            this.statusStrip1.Text = "呵呵呵呵";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(65, 17);
            this.toolStripStatusLabel1.Text = "running ...";
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.menuNotifyRight;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "标签打印服务工作站";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // menuNotifyRight
            // 
            this.menuNotifyRight.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNotifyExit});
            this.menuNotifyRight.Name = "contextMenuStrip1";
            this.menuNotifyRight.Size = new System.Drawing.Size(117, 26);
            // 
            // mnuNotifyExit
            // 
            this.mnuNotifyExit.Name = "mnuNotifyExit";
            this.mnuNotifyExit.Size = new System.Drawing.Size(116, 22);
            this.mnuNotifyExit.Text = "退出(&X)";
            this.mnuNotifyExit.Click += new System.EventHandler(this.mnuNotifyExit_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 3600000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(580, 0);
            this.button2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(86, 33);
            this.button2.TabIndex = 15;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabPreview);
            this.tabMain.Controls.Add(this.tabLog);
            this.tabMain.Location = new System.Drawing.Point(12, 41);
            this.tabMain.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(658, 400);
            this.tabMain.TabIndex = 16;
            // 
            // tabPreview
            // 
            this.tabPreview.Controls.Add(this.tabPreviewArray);
            this.tabPreview.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tabPreview.Location = new System.Drawing.Point(4, 29);
            this.tabPreview.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabPreview.Name = "tabPreview";
            this.tabPreview.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabPreview.Size = new System.Drawing.Size(650, 367);
            this.tabPreview.TabIndex = 0;
            this.tabPreview.Text = "标签预览";
            this.tabPreview.UseVisualStyleBackColor = true;
            // 
            // tabPreviewArray
            // 
            this.tabPreviewArray.Location = new System.Drawing.Point(46, 45);
            this.tabPreviewArray.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabPreviewArray.Multiline = true;
            this.tabPreviewArray.Name = "tabPreviewArray";
            this.tabPreviewArray.SelectedIndex = 0;
            this.tabPreviewArray.Size = new System.Drawing.Size(229, 143);
            this.tabPreviewArray.TabIndex = 0;
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.rtbLog);
            this.tabLog.Location = new System.Drawing.Point(4, 29);
            this.tabLog.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabLog.Name = "tabLog";
            this.tabLog.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabLog.Size = new System.Drawing.Size(650, 367);
            this.tabLog.TabIndex = 1;
            this.tabLog.Text = "日志监控";
            this.tabLog.UseVisualStyleBackColor = true;
            // 
            // timerResize
            // 
            this.timerResize.Interval = 200;
            this.timerResize.Tick += new System.EventHandler(this.TimerResize_Tick);
            // 
            // FormPrintWorkstation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1066, 542);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.menuMain);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabMain);
            this.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuMain;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "FormPrintWorkstation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Print Workstation";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormPrintWorkstation_FormClosing);
            this.Load += new System.EventHandler(this.FormPrintWorkstation_Load);
            this.SizeChanged += new System.EventHandler(this.FormPrintWorkstation_SizeChanged);
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuNotifyRight.ResumeLayout(false);
            this.tabMain.ResumeLayout(false);
            this.tabPreview.ResumeLayout(false);
            this.tabLog.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
