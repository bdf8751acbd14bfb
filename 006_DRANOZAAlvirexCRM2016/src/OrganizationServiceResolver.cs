/*
 * Returns the CRM organization name stored in the installation options and, when asked to,
 * collects it through a modal dialog. When the stored name is blank or a refresh is requested in
 * an interactive session, a generic ask form is set up for URL, user name and password. Its
 * test-connection button lists the server's organization names into a combo box, and its OK button
 * writes the selected values back into the shared options.
 */
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.ServiceContext;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk.WebServiceClient;
using DRANOZA.Alvirex.CRM2016.Installation;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DRANOZA.Alvirex.CRM2016
{
    internal class OrganizationServiceResolver : IOrganizationServiceResolver
    {
        /// <summary>
        /// Created once in the constructor and reused by the test-connection handler to fetch
        /// organization names.
        /// </summary>
        IOrganizationServiceEx organizationService;
        IObjectFactory factory;
        /// <summary>
        /// Shared mutable state: the dialog handlers write into it, and GetOrganizationName returns
        /// its OrganizationName.
        /// </summary>
        InstallationOptions options;
        public OrganizationServiceResolver(IObjectFactory factory,InstallationOptions options)
        {
            this.factory = factory;
            this.options = options;
            this.organizationService = GN_Alvirex_Crm2016.CreateOrganizationServices(factory, "", "", "", "");
        }

        public string GetOrganizationName(bool refresh = false, bool ask = false)
        {
            // A non-blank stored name is returned without prompting unless refresh is true.
            if (string.IsNullOrWhiteSpace(this.options.OrganizationName) || refresh)
            {
                // When ask is false or the session is not interactive, the current value is
                // returned, which may still be blank.
                if (ask && Environment.UserInteractive)
                {
                    var frm = new GenericAskForm();
                    frm.Text = "Ask Organization";
                    frm.CaptionLabel.Text = CrmModuleResources.LBL_Organization_Name_Required;
                    frm.Label1.Text = CrmModuleResources.LBL_Organization_Name;
                    frm.TextBox1.RightToLeft = RightToLeft.No;
                    // The text box is hidden and the combo box takes its position and width,
                    // staying disabled until a test connection returns names.
                    frm.TextBox1.Visible = false;
                    frm.ComboBox1.Top = frm.TextBox1.Top;
                    frm.ComboBox1.Left = frm.TextBox1.Left;
                    frm.ComboBox1.Width = frm.TextBox1.Width;
                    frm.ComboBox1.Visible = true;
                    frm.ComboBox1.Enabled = false;
                    frm.ComboBox1.Text = this.options.OrganizationName;

                    frm.Label2.Text = "Url";
                    frm.TextBox2.Enabled = true;

                    frm.TextBox3.RightToLeft = RightToLeft.No;
                    frm.Label3.Text = CrmModuleResources.LBL_SQL_USER_NAME;

                    frm.Label4.Text = CrmModuleResources.LBL_SQL_Password;
                    frm.TextBox4.RightToLeft = RightToLeft.No;
                    frm.TextBox4.UseSystemPasswordChar = true;

                    frm.StartPosition = FormStartPosition.CenterScreen;
                    frm.TopMost = true;

                    frm.Button1.Text = CrmModuleResources.LBL_OK;
                    frm.Button2.Text = CrmModuleResources.LBL_TestConnection;
                    frm.Button3.Text = CrmModuleResources.LBL_Cancel;


                    // OK stores name, user and password but not the URL; the URL is written only
                    // by the test-connection handler.
                    frm.Button1.Click += (x, y) => {
                        this.options.OrganizationName = frm.ComboBox1.Text;
                        this.options.UserName = frm.TextBox3.Text;
                        this.options.Password = frm.TextBox4.Text;
                        frm.Close();
                    };
                    frm.Button2.Click += (x, y) => {


                        frm.MessageLabel.Text = "Connecting";
                        // Options are overwritten before the attempt, so they keep these values
                        // even if the connection fails.
                        this.options.OrganizationName = frm.ComboBox1.Text;
                        this.options.ServerUrl = frm.TextBox2.Text;
                        this.options.UserName = frm.TextBox3.Text;
                        this.options.Password = frm.TextBox4.Text;

                        List<String> names = new List<string>();
                        var rslt = ServiceContextBase<CrmModuleContext, ICrmModuleContext>.Instance.Utils.Run(() =>
                        {
                            names = this.organizationService.GetOrganizationNames().ToList();
                            return true;
                        }, (p,q) => frm.MessageLabel.Text += ".", null, false);

                        frm.ComboBox1.Items.Clear();
                        frm.ComboBox1.Items.AddRange(names.ToArray());
                        // A typed name is kept only if the server returned it; with names {A, B}
                        // and text C, the text becomes A, or empty when no names come back.
                        if (!(names.Contains(frm.ComboBox1.Text)))
                            frm.ComboBox1.Text = names.Count > 0 ? names[0] : "";
                        // An empty list disables the combo box and shows the failure message.
                        frm.ComboBox1.Enabled = names.Count > 0;
                        frm.MessageLabel.Text = names.Count <= 0 ? CrmModuleResources.LBL_Organization_Name_FAILED : CrmModuleResources.LBL_Organization_Name_SUCCESS;
                    };
                    frm.Button3.Click += (x, y) =>
                    {
                        frm.Close();
                    };
                    // Blocks until a button closes the form; Cancel leaves whatever the
                    // test-connection handler already stored.
                    frm.ShowDialog();

                }
            }
            return options.OrganizationName;

        }

    }
}
