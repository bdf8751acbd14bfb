/*
 * Drives a settings page hosted in an embedded web browser, mapping fixed HTML element ids to
 * click handlers and status fields for a CRM module. On each button click it calls the shared
 * module application service to check the license, enable or disable the module, export
 * translation files, or build, deploy and post-deploy components. Build and custom operations read
 * the translation file chosen on the page, turn it into a translation archive, store it on the
 * shared installation options, and then run a saga. ExecuteSaga runs a saga and turns its
 * per-action statuses into a result message and a success flag. InitializeControls must run before
 * any handler, because it creates the control wrapper that the handlers and RefreshModuleStatus
 * use.
 */
using DRANOZA;
using DRANOZA.Alvirex.CRM;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Controls;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Timers;
using System.Windows.Forms;
using System.Xml;

namespace DRANOZA.Alvirex.CRM2016
{
    class SettingsPageController : BrowserControllerBase
    {
        /// <summary>
        /// Typed access to page elements; each property getter calls GetOrAddControlById with its
        /// own fixed id on every read, so the ids here must match the element ids in the page
        /// markup.
        /// </summary>
        public class ViewControls
        {
            public WebBrowserControl Browser { get; private set; }
            public ViewControls(WebBrowserControl browser)
            {
                Browser = browser;
            }

            public WebControl LicenseManagement
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_LICENCE_MANAGEMENT");

                }
            }

