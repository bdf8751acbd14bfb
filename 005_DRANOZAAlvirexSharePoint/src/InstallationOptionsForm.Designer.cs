namespace DRANOZA.Alvirex.SharePoint
{
    partial class InstallationOptionsForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.chkPersianDate = new System.Windows.Forms.CheckBox();
            this.chkLangPack = new System.Windows.Forms.CheckBox();
            this.chkBuild = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkPersianDate
            // 
            this.chkPersianDate.AutoSize = true;
            this.chkPersianDate.Checked = true;
            this.chkPersianDate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkPersianDate.Location = new System.Drawing.Point(272, 93);
            this.chkPersianDate.Name = "chkPersianDate";
            this.chkPersianDate.Size = new System.Drawing.Size(146, 21);
            this.chkPersianDate.TabIndex = 0;
            this.chkPersianDate.Text = "نصب تقویم شمسی";
            this.chkPersianDate.UseVisualStyleBackColor = true;
            // 
            // chkLangPack
            // 
            this.chkLangPack.AutoSize = true;
            this.chkLangPack.Checked = true;
            this.chkLangPack.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLangPack.Location = new System.Drawing.Point(288, 121);
            this.chkLangPack.Name = "chkLangPack";
            this.chkLangPack.Size = new System.Drawing.Size(128, 21);
            this.chkLangPack.TabIndex = 1;
            this.chkLangPack.Text = "نصب زبان فارسی";
            this.chkLangPack.UseVisualStyleBackColor = true;
            // 
            // chkBuild
            // 
            this.chkBuild.AutoSize = true;
            this.chkBuild.Location = new System.Drawing.Point(276, 148);
            this.chkBuild.Name = "chkBuild";
            this.chkBuild.Size = new System.Drawing.Size(140, 21);
            this.chkBuild.TabIndex = 2;
            this.chkBuild.Text = "ساخت زبان فارسی";
            this.chkBuild.UseVisualStyleBackColor = true;
            this.chkBuild.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(2, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(455, 81);
            this.label1.TabIndex = 4;
            this.label1.Text = "موارد مورد نیاز را انتخاب کنید.\r\nشما می\u200Cتوانید تقویم شمسی یا زبان فارسی را نصب کنید. برنامه\u200Cی نصب همچنین می\u200Cتواند، پیش از نصب فایل\u200Cهای لازم را بر اساس ترجمه\u200Cی شما بازسازی کند.";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(28, 190);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(87, 29);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "تایید";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // InstallationOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 239);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkBuild);
            this.Controls.Add(this.chkLangPack);
            this.Controls.Add(this.chkPersianDate);
            this.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "InstallationOptionsForm";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Parnian Install Options";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkPersianDate;
        private System.Windows.Forms.CheckBox chkLangPack;
        private System.Windows.Forms.CheckBox chkBuild;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnOk;
    }
}
