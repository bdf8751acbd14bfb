namespace DRANOZA.Alvirex.Library.Controls
{
    partial class BrowserDialogue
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

        private void InitializeComponent()
        {
            this.webBrowserControl1 = new DRANOZA.Alvirex.Library.Controls.WebBrowserControl();
            this.SuspendLayout();
            // 
            // webBrowserControl1
            // 
            this.webBrowserControl1.Controller = null;
            this.webBrowserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserControl1.DocumentText = "";
            this.webBrowserControl1.HTMLModulePath = null;
            this.webBrowserControl1.HTMLResourceManager = null;
            this.webBrowserControl1.Location = new System.Drawing.Point(0, 0);
            this.webBrowserControl1.Module = null;
            this.webBrowserControl1.Name = "webBrowserControl1";
            this.webBrowserControl1.Size = new System.Drawing.Size(584, 462);
            this.webBrowserControl1.TabIndex = 0;
            // 
            // BrowserDialogue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 462);
            this.Controls.Add(this.webBrowserControl1);
            this.Name = "BrowserDialogue";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BrowserDialogue";
            this.ResumeLayout(false);

        }

        #endregion

        private WebBrowserControl webBrowserControl1;
    }
}
