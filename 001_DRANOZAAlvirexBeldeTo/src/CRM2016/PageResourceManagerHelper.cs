/*
 * Wraps one CRM PageResourceManager so that a page's script registration and its localized client
 * resources can be handled with custom steps while still reading and writing that manager's own
 * state. The constructor stores the manager, an InvokeHelper that calls its non-public members by
 * name, and its script-details and style dictionaries. SetScriptFile registers a script key, first
 * swapping the date script path for users with language id 1065. AttachResourcesAndRelatedScripts
 * then checks which script keys and style paths are registered and pushes the matching localized
 * strings and client variables into the manager. Scripts must therefore be registered before
 * resources are attached, and before the manager has rendered.
 */
using Microsoft.Crm.Application.Utility;
using Microsoft.Crm.Controls;
using Microsoft.Crm.Diagnostics;
using Microsoft.Crm.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
    /// <summary>
    /// Holds no page state of its own beyond references taken from one PageResourceManager, so
    /// every call reads or changes that manager.
    /// </summary>
    public class PageResourceManagerHelper
    {
        /// <summary>
        /// The wrapped manager; every helper below forwards to it, either directly through its
        /// accessible members or by name through m_helper.
        /// </summary>
        private Microsoft.Crm.Controls.PageResourceManager m_instance;
        /// <summary>
        /// Bound to m_instance and the PageResourceManager type, so methods and fields can be
        /// reached by name string; a misspelled name fails only when the call runs, not at compile
        /// time.
        /// </summary>
        InvokeHelper m_helper;
        /// <summary>
        /// Read once from the manager's _scriptsDetails field; SetScriptFile adds each new key here
        /// together with its alwaysProcess flag.
        /// </summary>
        private Dictionary<string, bool> _scriptsDetails;
        /// <summary>
        /// Style paths registered on the manager; AttachResourcesAndRelatedScripts decides some
        /// resource groups by looking up style paths here instead of script keys.
        /// </summary>
        private Dictionary<string, CrmUri> _styles;


        /// <summary>
        /// The manager passed in must be the one for the page being built, since both dictionaries
        /// are captured here and never read again.
        /// </summary>
        public PageResourceManagerHelper(Microsoft.Crm.Controls.PageResourceManager instance)
        {
            this.m_instance = instance;
            this.m_helper = new InvokeHelper(instance, typeof(Microsoft.Crm.Controls.PageResourceManager));
            // The cast throws InvalidCastException if the field holds anything other than a
            // Dictionary<string, bool>.
            this._scriptsDetails = (Dictionary<string, bool>)this.m_helper.GetField("_scriptsDetails");
            this._styles = this.m_instance._styles;


        }

        /// <summary>
        /// Asks the manager, through its method of the same name, whether a script key is
        /// registered; the result is unboxed, so a null return would throw.
        /// </summary>
        private bool IsScriptFileLoaded(string scriptFilePath)
        {
            return (bool)this.m_helper.Invoke("IsScriptFileLoaded", new object[] { scriptFilePath });
        }

        private void SetResource(string resourceId, string value)
        {
            this.m_instance.SetResource(resourceId, value);
        }

        /// <summary>
        /// Runs the manager's own routine for the short month name resource, with no arguments; it
        /// is called only when a date script is registered.
        /// </summary>
        private void SetShortMonthNamesResource()
        {
            this.m_helper.Invoke("SetShortMonthNamesResource", new object[0]);
        }

        /// <summary>
        /// Static because the target is called with no instance: the helper is built with null and
        /// only the type.
        /// </summary>
        private static string PrepareDatePattern(string shortDateFormat)
        {
            // A new helper is built on each call rather than reusing m_helper.
            InvokeHelper helper2 = new InvokeHelper(null, typeof(Microsoft.Crm.Controls.PageResourceManager));
            return (string)helper2.Invoke("PrepareDatePattern", new object[] { shortDateFormat });
        }

        /// <summary>
        /// Called with the URI after any path swap, so the object tag uses the path that is
        /// actually registered.
        /// </summary>
        private void AddObjectTag(CrmUri file)
        {
            this.m_helper.Invoke("AddObjectTag", new object[] { file });
        }

        private void SetClientVar(string varId, string varValue)
        {
            this.m_instance.SetClientVar(varId, varValue);
        }

        private void SetClientVar(string varId, bool varValue)
        {
            this.m_instance.SetClientVar(varId, varValue);
        }

        /// <summary>
        /// Registers a plain path string through the manager's own overload, so it does not go
        /// through the language swap or the duplicate checks of the public SetScriptFile below.
        /// </summary>
        private void SetScriptFile(string file)
        {
            this.m_instance.SetScriptFile(file);
        }

        /// <summary>
        /// A utility routine to add a script file to the header section of the HTML. This changes a script in the resources folder that is called by multiple aspx pages.
        /// </summary>
        /// <remarks>
        /// This method replaces the overloaded standard method to output the locale specific Persian Date JavaScript on a Persian locale environment.
        /// </remarks>
        /// <param name="file">A string the Web Resource to add to the header section of the page.</param>
        /// <param name="lowercase">A boolean specifying whether or not to lowercase the key for the script file.</param>
        /// <param name="uniqueKey">A string containing a unique description of this function.</param>
        /// <param name="alwaysProcess">A boolean flag overriding the normal processing of the script file.</param>
        public void SetScriptFile(CrmUri file, bool lowercase, string uniqueKey, bool alwaysProcess)
        {
            // When no current user exists the swap is skipped. For language id 1065, every
            // "/date.js" in the path is replaced, e.g. "/_static/_controls/datetime/date.js"
            // becomes "/_static/_controls/datetime/fadate.js".
            if ((User.Current != null) && (User.Current.AppLanguageId == 1065))
            {
                // Replace /_static/_controls/datetime/date.js with /_static/_controls/datetime/fadate.js.
                file.Path = file.Path.Replace("/date.js", "/fadate.js");
            }
            // All path checks below compare this upper-cased form, so "/_common/Global.ashx" and
            // "/_COMMON/GLOBAL.ASHX" are treated alike.
            string upperInvariant = file.Path.ToUpperInvariant();
            string str2 = upperInvariant;
            if (str2 != null)
            {
                // Both forms of the global script are refused: after the assertion the method
                // returns, so no object tag is added and no key is registered.
                if (((str2 == "/_STATIC/_COMMON/SCRIPTS/GLOBAL.JS") || (str2 == "/_COMMON/GLOBAL.ASHX")))
                {
                    Debug.AssertEx(false, "Global.ashx is automatically included in every page, and should not be included more than once.");
                    return;
                }
            }
            // Same refusal for the script resource handler path.
            if (upperInvariant == "/_COMMON/SCRIPTRESX.ASHX")
            {
                Debug.AssertEx(false, "ScriptResx.ashx is automatically included in every page, and should not be included more than once.");
                return;
            }
            // The object tag is added before the duplicate-key check, so it is added on every call
            // that gets past the path checks, even when the key is already registered.
            this.AddObjectTag(file);
            if (lowercase)
            {
                // Only the key is lower-cased, not the path, and uniqueKey must not be null here
                // or ToLower throws. Example: "/_Static/Grid/Action.js" becomes
                // "/_static/grid/action.js", the lower-case form the checks in
                // AttachResourcesAndRelatedScripts compare against.
                uniqueKey = uniqueKey.ToLower(CultureInfo.InvariantCulture);
            }
            // A key that is already registered is skipped without error, keeping the first file
            // and the first alwaysProcess flag.
            if (!this.IsScriptFileLoaded(uniqueKey))
            {
                // A new key after the manager has rendered throws InvalidOperationException; a
                // duplicate key after rendering never reaches this check and passes quietly.
                if (this.m_instance.HasRendered)
                {
                    throw new InvalidOperationException();
                }
                // The same key goes into both dictionaries, so each registered script has a
                // matching alwaysProcess entry.
                this.m_instance._scripts.Add(uniqueKey, file);
                this._scriptsDetails.Add(uniqueKey, alwaysProcess);
            }
        }

        /// <summary>
        /// Looks up a localized string by its id through the manager's own method; every resource
        /// value set below comes from here, except the LCID and the date pattern.
        /// </summary>
        public string GetInternalString(string resourceId)
        {
            return (string)this.m_helper.Invoke("GetInternalString", new object[] { resourceId });
        }

        /// <summary>
        /// Place resources and client vars into the header section of the HTML.
        /// The code is a duplicate from PageResourceManager.AttachResourcesAndRelatedScripts.
        /// </summary>
        /// <remarks>Note BEFORE UPGRADE: Always check the code in the original AttachResourcesAndRelatedScripts
        ///     method for potential changes. Reflection does NOT work for encapsulated calls!
        /// </remarks>
        public void AttachResourcesAndRelatedScripts()
        {
            // Each block checks one or more lower-case script keys, or a style path, and sets the
            // resource ids read by that script's client code. The blocks do not depend on each
            // other, so their order matters only where two set the same id or where a block
            // registers a script.
            if (this.IsScriptFileLoaded("/_static/_common/scripts/stage.js") | this.IsScriptFileLoaded("/_static/_controls/lookup/lookupstage.js"))
            {
                // Both stage scripts share these four search strings, so they are set once when
                // either is registered.
                this.SetResource("LOCID_SEARCH_RESULTS", this.GetInternalString("Web._common.scripts.stage.js_30"));
                this.SetResource("LOCID_SEARCH_ALERT_NO_CRITERIA", this.GetInternalString("Web._common.scripts.stage.js_17"));
                this.SetResource("LOCID_SEARCH_LIST_NOT_OPEN", this.GetInternalString("Web._common.scripts.stage.js_35"));
                this.SetResource("LOCID_SUBJECT_ALERT_NO_CRITERIA", this.GetInternalString("Web._common.scripts.stage.js_40"));
            }
            if (this.IsScriptFileLoaded("/_static/_grid/cmds/multiaction.js"))
            {
                this.SetResource("LOCID_MULTIACTION_ERROR_FOUND", this.GetInternalString("Error_Message_Action_MultipleErrorsFound"));
                this.SetResource("LOCID_CONFIRM_MULTI_CANCEL", this.GetInternalString("Web._grid.cmds.multiaction.js_71"));
            }
            if (this.IsScriptFileLoaded("/_static/ma/lists/listqualificationdlg/listaction.js"))
            {
                this.SetResource("LOCID_BI_PROCESSING", this.GetInternalString("InProgress_ListAction_Processing_Message"));
            }
            // LOCID_COPY_SHORTCUT_ERROR is also set by the form.js block below from the same
            // string id, so the value is the same whichever block runs.
            if (this.IsScriptFileLoaded("/_static/_grid/action.js"))
            {
                this.SetResource("LOCID_COPY_SHORTCUT_ERROR", this.GetInternalString("Shortcut_To_Clipboard_Error"));
                this.SetResource("LOCID_MAX_RECORDS_ERROR", this.GetInternalString("Error_Max_Shortcut_Record_Reached"));
                this.SetResource("LOCID_ERROR_INVALID_VIEW", this.GetInternalString("Error_Invalid_View_For_Shortcut"));
                this.SetResource("LOCID_DOWNLOADMAP_ERROR", this.GetInternalString("DownloadMapError_MoreThanOneMapFileForDownLoad"));
                this.SetResource("LOCID_DWNLDMAP_SLCT_ONERECORD", this.GetInternalString("DownloadMapError_FileDownLoad_SelectOneRecord"));
            }
            if (this.IsScriptFileLoaded("/_static/_forms/form.js"))
            {
                this.SetResource("LOCID_COPY_SHORTCUT_ERROR", this.GetInternalString("Shortcut_To_Clipboard_Error"));
            }
            // Accepts either date script, including the one SetScriptFile swaps in for language
            // 1065, so both get the month names and calendar size strings.
            if (this.IsScriptFileLoaded("/_static/_controls/datetime/date.js") || this.IsScriptFileLoaded("/_static/_controls/datetime/fadate.js"))
            {
                this.SetShortMonthNamesResource();
                this.SetResource("LOCID_SHOW_WEEK_CAL_WIDTH", this.GetInternalString("Web._controls.datetime.date.js_151_cal_width_weeknumber"));
                this.SetResource("LOCID_NO_WEEK_CAL_WIDTH", this.GetInternalString("Web._controls.datetime.date.js_152_cal_width_noweek"));
                this.SetResource("LOCID_CALENDAR_HEIGHT", this.GetInternalString("Web._controls.datetime.date.js_153_cal_height"));
                this.SetResource("LOCID_TODAY_DATE_FORMAT_MASK", this.GetInternalString("Web._controls.datetime.date.js_154_today_label"));
                this.SetResource("LOCID_CALENDAR_SUMMARY_MASK", this.GetInternalString("Web.Workplace.home_calendar.aspx_MiniCalendarSummary"));
            }
            // Duration and time strings plus culture data are needed by time.js as well as by both
            // date scripts, so this condition is wider than the one above.
            if (this.IsScriptFileLoaded("/_static/_controls/datetime/date.js") || this.IsScriptFileLoaded("/_static/_controls/datetime/fadate.js") || this.IsScriptFileLoaded("/_static/_controls/datetime/time.js"))
            {
                this.SetResource("LOCID_SINGULAR_MINUTE", this.GetInternalString("D1A3FDEE-DE35-43E0-8D04-629726F19C08"));
                this.SetResource("LOCID_PLURAL_MINUTE", this.GetInternalString("2C5BD24E-AF86-4179-9865-52359439BD0E"));
                this.SetResource("LOCID_SINGULAR_HOUR", this.GetInternalString("BE995A69-9CC9-4507-80E3-F46BD0797510"));
                this.SetResource("LOCID_PLURAL_HOUR", this.GetInternalString("C9A1167E-2464-4E5C-A0B4-872B05B8F667"));
                this.SetResource("LOCID_SINGULAR_DAY", this.GetInternalString("56796A28-3D03-49E0-8A96-78F796BB0E44"));
                this.SetResource("LOCID_PLURAL_DAY", this.GetInternalString("826F4F88-FF87-479D-B0CA-4CA19E481E53"));
                this.SetResource("LOCID_VALID_DURATION", this.GetInternalString("_common.styles.duration.htc_71"));
                this.SetResource("LOCID_ERROR_SAVE_DURATION", this.GetInternalString("_common.styles.duration.htc_Unexpected_Error_Setting_Duration"));
                this.SetResource("LOCID_DURATION_BADTYPE", this.GetInternalString("DevError.BadDataTypeOrValue.Duration"));
                this.SetResource("LOCID_ONE_MINUTE_MASK", this.GetInternalString("AppDurationControl_Minute"));
                this.SetResource("LOCID_N_MINUTES_MASK", this.GetInternalString("AppDurationControl_Minutes"));
                this.SetResource("LOCID_ONE_HOUR_MASK", this.GetInternalString("AppDurationControl_Hour"));
                this.SetResource("LOCID_N_HOURS_MASK", this.GetInternalString("AppDurationControl_Hours"));
                this.SetResource("LOCID_ONE_DAY_MASK", this.GetInternalString("AppDurationControl_Day"));
                this.SetResource("LOCID_N_DAYS_MASK", this.GetInternalString("AppDurationControl_Days"));
                this.SetResource("LOCID_DTM_BLANK_DATE_ERROR", this.GetInternalString("Web._forms.styles.INPUT.dtm.htc_144"));
                this.SetResource("LOCID_DTM_BLANK_TIME_ERROR", this.GetInternalString("_controls.datetime.timeedit.htc"));
                // The CRM culture is used here, not the thread culture, for both the LCID and the
                // date pattern.
                CultureInfo currentCulture = CrmCultureInfo.CurrentCulture;

                // Formatted with the invariant culture so the digits do not change with the
                // current culture, e.g. an LCID of 1033 is written as "1033".
                this.SetResource("LOCID_LCID", currentCulture.LCID.ToString(CultureInfo.InvariantCulture));
                // The culture's short date pattern is passed through the manager's static
                // PrepareDatePattern before it is stored.
                this.SetResource("LOCID_DATEPATTERN", PrepareDatePattern(currentCulture.DateTimeFormat.ShortDatePattern));

            }
            // Decided by a style sheet registered in _styles rather than by a script key.
            if (this._styles.ContainsKey("/_forms/controls/controls.css.aspx"))
            {
                this.SetResource("LOCID_FORMS_SAVE_CONFIRM_TITLE", this.GetInternalString("Web._forms.styles.FORM.crm.htc_Title"));
                this.SetResource("LOCID_FORM_PROIVE_VALUE_MASK", this.GetInternalString("A89F96F6-A9F2-44DC-A299-3B8D297DD46E"));
                this.SetResource("LOCID_FORM_PRINT_DIRTY_MESSAGE", this.GetInternalString("Web._forms.styles.FORM.crm.htc_Message_PrintDirty"));
            }
            if (this.IsScriptFileLoaded("/_static/_controls/articlefind/articlefind.js"))
            {
                this.SetResource("LOCID_PLEASE_ENTER_SEARCH", this.GetInternalString("Web.Workplace.home_answers.aspx_41"));
                this.SetResource("LOCID_NO_ASTERISK", this.GetInternalString("Web.Workplace.home_answers.aspx_46"));
                this.SetResource("LOCID_NO_FULL_TEXT_SEARCH_OFFLIN", this.GetInternalString("Search_Type_Not_Supported_Offline"));
            }
            if (this.IsScriptFileLoaded("/_static/_controls/attachment/attachment.js"))
            {
                this.SetResource("LOCID_FILE_DID_NOT_ATTACH", this.GetInternalString("303678CE-AB23-451a-82D5-7D2B01D3326D"));
                this.SetResource("LOCID_REMOVE_ATTACHMENT_ALRT", this.GetInternalString("Web._controls.attachment.attachment.js_16"));
                this.SetResource("LOCID_ALERT_REMOVED_ATTACHMENT", this.GetInternalString("Web._controls.attachment.attachment.js_26"));
                this.SetResource("LOCID_ALERT_SEPECIFY_FILE", this.GetInternalString("Web._controls.attachment.attachment.js_35"));
                this.SetResource("LOCID_ATTACHMENT_NAME_LENGTH", this.GetInternalString("Web._controls.attachment.attachment.js_42"));
                this.SetResource("LOCID_ACTIVEX_NO_DOWNLOAD", this.GetInternalString("Web._controls.attachment.attachment.js_116"));
                this.SetResource("LOCID_FILE_DOES_NOT_EXISTS", this.GetInternalString("Web._controls.attachment.attachment.File_Does_Not_Exists_Message"));
            }
            if (this.IsScriptFileLoaded("/_static/_controls/emailbody/emailbody.js"))
            {
                this.SetResource("LOCID_WARN_HARMFUL_CONTENT", this.GetInternalString("EmailMessageBody_Confirm_View_Harmful_Content"));
                this.SetResource("LOCID_EMAIL_CHANGE_REGARDING", this.GetInternalString("Web.Activities.Email.edit.aspx_203"));
                this.SetResource("LOCID_EMAIL_RECIPIENT_TMPLT_RQD", this.GetInternalString("Web.Activities.Email.edit.aspx_167"));
                this.SetResource("LOCID_EMAIL_TOO_MANY_TARGETS", this.GetInternalString("Web.Activities.Email.edit.aspx_313"));
                this.SetResource("LOCID_EMAIL_REPLACE_SUBJECT", this.GetInternalString("Web.Activities.Email.ReplaceSubject"));
            }
            // Lookup strings are set only if lookup.js is already registered when this check runs.
            if (this.IsScriptFileLoaded("/_static/_controls/lookup/lookup.js"))
            {
                this.SetResource("LOCID_LOOKUPSTYLE_NOT_SET", this.GetInternalString("Web._controls.lookup.lookup.js_131"));
                this.SetResource("LOCID_LOOKMORERECORDS_AMBIGUOUS", this.GetInternalString("Web._controls.lookup.lookup.js_lookupmore_ambiguous"));
                this.SetResource("LOCID_LOOKUPAMBIGUOUSTITLE", this.GetInternalString("LookupAutoResolveAmbiguousTitle"));
                this.SetResource("LOCID_LOOKUP_ITEM_REMOVE", this.GetInternalString("Lookup_Item_Accessibilty_Remove_Selected_Item"));
                this.SetResource("LOCID_LOOKUP_ITEM_PROPERTIES", this.GetInternalString("Lookup_Item_Accessibilty_Show_Properties_Selected_Item"));
            }
            if (this.IsScriptFileLoaded("/_static/_controls/lookup/lookupdialogsappgrid.js"))
            {
                // The string ids are used exactly as written, path-like prefix included.
                this.SetResource("LOCID_SELECT_AN_OBJECT", this.GetInternalString("C:.crm.src.Application.Web._controls.lookup.lookupdialogs.js_316"));
                this.SetResource("LOCID_SELECT_ONE_OBJECT", this.GetInternalString("C:.crm.src.Application.Web._controls.lookup.lookupdialogs.js_320"));
                // lookup.js is registered only after the lookup.js check above has already run, so
                // the lookup strings are not set by this call unless that script was registered
                // earlier.
                this.SetScriptFile("/_static/_controls/lookup/lookup.js");
            }
            if (this.IsScriptFileLoaded("/_static/_forms/lookupaddress.js"))
            {
                this.SetResource("LOCID_PROVIDE_VALUE_ADDRESS", this.GetInternalString("034DE484-0E0D-481E-8400-307B92770FAE"));
            }
            if (this.IsScriptFileLoaded("/_static/_tools/fieldselect/fieldselect.js"))
            {
                this.SetResource("LOCID_TOOLS_AVAILABLE_FIELDS", this.GetInternalString("Web._tools.fieldselect.fieldselect.js_5"));
                this.SetResource("LOCID_TOOLS_FIELDS_RESULTS", this.GetInternalString("Web._tools.fieldselect.fieldselect.js_6"));
                this.SetResource("LOCID_CANT_MOVE_PRIMARY_FIELD", this.GetInternalString("Web._tools.fieldselect.fieldselect.js_92"));
            }
            if (this.IsScriptFileLoaded("/_static/_controls/startendduration/startendduration.js"))
            {
                this.SetResource("LOCID_SPECIFY_END_TIME", this.GetInternalString("Error_End_Must_Be_After_Start"));
            }
            // Any one of these four member and resource group scripts is enough to set the single
            // no-item-selected string.
            if ((this.IsScriptFileLoaded("/_static/biz/teams/members.js") || this.IsScriptFileLoaded("/_static/sm/resourcegroups/resourcegroup.js")) || (this.IsScriptFileLoaded("/_static/sm/resourcegroups/items.js") || this.IsScriptFileLoaded("/_static/sm/sites/sitemembers.js")))
            {
                this.SetResource("LOCID_ACTION_NOITEMSELECTED", this.GetInternalString("Error_Message_Action_NoItemSelected"));
            }
            if (this.IsScriptFileLoaded("/_static/tools/emailtemplateeditor/scripts/datafields.js"))
            {
                this.SetResource("LOCID_DELETE_CONFIRM", this.GetInternalString("Web.Tools.FormEditor.scripts.Options.js.line_248"));
            }
            if (this.IsScriptFileLoaded("/_static/tools/formeditor/scripts/fielddialogs.js"))
            {
                this.SetResource("LOCID_ENTER_DISPLAY_NAME", this.GetInternalString("Web.Tools.FormEditor.scripts.Fielddialog.js.EnterDisplayName"));
                this.SetResource("LOCID_INVALID_LABEL_CHARS", this.GetInternalString("Web.Tools.FormEditor.scripts.Fielddialog.js.IllegalCharactersInLabel"));
                this.SetResource("LOCID_DISPLAY_NAME_IN_USE", this.GetInternalString("Web.Tools.FormEditor.scripts.Fielddialog.js.DisplayNameInUse"));
                this.SetResource("LOCID_SYSTEM_REQUIRED", this.GetInternalString("2531443D-F63C-45db-9B2D-23943C52308A"));
                this.SetResource("LOCID_BUSINESS_REQUIRED", this.GetInternalString("31DEE51F-671A-4926-9AF6-DA7F5F961B50"));
                this.SetResource("LOCID_BUSINESS_RECOMMENDED", this.GetInternalString("1E6890F9-F8DA-4C2F-8061-DF97DD1C3842"));
                this.SetResource("LOCID_NO_CONSTRAINT", this.GetInternalString("29BEF706-3B77-4E80-80D3-D49784AA096E"));
                this.SetResource("LOCID_ANOTHER_EXPANDING_TAB", this.GetInternalString("Web.Tools.FormEditor.scripts.Fielddialog.js.OneAutoPerTab"));
                this.SetResource("LOCID_FORMEDITOR_TAB_LABEL", this.GetInternalString("Tools.FormEditor.Dialogs.fieldlocations.xsl_36"));
                this.SetResource("LOCID_FORMEDITOR_SECTION_LABEL", this.GetInternalString("Tools.FormEditor.Dialogs.fieldlocations.xsl_1"));
            }
            if (this.IsScriptFileLoaded("/_static/tools/kbtemplateeditor/scripts/kbtemplateeditor.js"))
            {
                this.SetResource("LOCID_NO_ARTICLE_TEMPLATE", this.GetInternalString("Tools.KBTemplateEditor.Scripts.kbtemplateeditor.js.ProvideBasicArticleTemplateIinformation"));
                this.SetResource("LOCID_USE_STYLE_BUTTONS", this.GetInternalString("Web.Tools.KBTempleteEditor.scripts.kbtemplateeditor.js_InitialText"));
                this.SetResource("LOCID_CONFIRM_REMOVE", this.GetInternalString("Web.Tools.KBTempleteEditor.scripts.kbtemplateeditor.js_124"));
            }
            // Decided by the htmlbar style sheet path in _styles.
            if (this._styles.ContainsKey("/_controls/htmlbar/htmlbar.css.aspx") || this._styles.ContainsKey("/_controls/htmlbar/htmlbar.css.aspx"))
            {
                this.SetResource("LOCID_HTMLBAR_FONT_SIZE", this.GetInternalString("856D0DDB-3E92-477F-92CF-4F2261D43088"));
                this.SetResource("LOCID_HTMLBAR_DEFAULTFONTS", this.GetInternalString("Web._controls.htmlbar.defaultfonts"));
            }
            // Sets the eleven resource selection labels and name formats used by the resource
            // specification tree.
            if (this.IsScriptFileLoaded("/_static/_controls/relatedinformation/resourcespectree.js"))
            {
                this.SetResource("LOCID_SCHEDDLG_RSQUANTITYALL", this.GetInternalString("Dialog_Edit_Resource_Selection_All"));
                this.SetResource("LOCID_SCHEDDLG_RSLEASTBUSY", this.GetInternalString("Resource_Selection_Criteria_Least_Busy"));
                this.SetResource("LOCID_SCHEDDLG_RSMOSTBUSY", this.GetInternalString("Resource_Selection_Criteria_Most_Busy"));
                this.SetResource("LOCID_SCHEDDLG_RSSITESAME", this.GetInternalString("Resource_Selection_Site_Same"));
                this.SetResource("LOCID_SCHEDDLG_RSSITEANY", this.GetInternalString("Resource_Selection_Site_Any"));
                this.SetResource("LOCID_SCHEDDLG_RSCUSTOM", this.GetInternalString("Resource_Selection_Criteria_Custom"));
                this.SetResource("LOCID_SCHEDDLG_DISABLED_RES", this.GetInternalString("Resource_Selection_Disabled_Resource_Format"));
                this.SetResource("LOCID_SCHEDDLG_FMTNMCS", this.GetInternalString("Resource_Spec_Name_RIC_Format_Name_Criteria_Site"));
                this.SetResource("LOCID_SCHEDDLG_FMTNM_S", this.GetInternalString("Resource_Spec_Name_RIC_Format_Name_Site"));
                this.SetResource("LOCID_SCHEDDLG_FMTNMC_", this.GetInternalString("Resource_Spec_Name_RIC_Format_Name_Criteria"));
                this.SetResource("LOCID_SCHEDDLG_FMTNM__", this.GetInternalString("Resource_Spec_Name_RIC_Format_Name"));
            }
            if (this.IsScriptFileLoaded("/_static/sm/activityscheduling/schedulingdialog.js"))
            {
                // The scheduling namespace is a fixed URI set as a client variable rather than a
                // resource, so it does not change with the user's language.
                this.SetClientVar("_sSchedulingNamespace", "http://schemas.microsoft.com/crm/2006/Scheduling");
                this.SetResource("LOCID_SCHEDDLG_SVCREQUIRED", this.GetInternalString("Error.Scheduling.ServiceRequired"));
                this.SetResource("LOCID_SCHEDDLG_SELECTSTARTDATE", this.GetInternalString("Appointment_Select_Start_Date"));
                this.SetResource("LOCID_SCHEDDLG_SELECTSTARTTIME", this.GetInternalString("Appointment_Select_Start_Time"));
                this.SetResource("LOCID_SCHEDDLG_SELECTDAYOFWEEK", this.GetInternalString("Appointment_Select_Day_Of_Week"));
                this.SetResource("LOCID_SCHEDDLG_INVALIDDATERANGE", this.GetInternalString("ERR_Invalid_Date_Range"));
                this.SetResource("LOCID_SCHEDDLG_DATEINTHEPAST", this.GetInternalString("ERR_Invalid_Dates_In_The_Past"));
                this.SetResource("LOCID_SCHEDDLG_BEFOREAFTERTMRQD", this.GetInternalString("ERR_Before_Or_After_Time_Required"));
                this.SetResource("LOCID_SCHEDDLG_BEFOREAFTERDTRQD", this.GetInternalString("ERR_Before_Or_After_Date_Required"));
                this.SetResource("LOCID_SCHEDDLG_ENDTIMEBFRSTART", this.GetInternalString("ERR_EndTime_Before_StartTime"));
                this.SetResource("LOCID_SCHEDDLG_SELECT_PROPOSAL", this.GetInternalString("Error_Select_A_Proposal"));
                this.SetResource("LOCID_SCHEDDLG_DURATION_REQUIRED", this.GetInternalString("Error_Duration_Not_Set"));
                this.SetResource("LOCID_SCHEDDLG_STARTBFOR_RQD", this.GetInternalString("Error_Invalid_Start_OnOrBefore"));
                this.SetResource("LOCID_SCHEDDLG_STARTAFTR_RQD", this.GetInternalString("Error_Invalid_Start_OnOrAfter"));
            }
            if (this.IsScriptFileLoaded("/_static/sfa/workflow/slugsupport.js"))
            {
                // Uses the bool overload; this method only ever sets the flag to true and never
                // clears it.
                this.SetClientVar("_MscrmIsSlugSupportEnabled", true);
            }
            // Last check, setting the message shown when no managed properties exist.
            if (this.IsScriptFileLoaded("/_static/tools/solution/scripts/managedpropertyutil.js"))
            {
                this.SetResource("LOCID_NO_MANAGEDPROPERTIES", this.GetInternalString("ManagedProperty.NoManagedProperty.Message"));
            }
        }
    }
}
