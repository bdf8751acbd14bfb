using DRANOZA.Alvirex.Resources;
using System;
namespace DRANOZA.Alvirex.Library.Controls
{
  partial class LogBox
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogBox));
      this.textBox1 = new System.Windows.Forms.TextBox();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.lblTraceSource = new System.Windows.Forms.ToolStripLabel();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btnClear = new System.Windows.Forms.ToolStripButton();
      this.btnDetail = new System.Windows.Forms.ToolStripButton();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBox1
      // 
      this.textBox1.BackColor = System.Drawing.Color.SteelBlue;
      this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.textBox1.ForeColor = System.Drawing.SystemColors.Info;
      this.textBox1.Location = new System.Drawing.Point(0, 25);
      this.textBox1.Multiline = true;
      this.textBox1.Name = "textBox1";
      this.textBox1.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.textBox1.Size = new System.Drawing.Size(198, 125);
      this.textBox1.TabIndex = 0;
      this.textBox1.WordWrap = false;
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTraceSource,
            this.toolStripSeparator1,
            this.btnClear,
            this.btnDetail});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(198, 25);
      this.toolStrip1.TabIndex = 1;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // lblTraceSource
      // 
      this.lblTraceSource.Name = "lblTraceSource";
      this.lblTraceSource.Size = new System.Drawing.Size(101, 22);
      this.lblTraceSource.Text = ".:: وقایع سیستم ::.";
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // btnClear
      // 
      this.btnClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.btnClear.Image = ((System.Drawing.Image)(resources.GetObject("btnClear.Image")));
      this.btnClear.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnClear.Name = "btnClear";
      this.btnClear.Size = new System.Drawing.Size(34, 22);
      this.btnClear.Text = "حذف";
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
      // 
      // btnDetail
      // 
      this.btnDetail.CheckOnClick = true;
      this.btnDetail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.btnDetail.Image = ((System.Drawing.Image)(resources.GetObject("btnDetail.Image")));
      this.btnDetail.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnDetail.Name = "btnDetail";
      this.btnDetail.Size = new System.Drawing.Size(42, 22);
      this.btnDetail.Text = "جزئیات";
      this.btnDetail.Click += new System.EventHandler(this.btnDetail_Click);
      // 
      // LogBox
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBox1);
      this.Controls.Add(this.toolStrip1);
      this.Name = "LogBox";
      this.Size = new System.Drawing.Size(198, 150);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.TextBox textBox1;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton btnDetail;
    private System.Windows.Forms.ToolStripLabel lblTraceSource;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton btnClear;


  }
}
