namespace DRANOZA.Alvirex.Controls
{
	partial class LogGrid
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogGrid));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnClose = new System.Windows.Forms.ToolStripButton();
			this.btnRefresh = new System.Windows.Forms.ToolStripButton();
			this.btnStop = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.dpLevel = new System.Windows.Forms.ToolStripDropDownButton();
			this.chkLevelCritical = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelCriticalInfo = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelError = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelWarn = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelNotice = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelInformation = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelDebug = new System.Windows.Forms.ToolStripMenuItem();
			this.chkLevelTrace = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
			this.lstProcesses = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.dpColumns = new System.Windows.Forms.ToolStripDropDownButton();
			this.chkColumnIcon = new System.Windows.Forms.ToolStripMenuItem();
			this.chkColumnMessage = new System.Windows.Forms.ToolStripMenuItem();
			this.chkColumnProcessName = new System.Windows.Forms.ToolStripMenuItem();
			this.chkColumnTime = new System.Windows.Forms.ToolStripMenuItem();
			this.chkColumnLogger = new System.Windows.Forms.ToolStripMenuItem();
			this.dgLog = new System.Windows.Forms.DataGridView();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.configureSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.configNativeSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgLog)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnClose,
			this.btnRefresh,
			this.btnStop,
			this.toolStripSeparator1,
			this.toolStripLabel1,
			this.dpLevel,
			this.toolStripLabel2,
			this.lstProcesses,
			this.toolStripSeparator2,
			this.dpColumns});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(800, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnClose
			// 
			this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
			this.btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(54, 22);
			this.btnClose.Text = "Clear";
			this.btnClose.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnRefresh.Image")));
			this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(66, 22);
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnStop
			// 
			this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
			this.btnStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(51, 22);
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(37, 22);
			this.toolStripLabel1.Text = "Level:";
			// 
			// dpLevel
			// 
			this.dpLevel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.chkLevelCritical,
			this.chkLevelCriticalInfo,
			this.chkLevelError,
			this.chkLevelWarn,
			this.chkLevelNotice,
			this.chkLevelInformation,
			this.chkLevelDebug,
			this.chkLevelTrace,
			this.toolStripSeparator3,
			this.configureSourceToolStripMenuItem,
			this.configNativeSourceToolStripMenuItem});
			this.dpLevel.Image = ((System.Drawing.Image)(resources.GetObject("dpLevel.Image")));
			this.dpLevel.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.dpLevel.Name = "dpLevel";
			this.dpLevel.Size = new System.Drawing.Size(63, 22);
			this.dpLevel.Text = "Level";
			// 
			// chkLevelCritical
			// 
			this.chkLevelCritical.Image = ((System.Drawing.Image)(resources.GetObject("chkLevelCritical.Image")));
			this.chkLevelCritical.Name = "chkLevelCritical";
			this.chkLevelCritical.Size = new System.Drawing.Size(186, 22);
			this.chkLevelCritical.Text = "Critical Error";
			// 
			// chkLevelCriticalInfo
			// 
			this.chkLevelCriticalInfo.Name = "chkLevelCriticalInfo";
			this.chkLevelCriticalInfo.Size = new System.Drawing.Size(186, 22);
			this.chkLevelCriticalInfo.Text = "Critical Info";
			// 
			// chkLevelError
			// 
			this.chkLevelError.Image = ((System.Drawing.Image)(resources.GetObject("chkLevelError.Image")));
			this.chkLevelError.Name = "chkLevelError";
			this.chkLevelError.Size = new System.Drawing.Size(186, 22);
			this.chkLevelError.Text = "Error";
			// 
			// chkLevelWarn
			// 
			this.chkLevelWarn.Image = ((System.Drawing.Image)(resources.GetObject("chkLevelWarn.Image")));
			this.chkLevelWarn.Name = "chkLevelWarn";
			this.chkLevelWarn.Size = new System.Drawing.Size(186, 22);
			this.chkLevelWarn.Text = "Warning";
			// 
			// chkLevelNotice
			// 
			this.chkLevelNotice.Image = ((System.Drawing.Image)(resources.GetObject("chkLevelNotice.Image")));
			this.chkLevelNotice.Name = "chkLevelNotice";
			this.chkLevelNotice.Size = new System.Drawing.Size(186, 22);
			this.chkLevelNotice.Text = "Notice";
			// 
			// chkLevelInformation
			// 
			this.chkLevelInformation.Image = ((System.Drawing.Image)(resources.GetObject("chkLevelInformation.Image")));
			this.chkLevelInformation.Name = "chkLevelInformation";
			this.chkLevelInformation.Size = new System.Drawing.Size(186, 22);
			this.chkLevelInformation.Text = "Information";
			// 
			// chkLevelDebug
			// 
			this.chkLevelDebug.Name = "chkLevelDebug";
			this.chkLevelDebug.Size = new System.Drawing.Size(186, 22);
			this.chkLevelDebug.Text = "Debug";
			// 
			// chkLevelTrace
			// 
			this.chkLevelTrace.Name = "chkLevelTrace";
			this.chkLevelTrace.Size = new System.Drawing.Size(186, 22);
			this.chkLevelTrace.Text = "Trace";
			// 
			// toolStripLabel2
			// 
			this.toolStripLabel2.Name = "toolStripLabel2";
			this.toolStripLabel2.Size = new System.Drawing.Size(50, 22);
			this.toolStripLabel2.Text = "Process:";
			// 
			// lstProcesses
			// 
			this.lstProcesses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstProcesses.Items.AddRange(new object[] {
			"(all)"});
			this.lstProcesses.Name = "lstProcesses";
			this.lstProcesses.Size = new System.Drawing.Size(121, 25);
			this.lstProcesses.SelectedIndexChanged += new System.EventHandler(this.lstProcesses_SelectedIndexChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// dpColumns
			// 
			this.dpColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.dpColumns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.chkColumnIcon,
			this.chkColumnMessage,
			this.chkColumnProcessName,
			this.chkColumnTime,
			this.chkColumnLogger});
			this.dpColumns.Image = ((System.Drawing.Image)(resources.GetObject("dpColumns.Image")));
			this.dpColumns.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.dpColumns.Name = "dpColumns";
			this.dpColumns.Size = new System.Drawing.Size(68, 22);
			this.dpColumns.Text = "Columns";
			// 
			// chkColumnIcon
			// 
			this.chkColumnIcon.Checked = true;
			this.chkColumnIcon.CheckOnClick = true;
			this.chkColumnIcon.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkColumnIcon.Name = "chkColumnIcon";
			this.chkColumnIcon.Size = new System.Drawing.Size(146, 22);
			this.chkColumnIcon.Text = "Icon";
			// 
			// chkColumnMessage
			// 
			this.chkColumnMessage.Checked = true;
			this.chkColumnMessage.CheckOnClick = true;
			this.chkColumnMessage.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkColumnMessage.Name = "chkColumnMessage";
			this.chkColumnMessage.Size = new System.Drawing.Size(146, 22);
			this.chkColumnMessage.Text = "Message";
			// 
			// chkColumnProcessName
			// 
			this.chkColumnProcessName.CheckOnClick = true;
			this.chkColumnProcessName.Name = "chkColumnProcessName";
			this.chkColumnProcessName.Size = new System.Drawing.Size(146, 22);
			this.chkColumnProcessName.Text = "ProcessName";
			// 
			// chkColumnTime
			// 
			this.chkColumnTime.CheckOnClick = true;
			this.chkColumnTime.Name = "chkColumnTime";
			this.chkColumnTime.Size = new System.Drawing.Size(146, 22);
			this.chkColumnTime.Text = "Time";
			// 
			// chkColumnLogger
			// 
			this.chkColumnLogger.CheckOnClick = true;
			this.chkColumnLogger.Name = "chkColumnLogger";
			this.chkColumnLogger.Size = new System.Drawing.Size(146, 22);
			this.chkColumnLogger.Text = "Logger";
			// 
			// dgLog
			// 
			this.dgLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgLog.Location = new System.Drawing.Point(0, 25);
			this.dgLog.Name = "dgLog";
			this.dgLog.Size = new System.Drawing.Size(800, 240);
			this.dgLog.TabIndex = 1;
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(183, 6);
			// 
			// configureSourceToolStripMenuItem
			// 
			this.configureSourceToolStripMenuItem.Name = "configureSourceToolStripMenuItem";
			this.configureSourceToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.configureSourceToolStripMenuItem.Text = "Update Config";
			this.configureSourceToolStripMenuItem.Click += new System.EventHandler(this.configureSourceToolStripMenuItem_Click);
			// 
			// configNativeSourceToolStripMenuItem
			// 
			this.configNativeSourceToolStripMenuItem.Name = "configNativeSourceToolStripMenuItem";
			this.configNativeSourceToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
			this.configNativeSourceToolStripMenuItem.Text = "Update Native Config";
			this.configNativeSourceToolStripMenuItem.Click += new System.EventHandler(this.configNativeSourceToolStripMenuItem_Click);
			// 
			// LogGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgLog);
			this.Controls.Add(this.toolStrip1);
			this.Name = "LogGrid";
			this.Size = new System.Drawing.Size(800, 265);
			this.VisibleChanged += new System.EventHandler(this.LogGrid_VisibleChanged);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgLog)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.DataGridView dgLog;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripButton btnClose;
		private System.Windows.Forms.ToolStripDropDownButton dpColumns;
		private System.Windows.Forms.ToolStripComboBox lstProcesses;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem chkColumnProcessName;
		private System.Windows.Forms.ToolStripMenuItem chkColumnTime;
		private System.Windows.Forms.ToolStripMenuItem chkColumnIcon;
		private System.Windows.Forms.ToolStripMenuItem chkColumnMessage;
		private System.Windows.Forms.ToolStripMenuItem chkColumnLogger;
		private System.Windows.Forms.ToolStripDropDownButton dpLevel;
		private System.Windows.Forms.ToolStripMenuItem chkLevelCritical;
		private System.Windows.Forms.ToolStripMenuItem chkLevelNotice;
		private System.Windows.Forms.ToolStripMenuItem chkLevelError;
		private System.Windows.Forms.ToolStripMenuItem chkLevelWarn;
		private System.Windows.Forms.ToolStripMenuItem chkLevelInformation;
		private System.Windows.Forms.ToolStripMenuItem chkLevelDebug;
		private System.Windows.Forms.ToolStripMenuItem chkLevelTrace;
		private System.Windows.Forms.ToolStripButton btnRefresh;
		private System.Windows.Forms.ToolStripButton btnStop;
		private System.Windows.Forms.ToolStripMenuItem chkLevelCriticalInfo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem configureSourceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem configNativeSourceToolStripMenuItem;
	}
}
