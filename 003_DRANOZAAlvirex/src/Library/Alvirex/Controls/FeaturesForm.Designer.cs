namespace DRANOZA.Alvirex.Library.Alvirex.Controls
{
    partial class FeaturesForm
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
            this.webBrowserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserControl1.DocumentText = "";
            this.webBrowserControl1.HTMLModulePath = null;
            this.webBrowserControl1.HTMLResourceManager = null;
            this.webBrowserControl1.Location = new System.Drawing.Point(0, 0);
            this.webBrowserControl1.Module = null;
            this.webBrowserControl1.Name = "webBrowserControl1";
            this.webBrowserControl1.Size = new System.Drawing.Size(284, 262);
            this.webBrowserControl1.TabIndex = 0;
            // 
            // FeaturesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.webBrowserControl1);
            this.Name = "FeaturesForm";
            this.Text = "FeaturesForm";
            this.ResumeLayout(false);

        }

        #endregion

        private DRANOZA.Alvirex.Library.Controls.WebBrowserControl webBrowserControl1;
    }
}
