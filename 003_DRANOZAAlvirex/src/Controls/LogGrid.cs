/*
 * Shows entries from the shared log pool in a grid and lets the user filter them by level and
 * process. Start can first replay the pool's history, then subscribes Pool_OnLog to the pool's
 * OnLog event. Pool_OnLog moves each entry onto the UI thread, turns it into a dtLogs row with an
 * icon for its level, and adds any new process name to the process list. The grid reads dtLogs
 * through bindingSource, and UpdateFilter rebuilds that source's Filter from the stored level and
 * the selected process. Stop unsubscribes and clears the rows, and showing the control calls Start
 * when AutoStart is set.
 */
using DRANOZA.Alvirex.Logging;
using DRANOZA.Alvirex.Net20;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Controls
{
	public partial class LogGrid : UserControl, IObject
	{
		#region Constants

		private const string ICON_COLUMN = "ICON";

		#endregion Constants

		#region Fields

		private List<ILogEntry> logs;
		/// <summary>
		/// Sits between dtLogs and dgLog; filtering happens here, so hidden entries stay in dtLogs
		/// and reappear when the filter is widened.
		/// </summary>
		private BindingSource bindingSource;
		private ILib20Context _context;
		private DataTable dtLogs;
		/// <summary>
		/// Per-level images put into each row's Icon cell; several levels share an image.
		/// </summary>
		private Bitmap DebugIcon;
		private Bitmap InfoIcon;
		private Bitmap WarnIcon;
		private Bitmap ErrorIcon;
		private Bitmap CriticalIcon;
		private Bitmap CriticalInfoIcon;
		private Bitmap TraceIcon;
		private Bitmap NoticeIcon;
		/// <summary>
		/// Set only after Start loads and subscribes without throwing, and cleared by Stop; while
		/// it is true, Start skips the reload unless refresh is passed.
		/// </summary>
		private bool started;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Builds the table schema, binds hand-made grid columns to it, loads the icons, and wires
		/// the level items to UpdateFilter and the column items to UpdateLayout.
		/// </summary>
		public LogGrid()
		{
			InitializeComponent();
			_context = GNLibInstance<GNLib20, IGNLibInstance>.Context;

			this.AutoStart = true;
			this.dtLogs = new DataTable();
			// Level is stored as an int so the filter expression in UpdateFilter can compare it
			// numerically.
			this.dtLogs.Columns.Add("Level", typeof(int));
			this.dtLogs.Columns.Add("Message", typeof(string));
			this.dtLogs.Columns.Add("Process", typeof(string));
			this.dtLogs.Columns.Add("Logger", typeof(string));
			this.dtLogs.Columns.Add("Time", typeof(string));
			this.dtLogs.Columns.Add("Icon", typeof(System.Drawing.Bitmap));

			logs = new List<ILogEntry>();
			this.bindingSource = new BindingSource();
			this.bindingSource.DataSource = dtLogs;

			// With automatic columns off, the grid shows only the five columns added below; the
			// Level column has no grid column and serves only the filter.
			this.dgLog.AutoGenerateColumns = false;
			var iconCell = new DataGridViewImageCell();
			iconCell.ImageLayout = DataGridViewImageCellLayout.Normal;
			DataGridViewCell cell = iconCell;

			#region Columns

			// Each DataPropertyName must match a dtLogs column name, and each Name must match the
			// lookups in UpdateLayout.
			DataGridViewImageColumn IconColumn = new DataGridViewImageColumn
			{
				CellTemplate = cell,
				Name = "Icon",
				Width = 30,
				HeaderText = "Icon",
				DataPropertyName = "Icon"
			};

			DataGridViewTextBoxColumn ProcessColumn = new DataGridViewTextBoxColumn();
			DataGridViewCell textcell = new DataGridViewTextBoxCell();
			ProcessColumn.CellTemplate = textcell;
			ProcessColumn.Name = "Process";
			ProcessColumn.HeaderText = "Process";
			ProcessColumn.DataPropertyName = "Process";
			ProcessColumn.Width = 60;

			var TimeColumn = new DataGridViewTextBoxColumn();
			var cell1 = new DataGridViewTextBoxCell();
			TimeColumn.CellTemplate = cell1;
			TimeColumn.Name = "Time";
			TimeColumn.HeaderText = "Time";
			TimeColumn.DataPropertyName = "Time";
			TimeColumn.Width = 48;

			var LoggerColumn = new DataGridViewTextBoxColumn();
			var cell2 = new DataGridViewTextBoxCell();
			LoggerColumn.CellTemplate = cell2;
			LoggerColumn.Name = "Logger";
			LoggerColumn.HeaderText = "Logger";
			LoggerColumn.DataPropertyName = "Logger";
			LoggerColumn.Width = 48;

			DataGridViewTextBoxColumn MessageColumn = new DataGridViewTextBoxColumn();
			var cell3 = new DataGridViewTextBoxCell();
			MessageColumn.CellTemplate = cell3;
			MessageColumn.Name = "Message";
			MessageColumn.HeaderText = "Message";
			MessageColumn.DataPropertyName = "Message";
			MessageColumn.Width = 4000;

			// Display order is Icon, Time, Process, Logger, Message, which differs from the
			// table's column order.
			this.dgLog.Columns.Add(IconColumn);
			this.dgLog.Columns.Add(TimeColumn);
			this.dgLog.Columns.Add(ProcessColumn);
			this.dgLog.Columns.Add(LoggerColumn);
			this.dgLog.Columns.Add(MessageColumn);

			#endregion Columns

			this.dgLog.RowHeadersVisible = false;

			this.dgLog.DataSource = bindingSource;
			this.dgLog.ColumnHeadersVisible = false;
			this.dgLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgLog.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.dgLog.ReadOnly = true;
			this.dgLog.AllowUserToResizeRows = false;
			this.dgLog.AllowUserToAddRows = false;
			var resource = this._context.Resources;
			this.ErrorIcon = resource.ICON_ERROR_16;
			this.WarnIcon = resource.ICON_WARNING_16;
			this.InfoIcon = resource.ICON_INFO_16;
			this.DebugIcon = resource.YellowBullet16x16;
			this.NoticeIcon = resource.ICON_INFO_16;
			this.CriticalIcon = resource.Critical_16x16;
			this.CriticalInfoIcon = resource.Check_16x16;
			// This replaces the earlier DebugIcon assignment, so debug rows and the Debug menu
			// item use this image.
			this.DebugIcon = Resources.Common.Gears_16x16;
			this.TraceIcon = resource.YellowBullet16x16;

			this.chkLevelDebug.Image = this.DebugIcon;
			this.chkLevelTrace.Image = this.TraceIcon;
			this.chkLevelCriticalInfo.Image = this.CriticalInfoIcon;
			this.chkLevelNotice.Image = this.NoticeIcon;
			// Moving from no selection to "(all)" fires SelectedIndexChanged, which runs
			// UpdateFilter and installs the default filter at CRITICAL.
			this.lstProcesses.SelectedIndex = 0;

			UpdateLayout();
			// Critical Error maps to FATAL and Critical Info maps to CRITICAL.
			this.chkLevelCritical.Click += delegate { UpdateFilter(level: LogLevel.FATAL); };
			this.chkLevelError.Click += delegate { UpdateFilter(level: LogLevel.ERROR); };
			this.chkLevelInformation.Click += delegate { UpdateFilter(level: LogLevel.INFO); };
			this.chkLevelNotice.Click += delegate { UpdateFilter(level: LogLevel.NOTICE); };
			this.chkLevelWarn.Click += delegate { UpdateFilter(level: LogLevel.WARN); };
			this.chkLevelDebug.Click += delegate { UpdateFilter(level: LogLevel.DEBUG); };
			this.chkLevelTrace.Click += delegate { UpdateFilter(level: LogLevel.TRACE); };
			this.chkLevelCriticalInfo.Click += delegate { UpdateFilter(level: LogLevel.CRITICAL); };
			this.chkColumnProcessName.CheckedChanged += delegate { UpdateLayout(); };
			this.chkColumnIcon.CheckedChanged += delegate { UpdateLayout(); };
			this.chkColumnTime.CheckedChanged += delegate { UpdateLayout(); };
			this.chkColumnMessage.CheckedChanged += delegate { UpdateLayout(); };
			this.chkColumnLogger.CheckedChanged += delegate { UpdateLayout(); };
		}

		#endregion Constructors

		/// <summary>
		/// When true, Start does not replay the pool's earlier entries.
		/// </summary>
		public bool NoHostory { get; set; }

		#region Methods

		public bool AutoStart { get; set; }

		/// <summary>
		/// A missing or non-LogLevel Tag is replaced with CRITICAL and stored. The setter goes
		/// through UpdateFilter, so the button text, the image and the filter change together.
		/// </summary>
		public LogLevel Level
		{
			get
			{
				if ((this.dpLevel.Tag == null) || (this.dpLevel.Tag.GetType() != typeof(LogLevel))) this.dpLevel.Tag = LogLevel.CRITICAL;
				return (LogLevel)this.dpLevel.Tag;
			}
			set
			{
				this.UpdateFilter(value);
			}
		}

		/// <summary>
		/// Unsubscribes before clearing, so no entry arrives between the two steps. The process
		/// list keeps its entries.
		/// </summary>
		public void Stop()
		{
			GNLibInstance<GNLib20, IGNLibInstance>.GetLogManager().Pool.OnLog -= this.Pool_OnLog;
			dtLogs.Rows.Clear();
			started = false;
		}

		/// <summary>
		/// noHistory and level are applied even when no reload happens. An exception leaves started
		/// false, so a later Start tries again.
		/// </summary>
		public void Start(bool refresh = false, bool? noHistory = null, LogLevel? level = null)
		{
			if (noHistory != null) this.NoHostory = noHistory.Value;
			if (level != null) this.UpdateFilter(level);
			if (!this.started || refresh)
			{
				try
				{
					dtLogs.Rows.Clear();
					if (!this.DesignMode)
					{
						if (!NoHostory)
						{
							// The history is copied to a list before the loop, and each entry goes
							// through Pool_OnLog, so replayed and live rows are built the same
							// way.
							foreach (var item in GNLibInstance<GNLib20, IGNLibInstance>.GetLogManager().Pool.GetLogs(true).ToList())
							{
								this.Pool_OnLog(item);
							}
						}
						GNLibInstance<GNLib20, IGNLibInstance>.GetLogManager().Pool.Start();
						GNLibInstance<GNLib20, IGNLibInstance>.GetLogManager().Pool.OnLog += this.Pool_OnLog;
					}
					this.started = true;
				}
				catch (Exception EX)
				{
				}
			}
		}

		/// <summary>
		/// Stop runs first so that the forced Start does not add a second OnLog handler.
		/// </summary>
		public void Restart(bool? noHistory = null, LogLevel? level = null)
		{
			this.Stop();
			this.Start(true, noHistory, level);
		}

		/// <summary>
		/// Runs the action synchronously, on the UI thread either way.
		/// </summary>
		public void _Invoke(MethodInvoker action)
		{
			if (this.InvokeRequired)
				this.Invoke(action);
			else
				action();
		}

		/// <summary>
		/// May be raised from the pool's thread, so every grid, table and list change is done
		/// inside _Invoke.
		/// </summary>
		private void Pool_OnLog(Logging.ILogEntry log)
		{
			_Invoke(() =>
				{
					var lg = this.bindingSource.DataSource as List<Logging.ILogEntry>;
					if (lg != null) this.bindingSource.Add(log);
					if (this.dtLogs != null)
					{
						var newrow = dtLogs.NewRow();
						newrow["Message"] = log.Message;
						newrow["Level"] = log.Level;
						// Checks run top to bottom. For example, WARN fails every earlier test and
						// gets WarnIcon, and any level not listed gets DebugIcon.
						newrow["Icon"] = log == null || log.Level == LogLevel.INFO ? this.InfoIcon :
											log.Level == LogLevel.FATAL ? this.CriticalIcon :
											log.Level == LogLevel.CRITICAL ? this.CriticalInfoIcon :
											log.Level == LogLevel.ERROR ? this.ErrorIcon :
											log.Level == LogLevel.INFO ? this.InfoIcon :
											log.Level == LogLevel.NOTICE ? this.NoticeIcon :
											log.Level == LogLevel.TRACE ? this.TraceIcon :
											log.Level == LogLevel.DEBUG ? this.DebugIcon :
											log.Level == LogLevel.WARN ? this.WarnIcon : this.DebugIcon;
						newrow["Process"] = log.Process;
						// Time is kept as a formatted string, so sorting or filtering on it is
						// textual.
						newrow["Time"] = log.Time.ToLongTimeString();
						newrow["Logger"] = log.LoggerName;

						dtLogs.Rows.Add(newrow);
					}

					// Names are upper-cased before the check, so "app" and "APP" give one "APP"
					// entry. DataTable comparisons are case-insensitive by default, so that entry
					// still matches rows stored in their original case.
					if (log.Process != null)
					{
						var processName = log.Process.ToUpper();
						var processes = this.lstProcesses.Items.OfType<String>();
						if (!processes.Contains(processName)) this.lstProcesses.Items.Add(processName);
					}
				});
		}

		/// <summary>
		/// Looks columns up by Name, so it depends on the names set in the constructor.
		/// </summary>
		private void UpdateLayout()
		{
			this.dgLog.Columns["Process"].Visible = this.chkColumnProcessName.Checked;
			this.dgLog.Columns["Time"].Visible = this.chkColumnTime.Checked;
			this.dgLog.Columns["Message"].Visible = this.chkColumnMessage.Checked;
			this.dgLog.Columns["Icon"].Visible = this.chkColumnIcon.Checked;
			this.dgLog.Columns["Logger"].Visible = this.chkColumnLogger.Checked;
		}

		/// <summary>
		/// A level that compares below the manager's current level lowers the manager's level to
		/// it. This method never raises that level.
		/// </summary>
		private void UpdateFilter(LogLevel? level = null)
		{
			string filter = "";
			if (level != null)
			{
				var current = EVLogManager.Instance.GetLevel();
				if (level < current)
				{
					EVLogManager.Instance.SetLevel(level.Value);
				}
			}
			// Tag holds the current level. Calls without a level reuse it, so changing the process
			// keeps the chosen level.
			if (this.dpLevel.Tag == null) this.dpLevel.Tag = LogLevel.CRITICAL;
			if (level != null) this.dpLevel.Tag = level.Value;
			level = (LogLevel)this.dpLevel.Tag;
			if (level != null)
				switch (level.Value)
				{
					case LogLevel.FATAL:
						this.dpLevel.Text = this.chkLevelCritical.Text;
						this.dpLevel.Image = this.chkLevelCritical.Image;
						break;

					case LogLevel.CRITICAL:
						this.dpLevel.Text = this.chkLevelCriticalInfo.Text;
						this.dpLevel.Image = this.chkLevelCriticalInfo.Image;
						break;

					case LogLevel.NOTICE:
						this.dpLevel.Text = this.chkLevelNotice.Text;
						this.dpLevel.Image = this.chkLevelNotice.Image;
						break;

					case LogLevel.ERROR:
						this.dpLevel.Text = this.chkLevelError.Text;
						this.dpLevel.Image = this.chkLevelError.Image;
						break;

					case LogLevel.WARN:
						this.dpLevel.Text = this.chkLevelWarn.Text;
						this.dpLevel.Image = this.chkLevelWarn.Image;
						break;

					case LogLevel.INFO:
						this.dpLevel.Text = this.chkLevelInformation.Text;
						this.dpLevel.Image = this.chkLevelInformation.Image;
						break;

					case LogLevel.DEBUG:
						this.dpLevel.Text = this.chkLevelDebug.Text;
						this.dpLevel.Image = this.chkLevelDebug.Image;
						break;

					case LogLevel.TRACE:
						this.dpLevel.Text = this.chkLevelTrace.Text;
						this.dpLevel.Image = this.chkLevelTrace.Image;
						break;

					default:
						break;
				}

			// For example, a level whose int value is 3 gives "Level >= 3", so rows with values 3
			// and above stay visible.
			filter = string.Format("Level >= {0}", (int)level);
			// Index 0 is "(all)", so it adds no process clause. Single quotes are doubled for the
			// expression syntax: a'b becomes 'a''b'.
			if (this.lstProcesses.SelectedItem != null)
				if (lstProcesses.SelectedIndex > 0)
				{
					var proc = string.Format("Process ='{0}'", lstProcesses.SelectedItem.ToString().Replace("'", "''"));
					filter = string.IsNullOrEmpty(filter) ? proc : filter + " AND " + proc;
				}
			// Rows that do not match are hidden in the view, not removed from dtLogs.
			this.bindingSource.Filter = filter;
		}

		private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
		}

		/// <summary>
		/// Reapplies the filter with the stored level and the selected process.
		/// </summary>
		private void btnDebug_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateFilter();
		}

		/// <summary>
		/// Unlike Stop, this keeps the OnLog subscription, so new entries keep arriving.
		/// </summary>
		public void Clear()
		{
			this.dtLogs.Rows.Clear();
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			this.Clear();
		}
		private void lstProcesses_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateFilter();
		}
		/// <summary>
		/// Start reloads only when not yet started, so hiding and showing again does not duplicate
		/// rows.
		/// </summary>
		private void LogGrid_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible && AutoStart)
			{
				this.Start();
			}
		}

		/// <summary>
		/// Unsubscribing first keeps a single handler. Rows are then reloaded from history unless
		/// NoHostory is set.
		/// </summary>
		private void btnRefresh_Click(object sender, EventArgs e)
		{
			this.Stop();
			this.Start(true);
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			this.Stop();
		}
		#endregion Methods

		#region to Config
		private void configureSourceToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}
		private void configNativeSourceToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		#endregion to Config
	}
}