            public WebControl CheckLicense
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_CHECK_LICENSE");

                }
            }

            public WebControl LicenseOK
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_LICENSE_OK");

                }
            }
            public WebControl LicenseFailed
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_LICENSE_FAILED");

                }
            }

            public WebControl EnableModule
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_ENABLE_MODULE");

                }
            }

            public WebControl DisableModule
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_DISABLE_MODULE");

                }
            }

            public WebControl Build
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_BUILD");

                }
            }

            public WebControl Export
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_EXPORT_EXCEL");

                }
            }
            public WebControl ExportZip
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_EXPORT_ZIP");

                }
            }

            public WebControl BuildExportZip
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_BUILD_EXPORT_ZIP");

                }
            }

            public WebControl SelectOrganization
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_SELECT_ORGANIZATION");

                }
            }

            public WebControl OrganizarionName
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_ORGANIZATION_NAME");

                }
            }

            public WebControl BrowseTranslation
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_BROWSE");

                }
            }

            public WebControl TransltionFile
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_TRANSLATION_FILE");

                }
            }


            public WebControl OpenConsole
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_DISPLAY_CONSOLE");
                }
            }



            public WebControl BtnLogViewer
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_LOGVIEWER");
                }
            }

            public WebControl Enabled
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_ENABLED");
                }
            }
            public WebControl Active
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_ACTIVE");
                }
            }
            public WebControl Licensed
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_LICENSED");
                }
            }
            public WebControl Valid
            {
                get
                {
                    return Browser.GetOrAddControlById("ID_VALID");
                }
            }
            public WebControl BtnCustomOperations
            {
                get
                {
                    return Browser.GetOrAddControlById("BTN_CUSTOM_OPERATION");
                }
            }
            public WebControl ChkWebResources
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_WEB_RESOURCES");
                }
            }
            public WebControl ChkSqlComponents
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_SQL_COMPONENTS");
                }
            }
            public WebControl ChkUpdateTranslation
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_UPDATE_TRANSLATION");
                }
            }
            public WebControl ChkBuildAssemblies
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_BUILD_ASSEEMBLIES");
                }
            }
            public WebControl ChkBuildXmlFiles
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_BUILD_XmlFiles");
                }
            }

            public WebControl ChkDateJs
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_DATEJS");
                }
            }
            public WebControl ChkProvision
            {
                get
                {
                    return Browser.GetOrAddControlById("CHK_PROVISION_PERSIAN_LANGUAGE");
                }
            }
        }

        /// <summary>
        /// Set in InitializeControls; stays null until the base controller hands over a browser.
        /// </summary>
        WebBrowserControl _browserControl;
        ICrmModuleContext _CrmModuleContext;
        ICrmModuleApplication _CrmModuleApplication;
        /// <summary>
        /// Shared, process-wide options taken from InstallationOptions.Current; Build and
        /// UseTranslationFile write the chosen translation archive into it before a saga runs.
        /// </summary>
        public InstallationOptions _installationOptions;

        public ViewControls Controls { get; private set; }
        /// <summary>
        /// Service references are resolved at construction, so handlers wired later always use the
        /// same context, application service and options instances.
        /// </summary>
        public SettingsPageController()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            // The module context is a static singleton from ServiceContextBase, and the
            // application services and installation options are read through it once and cached in
            // fields.
            _CrmModuleContext = ServiceContextBase<CrmModuleContext, ICrmModuleContext>.Instance;
            _CrmModuleApplication = _CrmModuleContext.ApplicationServices;
            _installationOptions = InstallationOptions.Current;
        }

        public override void InitializeControls(WebBrowserControl browser)
        {
            // The base initialization runs first, and only then are the control wrapper and
            // handlers created on the same browser instance.
            base.InitializeControls(browser);
            this._browserControl = browser;
            Controls = new ViewControls(browser);
            Controls.LicenseManagement.Click = (ctrl) =>
            {
                this._CrmModuleApplication.DisplayLicenseManagementForm();
            };
            // Shows exactly one of the OK or failed elements, whichever matches the boolean
            // license check.
            Controls.CheckLicense.Click = (ctrl) =>
            {
                var licensed = this._CrmModuleApplication.CheckLicesne();
                Controls.LicenseFailed.Visible = !licensed;
                Controls.LicenseOK.Visible = licensed;
            };
            // After the enable saga runs, the page status fields are read again so they show the
            // module's new state.
            Controls.EnableModule.Click = (ctrl) =>
            {
                var res = this._CrmModuleApplication.ExceuteEnableAlvirexModuleSaga();
                RefreshModuleStatus();
            };
            Controls.DisableModule.Click = (ctrl) =>
            {
                // The boolean result picks which of two fixed messages is shown, after the status
                // fields have been refreshed.
                var res = this._CrmModuleApplication.DisableModule();
                this.RefreshModuleStatus();
                MessageBox.Show(res ? "پرنيان غير فعال شد." : "اشكالي درغير فعال كردن پرنيان بوجود آمد.");
            };

            this.Controls.Build.Click = ctl =>
            {
                this.Build();
            };
            this.Controls.Export.Click = ctl =>
            {
                this.ExportTranslation(ctl, false);
            };
            this.Controls.ExportZip.Click = ctl => ExportTranslation(ctl, true);

            this.Controls.BuildExportZip.Click = ctl =>
            {
                BuildAndExportArchive();
            };

            this.Controls.SelectOrganization.Click = ctl =>
            {
                // The organization name returned by the installation options is written into the
                // page's name field.
                this.Controls.OrganizarionName.Value = _installationOptions.GetOrganizationName(true, true);

            };

            this.Controls.BrowseTranslation.Click = ctl =>
            {
                var dialog = new OpenFileDialog();
                // Two filter entries, xml and zip; the chosen path goes into the translation file
                // field, which Build and UseTranslationFile later read.
                dialog.Filter = "Strings Xml Excel|*.xml|Translation Zip|*.zip";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.Controls.TransltionFile.Value = dialog.FileName;
                }

            };
            // These three buttons use event subscription (+=) rather than the Click assignment
            // used above, so a second call to InitializeControls would attach their handlers
            // again.
            Controls.BtnCustomOperations.OnClick += BtnCustomOperations_OnClick;
            Controls.OpenConsole.OnClick += OpenConsole_OnClick;
            Controls.BtnLogViewer.OnClick += BtnLogViewer_OnClick;

            // Fills the status fields as soon as the page is wired, before the user clicks
            // anything.
            RefreshModuleStatus();


        }

        /// <summary>
        /// Runs the installation saga with only the steps picked by the page checkboxes, and never
        /// checks the license, deploys unconditionally or resets IIS.
        /// </summary>
        private void BtnCustomOperations_OnClick(object sender, HtmlElementEventArgs e)
        {
            var saga = _CrmModuleApplication.GetInstallationSaga(cfg =>
            {
                cfg.CheckLicense = false;
                cfg.Deploy = false;
                cfg.IISReset = false;

                cfg.BuildAssemblies = Controls.ChkBuildAssemblies.ValueAsBool;
                cfg.BuildXmlFiles = Controls.ChkBuildXmlFiles.ValueAsBool;

                // Derived flags follow the checkboxes. With only ChkBuildAssemblies checked,
                // Build, DeployAssemblies, DeployFiles and Deploy all become true. With only
                // ChkBuildXmlFiles checked, DeployAssemblies stays false but DeployFiles and
                // Deploy are true. With neither checked, all build and deploy flags are false.
                cfg.Build = cfg.BuildAssemblies || cfg.BuildXmlFiles;

                cfg.DeployAssemblies = cfg.BuildAssemblies;
                cfg.DeployFiles = cfg.BuildXmlFiles || cfg.DeployAssemblies;

                cfg.Deploy = cfg.DeployAssemblies || cfg.DeployFiles;

                // This true value is overwritten a few lines below by the OR of the four
                // post-deploy checkboxes, so PostDeploy ends up false when none of them is
                // checked.
                cfg.PostDeploy = true;
                cfg.PostDeployUploadTranslation = Controls.ChkUpdateTranslation.ValueAsBool;
                cfg.PostDeploySql = Controls.ChkSqlComponents.ValueAsBool;
                cfg.PostDeployWebResources = Controls.ChkWebResources.ValueAsBool;
                cfg.PostDeployProvision = Controls.ChkProvision.ValueAsBool;

                cfg.PostDeploy = cfg.PostDeploySql || cfg.PostDeployUploadTranslation || cfg.PostDeployWebResources || cfg.PostDeployProvision;

                cfg.PersianDate = Controls.ChkDateJs.ValueAsBool;

            });
            // Attaches the chosen translation file to the shared options before execution. Any
            // error in that step is swallowed, so the saga still runs with whatever archive the
            // options already held.
            UseTranslationFile(_installationOptions);
            saga.ExecuteEx(cfg =>
            {
                // Asks for organization data interactively by default and uses the standard
                // progress dialogue for this run.
                cfg.GetInstallationOptions().AskForOrganizationDataByDefault = true;
                cfg.UseDefaultInteractiveDialogue();
            }
            );
        }
        void RefreshModuleStatus()
        {
            var mod = this._CrmModuleContext.AlvirexModule;
            // ReadStatus(true) must run before the flags are read, so each field shows the freshly
            // read state as the string "TRUE" or "FALSE".
            mod.ReadStatus(true);
            this.Controls.Active.Value = mod.IsActive ? "TRUE" : "FALSE";
            this.Controls.Licensed.Value = mod.Islicensed ? "TRUE" : "FALSE";
            this.Controls.Enabled.Value = mod.IsEnabled ? "TRUE" : "FALSE";
            this.Controls.Valid.Value = mod.IsValid ? "TRUE" : "FALSE";
        }

        private void BtnLogViewer_OnClick(object sender, HtmlElementEventArgs e)
        {
            var f = new DRANOZA.Alvirex.Controls.LogViewerForm();
            f.ShowDialog();
        }

        private void OpenConsole_OnClick(object sender, HtmlElementEventArgs e)
        {
            var f = new DRANOZA.Alvirex.Controls.ConsoleForm();
            f.ShowDialog();
        }

        /// <summary>
        /// The result is captured by the AfterExecute closure, so the method returns false if that
        /// callback never runs. It is true only when the run was not canceled and no critical
        /// action failed.
        /// </summary>
        public bool ExecuteSaga(ISagaAction saga)
        {
            var result = false;
            saga.BeforeExecute = ctx =>
            {
                ctx.Dialogue.PrimaryCaption = CrmModuleResources.SAGA_INSTALL_PRIMARY_CAPTION;
                ctx.Dialogue.PrimaryDescription = CrmModuleResources.SAGA_INSTALL_PRIMARY_DESCRIPTION;

            };
            saga.AfterExecute = ctx =>
            {
                var canceled = ctx.Canceled;
                // "failed" counts only critical actions that ran and did not succeed, so a
                // critical action with status NotExecuted does not count. "warning" counts every
                // action whose status is not Successful, including NotExecuted ones.
                var failed = saga.GetAllActions().Count(x => x.Status != SagaStatus.Successful && x.Status != SagaStatus.NotExecuted && x.Level == SagaImportanceLevel.Critical);
                var warning = saga.GetAllActions().Count(x => x.Status != SagaStatus.Successful);
                // Message priority is canceled, then failed, then warning, then success. Example:
                // with one non-critical action NotExecuted and the rest Successful, failed is 0
                // and warning is 1, so the message is success-with-warning and the result is true.
                // With one critical action failed, the message is FAILED and the result is false.
                ctx.Dialogue.PrimaryDescription = canceled ? CrmModuleResources.SAGA_INSTALL_CANCELED : failed > 0 ? CrmModuleResources.SAGA_INSTALL_FAILED : warning > 0 ? CrmModuleResources.SAGA_INSTALL_SUCESS_WITH_WARNING : CrmModuleResources.SAGA_INSTALL_SUCCESS;
                result = failed == 0 && !canceled;
            };
            saga.Execute(x =>
            {
                // The shared installation options become the saga's context object, so the archive
                // set by Build is visible to its steps.
                x.ContextObject = this._installationOptions;
                x.UseDefaultInteractiveDialogue();
                x.Dialogue.PrimaryCaption = CrmModuleResources.SAGA_PersianDate_EnableAlvirexModule;
                x.Dialogue.PrimaryDescription = "";
                // Parents the dialogue to the current process's main window, falling back to
                // IntPtr.Zero. Any exception while reading the process is ignored and leaves the
                // handle unchanged.
                x.ConfigureDialogue = y =>
                {
                    try
                    {
                        y.ParentWindowHandle = Process.GetCurrentProcess()?.MainWindowHandle ?? IntPtr.Zero;
                    }
                    catch
                    {
                    }
                };
            });

            return result;
        }
        protected static ILogger log = typeof(SettingsPageController).GetLogger();

        /// <summary>
        /// Saves the latest translation archive either as a zip file or as its Excel XML file,
        /// depending on which button was clicked.
        /// </summary>
        private void ExportTranslation(WebControl ctrl, bool zip)
        {
            var dialog = new SaveFileDialog();
            dialog.DefaultExt = zip ? "zip" : "xml";
            dialog.Filter = "Translation Strings (Excel)|*.xml|Translation Arcive|*.zip";
            // FilterIndex is 1-based in WinForms, so 2 preselects the zip entry and 1 the xml
            // entry, matching DefaultExt.
            dialog.FilterIndex = zip ? 2 : 1;
            var isSaved = false;
            try
            {
                var res = dialog.ShowDialog();
                // The archive is fetched even when the dialog is canceled, so a failure to load it
                // is reported in the error message box whether or not a file was picked.
                var archive = UtilsEx.GetLatestTranslationZip();
                if (res == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.FileName))
                {
                    // An existing target file is deleted first, so the save always writes a new
                    // file.
                    if (File.Exists(dialog.FileName)) File.Delete(dialog.FileName);
                    if (zip)
                        archive.SaveAs(dialog.FileName);
                    else
                        archive.GetExcelXmlFile().Save(dialog.FileName);
                    isSaved = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured: " + ex.Message);
            }
            // The success message is shown outside the try, and only when the save finished
            // without an exception.
            if (isSaved)
            {
                MessageBox.Show("Translation Successfully Saved: " + dialog.FileName);
            }
        }

        /// <summary>
        /// Loads the chosen translation file into options.UserTranslationArchive and returns the
        /// same options object. Any failure, such as an invalid file, is silently ignored and
        /// leaves the previous archive in place. An empty or missing path also changes nothing.
        /// </summary>
        InstallationOptions UseTranslationFile(InstallationOptions options)
        {
            try
            {
                var path = Controls.TransltionFile.Value;
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    // The lowercased path is checked only for an "xml" ending, and every other
                    // path, including .zip, is opened as a translation archive.
                    if (path.ToLowerInvariant().EndsWith("xml"))
                    {
                        var xml = new ExcelXmlFile();
                        xml.Open(path);
                        if (xml.LocalizedLabels == null || !xml.Validate(false))
                            throw new Exception("Invalid File." + "");
                        // An XML file is turned into a full archive: the latest archive is taken
                        // and its CrmTranslations.xml entry is replaced with the validated XML
                        // text.
                        var archive = UtilsEx.GetLatestTranslationZip();
                        archive.Remove("CrmTranslations.xml");
                        archive.AddFile("CrmTranslations.xml", xml.XmlDocument.OuterXml);
                        options.UserTranslationArchive = archive;
                    }
                    else
                    {
                        var archive = new TranslationZipFile();
                        archive.Open(path);
                        // A zip is accepted only if it has at least one entry and contains a
                        // CrmTranslations.xml entry.
                        if (archive.Entries == null || archive.Entries.Count == 0 || archive.GetByName("CrmTranslations.xml") == null)
                        {
                            throw new Exception("Invalid Archive!" + "");
                        }
                        options.UserTranslationArchive = archive;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return options;
        }
        /// <summary>
        /// Builds the translation zip through the translation context's saga with translation
        /// import turned on, and shows the outcome through ExecuteSaga, whose boolean result is
        /// ignored here.
        /// </summary>
        private void BuildAndExportArchive()
        {
            var saga = this._CrmModuleContext.TranslationContext.ApplicationServices.GetBuildTranslationZipFileSaga(null, cfg =>
                cfg.DeployOptions.DoNotImportTranslation = false
                );

            ExecuteSaga(saga);

        }

        /// <summary>
        /// Runs the full build, deploy and post-deploy saga, using the page's translation file if
        /// one is given.
        /// </summary>
        private void Build()
        {

            var filePath = Controls.TransltionFile.Value;

            try
            {
                // The archive is cleared first, so an empty path builds with no user translation.
                // Unlike UseTranslationFile, a missing or invalid file throws here, and the saga
                // is skipped and the error message shown.
                _installationOptions.UserTranslationArchive = null;
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    if (!File.Exists(filePath)) throw new FileNotFoundException(filePath);
                    if (filePath.ToLowerInvariant().EndsWith("xml"))
                    {
                        var xml = new ExcelXmlFile();
                        xml.Open(filePath);
                        if (xml.LocalizedLabels == null || !xml.Validate(false))
                            throw new Exception("Invalid File." + "");
                        var archive = UtilsEx.GetLatestTranslationZip();
                        archive.Remove("CrmTranslations.xml");
                        archive.AddFile("CrmTranslations.xml", xml.XmlDocument.OuterXml);
                        _installationOptions.UserTranslationArchive = archive;
                    }
                    else
                    {
                        var archive = new TranslationZipFile();
                        archive.Open(filePath);
                        if (archive.Entries == null || archive.Entries.Count == 0 || archive.GetByName("CrmTranslations.xml") == null)
                        {
                            throw new Exception("Invalid Archive!" + "");
                        }
                        _installationOptions.UserTranslationArchive = archive;
                    }

                }
                // should_build is always true, so every build flag, including PersianDate, is
                // enabled together with all deploy and post-deploy steps.
                var should_build = true;
                var saga = this._CrmModuleApplication.GetBuildSaga(x =>
                {
                    x.Build = should_build;
                    x.BuildAssemblies = should_build;
                    x.BuildXmlFiles = should_build;
                    x.PersianDate = should_build;

                    x.Deploy = true;
                    x.DeployAssemblies = true;
                    x.DeployFiles = true;
                    x.DeployWebStatics = true;

                    x.PostDeploy = true;
                    x.PostDeployProvision = true;
                    x.PostDeployUploadTranslation = true;
                    x.PostDeployWebResources = true;
                });
                ExecuteSaga(saga);
            }
            catch (Exception ex)
            {
                // Errors from file checks or from getting and running the saga end here, and only
                // the exception message is shown.
                System.Windows.Forms.MessageBox.Show("An error occured: " + ex.Message);
            }
        }
    }
}
