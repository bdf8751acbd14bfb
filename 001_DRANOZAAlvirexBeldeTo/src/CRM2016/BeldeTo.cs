using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
using Microsoft.Crm.Caching;
using Microsoft.Crm.Diagnostics;
using Microsoft.Crm.Query;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Xml;

namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
    /// <summary>
    /// Holds the replacement bodies for CRM members. Each one's Rider attribute carries the full
    /// name of the member it mirrors, and instance methods cast this to that member's type.
    /// </summary>
    [Rider]
    public class BeldeTo 
    {
        #region Crm Import Data
        /// <summary>
        /// Static and shared by every call; the static constructor sets it to a NullLogger so the
        /// logging calls below never meet null.
        /// </summary>
        private static Library.ILogger __logger;
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Query
         ** NAMESPACE:   Microsoft.Crm.Query
         ** TYPE:        CrmSqlSelectCommandStrategy
         ** FUNCTION:    GetDateGroupingBySql(Microsoft.Crm.Query.AttributeExpression, bool) : System.String
         ** DT:          2016-10-24 15:49:21
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: Can't detect your calendar
         ** WHY:         There is calendar setting in CRM. Because of this property,
         **                the retrieve happens in a specific culture. So you need a tele setting to calc your time.
         *                (Setting calendar to Persian (Shams) doesn't effect here!)
         */
        [Rider("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateGroupBySql")]
        public string Microsoft_Crm_Query_CrmSqlSelectCommandStrategy_GetDateGroupBySql(AttributeExpression attributeExpression, bool isGroupByWeekAndYear)
        {
            // ORG METHOD <Microsoft_Crm_Query_CrmSqlSelectCommandStrategy_GetDateGroupBySql>
            string __METHODNAME__ = "GetDateGroupBySql";
            __logger.Start(__METHODNAME__, "Starts .. ");
            __logger.CriticalError(__METHODNAME__, "Part 1");
            // The double cast compiles against an unrelated type. It succeeds only when this body
            // runs on a CrmSqlSelectCommandStrategy instance, else it throws InvalidCastException.
            var ___this____ = (CrmSqlSelectCommandStrategy)(object)this;
            __logger.CriticalError(__METHODNAME__, "Part 2");
            InvokeHelper ih;
            // Private members are reached on the exact type or its direct base only; a deeper
            // subclass makes the method throw.
            if (this.GetType() == typeof(CrmSqlSelectCommandStrategy)) ih = new InvokeHelper(this);
            else if (this.GetType().BaseType == typeof(CrmSqlSelectCommandStrategy)) ih = new InvokeHelper(___this____, this.GetType().BaseType);
            else throw new Exception("(GetDateGroupBySQL) InvokeHelper for CrmSQLSelectCommandStrategy._context can not be created.");
            __logger.CriticalError(__METHODNAME__, "Part 3");
            // -1 means "no user time zone". It stays -1 unless UseUserTimeZone is set, and then
            // the column is grouped without time zone conversion.
            var fiscalPeriodType = -1;
            var zoneStandardName = (string)null;
            __logger.CriticalError(__METHODNAME__, "Part 4");

            var parentTableNameOrAlias = ih.Invoke("GetParentTableNameOrAlias", attributeExpression).ToString();
            __logger.CriticalError(__METHODNAME__, "Part 5 - parentTableNameOrAlias is {0}", parentTableNameOrAlias);
            var context = (Microsoft.Crm.BusinessEntities.ExecutionContext)ih.GetField("_context");
            __logger.CriticalError(__METHODNAME__, "Part 6");
            if (attributeExpression.DateTimeGroupingInfo.UseUserTimeZone)
            {
                __logger.CriticalError(__METHODNAME__, "Part 7");
                // Despite its name this variable holds the caller's time zone code from the user
                // cache.
                fiscalPeriodType = UserDataCache.Instance().LookupEntry(context.Caller, context).TimeZoneCode;
                __logger.CriticalError(__METHODNAME__, "Part 8");
                if (ih == null) __logger.CriticalError(__METHODNAME__, "IH is null .. ");
                else
                {
                    if (ih.Invoke("GetTimeZoneStandardName", fiscalPeriodType) == null) __logger.CriticalError(__METHODNAME__, "2 is null .. ");
                }

                // Resolved once more after the null check above; its result is the name used when
                // the CLR functions are enabled.
                zoneStandardName = (string)ih.Invoke("GetTimeZoneStandardName", fiscalPeriodType);
                __logger.CriticalError(__METHODNAME__, "Part 9");
            }
            __logger.CriticalError(__METHODNAME__, "Part 10");

            __logger.CriticalError(__METHODNAME__, "try to invoke 'GetFieldLevelSecuritySql' .. ");
            Dictionary<Guid, SecuredAttributeJoinInfo> collectSecuredAttributeJoins = null;
            var context2 = ih.GetField("_context");
            var secureAttrRetrBehavior = ___this____.SecuredAttributeRetrieveBehavior;
            var inLinkEntity = ih.GetField("_inLinkEntity");
            var processingCondition = ih.GetField("_processingCondition");
            var currentAttributeExpression = ih.GetField("_currentAttributeExpression");
            var parameters = ih.GetField("_parameters");
            var callerId = ___this____.CallerId;
            var securedAttributesWrapper = ih.GetProperty("SecuredAttributesWrapper");

            // Reflection call: the arguments must stay in the exact order and count of the private
            // GetFieldLevelSecuritySql signature, or the invoke fails at run time.
            var fieldLevelSecuritySql =
                ih.Invoke(
                   "GetFieldLevelSecuritySql",
                   attributeExpression.Attribute,
                   parentTableNameOrAlias,
                   ih.Invoke("GetReferenceToAttributeWithTableAlias",
                             attributeExpression.Attribute,
                             parentTableNameOrAlias).ToString(),
                   SecuredAttributeJoinType.Inner,
                   collectSecuredAttributeJoins,
                   context2,
                   secureAttrRetrBehavior,
                   inLinkEntity,
                   processingCondition,
                   currentAttributeExpression,
                   parameters,
                   callerId,
                   securedAttributesWrapper,
                   false).ToString();
            __logger.CriticalError(__METHODNAME__, "fieldLevelSecuritySql invoked and return: {0} ", fieldLevelSecuritySql);

            __logger.CriticalError(__METHODNAME__, "try to invoke 'UseSqlClrFunctions' .. ");

            var organizationSettings = OrganizationCache.Instance().LookupEntry(context.OrganizationId, context);
            // True selects the CLR conversion functions, which take the zone standard name. False
            // selects the SQL functions, which take the numeric zone code.
            var flag = (bool)ih.Invoke("UseSqlClrFunctions", organizationSettings, zoneStandardName);
            __logger.CriticalError(__METHODNAME__, "UseSqlClrFunctions invoked and return: {0} ", flag);
            // For example zone code 160 without CLR gives "160". With CLR the standard name is
            // used, and that is null when no user zone applies.
            var text2 = flag ? zoneStandardName : fiscalPeriodType.ToString(CultureInfo.InvariantCulture);
            __logger.CriticalError(__METHODNAME__, "text2 is: {0} ", text2);
            // Every grouping except fiscal period and fiscal year ends in a date-part expression
            // here. The two fiscal kinds fall through to the fiscal functions below.
            if (attributeExpression.DateTimeGroupingInfo.GroupingType != DateTimeGroupingType.FiscalPeriod &&
                attributeExpression.DateTimeGroupingInfo.GroupingType != DateTimeGroupingType.FiscalYear)
            {
                __logger.CriticalError(__METHODNAME__, "Condition is true .. ");
                string text3 = string.Empty;
                if (fiscalPeriodType != -1)
                {
                    // For example, without CLR and zone 160 this builds
                    // dbo.fn_UTCToTzCodeSpecificLocalTime(<column sql>, '160'), so grouping
                    // happens in the user's local time.
                    text3 = string.Format(
                        CultureInfo.InvariantCulture,
                        "dbo.fn_{0}({1}, '{2}')",
                        flag ? "ConvertUtcToSpecificTimeCLR" : "UTCToTzCodeSpecificLocalTime",
                        fieldLevelSecuritySql,
                        text2);
                }
                else
                {
                    // No user zone: the secured column expression is grouped as stored.
                    text3 = string.Format(CultureInfo.InvariantCulture, "{0}", fieldLevelSecuritySql);
                }

                __logger.CriticalError(__METHODNAME__, "text3 is: {0} ", text3);
                // The enum name is the date-part keyword, such as Month or Year, unless it is
                // replaced by ISO_WEEK below.
                string text4 = attributeExpression.DateTimeGroupingInfo.GroupingType.ToString();
                // Code 2 selects ISO week numbering, where week 1 holds the year's first Thursday.
                if (organizationSettings.YearStartWeekCode == 2)
                {
                    __logger.CriticalError(__METHODNAME__, "YearStartWeekCode is: 2");
                    if (attributeExpression.DateTimeGroupingInfo.GroupingType == DateTimeGroupingType.WeekOfYear)
                    {
                        text4 = "ISO_WEEK";
                        __logger.CriticalError(__METHODNAME__, "Second if");
                    }
                    // When week and year are grouped together, the year must follow ISO weeks so a
                    // week never splits across two years.
                    if (isGroupByWeekAndYear && attributeExpression.DateTimeGroupingInfo.GroupingType == DateTimeGroupingType.Year)
                    {
                        // Persian callers get master.dbo.GNDatePart in place of DATEPART. Worked
                        // case: 2016-01-01 is in ISO week 53, so it is grouped under 2015;
                        // 2018-12-31 is in ISO week 1, so it goes under 2019.
                        var str = context.CallerLanguageCode == 1065 ? @"(SELECT
											CASE
											WHEN MONTH({0}) = 1 and master.dbo.GNDatePart('ISO_WEEK', {0}) >=52 THEN master.dbo.GNDatePart('YEAR', {0}) - 1
											WHEN MONTH({0}) = 12 and master.dbo.GNDatePart('ISO_WEEK', {0}) = 1 THEN master.dbo.GNDatePart('YEAR', {0}) + 1
											ELSE master.dbo.GNDatePart('YEAR', {0})
											END)" : @"(SELECT
											CASE
											WHEN MONTH({0}) = 1 and DATEPART(ISO_WEEK, {0}) >=52 THEN DATEPART(YEAR, {0}) - 1
											WHEN MONTH({0}) = 12 and DATEPART(ISO_WEEK, {0}) = 1 THEN DATEPART(YEAR, {0}) + 1
											ELSE DATEPART(YEAR, {0})
											END)"; 
                        __logger.CriticalError(__METHODNAME__, "Third if");
                        return string.Format(CultureInfo.InvariantCulture, str, text3);
                    }
                }

                __logger.CriticalError(__METHODNAME__, "text4 is: {0} ", text4);
                // For example Month for a Persian caller gives
                // master.dbo.GNDatePart('Month',<expr>), and DATEPART(Month,<expr>) for others.
                return string.Format(
                    CultureInfo.InvariantCulture,
                    context.CallerLanguageCode == 1065 ? "master.dbo.GNDatePart('{0}',{1})" : "DATEPART({0},{1})",
                    text4,
                    text3);
            }

            // The "CLR" suffix picks the CLR variant of the fiscal functions, in line with the
            // choice made for time zone conversion.
            string text5 = flag ? "CLR" : string.Empty;
            __logger.CriticalError(__METHODNAME__, "text5 is: {0} ", text5);
            var numberOfFiscalPeriodsFromPeriodType = GetNumberOfFiscalPeriodsFromPeriodType(organizationSettings.FiscalPeriodType);

            // The fiscal calendar start goes in as a named SQL parameter rather than inline text,
            // and only its date part is used.
            var newText = ih.Invoke("AddParameterWithName",
                                          "FiscalCalStart",
                                          new ParameterValueAndType(
                                             Microsoft.Crm.Platform.ConvertHelper.ToSqlParameter(organizationSettings.FiscalCalendarStart.Date),
                                                         false)).ToString();
            __logger.CriticalError(__METHODNAME__, "text6 is: {0} ", newText);
            // Fiscal period calls also pass the display code and period count. For example, type
            // 2002 passes 4 periods.
            if (attributeExpression.DateTimeGroupingInfo.GroupingType == DateTimeGroupingType.FiscalPeriod)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "dbo.fn_GetFiscalPeriodAndYear{0}({1}, {2}, {3}, {4}, '{5}')",
                    text5,
                    newText,
                    organizationSettings.FiscalYearDisplayCode,
                    numberOfFiscalPeriodsFromPeriodType,
                    fieldLevelSecuritySql,
                    text2);
            }
            else
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "dbo.fn_GetFiscalYear{0}({1}, {2}, {3}, '{4}')",
                    text5,
                    newText,
                    organizationSettings.FiscalYearDisplayCode,
                    fieldLevelSecuritySql,
                    text2);
            }
        }

        private static Library.ILogger _GetLogger()
        {
            // Lazy fallback in case the field was cleared after the static constructor ran.
            if (__logger == null) __logger = new NullLogger(typeof(BeldeTo));
            return __logger;
        }
        static BeldeTo()
        {
            __logger = new NullLogger(typeof(BeldeTo));
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Application
         ** NAMESPACE:   Microsoft.Crm.Application.Utility
         ** TYPE:        CrmCultureInfo
         ** FUNCTION:    GetCulture(CultureInfo) : CultureInfo
         ** DT:          2016-10-25 20:24:57
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: DateTimeFormat.Calendar is Persian
         ** WHY:           Persian can't convert its culture to English Culture.
         *                So when you query from crm, because of working with persian culture,
         *                 you get wrong answers.
         */
        private static CultureInfo FixCulture(CultureInfo culture)
        {
            // Only culture 1065 is touched; null and every other culture pass through as given.
            if (culture != null && culture.LCID == 1065)
            {
                bool isNotSupported = (culture.Calendar == null || culture.Calendar.GetType() != typeof(PersianCalendar));
                // The null check on DateTimeFormat must stay ahead of reading its Calendar, or the
                // || short-circuit no longer guards the dereference.
                isNotSupported = isNotSupported || culture.DateTimeFormat == null || culture.DateTimeFormat.Calendar.GetType() != typeof(PersianCalendar);
                isNotSupported = isNotSupported || culture.DateTimeFormat.ShortDatePattern != "yyyy/mm/dd";
                // Inside the asynchronous service process the culture is never replaced, even when
                // it differs from the expected shape.
                isNotSupported = isNotSupported && !IsCrmAsyncService();

                if (isNotSupported)
                {
                    culture = PersianCalendarHelper.FixPersianCulture(culture, true);
                }
            }

            return culture;
        }

        private static bool IsCrmAsyncService()
        {
            // A case-insensitive substring test on the process command line; any command line
            // containing "crmasync" matches.
            return Environment.CommandLine != null && Environment.CommandLine.ToLower().Contains("crmasync");
        }

        internal static int GetNumberOfFiscalPeriodsFromPeriodType(int fiscalPeriodType)
        {
            // Maps the organization's fiscal period type code to the number of periods per year,
            // from 1 for 2000 up to 13 for 2004. Any other code throws instead of guessing a
            // count.
            switch (fiscalPeriodType)
            {
                case 2000:
                    return 1;
                case 2001:
                    return 2;
                case 2002:
                    return 4;
                case 2003:
                    return 12;
                case 2004:
                    return 13;
                default:
                    throw new Microsoft.Crm.CrmException("Unsupported FiscalPeriodType argument.", -2147220989);
            }
        }

        private static CultureInfo LoadCurrentUICulture()
        {
            // Builds the UI culture from the user's preferred language among the available ones;
            // language 0 trips the assert below.
            var userInformation = Microsoft.Crm.Application.Security.UserInformation.Current;
            Collection<int> availableLanguages = Microsoft.Crm.Application.Utility.ApplicationLanguage.GetAvailableLanguages(userInformation);
            int preferredLanguage = Microsoft.Crm.Application.Utility.ApplicationLanguage.GetPreferredLanguage(
                Microsoft.Crm.Application.Utility.ApplicationLanguage.GetUserLanguages(userInformation),
                availableLanguages);
            Microsoft.Crm.Diagnostics.Debug.AssertEx(preferredLanguage != 0, "User preferred UI language could not be determined.");
            // Persian gets a fresh DateTimeFormatInfo with the Persian calendar applied; every
            // other language is built plain from its LCID.
            if (preferredLanguage == 1065)
            {
                var persianCulture = new CultureInfo(1065);
                persianCulture = PersianCalendarHelper.SetPersianCalendar(persianCulture, new DateTimeFormatInfo());
                return persianCulture;
            }
            return new CultureInfo(preferredLanguage);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.BusinessEntities
         ** NAMESPACE:   Microsoft.Crm.BusinessEntities
         ** TYPE:        CrmDateTime
         ** FUNCTION:    ValidateTime(string, System.DateTime) : System.DateTime
         ** DT:          2016-10-25 20:31:18
         ** WHAT DO I:   4 Bits of This Function Commented and These Parts of That Replaced
         ** WHAT IS FIXED: Crm assume all time is on Gregorian Calendar, so this converts your human data to Ut gregorian data
         ** WHY:           To Make the meaning true
         */
        [Rider("Microsoft.Crm.BusinessEntities.CrmDateTime.ValidateTime")]
        public DateTime Microsoft_Crm_BusinessEntities_CrmDateTime_ValidateTime(string parameterName, DateTime time)
        {
            // ORG METHOD <Microsoft_Crm_BusinessEntities_CrmDateTime_ValidateTime>
            if (time.Year < 1899)
            {
                // An out-of-range Persian component, such as day 31 in month 7, makes the DateTime
                // constructor below throw ArgumentOutOfRangeException before any CRM range check
                // runs.
                PersianCalendar pc = new PersianCalendar();
                time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond, pc);
                time = TimeZoneInfo.ConvertTimeToUtc(time);
            }
            if (time < DateTime.MinValue)
            {
                throw new Microsoft.Crm.CrmArgumentOutOfRangeException(
                    parameterName,
                    time,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "DateTime is less than minumum value supported by CrmDateTime. Actual value: {0}, Minimum value supported: {1}",
                        time,
                        DateTime.MinValue),
                    -2147220935);
            }
            if (time > DateTime.MaxValue)
            {
                throw new Microsoft.Crm.CrmArgumentOutOfRangeException(
                    parameterName,
                    time,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "DateTime is greater than maximum value supported by CrmDateTime. Actual value: {0}, Maximum value supported: {1}",
                        time,
                        DateTime.MaxValue),
                    -2147220935);
            }
            // Drops sub-second precision and keeps Kind. For example 12:00:00.750 becomes
            // 12:00:00.000, because the ticks are divided and multiplied by 10,000,000 (one
            // second).
            return new DateTime(time.Ticks / 10000000L * 10000000L, time.Kind);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm
         ** TYPE:        LocaleValues
         ** FUNCTION:    GetCultureInfo(int) : System.Globalization.CultureInfo
         ** DT:          2016-10-25 20:36:17
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: Microsoft Doesn't Fix Calendar, So We Do it
         ** WHY:           To Make the meaning true
         */
        [Rider("Microsoft.Crm.LocaleValues.GetCultureInfo")]
        public static CultureInfo Microsoft_Crm_LocaleValues_GetCultureInfo(int lcid)
        {
            // ORG METHOD <Microsoft_Crm_LocaleValues_GetCultureInfo>
            if (lcid != 1065)
            {
                CultureInfo cultureInfo = new CultureInfo(lcid);

                // A fresh CultureInfo is writable, so its number and calendar settings can be set.
                // Currency separators and group sizes are copied from the number settings, and the
                // calendar is forced to Gregorian.
                return new CultureInfo(lcid)
                {
                    NumberFormat =
                    {
                        CurrencyDecimalSeparator = cultureInfo.NumberFormat.NumberDecimalSeparator,
                        CurrencyGroupSeparator = cultureInfo.NumberFormat.NumberGroupSeparator,
                        CurrencyGroupSizes = cultureInfo.NumberFormat.NumberGroupSizes
                    },
                    DateTimeFormat =
                    {
                        Calendar = new GregorianCalendar()
                    }
                };
            }
            else
            {
                // Persian goes through FixCulture instead, so it keeps or gains the Persian
                // calendar.
                var persian = FixCulture(new CultureInfo(lcid));
                return persian;
            }
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Formatting
         ** NAMESPACE:   Microsoft.Crm.Formatting
         ** TYPE:        CrmFormatter
         ** FUNCTION:    CrmFormatDateTime(System.DateTime, string, System.Globalization.CultureInfo) : string
         ** DT:          2016-10-25 20:40:34
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: Don't Use Default CultureInfo To Compute In Regarding of Altering Culture
         ** WHY:           to Make the Meaning of codes true.
         */
         [Rider("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime")]
        public static string Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime(DateTime dateAndTime, string formatString, CultureInfo cultureInfo)
        {
            // The FixCulture result is used only for its LCID below; for 1065 the shared read-only
            // Persian culture does the formatting.
            cultureInfo = FixCulture(cultureInfo);

            // A null culture falls back to the installed UI culture of the machine.
            var result = dateAndTime.ToString(formatString, cultureInfo == null ? CultureInfo.InstalledUICulture :
                cultureInfo.LCID == 1065 ? PersianCalendarHelper.DefaultPersianCultureReadOnly :
                                                                                    cultureInfo);

            return result;
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Formatting
         ** NAMESPACE:   Microsoft.Crm.Formatting
         ** TYPE:        CrmFormatter
         ** FUNCTION:    CrmFormatDateTime(System.DateTime, System.Guid, string, Microsoft.Crm.IOrganizationContext) : string
         ** DT:          2016-10-25 20:47:55
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: Some Bug of Persian Culture Formatting
         ** WHY:           Persian Culture isn't Complete So A Few things Work Wrong.
         *                Because Of Some Bug in Crm, Our Solution Is To Change Culture to En at the In That
         *                  Part of This Function that executes some code.
         *                                 
         */
        [RideIf("!mmc.exe")]
        [Rider("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime")]
        public static string Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime(DateTime dateAndTime, Guid userId, string formatString, Microsoft.Crm.IOrganizationContext context)
        {
            // ORG METHOD <Microsoft_Crm_Formatting_CrmFormatter_CrmFormatDateTime>
            var organizationSettings = OrganizationCache.Instance().LookupEntry(context.OrganizationId, context);
            // The organization culture is the default; a non-null culture in the user settings
            // overrides it.
            var cultureInfo = organizationSettings.OrgCultureInfo;
            var userSettings = UserDataCache.Instance().LookupEntry(userId, context);
            if (userSettings != null)
            {
                CultureInfo userCulture = userSettings.GetCulture(context);
                if (userCulture != null)
                {
                    cultureInfo = userCulture;
                }
            }
            // Only years strictly between 600 and 1899 are read as Persian components and moved to
            // Gregorian. Values outside that range format as given.
            if (dateAndTime.Year > 600 && dateAndTime.Year < 1899)
            {// without this, error occurs. and the error says we can't show this date or time
                // A combination that is invalid in the Persian calendar, for example day 30 of
                // month 12 in a non-leap year, throws here. The exception is swallowed and the
                // original value is formatted instead.
                try
                {
                    dateAndTime = PersianCalendarHelper.DefaultPersianCulture.Calendar.ToDateTime(dateAndTime.Year, dateAndTime.Month, dateAndTime.Day,
                        dateAndTime.Hour, dateAndTime.Minute, dateAndTime.Second, dateAndTime.Millisecond);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            // Fixed after the user override, so a Persian user culture formats with the Persian
            // calendar.
            cultureInfo = FixCulture(cultureInfo);
            return dateAndTime.ToString(formatString, cultureInfo);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm
         ** TYPE:        CalendarUtility
         ** FUNCTION:    GetFirstDayInCalendar(System.DateTime) : System.DateTime
         ** DT:          2016-10-26 05:10:01
         ** WHAT DO I:   Add Some Condition
         ** WHAT IS FIXED: Because of Persian The Default Condition Doesn't Worth!!! :D
         ** WHY:           CRM 2016 is still old!!!
         */
        [Rider("Microsoft.Crm.CalendarUtility.GetFirstDayInCalendar")]
        public static DateTime Microsoft_Crm_CalendarUtility_GetFirstDayInCalendar(DateTime date)
        {
            Calendar calendar = new GregorianCalendar();
            if (Microsoft.Crm.Security.User.Current.AppLanguageId == 1065)
                calendar = new PersianCalendar();
            // Snaps to day 1 of the current month in the user's calendar. For Persian users that
            // is the 1st of the Persian month, not of the Gregorian one.
            date = calendar.ToDateTime(calendar.GetYear(date), calendar.GetMonth(date), 1, 0, 0, 0, 0);
            int num = (int)Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Walks back to the culture's first day of week. For example, a month starting on
            // Tuesday (2) with Saturday (6) as first day gives 2 < 6, so it goes back 2+7-6 = 3
            // days to Saturday. Starting on Thursday (4) with Monday (1) goes back 4-1 = 3 days.
            if ((int)date.DayOfWeek >= num)
            {
                return date.AddDays((double)(((int)date.DayOfWeek - num) * -1));
            }
            return date.AddDays((double)(((int)date.DayOfWeek + 7 - num) * -1));
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm
         ** TYPE:        CalendarUtility
         ** FUNCTION:    TryParseInputDate(string, out System.DateTime) : bool
         ** DT:          2016-10-26 05:01:34
         ** WHAT DO I:   Add Some Condition
         ** WHAT IS FIXED: Can't Parse Date for Persian
         ** WHY:           CRM is still old
         */
        [Rider("Microsoft.Crm.CalendarUtility.TryParseInputDate")]
        public static bool Microsoft_Crm_CalendarUtility_TryParseInputDate(string dateToParse, out DateTime parsed)
        {
            ////ORG METHOD <Microsoft_Crm_CalendarUtility_TryParseInputDate>
            var culture = Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentCulture;
            if (culture.LCID == 1065)
            {
                // The Persian culture makes "1395/08/05" parse as a Persian date, which yields a
                // Gregorian DateTime in 2016.
                bool res = DateTime.TryParse(dateToParse, PersianCalendarHelper.DefaultPersianCultureReadOnly, DateTimeStyles.None, out parsed);
                // A failed parse leaves parsed at DateTime.MinValue (year 1), so this check also
                // returns false on failure. A successful parse before 1900 is rejected too.
                if (parsed.Year < 1900)
                {
                    return false;
                }
                return res;
            }
            else
            {
                if (Microsoft.Crm.LocaleValues.GetCalendarType(Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentCulture.DateTimeFormat.Calendar) == Microsoft.Crm.CalendarType.Gregorian)
                {
                    if (!string.IsNullOrEmpty(dateToParse) && char.IsNumber(dateToParse[0]) && new Regex("[0-9]{4}").IsMatch(dateToParse))
                    {
                        // CurrentCulture may be shared or read-only, so the calendar is changed
                        // only on a clone.
                        culture = (CultureInfo)Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentCulture.Clone();
                        culture.DateTimeFormat.Calendar = new GregorianCalendar(GregorianCalendarTypes.Localized);
                    }
                }
                var res = DateTime.TryParse(dateToParse, culture, DateTimeStyles.None, out parsed);
                // Same rule as the Persian branch: results before 1900, including the MinValue
                // left by a failed parse, count as failure.
                if (parsed.Year < 1900)
                {
                    return false;
                }
                return res;
            }
        }
        #endregion

        #region Code Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Application
         ** NAMESPACE:   Microsoft.Crm.Application.Utility
         ** TYPE:        CrmCultureInfo
         ** FUNCTION:    get_CurrentUICulture() : CultureInfo
         ** DT:          2016-10-25 20:31:15
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: Crm Is So dirty! They Make Calender gregorian forcibly
         ** WHY:           To Make Culture LCID Persian work.
         */
         [Rider("Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentUICulture")]
         public static CultureInfo Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentUICulture()
        {
            // ORG METHOD <Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentUICulture>
            if (Microsoft.Crm.RegControl.IsInClientContext())
            {
                // In client context the user's app language is used directly, and the culture
                // cache is neither read nor written.
                return FixCulture(new CultureInfo(Microsoft.Crm.Security.User.Current.AppLanguageId));
            }
            var cultureName = "CurrentUICulture";
            var cultureCache = Microsoft.Crm.Application.Utility.CultureCache.Instance();
            var cachecEntry = cultureCache.LookupEntry(cultureName);
            // Cached under the fixed key "CurrentUICulture". The first miss loads the culture,
            // fixes it, stores it and returns it.
            if (cachecEntry == null)
            {
                cachecEntry = FixCulture(LoadCurrentUICulture());
                cultureCache.AddEntry(cultureName, cachecEntry);
                return cachecEntry;
            }

            // An authenticated user whose app language no longer matches the cached LCID forces a
            // reload, except in hoster context.
            if (Microsoft.Crm.Application.Security.UserInformation.Current.IsUserAuthenticated && Microsoft.Crm.Security.User.Current.AppLanguageId != cachecEntry.LCID
                && !Microsoft.Crm.RegControl.IsInHosterContext())
            {
                // If authenticated, then use the user setting as it may have just changed after initial authentication.
                cachecEntry = FixCulture(LoadCurrentUICulture());
                cultureCache.AddEntry(cultureName, cachecEntry);

                // The new language is written back to the user settings only when the user has
                // write access on usersettings; otherwise only the cache changes.
                if (Microsoft.Crm.Security.User.HasPrivilege("usersettings", Microsoft.Crm.Sdk.AccessRights.WriteAccess, Microsoft.Crm.Application.Security.UserInformation.Current))
                {
                    Microsoft.Crm.Application.Commands.ApplicationCommand.UpdateUserSettingsUICulture(cachecEntry.LCID, Microsoft.Crm.Application.Security.UserInformation.Current, false);
                    Microsoft.Crm.Security.User.Current.AppLanguageId = cachecEntry.LCID;
                }
            }

            return cachecEntry;
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Application
         ** NAMESPACE:   Microsoft.Crm.Application.Utility
         ** TYPE:        CrmCultureInfo
         ** FUNCTION:    get_CurrentCulture() : CultureInfo
         ** DT:          2016-10-26 04:35:01
         ** WHAT DO I:   Fully Themed + the version generator is changed
         ** WHAT IS FIXED: Call Fix Culture, so the calender is fixed.
         ** WHY:           Solving solution
         */
        [Rider("Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentCulture")]
        public static CultureInfo Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentCulture()
        {
            // ORG METHOD <Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentCulture>
            if (Microsoft.Crm.RegControl.IsInClientContext())
            {
                // Client context skips the cache and fixes the user's culture on each call.
                return FixCulture(Microsoft.Crm.Security.User.Current.GetCulture(Microsoft.Crm.Application.Security.UserInformation.Current));
            }
            string cultureName = "CurrentCulture";
            Microsoft.Crm.Application.Utility.CultureCache cultureCache = Microsoft.Crm.Application.Utility.CultureCache.Instance();
            CultureInfo cultureInfo = cultureCache.LookupEntry(cultureName);
            if (cultureInfo == null)
            {
                // Only a user culture is cached, and it is stored before FixCulture. So the cached
                // entry is raw and is fixed again on every return.
                if (Microsoft.Crm.Application.Security.UserInformation.Current.IsUserAuthenticated)
                    cultureInfo = Microsoft.Crm.Security.User.Current.GetCulture(Microsoft.Crm.Application.Security.UserInformation.Current);
                if (cultureInfo != null)
                    cultureCache.AddEntry(cultureName, cultureInfo);
                else
                    cultureInfo = Microsoft.Crm.Application.Security.UserInformation.Current.IsUserAuthenticated ? CultureInfo.CurrentCulture : Microsoft_Crm_Application_Utility_CrmCultureInfo_get_CurrentUICulture();
            }
            return FixCulture(cultureInfo);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Application
         ** NAMESPACE:   Microsoft.Crm.Application.Controls
         ** TYPE:        AppGrid
         ** FUNCTION:    RenderJumpBarAlphabet(System.Web.UI.HtmlTextWriter) : 
         ** DT:          2016-10-29 18:36:44
         ** WHAT DO I:   Copied, Pasted and Fixed
         ** WHAT IS FIXED: Most of cultures are not in english,but in filter we used an static slit
         *                  for english strings.
         ** WHY:           The jump bar now works in all culture not matter the language is english or german or ...
         */
        [Rider("Microsoft.Crm.Application.Controls.AppGrid.RenderJumpBarAlphabet")]
        public void Microsoft_Crm_Application_Controls_AppGrid_RenderJumpBarAlphabet(HtmlTextWriter output)
        {
            // ORG METHOD <Microsoft_Crm_Application_Controls_AppGrid_RenderJumpBarAlphabet>
            var invokerH = new InvokeHelper(this, typeof(Microsoft.Crm.Application.Controls.AppGrid));
            // The base-type helper reads the Parameters property that holds the current filter.
            var invokerHAppGrid = new InvokeHelper(this, this.GetType().BaseType);
            var crmCultureInfoForGrid = (Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentUICulture != null) ? Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentUICulture : new CultureInfo(Microsoft.Crm.Application.Security.UserInformation.Current.UserCulture.LCID);
            var serverCultureFormat = Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentUICulture;
            var alphabet = Microsoft.Crm.Utility.AppResourceManager.Default.GetCultureString("Grid_JumpBar_Alphabet", crmCultureInfoForGrid, Microsoft.Crm.Application.Security.UserInformation.Current);
            var indicator = Microsoft.Crm.Utility.AppResourceManager.Default.GetCultureString("Grid_JumpBar_Number_Indicator", crmCultureInfoForGrid, Microsoft.Crm.Application.Security.UserInformation.Current);
            // The alphabet resource is a comma-separated list of entries shaped like "(X:Y)". Each
            // entry gives the tab text before the colon and the filter after it.
            var filters = alphabet.Split(new char[1] { ',' });

            var currentFilter = ((System.Collections.Specialized.NameValueCollection)invokerHAppGrid.GetProperty("Parameters"))["filter"];

            foreach (string filterSet in filters)
            {
                // Parentheses are removed wherever they occur. An entry without a colon leaves a
                // single part, and reading index 1 then throws IndexOutOfRangeException.
                var filterStringTemp = filterSet.Replace("(", string.Empty).Replace(")", string.Empty);
                var filterString = filterStringTemp.Split(new char[] { ':' });

                var tab = filterString[0];
                var filter = filterString[1];

                output.WriteBeginTag("TD");
                Microsoft.Crm.CrmEncodeDecode.CrmWriteHtmlAttribute("filter", filter, output);

                // Case-insensitive compare in the grid culture. Only the number-indicator tab gets
                // the tooltip.
                if (string.Compare(tab, indicator, true, crmCultureInfoForGrid) == 0)
                {
                    var numberTitle = Microsoft.Crm.Utility.AppResourceManager.Default.GetCultureString("Grid_JumpBar_Number_ToolTip", serverCultureFormat, Microsoft.Crm.Application.Security.UserInformation.Current);
                    Microsoft.Crm.CrmEncodeDecode.CrmWriteHtmlAttribute("title", numberTitle, output);
                }

                // Setting default filter for grid
                if (filter == currentFilter)
                {
                    // The tab matching the request's filter parameter is marked as the selected
                    // index.
                    output.WriteAttribute("class", "ms-crm-List-DefaultIndex", false);
                }

                // WriteBeginTag leaves the tag open so attributes can be added, and this closes
                // it.
                output.Write('>');

                // Tab text is HTML-encoded because it comes from a localized resource.
                Microsoft.Crm.CrmEncodeDecode.CrmHtmlEncode(tab, output);
                output.WriteEndTag("TD");
            }
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm
         ** TYPE:        CrmException
         ** FUNCTION:    Assert(bool, string) : void
         ** DT:          2016-10-30 13:08:09
         ** WHAT DO I:   Copied and Pasted (Not fully Themed)
         ** WHAT IS FIXED: when you change your calender or culture, somewhere will happen a crm error.
         ** WHY:           To Make persian calendar usable
         */
        [Rider("Microsoft.Crm.CrmException.Assert")]
        public static void Microsoft_Crm_CrmException_Assert(bool condition, string message)
        {// ORG METHOD <Microsoft_Crm_CrmException_Assert>
            // Asserts whose message mentions "persian" in any case, or the missing
            // LanguageName_1065 resource, are suppressed even when the condition is false. A null
            // message throws NullReferenceException here.
            if (message.ToLower().Contains("persian")) return;
            if (message == "Cannot load resource LanguageName_1065") return;
            Microsoft.Crm.CrmException _this = null;
            if (!condition)
            {
                _this = new Microsoft.Crm.CrmException(message, -2147220970);
            }
            if (_this != null)
            {
                throw _this;
            }
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm
         ** TYPE:        CrmException
         ** FUNCTION:    Assert(bool, string, params object[]) : void
         ** DT:          2016-10-30 13:08:20
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: when you change your calender or culture, somewhere will happen a crm error.
         ** WHY:           To Make persian calendar usable
         */
        [Rider("Microsoft.Crm.CrmException.Assert")]
        public static void Microsoft_Crm_CrmException_Assert(bool condition, string message, params object[] args)
        {// ORG METHOD <Microsoft_Crm_CrmException_Assert>
            // Formats with the invariant culture first, so the same message filters apply to
            // formatted messages.
            Microsoft_Crm_CrmException_Assert(condition, string.Format((IFormatProvider)CultureInfo.InvariantCulture, message, args));
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        MonthCalendar
         ** FUNCTION:    GenerateDayLinkHtml(System.DateTime) : string
         ** DT:          2016-10-26 04:26:10
         ** WHAT DO I:   Fully Pasted
         ** WHAT IS FIXED: Visual Part of Calendar
         ** WHY:           I like to see Persian Numbers in calendar.
         *                 Also Crm calendar doesn't support differnt event in differnt days
         */
        [Rider("Microsoft.Crm.Controls.MonthCalendar.GenerateDayLinkHtml")]
        public string Microsoft_Crm_Controls_MonthCalendar_GenerateDayLinkHtml(DateTime dayDate)
        {
            // Persian users see the Persian day of month. For example 2016-10-26 shows as 5.
            Calendar cal = new GregorianCalendar();
            if (Microsoft.Crm.Security.User.Current.AppLanguageId == 1065)
                cal = new PersianCalendar();
            StringBuilder sb = new StringBuilder();
            sb.Append("<a href='javascript:");
            sb.Append("document.frames.parent.OnDay(\"");
            // The link always carries the sortable Gregorian "s" form, such as
            // 2016-10-26T00:00:00, whatever calendar is displayed.
            sb.Append(Microsoft.Crm.CrmEncodeDecode.CrmHtmlAttributeEncode(Microsoft.Crm.CrmEncodeDecode.CrmJavaScriptEncodeNoQuotes(dayDate.ToString("s", CultureInfo.InvariantCulture))));
            sb.Append("\");'>");
            sb.Append(cal.GetDayOfMonth(dayDate));
            sb.Append("</a>");
            return sb.ToString();
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        MonthCalendar
         ** FUNCTION:    GenerateCellDataClassesHtml(System.DateTime) : string
         ** DT:          2016-10-26 04:25:54
         ** WHAT DO I:   Fully Themed
         ** WHAT IS FIXED: Yearly Calender uses Global Now!!!, But In Monthly
         *                 calendar we should Use localNow.
         ** WHY:           For Making A Better Calendar
         */
        [Rider("Microsoft.Crm.Controls.MonthCalendar.GenerateCellDataClassesHtml")]
        public string Microsoft_Crm_Controls_MonthCalendar_GenerateCellDataClassesHtml(DateTime cellDate)
        {
            var iHforthisType = new InvokeHelper(this, typeof(Microsoft.Crm.Controls.MonthCalendar));
            // The private _localNow field is read by reflection, so "today" follows the user's
            // local time rather than server time.
            DateTime now = (DateTime)iHforthisType.GetField("_localNow");
            Calendar cal = new GregorianCalendar();
            if (Microsoft.Crm.Security.User.Current.AppLanguageId == 1065)
                cal = new PersianCalendar();
            StringBuilder sb = new StringBuilder();
            // Today is tested first, so it keeps the today class even in edge cases.
            if (cellDate.Date == now.Date)
            {
                sb.Append("'ms-crm-Cal-Month-Day ms-crm-Cal-Month-Day-Today ms-crm-Cal-Month-Day-Current'");
            }
            else if (cal.GetMonth(cellDate) != cal.GetMonth(now) || cal.GetYear(cellDate) != cal.GetYear(now))
            {
                sb.Append("'ms-crm-Cal-Month-Day ms-crm-Cal-Month-Day-NotCurrent'");
            }
            else
            {
                sb.Append("'ms-crm-Cal-Month-Day ms-crm-Cal-Month-Day-Current'");
            }
            return sb.ToString();
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        PageResourceManager
         ** FUNCTION:    SetScriptFile(CrmUri, bool, string, bool) : void
         ** DT:          2016-10-30 12:54:44
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: Can't load proper Javascript file
         ** WHY:           File path is absolute so converting to lower case lets you get file name from wrong location and the url is wrong
         */
        public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(Microsoft.Crm.Application.Utility.CrmUri file, bool lowercase, string uniqueKey, bool AlwaysProcess)
        {
            // ORG METHOD <Microsoft_Crm_Controls_PageResourceManager_SetScriptFile>
            var _this = (object)this as Microsoft.Crm.Controls.PageResourceManager;
            // The work is handed to the helper, which receives the PageResourceManager instance;
            // the cast gives null when this runs on another type.
            var prmHelper = new PageResourceManagerHelper(_this);
            prmHelper.SetScriptFile(file, lowercase, uniqueKey, AlwaysProcess);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        PageResourceManager
         ** FUNCTION:    SetScriptFile(CrmUri) : void
         ** DT:          2016-10-30 12:54:58
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: Can't load proper Javascript file
         ** WHY:           File path is absolute so converting to lower case lets you get file name from wrong location and the url is wrong
         */
        public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(Microsoft.Crm.Application.Utility.CrmUri file)
        {
            // ORG METHOD <Microsoft_Crm_Controls_PageResourceManager_SetScriptFile>
            this.Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(file, true);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        Header
         ** FUNCTION:    SetScriptFile(string) : void
         ** DT:          2016-10-30 12:56:08
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: Can't load proper Javascript file, to add javascript file
         ** WHY:           File path is absolute so converting to lower case lets you get file name from wrong location and the url is wrong
         */
        public void Microsoft_Crm_Controls_Header_SetScriptFile(string file)
        {
            // ORG METHOD <Microsoft_Crm_Controls_Header_SetScriptFile>
            this.Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(Microsoft.Crm.Application.Utility.CrmUri.Create(file, Microsoft.Crm.Application.Security.UserInformation.Current), true);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        PageResourceManager
         ** FUNCTION:    SetScriptFile(CrmUri, bool) : void
         ** DT:          2016-10-30 12:55:00
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: Can't load proper Javascript file
         ** WHY:           File path is absolute so converting to lower case lets you get file name from wrong location and the url is wrong
         */
        public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(Microsoft.Crm.Application.Utility.CrmUri file, bool lowercase)
        {
            // The CrmUri path becomes the unique key, and AlwaysProcess is false on this route.
            var path = file.Path;
            // ORG METHOD <Microsoft_Crm_Controls_PageResourceManager_SetScriptFile>
            this.Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(file, lowercase, path);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        PageResourceManager
         ** FUNCTION:    SetScriptFile(CrmUri, bool, string) : void
         ** DT:          2016-10-30 13:00:56
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: Can't load proper Javascript file
         ** WHY:           File path is absolute so converting to lower case lets you get file name from wrong location and the url is wrong
         */
        public void Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(Microsoft.Crm.Application.Utility.CrmUri file, bool lowercase, string path)
        {
            // ORG METHOD <Microsoft_Crm_Controls_PageResourceManager_SetScriptFile>
            this.Microsoft_Crm_Controls_PageResourceManager_SetScriptFile(file, lowercase, path, false);
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm
         ** NAMESPACE:   Microsoft.Crm.Controls
         ** TYPE:        PageResourceManager
         ** FUNCTION:    AttachResourcesAndRelatedScripts() : void
         ** DT:          2016-10-30 12:53:39
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: There mustn't be default/none resource object???
         ** WHY:           For Better Performance
         */
        public void Microsoft_Crm_Controls_PageResourceManager_AttachResourcesAndRelatedScripts()
        {
            // ORG METHOD <Microsoft_Crm_Controls_PageResourceManager_AttachResourcesAndRelatedScripts>
            var _this = (object)this as Microsoft.Crm.Controls.PageResourceManager;
            // Same delegation pattern as SetScriptFile.
            var prmHelper = new PageResourceManagerHelper(_this);
            prmHelper.AttachResourcesAndRelatedScripts();
        }
        #endregion

        #region Code Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Setup.Database
         ** NAMESPACE:   Microsoft.Crm.Setup.Database
         ** TYPE:        DatabaseUtility
         ** FUNCTION:    InitCollationMaps() : void
         ** DT:          2016-10-30 13:28:08
         ** WHAT DO I:   Copied, Pasted and Fixed
         ** WHAT IS FIXED: New Crm Versions doesn't have these cultures at all! This causes many unknown error. like "SP.Js:Lib.js:36"
         ** WHY:           To Make the meaning true
         */
        [Rider("Microsoft.Crm.Setup.Database.DatabaseUtility.InitCollationMaps")]
        public static void Microsoft_Crm_Setup_Database_DatabaseUtility_InitCollationMaps()
        {
            // Rebuilds the whole LCID-to-collation map, including Persian (1065) mapped to
            // Arabic_CI_AI.
            var supportedCollationDictionary = new Microsoft.Crm.Setup.Database.SupportedCollationDictionary();
            supportedCollationDictionary.Add(1030, "Danish_Norwegian_CI_AI");
            supportedCollationDictionary.Add(1031, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(1033, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(1036, "French_CI_AI");
            supportedCollationDictionary.Add(1040, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(1043, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(1046, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(3082, "Modern_Spanish_CI_AI");
            supportedCollationDictionary.Add(1053, "Finnish_Swedish_CI_AS");
            supportedCollationDictionary.Add(1045, "Polish_CI_AI");
            supportedCollationDictionary.Add(1038, "Hungarian_CI_AI");
            supportedCollationDictionary.Add(1049, "Cyrillic_General_CI_AI");
            supportedCollationDictionary.Add(1029, "Czech_CI_AI");
            supportedCollationDictionary.Add(1032, "Greek_CI_AI");
            supportedCollationDictionary.Add(1055, "Turkish_CI_AI");
            supportedCollationDictionary.Add(1037, "Hebrew_CI_AI");
            supportedCollationDictionary.Add(1025, "Arabic_CI_AI");
            supportedCollationDictionary.Add(1054, "Thai_CI_AS");
            supportedCollationDictionary.Add(1041, "Japanese_90_CI_AI");
            supportedCollationDictionary.Add(2052, "Chinese_PRC_90_CI_AI");
            supportedCollationDictionary.Add(1035, "Finnish_Swedish_CI_AS");
            supportedCollationDictionary.Add(1044, "Danish_Norwegian_CI_AI");
            supportedCollationDictionary.Add(1042, "Korean_Wansung_CI_AI");
            supportedCollationDictionary.Add(1028, "Chinese_Taiwan_Stroke_90_CI_AI");
            supportedCollationDictionary.Add(3076, "Chinese_Hong_Kong_Stroke_90_CI_AI");
            supportedCollationDictionary.Add(2070, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(1026, "Cyrillic_General_CI_AI");
            supportedCollationDictionary.Add(1027, "Latin1_General_CI_AI");
            supportedCollationDictionary.Add(1048, "Romanian_CI_AS");
            supportedCollationDictionary.Add(1050, "Croatian_CI_AS");
            supportedCollationDictionary.Add(1051, "Slovak_CI_AS");
            supportedCollationDictionary.Add(1058, "Ukrainian_CI_AS");
            supportedCollationDictionary.Add(1060, "Slovenian_CI_AS");
            supportedCollationDictionary.Add(1061, "Estonian_CI_AS");
            supportedCollationDictionary.Add(1062, "Latvian_CI_AS");
            supportedCollationDictionary.Add(1063, "Lithuanian_CI_AS");
            supportedCollationDictionary.Add(1069, "Latin1_General_CI_AS");
            supportedCollationDictionary.Add(1081, "Latin1_General_CI_AS");
            supportedCollationDictionary.Add(1087, "Kazakh_90_CI_AS");
            supportedCollationDictionary.Add(1110, "Latin1_General_CI_AS");
            supportedCollationDictionary.Add(2074, "Latin1_General_CI_AS");
            supportedCollationDictionary.Add(1057, "Latin1_General_CI_AS");
            supportedCollationDictionary.Add(1066, "Vietnamese_CI_AS");
            supportedCollationDictionary.Add(1086, "Latin1_General_CI_AS");
            supportedCollationDictionary.Add(3098, "Cyrillic_General_CI_AI");
            supportedCollationDictionary.Add(1065, "Arabic_CI_AI");
            // Replaces the private static collationMap by reflection; if the field is absent the
            // method does nothing.
            var s = typeof(Microsoft.Crm.Setup.Database.DatabaseUtility).GetField("collationMap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (s != null)
            {
                s.SetValue(null, supportedCollationDictionary);
            }
        }
        #endregion

        #region Crm Fix
        /*
         ** COMPONNENT:  Microsoft.Crm.Tools.Admin
         ** NAMESPACE:   Microsoft.Crm.Tools.Admin
         ** TYPE:        OrgNamePage
         ** FUNCTION:    GetLanguageDisplayName(int) : string
         ** DT:          2016-10-30 15:49:57
         ** WHAT DO I:   Copied and Pasted
         ** WHAT IS FIXED: Work for other languages
         ** WHY:           To Support All languages as above language
         */
        [Rider("Microsoft.Crm.Tools.Admin.OrgNamePage.GetLanguageDisplayName")]
        public static string Microsoft_Crm_Tools_Admin_OrgNamePage_GetLanguageDisplayName(int languageCode)
        {
            // ORG METHOD <Microsoft_Crm_Tools_Admin_OrgNamePage_GetLanguageDisplayName>
            string displayName = "";
            // Persian takes its .NET display name; other languages take the LanguageName_{code}
            // resource, such as LanguageName_1033.
            displayName = languageCode == 1065 ? new CultureInfo(languageCode).DisplayName : Microsoft.Crm.Tools.Admin.DMSnapInResource.GetString(string.Format((IFormatProvider)CultureInfo.InvariantCulture, "LanguageName_{0}", new object[1] { (object)languageCode }));
            // An empty or whitespace name falls back to the culture's native name.
            displayName = string.IsNullOrWhiteSpace(displayName) ? new CultureInfo(languageCode).NativeName : displayName;
            return displayName;
        }
        #endregion
    }
}
