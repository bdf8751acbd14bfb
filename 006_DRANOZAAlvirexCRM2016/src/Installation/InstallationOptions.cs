/*
 * Holds the shared state of an installation run: sub-option objects, CRM server and credentials,
 * SQL instance, current operation, step and results, with a static Current instance that
 * components can share. Progress reaches listeners through OnStepChange via Raise and
 * RaiseProgress. SQL and organization lookups cache their answers in fields and fall back to the
 * configuration database or an interactive prompt. SQL work runs through ImpersonatedInvoke so the
 * stored UserName and Password can apply as a Windows identity.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    using DRANOZA.Alvirex.Collections;
    using DRANOZA.Alvirex.Collections.Implementations.Net20;
    using DRANOZA.Alvirex.CRM2016.Translation;
    using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
    using DRANOZA.Alvirex.Library;
    using DRANOZA.Alvirex.ServiceContext;
    using Microsoft.Crm.Sdk.Messages;
    using Microsoft.Xrm.Sdk;
    using System;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A class to keep installation options equall touched by all involved components
    /// it is a utility container
    /// </summary>
    public class InstallationOptions

    {

        /// <summary>
        /// Resolved once in the constructor from the global service context; it supplies the server
        /// URL and the config-database SQL instance.
        /// </summary>
        private ICrmModuleUtils utils;

        /// <summary>
        /// Every sub-option object is created here so none of the get-only properties starts as
        /// null; ServerUrl is read once here and afterwards changes only through its setter.
        /// </summary>
        public InstallationOptions()
        {
            Objects = new ObjectCollection();
            LangPackInstallOptions = new LangPackInstallationOptions();
            ExportTranslationOptions = new ExportTranslationOptions();
            DeployOptions = new DeployOptions();
            Dialogue = new NullDialogue();
            SynchOptions = new SyncOptions();
            this.Result = new OpertaionResults();
            // The service must already be registered in GlobalContext, because the static Current
            // field runs this constructor the first time the class is used.
            this.utils = DRANOZA.GlobalContext.GetService<ICrmModuleUtils>();
            this.ServerUrl = this.utils.GetServerUrl(false);

        }

        public LangPackInstallationOptions LangPackInstallOptions { get; private set; }

        public ExportTranslationOptions ExportTranslationOptions { get; private set; }

        public DeployOptions DeployOptions { get; private set; }

        public SyncOptions SynchOptions { get; private set; }

        public bool DonotSignResourceAssemblies { get; set; }

        public IAlvirexModule Module { get; set; }





        /// <summary>
        /// Reading goes through GetSqlInstance with ask true, so the first read while no instance
        /// is known can open the SQL dialog in an interactive session; setting writes the cache
        /// field directly and skips any check.
        /// </summary>
        public string SqlInstanceName
        {
            get { return this.GetSqlInstance(false, true); }
            set { this.m_SqlInstance = value; }
        }


        public IObjectCollection Objects
        {
            get;
            private set;
        }

        public IInstallerDialogue Dialogue { get; set; }

        public string ServerUrl { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool Success { get; set; }

        public OpertaionResults Result { get; set; }

        public string OrganizationName { get; set; }

        public KnownOperations Operation { get; set; }

        public event StepChange OnStepChange;
        /// <summary>
        /// Created by the static initializer, so it exists before any code reads it and is shared
        /// by every component that uses Current rather than its own instance.
        /// </summary>
        public static InstallationOptions Current = new InstallationOptions();
        public Exception LastException { get; set; }

        public KnownSteps_Deprecated Step { get; set; }

        public StepStates StepState { get; set; }

        public string DialogItem { get; set; }



        /// <summary>
        /// The callback fills in the event arguments first; its Step is then copied onto this
        /// options object before any handler runs, so handlers reading Option.Step see the new
        /// step. With no subscribers only that copy happens.
        /// </summary>
        public void Raise(object sender, Action<StepChangeEventArgs> args)
        {
            StepChangeEventArgs arg = new StepChangeEventArgs();
            arg.Option = this;
            args(arg);
            arg.Option.Step = arg.Step;
            if (OnStepChange != null)
                OnStepChange(sender, arg);

        }

        /// <summary>
        /// Sends a message and optional percentage without touching Step; it returns true in every
        /// case, so the result carries no success information.
        /// </summary>
        public bool RaiseProgress(object sender, string label, int? progress)
        {
            StepChangeEventArgs arg = new StepChangeEventArgs();
            arg.Option = this;
            arg.StepMessage = label;
            arg.StepProgess = progress;
            if (OnStepChange != null)
                OnStepChange(sender, arg);
            return true;
        }
        public bool RaiseProgress(string label, int? progress)
        {
            return this.RaiseProgress(null, label, progress);
        }

        /// <summary>
        /// Returns the exception rather than throwing it; the issue's enum name is kept in HelpLink
        /// so a catcher can tell which known issue it was.
        /// </summary>
        public Exception CreateIssue(string message, KnownIssues issue)
        {
            return new Exception(message) { HelpLink = issue.ToString() };
        }




        #region organization service

        /// <summary>
        /// Builds a new helper from the current server, organization and credentials on each call,
        /// so it uses whatever values are set at that moment.
        /// </summary>
        public LangPackOrganizationServices GetOrganizationServiceHelper()
        {
            LangPackOrganizationServices service =
                new LangPackOrganizationServices(ServerUrl, OrganizationName, UserName, Password);
            return service;
        }


        /// <summary>
        /// On success the organization name reported by the service overwrites OrganizationName; a
        /// null service gives false and leaves the name unchanged.
        /// </summary>
        public bool IsOrganizationValid(bool refresh = false, bool ask = false)
        {

            IOrganizationServiceEx service = GN_Alvirex_Crm2016.TryGetValidOrganizationService(this, refresh, ask);
            if (service != null)
            {
                this.OrganizationName = service.OrganizationName;
                return service.IsConnected();
            }
            else
                return false;
        }


        public bool AskForOrganizationDataByDefault { get; set; }



        #endregion

        #region sql



        /// <summary>
        /// A blank cached instance is first replaced by the configuration database value; the
        /// result is true only if an instance name exists and a connection to it can be created,
        /// all run through ImpersonatedInvoke.
        /// </summary>
        public bool IsSqlConnectionValid()
        {

            bool result = false; ;
            this.ImpersonatedInvoke(() =>
            {
                m_SqlInstance = string.IsNullOrWhiteSpace(m_SqlInstance) ? utils.GetConfigDbSqlInstance() : m_SqlInstance;
                SqlHelper sqlHelper = new SqlHelper();
                result = !string.IsNullOrWhiteSpace(m_SqlInstance) ? sqlHelper.CreateSQLConnection(m_SqlInstance) != null : false;
            });

            return result;
        }

        /// <summary>
        /// Null means not yet resolved, while an empty string set by Cancel counts as resolved, so
        /// later calls without refresh return empty without asking again.
        /// </summary>
        private string m_SqlInstance = null;
        /// <summary>
        /// A non-blank configuration value replaces the cached one. The dialog appears only in an
        /// interactive session with ask true, and then when foraceAsk is set or the connection test
        /// fails. Example: cache null, config empty, connection fails, interactive: the form opens
        /// with the cached value prefilled.
        /// </summary>
        public string GetSqlInstance(bool refresh = false, bool ask = true, bool foraceAsk = false)
        {

            if (m_SqlInstance == null || refresh)
            {

                string instance = utils.GetConfigDbSqlInstance();
                m_SqlInstance = (string.IsNullOrWhiteSpace(instance)) ? m_SqlInstance : instance;
                SqlHelper sqlHelper = new SqlHelper();
                ask = ask && Environment.UserInteractive;
                if ((foraceAsk || !(IsSqlConnectionValid())) && ask)
                {
                    GenericAskForm frm = new GenericAskForm();
                    frm.StartPosition = FormStartPosition.CenterScreen;
                    frm.TopMost = true;
                    frm.CaptionLabel.Text = CrmModuleResources.LBL_SqlInstanceRequired;
                    frm.Label1.Text = CrmModuleResources.LBL_SQL_SERVER_NAME;
                    frm.Label2.Text = CrmModuleResources.LBL_SQL_USER_NAME;
                    frm.Label2.Visible = true;
                    frm.Label3.Text = CrmModuleResources.LBL_SQL_Password;
                    frm.Label3.Visible = true;
                    frm.TextBox3.RightToLeft = RightToLeft.No;
                    frm.TextBox2.RightToLeft = RightToLeft.No;
                    frm.TextBox1.RightToLeft = RightToLeft.No;
                    frm.TextBox3.UseSystemPasswordChar = true;
                    frm.TextBox2.Visible = true;
                    frm.TextBox3.Visible = true;
                    frm.Label4.Visible = false;
                    frm.TextBox4.Visible = false;
                    frm.TextBox1.Text = m_SqlInstance;
                    frm.Button1.Text = CrmModuleResources.LBL_OK;
                    frm.Button2.Text = CrmModuleResources.LBL_TestConnection;
                    frm.Button3.Text = CrmModuleResources.LBL_Cancel;
                    frm.TextBox1.Text = m_SqlInstance;
                    frm.TextBox2.Text = this.UserName;
                    frm.TextBox3.Text = this.Password;
                    frm.Button1.Click += (x, y) =>
                    {
                        this.UserName = frm.TextBox2.Text;
                        this.Password = frm.TextBox3.Text;
                        m_SqlInstance = frm.TextBox1.Text;
                        frm.Close();
                    };
                    frm.Button3.Click += (x, y) =>
                    {
                        m_SqlInstance = "";
                        frm.Close();
                    };
                    // Test copies the typed credentials first so ImpersonatedInvoke uses them,
                    // then shows success or failure without closing the form or changing the
                    // cached instance.
                    frm.Button2.Click += (x, y) =>
                    {
                        this.UserName = frm.TextBox2.Text;
                        this.Password = frm.TextBox3.Text;

                        this.ImpersonatedInvoke(() =>
                        {
                            frm.MessageLabel.Text = (sqlHelper.CreateSQLConnection(frm.TextBox1.Text) != null) ? CrmModuleResources.MSG_SQL_CONNECTION_SUCCESS : CrmModuleResources.MSG_SQL_CONNECTION_FAILED;
                        });
                    };
                    // Modal, so the method returns only after the form closes; closing the window
                    // without OK or Cancel leaves the cache as it was.
                    frm.ShowDialog();
                }
            }
            return m_SqlInstance;
        }

        #endregion

        #region utility

        /// <summary>
        /// Unlike IsOrganizationValid this does not store the name, and it returns an empty string
        /// when no service is found.
        /// </summary>
        public string GetOrganizationName(bool refresh = false, bool ask = false)
        {

            IOrganizationServiceEx service = GN_Alvirex_Crm2016.TryGetValidOrganizationService(this, refresh, ask);
            return (service == null) ? "" : service.OrganizationName;
        }



        public void ImpersonatedInvoke(Action action)
        {
            IDisposable impersonation = null;
            ICrmModuleUtils util = CrmModuleContext.Instance.Utils;

            var domain = (!string.IsNullOrWhiteSpace(UserName) && UserName.IndexOf("\\") >= 0) ? UserName.Split('\\')[0] : "";
            var user = (!string.IsNullOrWhiteSpace(UserName) && UserName.IndexOf("\\") >= 0) ? UserName.Split('\\')[1] : "";
            if (!string.IsNullOrEmpty(this.UserName) && (!string.IsNullOrWhiteSpace(this.Password) && !string.IsNullOrWhiteSpace(domain)))
            {
                try
                {
                    impersonation = util.Impersonate(user, domain, this.Password);
                }
                catch (Exception) { }
            }

            if (impersonation != null)
            {
                // Disposing the returned object ends the impersonation once the action finishes or
                // throws.
                using (impersonation)
                {
                    action();
                }
            }
            else
                action();
        }




        #endregion






        public TranslationZipFile UserTranslationArchive { get; set; }


        /// <summary>
        /// Null when no archive is set or the archive yields no Excel XML file.
        /// </summary>
        public ExcelXmlFile Xl
        {
            get
            {
                return (UserTranslationArchive != null && UserTranslationArchive.GetExcelXmlFile() != null) ? UserTranslationArchive.GetExcelXmlFile() : null;

            }
        }


        /// <summary>
        /// Null means the organization could not be validated; otherwise true when code 1065 is
        /// among the language packs the organization has provisioned.
        /// </summary>
        public bool? IsPersianLanguageProvisioned()
        {
            bool? result = null;
            if (this.IsOrganizationValid())
            {
                var task = this.GetOrganizationServiceHelper().RetrieveProvisionedLanguagePacks();
                result = task.Contains(1065);
            }
            return result;
        }


    }
}
