namespace DRANOZA.Alvirex.Library.Controls
{
  partial class DiagnosticControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.dataGridView1 = new System.Windows.Forms.DataGridView();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
      this.ImageStatus = new System.Windows.Forms.DataGridViewImageColumn();
      this.Caption = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // dataGridView1
      // 
      this.dataGridView1.AllowUserToAddRows = false;
      this.dataGridView1.AllowUserToDeleteRows = false;
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ImageStatus,
            this.Caption,
            this.Column1,
            this.Status});
      this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dataGridView1.Location = new System.Drawing.Point(0, 25);
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.ReadOnly = true;
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.Size = new System.Drawing.Size(364, 173);
      this.dataGridView1.TabIndex = 0;
      this.dataGridView1.DataSourceChanged += new System.EventHandler(this.dataGridView1_DataSourceChanged);
      this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
      this.dataGridView1.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dataGridView1_DataBindingComplete);
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(364, 25);
      this.toolStrip1.TabIndex = 1;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // toolStripButton1
      // 
      this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Linen;
      this.toolStripButton1.Name = "toolStripButton1";
      this.toolStripButton1.Size = new System.Drawing.Size(29, 22);
      this.toolStripButton1.Tag = "ExecuteAll";
      this.toolStripButton1.Text = "اجرا";
      this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
      // 
      // ImageStatus
      // 
      this.ImageStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
      this.ImageStatus.HeaderText = "وضعیت";
      this.ImageStatus.Name = "ImageStatus";
      this.ImageStatus.ReadOnly = true;
      this.ImageStatus.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.ImageStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      this.ImageStatus.ToolTipText = "وضعیت";
      this.ImageStatus.Width = 65;
      // 
      // Caption
      // 
      this.Caption.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
      this.Caption.DataPropertyName = "Caption";
      this.Caption.FillWeight = 300F;
      this.Caption.HeaderText = "عنوان";
      this.Caption.MinimumWidth = 160;
      this.Caption.Name = "Caption";
      this.Caption.ReadOnly = true;
      this.Caption.ToolTipText = "عنوان";
      this.Caption.Width = 160;
      // 
      // Column1
      // 
      this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.Column1.DataPropertyName = "Description";
      this.Column1.HeaderText = "توضیحات";
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      this.Column1.ToolTipText = "Description";
      // 
      // Status
      // 
      this.Status.DataPropertyName = "Status";
      this.Status.HeaderText = "Column2";
      this.Status.Name = "Status";
      this.Status.ReadOnly = true;
      this.Status.Visible = false;
      // 
      // DiagnosticControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.dataGridView1);
      this.Controls.Add(this.toolStrip1);
      this.Name = "DiagnosticControl";
      this.Size = new System.Drawing.Size(364, 198);
      this.Load += new System.EventHandler(this.DiagnosticControl_Load);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.DataGridView dataGridView1;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton toolStripButton1;
    private System.Windows.Forms.DataGridViewImageColumn ImageStatus;
    private System.Windows.Forms.DataGridViewTextBoxColumn Caption;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Status;
  }
}
