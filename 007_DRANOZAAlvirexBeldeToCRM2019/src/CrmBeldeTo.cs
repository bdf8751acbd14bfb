/*
 * Adds Persian (LCID 1065) calendar and culture handling to the CRM platform through static and
 * instance methods. Each is tagged with a Rider attribute naming a platform member whose signature
 * it copies. FixCulture is the common step: the culture getters, the formatters and the culture
 * lookup all pass their result through it. Date parsing, calendar layout, month-calendar HTML and
 * grouped-date SQL each switch to a PersianCalendar, Persian culture or GNDatePart SQL when the
 * user, culture or caller language is 1065. Several methods reach private fields and methods of
 * platform types by reflection through InvokeHelper, so they rely on those members existing with
 * matching names and argument lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Globalization;
using System.Web;
using System.Web.UI;
using Microsoft.Crm;
using Microsoft.Crm.Caching;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Diagnostics;
using Microsoft.Crm.ObjectModel;
using Microsoft.Crm.Formatting;
using Microsoft.Crm.Query;
using Microsoft.Crm.Utility;
using Microsoft.Crm.Security;
using Microsoft.Crm.Sdk;
using Microsoft.Crm.Application.Security;
using Microsoft.Crm.Setup.Database;
using Microsoft.Crm.Application.Commands;
using Microsoft.Crm.Application.Platform;
using Microsoft.Crm.Application.Utility;
using Microsoft.Crm.Tools.Admin;
using Microsoft.Crm.Application.Controls;
using Microsoft.Crm.Controls;

using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
using DRANOZA.Alvirex.BeldeTo.CRM2016;
using DRANOZA.Alvirex.BeldeTo.CRM2019.Resources;


namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
    /// <summary>
    /// Holds every rider method plus two lazily filled static values: the logger and the
    /// approved-solution adapter instance.
    /// </summary>
    [Rider]
    public class CrmBeldeTo
    {
        
		/// <summary>
		/// Set by the static constructor, so it is never null when instance or static methods run;
		/// _GetLogger only matters if something clears it.
		/// </summary>
		private static Library.ILogger __logger;
		private static Library.ILogger _GetLogger()
		{
			// Builds the logger on first use if it is missing, so callers never get null back.
			if(__logger == null) __logger = new NullLogger(typeof(CrmBeldeTo));
			return __logger;
		}
		
        static CrmBeldeTo()
        {
            #pragma warning disable
            // Loads the embedded script text once, when the type first initialises, before any
            // rider method runs.
            AlvirexJS = ResourceFile.Alvirex;
            #pragma warning restore

			__logger = new NullLogger(typeof(CrmBeldeTo));
        }



        #pragma warning disable
        /// <summary>
        /// Public mutable static that holds the script text loaded in the static constructor.
        /// </summary>
        public static string AlvirexJS;
        #pragma warning restore


        public CrmBeldeTo() {}



    /// <summary>
    /// Tests the process command line, lower-cased, for "crmasync", so "CrmAsyncService.exe" and
    /// "crmasync" both match. A null command line counts as not the async service.
    /// </summary>
    private static bool IsCrmAsyncService()
    {
        return(Environment.CommandLine != null &&
            Environment.CommandLine.ToLower().Contains("crmasync"));
    }

    #region An override for CrmCultureInfo class
    /// <summary>
    /// Returns a Persian-fixed culture only for LCID 1065, and only outside the async service
    /// process. Every other culture, including null, is returned unchanged.
    /// </summary>
    public static CultureInfo FixCulture(CultureInfo culture)
    {
        // The fix runs if any of three checks fails: the culture's calendar is Persian, its
        // DateTimeFormat calendar is Persian, or its short date pattern is exactly "yyyy/mm/dd". A
        // culture that passes all three is left as is.
        if(
            culture != null && culture.LCID == 1065 &&
            (
                (culture.Calendar == null || culture.Calendar.GetType() != typeof(PersianCalendar)) ||
                (culture.DateTimeFormat == null || culture.DateTimeFormat.Calendar.GetType() != typeof(PersianCalendar)) ||
                culture.DateTimeFormat.ShortDatePattern != "yyyy/mm/dd"
            ) &&
            !IsCrmAsyncService()
        )
        {
            // The helper builds the replacement culture. The caller's own reference is not changed
            // unless it uses the return value.
            culture = PersianCalendarHelper.FixPersianCulture(culture, true);
        }

        return culture;
    }
    #endregion


    #region CrmDateTime stuff
    /// <summary>
    /// Turns a fiscal period type code into the number of periods per year, which GetDateGroupBySql
    /// passes to the fiscal SQL functions. For example, 2002 (Quarter) gives 4.
    /// </summary>
    internal static int GetNumberOfFiscalPeriodsFromPeriodType(int fiscalPeriodType)
    {
        switch(fiscalPeriodType)
        {
            case 2000: //Year
                return 1;
            case 2001: //HalfYear
                return 2;
            case 2002: //Quarter
                return 4;
            case 2003: //Month
                return 12;
            case 2004:  //4/4/5
                return 13;
            default:
                // Any code other than 2000–2004 is rejected with a CrmException instead of
                // guessing a count.
                throw new CrmException("Unsupported FiscalPeriodType argument.", -2147220989);
        }
    }


    /// <summary>
    /// Finds the user's preferred UI language among the available ones. For 1065 it returns a new
    /// Persian culture with a fresh DateTimeFormatInfo that SetPersianCalendar switches to the
    /// Persian calendar.
    /// </summary>
    private static CultureInfo LoadCurrentUICulture()
    {
        Collection<int> availableLanguages = ApplicationLanguage.GetAvailableLanguages(UserInformation.Current);
        int preferredLanguage = ApplicationLanguage.GetPreferredLanguage(ApplicationLanguage.GetUserLanguages(UserInformation.Current), availableLanguages);
        Microsoft.Crm.Diagnostics.Debug.AssertEx(preferredLanguage != 0, "User preferred UI language could not be determined.");

        // Only Persian gets the calendar swap here. Other languages get a plain CultureInfo, and
        // callers still pass it through FixCulture.
        if(preferredLanguage == 1065)
        {
            CultureInfo culture = new CultureInfo(1065);
            culture = PersianCalendarHelper.SetPersianCalendar(culture, new DateTimeFormatInfo());
            return culture;
        }

        return new CultureInfo(preferredLanguage);
    }


    /// <summary>
    /// Validates a CrmDateTime value and returns it truncated to whole seconds. Years below 1899
    /// are read as Persian dates first.
    /// </summary>
    [Rider("Microsoft.Crm.BusinessEntities.CrmDateTime.ValidateTime")]
    public DateTime Microsoft_Crm_BusinessEntities_CrmDateTime_ValidateTime(String parameterName, DateTime time)
    {
        // A year below 1899 is taken to hold Persian year, month and day values. For example,
        // 1402/01/01 00:00 becomes Gregorian 2023-03-21 00:00.
        if(time.Year < 1899)
        {
            PersianCalendar _pCalendar = new PersianCalendar();
            time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond, _pCalendar);
            // The DateTime built with a calendar has Kind Unspecified, so ConvertTimeToUtc treats
            // it as server local time and shifts it to UTC.
            time = TimeZoneInfo.ConvertTimeToUtc(time);
        }

        if(time < DateTime.MinValue)
        {
            throw new CrmArgumentOutOfRangeException(parameterName, time,
                string.Format(CultureInfo.InvariantCulture, 
                @"DateTime is less than minumum value supported by CrmDateTime. Actual value: {0}, Minimum value supported: {1}", 
                time, DateTime.MinValue),
                -2147220935);
        }

        //this code never runs
        if(time > DateTime.MaxValue)
        {
            throw new CrmArgumentOutOfRangeException(parameterName, time, 
                string.Format(CultureInfo.InvariantCulture, 
                @"DateTime is greater than maximum value supported by CrmDateTime. Actual value: {0}, Maximum value supported: {1}", time, DateTime.MaxValue),
                -2147220935);
        }

        // Integer division and multiplication by 10,000,000 ticks (one second) drop sub-second
        // parts while keeping Kind. For example, 12:00:00.750 becomes 12:00:00.000.
        return new DateTime(time.Ticks / 10000000L * 10000000L, time.Kind);
    }
    #endregion


    /// <summary>
    /// Builds the CultureInfo for an LCID. Persian goes through FixCulture; every other culture is
    /// given a Gregorian calendar and currency separators copied from its number separators.
    /// </summary>
    [Rider("Microsoft.Crm.LocaleValues.GetCultureInfo")]
    public static CultureInfo Microsoft_Crm_LocaleValues_GetCultureInfo (int lcid)
    {
        if(lcid == 1065)
        {
            // FixCulture applies the Persian calendar and pattern, unless running inside the async
            // service.
            CultureInfo culture = FixCulture(new CultureInfo(lcid));
            return culture;
        }
        else
        {
            // The culture c is only read. The returned culture is a second instance whose
            // NumberFormat and DateTimeFormat objects are set in place by the nested initialisers.
            CultureInfo c = new CultureInfo(lcid);
            CultureInfo info = new CultureInfo(lcid)
            {
                NumberFormat = { 
                    CurrencyDecimalSeparator = c.NumberFormat.NumberDecimalSeparator, 
                    CurrencyGroupSeparator = c.NumberFormat.NumberGroupSeparator, 
                    CurrencyGroupSizes = c.NumberFormat.NumberGroupSizes 
                },
                DateTimeFormat = { 
                    Calendar = new GregorianCalendar()
                }
            };

            return info;
        }
    }





    /// <summary>
    /// Formats a date for a user. It starts from the organisation's culture and overrides it with
    /// the user's own culture when the user and culture can both be found.
    /// </summary>
    [Rider("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime"), RideIf("!mmc.exe")]
    public static string Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime(DateTime dateAndTime, Guid userId, string formatString, IOrganizationContext context)
    {
        CultureInfo cultureInfo2 = OrganizationCache.Instance().LookupEntry(context.OrganizationId, context).OrgCultureInfo;
        IUser user = UserDataCache.Instance().LookupEntry(userId, context);
        if(user != null)
        {
            CultureInfo culture = user.GetCulture(context);
            if(culture != null)
            {
                cultureInfo2 = culture;
            }
        }

        // Years from 601 to 1898 are treated as Persian date parts and turned into a real
        // Gregorian DateTime. For example, Year=1402, Month=1, Day=1 formats as the 2023-03-21
        // instant.
        if(dateAndTime.Year > 600 && dateAndTime.Year < 1899)
        {
            // If the parts are not a valid Persian date (such as month 12 day 31 in a common
            // year), the exception is swallowed and the original value is formatted unchanged.
            try {
                dateAndTime = PersianCalendarHelper.DefaultPersianCulture.Calendar.ToDateTime(dateAndTime.Year, dateAndTime.Month, dateAndTime.Day, dateAndTime.Hour, dateAndTime.Minute, dateAndTime.Second, dateAndTime.Millisecond);
            } 
            catch {}
        }

        // FixCulture runs after the conversion, so a Persian user culture formats the Gregorian
        // instant back into Persian digits and fields.
        cultureInfo2 = FixCulture(cultureInfo2);

        return dateAndTime.ToString(formatString, cultureInfo2);
    }



    
    /// <summary>
    /// Same year conversion and FixCulture step as the user-based overload, but the culture comes
    /// straight from the formatter context.
    /// </summary>
    [Rider("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime"), RideIf("!mmc.exe")]
    public static string Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime(DateTime dateAndTime, string formatString, ICrmFormatterContext context)
    {
        CultureInfo cultureInfo2 = context.CultureInfo;

        if(dateAndTime.Year > 600 && dateAndTime.Year < 1899)
        {
            try {
                dateAndTime = PersianCalendarHelper.DefaultPersianCulture.Calendar.ToDateTime(dateAndTime.Year, dateAndTime.Month, dateAndTime.Day, dateAndTime.Hour, dateAndTime.Minute, dateAndTime.Second, dateAndTime.Millisecond);
            } 
            catch {}
        }

        cultureInfo2 = FixCulture(cultureInfo2);

        return dateAndTime.ToString(formatString, cultureInfo2);
    }




    /**
     * Formats the datetime according to the UI culture, using the given formatstring.
     *
     * @param dateAndTime the time to format.
     * @param formatString the string used to format.
     * @param cultureInfo the culture used to format.
     *
     * Note :
     * This code handles the case when cultureInfo is null.
     */
    [Rider("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime")]
    public static string Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime(DateTime dateAndTime, string formatString, CultureInfo cultureInfo)
    {
        // FixCulture returns null when given null, so the null check below still sees it.
        cultureInfo = FixCulture(cultureInfo);

        // A null culture falls back to the installed UI culture. Any 1065 culture, even after
        // FixCulture, is replaced by the shared read-only Persian culture so all Persian output
        // uses the same settings.
        String result = dateAndTime.ToString(
            formatString,
            cultureInfo == null ? CultureInfo.InstalledUICulture : (cultureInfo.LCID == 1065 ? PersianCalendarHelper.DefaultPersianCultureReadOnly : cultureInfo)
        );
        return result;
    }

    /// <summary>
    /// Same as the three-argument overload. The organisation context is accepted but not used in
    /// choosing the culture.
    /// </summary>
    [Rider("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime")]
    public static string Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime(DateTime dateAndTime, string formatString, CultureInfo cultureInfo, IOrganizationContext ctx)
    {
        cultureInfo = FixCulture(cultureInfo);

        String result = dateAndTime.ToString(
            formatString, 
            cultureInfo == null ? CultureInfo.InstalledUICulture : (cultureInfo.LCID == 1065 ? PersianCalendarHelper.DefaultPersianCultureReadOnly : cultureInfo)
        );
        return result;
    }


    #region Microsoft.Crm.CalendarUtility
    /// <summary>
    /// Returns the first day shown in a month grid: the first day of the date's month, moved back
    /// to the culture's first day of the week. Persian-language users get Persian month boundaries.
    /// </summary>
    [Rider("Microsoft.Crm.CalendarUtility.GetFirstDayInCalendar")]
    public static DateTime Microsoft_Crm_CalendarUtility_GetFirstDayInCalendar(DateTime date)
    {
        Calendar calendar1 = new GregorianCalendar();

        if(Microsoft.Crm.Security.User.Current.AppLanguageId == 1065)
            calendar1 = new PersianCalendar();

        // Rebuilds the date as day 1 of its month at midnight in the chosen calendar, so a Persian
        // user gets the first of the Persian month.
        date = calendar1.ToDateTime(calendar1.GetYear(date), calendar1.GetMonth(date), 1, 0, 0, 0, 0);
        // FirstDayOfWeek comes from the current CRM culture, which FixCulture may have made
        // Persian.
        int num1 = (int)CrmCultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        if((int)date.DayOfWeek >= num1)
        {
            // Same-week case: if the month starts on Thursday (4) and weeks start on Monday (1),
            // it steps back 3 days to Monday.
            return date.AddDays((double)(((int)date.DayOfWeek - num1) * -1));
        }

        // Wrap-around case: if the month starts on Wednesday (3) and weeks start on Saturday (6),
        // it steps back 3+7-6 = 4 days to the previous Saturday.
        return date.AddDays((double)(((int)date.DayOfWeek + 7 - num1) * -1));
    }

    /// <summary>
    /// Parses user-typed dates with the current CRM culture. Any result whose Gregorian year is
    /// below 1900 counts as a failure, and that also covers the DateTime.MinValue left by a failed
    /// parse.
    /// </summary>
    [Rider("Microsoft.Crm.CalendarUtility.TryParseInputDate")]
    public static bool Microsoft_Crm_CalendarUtility_TryParseInputDate(string dateToParse, out DateTime parsed)
    {
        CultureInfo crmCultureInfo = CrmCultureInfo.CurrentCulture;

        if(crmCultureInfo.LCID == 1065)
        {
            // Persian input is parsed with the shared Persian culture, so "1402/01/01" yields
            // 2023-03-21.
            bool b = DateTime.TryParse(dateToParse, PersianCalendarHelper.DefaultPersianCultureReadOnly, System.Globalization.DateTimeStyles.None, out parsed);
            return parsed.Year < 1900 ? false : b;
        }
        else
        {
            // When the calendar type is YearInLocalizedCalendar and the text starts with a digit
            // and has four digits in a row, the input is taken as a Gregorian year.
            if(LocaleValues.GetCalendarType(CrmCultureInfo.CurrentCulture.DateTimeFormat.Calendar) == CalendarType.YearInLocalizedCalendar &&
                !string.IsNullOrEmpty(dateToParse) && Char.IsNumber(dateToParse[0]) && Regex.IsMatch(dateToParse, @"[0-9]{4}"))
            {
                // The culture is cloned before its calendar is replaced, so the shared current
                // culture is not changed.
                crmCultureInfo = CrmCultureInfo.CurrentCulture.Clone() as CultureInfo;
                crmCultureInfo.DateTimeFormat.Calendar = new GregorianCalendar(GregorianCalendarTypes.Localized);
            }

            bool b = DateTime.TryParse(dateToParse, crmCultureInfo, DateTimeStyles.None, out parsed);
            return parsed.Year < 1900 ? false : b;
        }
    }
    

    /// <summary>
    /// Change by rider to support shamsi.
    /// </summary>
    [Rider("Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentUICulture")]
    public static CultureInfo Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentUICulture()
    {
        // Client (offline) context skips the cache and builds the culture from the user's app
        // language every call.
        if(RegControl.IsInClientContext())
        {
            CultureInfo info = FixCulture(new CultureInfo(User.Current.AppLanguageId));
            return info;
        }
        
        // Cache key under which the resolved UI culture is stored, already fixed.
        String key = "CurrentUICulture";
        CultureCache cache = CultureCache.Instance();

        // Get the entry from the cache.
        CultureInfo culture = cache.LookupEntry(key);
        // First request: resolve the preferred language, fix it and cache it.
        if(culture == null)
        {
            culture = FixCulture(LoadCurrentUICulture());
            cache.AddEntry(key, culture);
        }
        else if(UserInformation.Current.IsUserAuthenticated && User.Current.AppLanguageId != culture.LCID && !RegControl.IsInHosterContext())
        {
            // The reload takes the language from the user's language preferences, which may differ
            // from AppLanguageId.
            culture = FixCulture(LoadCurrentUICulture());
            cache.AddEntry(key, culture);

            // Only users allowed to write usersettings get the new LCID saved and AppLanguageId
            // updated. For anyone else the mismatch stays, and every later call reloads again.
            if(User.HasPrivilege ("usersettings", Microsoft.Crm.Sdk.AccessRights.WriteAccess, UserInformation.Current))
            {
                ApplicationCommand.UpdateUserSettingsUICulture(culture.LCID, UserInformation.Current, false);
                User.Current.AppLanguageId = culture.LCID;
            }
        }

        return culture;
    }

    /// <summary>
    /// A rider for CrmCultureInfo, return shamsi calendar if user prefers ...
    /// </summary>
    [Rider("Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentCulture")]
    public static CultureInfo Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentCulture()
    {
        // Client context takes the user's culture directly and fixes it, with no caching.
        if(RegControl.IsInClientContext())
        {
            return FixCulture(User.Current.GetCulture(Microsoft.Crm.Application.Security.UserInformation.Current));
        }
        
        // Cache key for the formatting culture. Only a culture read from an authenticated user is
        // stored, and it is stored before FixCulture.
        String key = "CurrentCulture";
        CultureCache cache = CultureCache.Instance();

        // Get the entry from the cache.
        CultureInfo currentCulture = cache.LookupEntry(key);
        if(currentCulture == null)
        {
            // Anonymous requests never read the user's culture, so the value stays null and falls
            // through to the fallbacks below.
            if(UserInformation.Current.IsUserAuthenticated)
            {
                currentCulture = User.Current.GetCulture(Microsoft.Crm.Application.Security.UserInformation.Current);
            }
            
            // Fallback order: cache the user culture when found; else use the thread culture for
            // authenticated users; else use the UI culture for anonymous ones. The two fallbacks
            // are not cached, so they are worked out again on each call.
            if(currentCulture != null)
                cache.AddEntry(key, currentCulture);
            else if(UserInformation.Current.IsUserAuthenticated)
                currentCulture = CultureInfo.CurrentCulture;
            else
                currentCulture = Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentUICulture();
        }


        // FixCulture runs on every return, so cached or fallback cultures with LCID 1065 always
        // come back Persian-fixed.
        return FixCulture(currentCulture);
    }
    #endregion


    /// <summary>
    /// Writes one TD per jump-bar entry from the localized "Grid_JumpBar_Alphabet" resource. It
    /// marks the number entry with a tooltip and the active filter with the default-index class.
    /// </summary>
    [Rider("Microsoft.Crm.Application.Controls.AppGrid.RenderJumpBarAlphabet")]
    public void Microsoft_Crm_Application_Controls_AppGrid_RenderJumpBarAlphabet(HtmlTextWriter output)
    {
        InvokeHelper invokeHelper  = new InvokeHelper(this, typeof(AppGrid));
        // The helper is built on the base type because the Parameters property read below is
        // declared there.
        InvokeHelper invokeHelper2 = new InvokeHelper(this, this.GetType().BaseType);

        // The UI culture is preferred; the user's own culture LCID is the fallback when it is
        // null.
        CultureInfo crmCultureInfo = (CrmCultureInfo.CurrentUICulture != null ? CrmCultureInfo.CurrentUICulture :
            new CultureInfo(Microsoft.Crm.Application.Security.UserInformation.Current.UserCulture.LCID));

        CultureInfo info = CrmCultureInfo.CurrentUICulture;

        // The resource is a comma-separated list of entries, each holding a display text and a
        // filter value.
        string[] strArray = AppResourceManager.Default.GetCultureString("Grid_JumpBar_Alphabet", 
                                                            crmCultureInfo, 
                                                            UserInformation.Current).Split(',');

        string numberIndicator = AppResourceManager.Default.GetCultureString("Grid_JumpBar_Number_Indicator", 
                                                            crmCultureInfo, 
                                                            UserInformation.Current);

        // The current filter query parameter is read by reflection; it is compared with each
        // entry's filter to mark the selected letter.
        string filter = ((NameValueCollection)invokeHelper2.GetProperty("Parameters"))["filter"];

        string strAlphabetFilter;
        string strDisplayCharacter;

        foreach(string s in strArray)
        {
            // Parentheses are removed and the rest is split on ':', so "(A:a)" gives display "A"
            // and filter "a". Every entry must hold a colon or charData[1] throws.
            string[] charData = s.Replace("(", string.Empty).Replace(")", string.Empty).Split(':');
            strDisplayCharacter = charData[0];
            strAlphabetFilter = charData[1];

            output.WriteBeginTag("TD");
            CrmEncodeDecode.CrmWriteHtmlAttribute("filter", strAlphabetFilter, output);

            // The display text is compared with the number indicator case-insensitively in the
            // resolved culture; only that entry gets the number tooltip.
            if(String.Compare(strDisplayCharacter, numberIndicator, true, crmCultureInfo) == 0)
            {
                CrmEncodeDecode.CrmWriteHtmlAttribute("title", 
                    AppResourceManager.Default.GetCultureString("Grid_JumpBar_Number_ToolTip", info, UserInformation.Current), 
                    output
                );
            }

            // Exact, case-sensitive match with the request's filter marks this cell as the
            // selected index.
            if(strAlphabetFilter == filter)
            {
                output.WriteAttribute("class", "ms-crm-List-DefaultIndex", false);
            }

            // Closes the opening tag by hand, because WriteBeginTag leaves it open for the
            // attributes written above.
            output.Write('>');
            CrmEncodeDecode.CrmHtmlEncode(strDisplayCharacter, output);
            output.WriteEndTag("TD");
        }
    }


    #region CrmException.Assert
    /// <summary>
    /// Throws CrmException when the condition is false, except that messages about Persian
    /// resources never throw.
    /// </summary>
    [Rider("Microsoft.Crm.CrmException.Assert")]
    public static void Microsoft_Crm_CrmException_Assert(bool condition, string message)
    {
        // Any message containing "persian" in any case returns at once, even for a false
        // condition. Because ToLower is called first, a null message throws
        // NullReferenceException.
        if(message.ToLower().Contains("persian")) return;
        // The missing-resource assertion for the 1065 language name is also silenced, as an exact
        // string match.
        if (message == "Cannot load resource LanguageName_1065") return;

        CrmException ex = null;

        if (!condition)
        {
            ex = new CrmException(message, -2147220970);
        }

        if (ex != null)
        {
            throw ex;
        }
    }

    [Rider("Microsoft.Crm.CrmException.Assert")]
    public static void Microsoft_Crm_CrmException_Assert(bool condition, string message, params object[] args)
    {
        // Formats the message with the invariant culture before delegating, so the Persian filters
        // test the final text.
        Microsoft_Crm_CrmException_Assert(condition, string.Format(CultureInfo.InvariantCulture, message, args));
    }

    /// <summary>
    /// Error-code form; it has no message, so the Persian filters do not apply.
    /// </summary>
    [Rider("Microsoft.Crm.CrmException.Assert")]
    public static void Assert(bool condition, int errorCode, params object[] args)
    {
        
        CrmException ex = null;
        if (!condition)
            ex = new CrmException(errorCode, args);
        if (ex != null)
            throw ex;
    }
    #endregion



    /// <summary>
    /// Builds the link for one day cell. The href passes the ISO sortable date to the parent
    /// frame's OnDay; the text is the day of month in the user's calendar.
    /// </summary>
    [Rider("Microsoft.Crm.Controls.MonthCalendar.GenerateDayLinkHtml")]
    public string Microsoft_Crm_Controls_MonthCalendar_GenerateDayLinkHtml(System.DateTime dayDate)
    {

        Calendar calendar1 = new GregorianCalendar();

        // Persian-language users see Persian day numbers. For example, 2023-03-21 shows as 1.
        if(Microsoft.Crm.Security.User.Current.AppLanguageId == 1065)
            calendar1 = new PersianCalendar();

        System.Text.StringBuilder builder1 = new System.Text.StringBuilder();
        builder1.Append("<a href='javascript:");
        builder1.Append("document.frames.parent.OnDay(\"");
        // The sortable "s" form is JavaScript-encoded first and then attribute-encoded, because it
        // sits inside a JS string inside a single-quoted HTML attribute.
        builder1.Append(Microsoft.Crm.CrmEncodeDecode.CrmHtmlAttributeEncode(Microsoft.Crm.CrmEncodeDecode.CrmJavaScriptEncodeNoQuotes(dayDate.ToString("s", System.Globalization.CultureInfo.InvariantCulture))));
        builder1.Append("\");'>");

        builder1.Append(calendar1.GetDayOfMonth(dayDate));

        builder1.Append("</a>");

        return builder1.ToString();
    }



    /// <summary>
    /// Returns a quoted CSS class list for a month-calendar cell. The surrounding single quotes are
    /// part of the returned text.
    /// </summary>
    [Rider("Microsoft.Crm.Controls.MonthCalendar.GenerateCellDataClassesHtml")]
    public string Microsoft_Crm_Controls_MonthCalendar_GenerateCellDataClassesHtml(System.DateTime cellDate)
    {
        InvokeHelper invokeHelper = new InvokeHelper(this, typeof(Microsoft.Crm.Controls.MonthCalendar));

        // Reads the control's private _localNow by reflection, so this works only on a
        // MonthCalendar instance.
        System.DateTime localNow = (System.DateTime)invokeHelper.GetField("_localNow");

        Calendar calendar1 = new GregorianCalendar();

        // Month and year are compared in the user's calendar. For a Persian user, 2023-03-15
        // (Esfand) and 2023-03-25 (Farvardin) are in different months.
        if(Microsoft.Crm.Security.User.Current.AppLanguageId == 1065)
            calendar1 = new PersianCalendar();

        System.Text.StringBuilder builder1 = new System.Text.StringBuilder();

        //Highlight today
        if(cellDate.Date == localNow.Date)
        {
            builder1.Append("'ms-crm-Cal-Month-Day ms-crm-Cal-Month-Day-Today ms-crm-Cal-Month-Day-Current'");
        }
        else if(calendar1.GetMonth(cellDate) != calendar1.GetMonth(localNow) ||
            calendar1.GetYear(cellDate) != calendar1.GetYear(localNow))
        {
            builder1.Append("'ms-crm-Cal-Month-Day ms-crm-Cal-Month-Day-NotCurrent'");
        }
        else
        {
            builder1.Append("'ms-crm-Cal-Month-Day ms-crm-Cal-Month-Day-Current'");
        }

        return builder1.ToString();
    }


    #region PageResourceManager / Header rider functions
    /// <summary>
    /// Full overload that every other SetScriptFile overload ends in. It hands the work to
    /// PageResourceManagerHelper.
    /// </summary>
    public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(CrmUri file, bool lowercase, 
        string uniqueKey,
        bool AlwaysProcess)
    {
        // The cast through object gives a real manager only when this method runs on a
        // PageResourceManager instance; otherwise resMgr is null.
        PageResourceManager resMgr = (object)this as PageResourceManager;

        PageResourceManagerHelper _helper = 
            new PageResourceManagerHelper(resMgr);
        _helper.SetScriptFile(file, lowercase, uniqueKey, AlwaysProcess);
    }

    /// <summary>
    /// Defaults lowercase to true.
    /// </summary>
    public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(CrmUri file)
    {
        Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(file, true);
    }

    /// <summary>
    /// Builds a CrmUri for the current user from the raw path, then uses the lowercase-true chain.
    /// </summary>
    public void Microsoft_Crm_Controls_Header_SetScriptFile(string file)
    {
        Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(
            CrmUri.Create(file, UserInformation.Current),
            true
        );
    }

    /// <summary>
    /// Uses the file's path as its unique key.
    /// </summary>
    public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(
        CrmUri file, bool lowercase)
    {
        string path = file.Path;
        Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(file, lowercase, path);
    }

    /// <summary>
    /// Defaults AlwaysProcess to false before calling the full overload.
    /// </summary>
    public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(
        CrmUri file, bool lowercase, string path)
    {
        Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(file, lowercase, path, false);
    }

    /// <summary>
    /// Same cast as SetScriptFile; the helper attaches the resources and scripts for the page.
    /// </summary>
    public void Microsoft_Crm_Controls_PageResourceManager_AttachResourcesAndRelatedScripts()
    {
        PageResourceManager resMgr = ((object)this as PageResourceManager);

        PageResourceManagerHelper _helper = 
            new PageResourceManagerHelper(resMgr);
        _helper.AttachResourcesAndRelatedScripts();
    }
    #endregion


    /// <summary>
    /// Builds the LCID-to-SQL-collation map, including an entry for 1065. It stores the map into
    /// DatabaseUtility's private static collationMap by reflection, instead of returning it.
    /// </summary>
    [Rider("Microsoft.Crm.Setup.Database.DatabaseUtility.InitCollationMaps")]
    public static void Microsoft_Crm_Setup_Database_DatabaseUtility_InitCollationMaps()
    {
        #region ORIGINAL
        // NOTE: This method cannot be tested fully because all dev/test/prod environments can't be created on all collations.
        // Collations below are the ones we support, so we need a mapping of LCID to a corresponding collation.
        SupportedCollationDictionary collationMap = new SupportedCollationDictionary();

        //Add CRM supported collations by LCID
        collationMap.Add(1030, "Danish_Norwegian_CI_AI");    //Danish
        // Several languages share Latin1_General_CI_AI; the map is keyed by LCID, so shared
        // collation names are expected.
        collationMap.Add(1031, "Latin1_General_CI_AI");      //German
        collationMap.Add(1033, "Latin1_General_CI_AI");      //English
        collationMap.Add(1036, "French_CI_AI");              //French
        collationMap.Add(1040, "Latin1_General_CI_AI");      //Italian
        collationMap.Add(1043, "Latin1_General_CI_AI");      //Dutch
        collationMap.Add(1046, "Latin1_General_CI_AI");      //Portuguese
        collationMap.Add(3082, "Modern_Spanish_CI_AI");      //Spanish
        collationMap.Add(1053, "Finnish_Swedish_CI_AS");     //Swedish
        collationMap.Add(1045, "Polish_CI_AI");              //Polish
        collationMap.Add(1038, "Hungarian_CI_AI");           //Hungarian
        collationMap.Add(1049, "Cyrillic_General_CI_AI");    //Russian
        collationMap.Add(1029, "Czech_CI_AI");               //Czech
        collationMap.Add(1032, "Greek_CI_AI");               //Greek
        collationMap.Add(1055, "Turkish_CI_AI");             //Turkish
        collationMap.Add(1037, "Hebrew_CI_AI");              //Hebrew
        collationMap.Add(1025, "Arabic_CI_AI");              //Arabic
        collationMap.Add(1054, "Thai_CI_AS");                //Thai
        collationMap.Add(1041, "Japanese_90_CI_AI");         //Japanese
        collationMap.Add(2052, "Chinese_PRC_90_CI_AI");      //Simplified Chinese
        collationMap.Add(1035, "Finnish_Swedish_CI_AS");     //Finnish
        collationMap.Add(1044, "Danish_Norwegian_CI_AI");    //Norwegian
        collationMap.Add(1042, "Korean_Wansung_CI_AI");      //Korean
        collationMap.Add(1028, "Chinese_Taiwan_Stroke_90_CI_AI");  //Traditional Chinese
        collationMap.Add(3076, "Chinese_Hong_Kong_Stroke_90_CI_AI");   //Hong Kong
        collationMap.Add(2070, "Latin1_General_CI_AI");      //Portuguese Brazilian
        collationMap.Add(1026, "Cyrillic_General_CI_AI");    //Bulgarian
        collationMap.Add(1027, "Latin1_General_CI_AI");      //Catala
        collationMap.Add(1048, "Romanian_CI_AS");            //Romanian
        collationMap.Add(1050, "Croatian_CI_AS");            //Croatian
        collationMap.Add(1051, "Slovak_CI_AS");              //Slovak
        collationMap.Add(1058, "Ukrainian_CI_AS");           //Ukrainian
        collationMap.Add(1060, "Slovenian_CI_AS");           //Slovenian
        collationMap.Add(1061, "Estonian_CI_AS");            //Estonian
        collationMap.Add(1062, "Latvian_CI_AS");             //Latvian
        collationMap.Add(1063, "Lithuanian_CI_AS");          //Lithuanian
        collationMap.Add(1069, "Latin1_General_CI_AS");      //Basque
        collationMap.Add(1081, "Latin1_General_CI_AS");      //Hindi
        collationMap.Add(1087, "Kazakh_90_CI_AS");           //Kazakh
        collationMap.Add(1110, "Latin1_General_CI_AS");      //Galician
        collationMap.Add(2074, "Latin1_General_CI_AS");      //Serbian	(Latin)
        collationMap.Add(1057, "Latin1_General_CI_AS");      //Indonesian
        collationMap.Add(1066, "Vietnamese_CI_AS");          //Vietnamese
        collationMap.Add(1086, "Latin1_General_CI_AS");      //Malay-Malaysia
        collationMap.Add(3098, "Cyrillic_General_CI_AI");    //Serbian	(Cyrillic)
        // Persian is given the Arabic accent-insensitive collation.
        collationMap.Add(1065, "Arabic_CI_AI");              //Farsi
        #endregion

        // If the field is not found, the method ends silently and the platform keeps whatever map
        // it already had.
        var field = typeof(DatabaseUtility).GetField("collationMap",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        if(field != null)
            field.SetValue(null, collationMap);
    }



    #region Orgname & Installer Interface functions
    /// <summary>
    /// Returns a language's display name, falling back to the .NET native name whenever the lookup
    /// gives null, empty or whitespace.
    /// </summary>
    [Rider("Microsoft.Crm.Tools.Admin.OrgNamePage.GetLanguageDisplayName")]
    public static string   Microsoft_Crm_Tools_Admin_OrgNamePage_GetLanguageDisplayName(int languageCode)
    {
        string result = "";

        // 1065 skips the resource lookup and uses the .NET display name.
        if(languageCode == 1065)
            result = new CultureInfo(1065).DisplayName;
        else
            result = DMSnapInResource.GetString(String.Format(CultureInfo.InvariantCulture, "LanguageName_{0}", languageCode));

        // Blank results, for example a resource missing for an LCID, fall back to the culture's
        // native name.
        result = string.IsNullOrWhiteSpace(result) ? new CultureInfo(languageCode).NativeName : result;

        return result;
    }
    #endregion


    #region WebResource Content Preprocessor and ApprovedSolution
	
    /// <summary>
    /// Pages through every web resource in the organisation and returns them in one collection,
    /// fetching only name, id, type and language columns.
    /// </summary>
    private BusinessEntityCollection RetrieveAllWebResources(ExecutionContext context)
    {

        WebResourceService webResourceService = new WebResourceService();

        BusinessEntityCollection allWebResourcesCollection = new BusinessEntityCollection("WebResource", context.OrganizationId);

        EntityExpression webResourceExpression = new EntityExpression("WebResource", context);

        webResourceExpression.ColumnSet.AddColumns(
            new string[] {
                "name",
                "webresourceid",
                "webresourcetype",
                "languagecode",
            }
        );

        // Skips option-set labels, so only raw values such as the type code come back.
        webResourceExpression.SkipEnumValueLabels = true;

        BusinessEntityCollection webResources = null;
        do
        {
            // Skipped on the first pass, so page one uses the expression's default page info.
            // Later passes move the page number and send the previous page's cookie.
            if(webResources != null)
            {
                webResourceExpression.PageInfo.PageNumber += 1;
                webResourceExpression.PageInfo.PagingCookie = webResources.PagingCookie;
            }
            webResources = webResourceService.RetrieveMultiple(webResourceExpression, context);
            allWebResourcesCollection.AddRange(webResources);
        } while(webResources.MoreRecords);

        return allWebResourcesCollection;
    }

    /// <summary>
    /// Returns web resource text, decoding types 1, 2 and 3 from base64 UTF-8. A null content stays
    /// null, and other types are returned as given.
    /// </summary>
    public static string BuildWebResourceDescriptor(string webResourceContent, int webResourceType)
    {
        string text = webResourceContent;

        if(webResourceContent != null && 
            (webResourceType == 2 || webResourceType == 3 || webResourceType == 1))
        {
            // Invalid base64 throws FormatException from Convert.FromBase64String; there is no
            // catch here.
            text = new string(Encoding.UTF8.GetChars(Convert.FromBase64String(webResourceContent)));
        }

        // Only text that starts with "var Fabric" is changed.
        if(text != null && text.StartsWith("var Fabric"))
        {
            // This statement is inserted right after the module assignment, making
            // __webpack_require__ reachable as window.Fabric__webpack_require__.
            string s1 = "/* Alvirex */ window.Fabric__webpack_require__ =  __webpack_require__;";
            string s2 = "__webpack_require__.m = modules;";

            // The IndexOf check stops a second insertion when the text was already processed. If
            // the anchor s2 is missing, Replace leaves the text unchanged.
            if(text.IndexOf(s1) < 0)
            {
                text = text.Replace(s2, s2 + s1);
            }
        }

        return text;
    }
	
	
    #region Approved Solution related stuff
	
		/// <summary>
		/// Creates the adapter from the ApprovedSolutionHelper assembly by type name on first call;
		/// later calls return the stored object.
		/// </summary>
		public static object Microsoft_Crm_ApprovedSolutionHelperAdapter_get_Instance()
		{
			if(_solution_helper_adapter_instance == null)
			{
				_solution_helper_adapter_instance = 
					Activator.CreateInstance(
						typeof(Microsoft.Crm.ApprovedSolutionHelper).Assembly.FullName,
						"Microsoft.Crm.ApprovedSolutionHelperAdapter"
					).Unwrap();
			}
			return _solution_helper_adapter_instance;
		}
		
		
		/// <summary>
		/// Holds the adapter after the first get_Instance call; it stays null until then.
		/// </summary>
		private static object _solution_helper_adapter_instance;
		
	#endregion
    #endregion
	
	
	
	#region CRM.Query
	
	/// <summary>
	/// Builds the SQL expression used to group a date attribute by period. It applies time zone
	/// conversion, field-level security wrapping, ISO-week rules and fiscal calendar functions, and
	/// uses GNDatePart for Persian-language callers.
	/// </summary>
	[Rider("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateGroupBySql")]
	public string Microsoft_Crm_Query_CrmSqlSelectCommandStrategy_GetDateGroupBySql(AttributeExpression attributeExpression, bool isGroupByWeekAndYear)
	{
        string thisMethod = "GetDateGroupBySql";
        __logger.Start(thisMethod, "Starts .. ");


        __logger.CriticalError(thisMethod, "Part 1");
        // The cast through object needs this method to run on a CrmSqlSelectCommandStrategy or a
        // subclass of it; otherwise it throws InvalidCastException.
        CrmSqlSelectCommandStrategy cast_object = (CrmSqlSelectCommandStrategy)(object)this;

        

        __logger.CriticalError(thisMethod, "Part 2");

        // *** Invoker
        InvokeHelper helper;

        // Private members are reached on the exact type or on its direct base; a deeper hierarchy
        // is rejected with an exception.
        if(this.GetType() == typeof(CrmSqlSelectCommandStrategy))
            helper = new InvokeHelper(this);
        else if (this.GetType().BaseType == typeof(CrmSqlSelectCommandStrategy))
            helper = new InvokeHelper(cast_object, this.GetType().BaseType);
        else
            throw new Exception("(GetDateGroupBySQL) InvokeHelper for CrmSQLSelectCommandStrategy._context can not be created.");
		
		__logger.CriticalError(thisMethod, "Part 3");

		
		// -1 means "no user time zone"; it later decides whether the column is wrapped in a UTC
		// conversion function.
		int timeZoneCode = -1;
		string timeZoneName = null;
		string tableNameOrAlias;
		ExecutionContext context;
		IOrganizationSettings settings;
		bool useSqlClrFunctions;

		string utcDate;
		
		
		__logger.CriticalError(thisMethod, "Part 4");

        // Table name or alias qualifying the attribute, used in the column reference and the
        // security SQL.
        tableNameOrAlias = helper.Invoke("GetParentTableNameOrAlias", attributeExpression).ToString();

        __logger.CriticalError(thisMethod, "Part 5 - parentTableNameOrAlias is {0}", tableNameOrAlias);

        context = (ExecutionContext)helper.GetField("_context");
		
		
		__logger.CriticalError(thisMethod, "Part 6");

        if (attributeExpression.DateTimeGroupingInfo.UseUserTimeZone)
        {
			__logger.CriticalError(thisMethod, "Part 7");

            // Time zone code from the calling user's cached settings, used when grouping follows
            // user local time.
            timeZoneCode = UserDataCache.Instance().
                    LookupEntry(context.Caller, context).TimeZoneCode;
					
            __logger.CriticalError(thisMethod, "Part 8");

            if(helper == null)
                __logger.CriticalError(thisMethod, "IH is null .. ");
            else if(helper.Invoke("GetTimeZoneStandardName", timeZoneCode) == null)
                __logger.CriticalError(thisMethod, "2 is null .. ");
				
            // The standard name is needed when CLR functions are used; the numeric code is used
            // otherwise.
            timeZoneName = (string)helper.Invoke("GetTimeZoneStandardName", timeZoneCode);
			
			__logger.CriticalError(thisMethod, "Part 9");
        }

		__logger.CriticalError(thisMethod, "Part 10");

		
		///  ((field level security))
        __logger.CriticalError(thisMethod, "try to invoke 'GetFieldLevelSecuritySql' .. ");
		
        // The argument list below is given in the order GetFieldLevelSecuritySql expects; the
        // values are the strategy's private fields read by reflection.
        object secwrap = null;
        object ctx = helper.GetField("_context");
        SecuredAttributeRetrieveBehavior secret = cast_object.SecuredAttributeRetrieveBehavior;
        object inLink = helper.GetField("_inLinkEntity");
        object proc = helper.GetField("_processingCondition");
        object crrAtn = helper.GetField("_currentAttributeExpression");
        object parama = helper.GetField("_parameters");
        Guid caller = cast_object.CallerId;
        object safeWrp = helper.GetProperty("SecuredAttributesWrapper");
        
        string fieldLevelSecuritySql = String.Empty;
		
		
		try
		{
            // First attempt with fourteen arguments. Any exception is swallowed and leaves the SQL
            // empty for the second attempt.
            fieldLevelSecuritySql = helper.Invoke("GetFieldLevelSecuritySql", 
                new object[] {
                    attributeExpression.Attribute,
                    tableNameOrAlias,
                    helper.Invoke("GetReferenceToAttributeWithTableAlias", attributeExpression.Attribute, tableNameOrAlias).ToString(),
                    SecuredAttributeJoinType.RecordOnly,
                    secwrap, ctx, secret, inLink, proc,
                    crrAtn, parama, caller, safeWrp,
                    false
                }
            ).ToString();
		}
		catch
		{}
		
		// The second attempt adds two more boolean flags. It runs only when the first call threw
		// or returned blank text; a failure here is swallowed too.
		try {
			if(String.IsNullOrWhiteSpace(fieldLevelSecuritySql))
			{
				fieldLevelSecuritySql = helper.Invoke("GetFieldLevelSecuritySql", 
					new object[] {
						attributeExpression.Attribute,
                        tableNameOrAlias,
                        helper.Invoke("GetReferenceToAttributeWithTableAlias", attributeExpression.Attribute, tableNameOrAlias).ToString(),
                        SecuredAttributeJoinType.RecordOnly,
						secwrap, ctx, secret, inLink, proc, 
						crrAtn, parama, caller, safeWrp,
						false,
						true,
                        false
                    }
				).ToString();
			}
		} catch {}
        __logger.CriticalError(thisMethod, "fieldLevelSecuritySql invoked and return: {0} ", fieldLevelSecuritySql);
		
		
        ///  ((end of field level security))
		
		
        __logger.CriticalError(thisMethod, "try to invoke 'UseSqlClrFunctions' .. ");

        // Organisation settings supply the SQL CLR choice, the week code and the fiscal calendar
        // values used below.
        settings = OrganizationCache.Instance().LookupEntry(context.OrganizationId, context);

        useSqlClrFunctions = (bool)helper.Invoke("UseSqlClrFunctions", new object[] { settings, timeZoneName });

        __logger.CriticalError(thisMethod, "UseSqlClrFunctions invoked and return: {0} ", useSqlClrFunctions);
		
        // CLR functions take the time zone name; the T-SQL functions take the numeric code.
        // Without a user time zone this is null or "-1".
        string text2 = useSqlClrFunctions ? timeZoneName : ((int)timeZoneCode).ToString(CultureInfo.InvariantCulture);

        __logger.CriticalError(thisMethod, "text2 is: {0} ", text2);

        // Calendar-based groupings take this branch; fiscal period and fiscal year go to the
        // fiscal functions at the end.
        if (attributeExpression.DateTimeGroupingInfo.GroupingType != DateTimeGroupingType.FiscalPeriod &&
            attributeExpression.DateTimeGroupingInfo.GroupingType != DateTimeGroupingType.FiscalYear)
        {

            __logger.CriticalError(thisMethod, "Condition is true .. ");

            // With a user time zone, the secured column is wrapped, for example
            // dbo.fn_UTCToTzCodeSpecificLocalTime(col, '110'); without one the secured column is
            // used as it is.
            if (timeZoneCode != -1)
            {
                utcDate = string.Format(CultureInfo.InvariantCulture, 
                    "dbo.fn_{0}({1}, '{2}')",
                    useSqlClrFunctions ? "ConvertUtcToSpecificTimeCLR" : "UTCToTzCodeSpecificLocalTime",
                    fieldLevelSecuritySql,
                    text2);
            }
            else
            {
                utcDate = string.Format(CultureInfo.InvariantCulture, "{0}", fieldLevelSecuritySql);
            }

            __logger.CriticalError(thisMethod, "text3 is: {0} ", utcDate);

            // The enum name becomes the DATEPART unit, for example Month gives DATEPART(Month,
            // ...).
            string periodType = ((object)attributeExpression.DateTimeGroupingInfo.GroupingType).ToString();

            // Week code 2 switches week numbering to ISO weeks.
            if(settings.YearStartWeekCode == 2)
            {


                __logger.CriticalError(thisMethod, "YearStartWeekCode is: 2");

                if(attributeExpression.DateTimeGroupingInfo.GroupingType == DateTimeGroupingType.WeekOfYear)
                {
                    periodType = "ISO_WEEK";

                    __logger.CriticalError(thisMethod, "Second if");
                }

                // When grouping by week and year, the year must match the ISO week. For example,
                // 2021-01-01 is ISO week 53 and groups under 2020, while 2024-12-30 is ISO week 1
                // and groups under 2025.
                if(
                    isGroupByWeekAndYear &&
                     attributeExpression.DateTimeGroupingInfo.GroupingType == DateTimeGroupingType.Year)
				{
						// Persian callers use the server-side master.dbo.GNDatePart in place of
						// DATEPART so the year follows their calendar; the January and December
						// adjustments are the same.
						string x = 
							context.CallerLanguageCode == 1065 ? 
							@"(SELECT
										CASE
										WHEN MONTH({0}) = 1 and master.dbo.GNDatePart('ISO_WEEK', {0}) >=52 THEN master.dbo.GNDatePart('YEAR', {0}) - 1
										WHEN MONTH({0}) = 12 and master.dbo.GNDatePart('ISO_WEEK', {0}) = 1 THEN master.dbo.GNDatePart('YEAR', {0}) + 1
										ELSE master.dbo.GNDatePart('YEAR', {0})
										END)" :
							@"(SELECT
										CASE
										WHEN MONTH({0}) = 1 and DATEPART(ISO_WEEK, {0}) >=52 THEN DATEPART(YEAR, {0}) - 1
										WHEN MONTH({0}) = 12 and DATEPART(ISO_WEEK, {0}) = 1 THEN DATEPART(YEAR, {0}) + 1
										ELSE DATEPART(YEAR, {0})
										END)";

						__logger.CriticalError(thisMethod, "Third if");
						return string.Format(CultureInfo.InvariantCulture, x, utcDate);
				}
            }

            __logger.CriticalError(thisMethod, "text4 is: {0} ", periodType);

            // Plain period expression; Persian callers again go through GNDatePart with a quoted
            // unit name.
            return string.Format(CultureInfo.InvariantCulture, 
					context.CallerLanguageCode == 1065 ? 
						@"master.dbo.GNDatePart('{0}',{1})" :
						@"DATEPART({0},{1})",
					periodType, 
					utcDate
			);
        }

        // Suffix that selects the CLR forms of the fiscal functions.
        string type = useSqlClrFunctions ? "CLR" : string.Empty;

        __logger.CriticalError(thisMethod, "text5 is: {0} ", type);

        // Despite the name, this holds the number of fiscal periods per year. For example, a Month
        // fiscal type gives 12.
        int fiscalPeriodType = GetNumberOfFiscalPeriodsFromPeriodType(settings.FiscalPeriodType);
        // Fiscal calendar start is sent as a named query parameter, not as literal text.
        string param = helper.Invoke("AddParameterWithName", new object[] {"FiscalCalStart", 
                    new ParameterValueAndType(Microsoft.Crm.Platform.ConvertHelper.ToSqlParameter(settings.FiscalCalendarStart.Date), false)
                }).ToString();

        __logger.CriticalError(thisMethod, "text6 is: {0} ", param);

        if(attributeExpression.DateTimeGroupingInfo.GroupingType == DateTimeGroupingType.FiscalPeriod)
        {
            // Fiscal period grouping passes the start, display code, period count, secured column
            // and time zone.
            return string.Format(CultureInfo.InvariantCulture, 
                "dbo.fn_GetFiscalPeriodAndYear{0}({1}, {2}, {3}, {4}, '{5}')", 
                type,
                param,
                settings.FiscalYearDisplayCode,
                fiscalPeriodType, 
                fieldLevelSecuritySql,
                text2
            );
        }

        // Fiscal year grouping uses the same values without the period count.
        return string.Format(CultureInfo.InvariantCulture, 
            "dbo.fn_GetFiscalYear{0}({1}, {2}, {3}, '{4}')", type, param, settings.FiscalYearDisplayCode,
            fieldLevelSecuritySql, text2);
    }
	
	#endregion
	
	
	/// <summary>
	/// Disable ETW to save some time when debugging is enabled !
	/// </summary>
	[Rider("MS.Utility.EventTrace.IsClassicETWRegistryEnabled")]
	public static bool IsClassicETWRegistryEnabled()
	{
		// Reports classic ETW as disabled on every call, whatever the registry holds.
		return false;
	}
}
}
