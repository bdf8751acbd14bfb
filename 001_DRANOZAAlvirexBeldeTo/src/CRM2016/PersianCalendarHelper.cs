/*
 * Converts between the Persian, Gregorian and Hijri calendars on .NET culture objects, and parses
 * date strings in whichever of those calendars fits. Read-only flags and calendar fields on
 * CultureInfo, NumberFormatInfo and DateTimeFormatInfo are private, so they are reached through
 * reflected FieldInfo handles: a flag is cleared, the object is edited, and the flag is restored.
 * Calendar instances and built cultures are kept in static dictionaries behind locks. A culture
 * comes from GetCultureInfo, which builds it with _buildCulture. AnalyzeDateString parses a string
 * with one culture. If the parsed year falls outside that calendar's normal range, it picks
 * another calendar from the year and parses again, then formats the result with a second culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Reflection;

namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
    public class PersianCalendarHelper
    {
        #region Constants
        /// <summary>
        /// These year bounds are used as half-open ranges [min, max), both to accept a parsed date
        /// and to guess a calendar from a bare year. Persian stops before 1429 and Hijri starts at
        /// 1430, so year 1429 matches neither and falls through to the Gregorian default.
        /// </summary>
        const int PersianCalendarMinimumYear = 1300;
        const int PersianCalendarMaximumYear = 1429;
        const int GregorianCalendarMinumumYear = 1899;
        const int GregorianCalendarMaximumYear = 3000;
        const int HijriCalendarMinimumYear = 1430;
        const int HijriCalendarMaximumYear = 1500;
        #endregion // Constants

        /// <summary>
        /// Starts as a NullLogger; AnalyzeDateString is the only method here that logs.
        /// </summary>
        private static Library.ILogger __logger = new NullLogger(typeof(PersianCalendarHelper));

        /// <summary>
        /// Recreates the NullLogger if the field has been set to null, so the later __logger calls
        /// in AnalyzeDateString have an object to call.
        /// </summary>
        private static Library.ILogger _GetLogger()
        {
            if (__logger == null) __logger = new NullLogger(typeof(PersianCalendarHelper));
            return __logger;
        }

        #region Static members
        /// <summary>
        /// Shared by all threads and keyed by CalendarId, so every caller asking for the same id
        /// gets the same Calendar instance.
        /// </summary>
        private static Dictionary<CalendarId, Calendar> m_CachedCalendar = new Dictionary<CalendarId, Calendar>();
        /// <summary>
        /// Keys have the form "lcid-threadId-CalendarIdName", for example "1033-7-GREGORIAN", so
        /// each thread holds its own culture object for a given lcid and calendar.
        /// </summary>
        private static Dictionary<string, CultureInfo> m_CultureInfoCache = new Dictionary<string, CultureInfo>();
        /// <summary>
        /// Filled lazily by DefaultPersianCultureReadOnly and then marked read-only.
        /// </summary>
        private static CultureInfo m_DefaultPersianCulture;

        private static PropertyInfo calendarID = typeof(Calendar).GetProperty("ID",
            BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// These reflected handles let the methods below clear a read-only flag so that public
        /// setters accept edits. They also write private calendar fields directly, which skips the
        /// check that the calendar is one the culture supports.
        /// </summary>
        private static FieldInfo cultureInfoReadOnly = typeof(CultureInfo).GetField("m_isReadOnly",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static FieldInfo cultureInfoCalendar = typeof(CultureInfo).GetField("calendar",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static FieldInfo numberFormatInfoReadOnly = typeof(NumberFormatInfo).GetField("isReadOnly",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static FieldInfo dateTimeFormatInfoReadOnly = typeof(DateTimeFormatInfo).GetField("m_isReadOnly",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? typeof(DateTimeFormatInfo).GetField("_isReadOnly", BindingFlags.Instance | BindingFlags.NonPublic); // Mono's name

        private static FieldInfo dateTimeFormatInfoCalendar = typeof(DateTimeFormatInfo).GetField("calendar",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static FieldInfo dateTimeFormatInfoCultureTableRecord = typeof(DateTimeFormatInfo).GetField("m_cultureTableRecord",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        private static MethodInfo cultureTableRecordUseCurrentCalendar;
        #endregion // Static members


        #region Static methods
        /// <summary>
        /// Returns other cultures, and null, unchanged. For a culture with LCID 1065 it rewrites
        /// the culture's DateTimeFormat names and patterns. When UsePersianCalendar is true it also
        /// stores a new PersianCalendar in the culture's private calendar field. The culture's
        /// read-only flag is restored afterwards, so a read-only culture stays read-only.
        /// </summary>
        public static CultureInfo FixPersianCulture(CultureInfo culture, bool UsePersianCalendar)
        {
            if ((culture == null) || (culture.LCID != 1065))
                return culture;

            PersianCalendar pc = new PersianCalendar();

            // The flag is saved first so it can be put back exactly as it was; clearing it
            // unconditionally would leave read-only cultures writable.
            bool saveReadOnly = (bool)cultureInfoReadOnly.GetValue(culture);

            if (saveReadOnly)
            {
                cultureInfoReadOnly.SetValue(culture, false);
            }

            // The culture's DateTimeFormat may itself be read-only; FixPersianDateTimeFormat
            // unlocks and relocks that object on its own.
            FixPersianDateTimeFormat(culture.DateTimeFormat, UsePersianCalendar);
            
            if( UsePersianCalendar )
                cultureInfoCalendar.SetValue(culture, pc);

            if (saveReadOnly)
            {
                cultureInfoReadOnly.SetValue(culture, true);
            }

            return culture;
        }

        /// <summary>
        /// Unlike FixPersianCulture, this replaces the culture's DateTimeFormat with the caller's
        /// object, then always fills that object with Persian names and patterns and installs a
        /// PersianCalendar. The culture's read-only flag must be cleared before the assignment
        /// because the DateTimeFormat setter rejects changes on a read-only culture.
        /// </summary>
        public static CultureInfo SetPersianCalendar(CultureInfo culture, DateTimeFormatInfo dateTimeFormat)
        {
            // Only handle persian culture
            if ((culture == null) || (culture.LCID != 1065))
                return culture;

            PersianCalendar pc = new PersianCalendar();

            // Make it temporarily unread-only if necessary
            bool saveReadOnly = (bool)cultureInfoReadOnly.GetValue(culture);

            if (saveReadOnly)
            {
                cultureInfoReadOnly.SetValue(culture, false);
            }

            // By default, it use standard gregorian DateTimeFormatInfo,
            // set it to a extendedDateTimeFormat if needed
            culture.DateTimeFormat = dateTimeFormat;

            // This runs after the assignment, and it edits the very object the culture now holds,
            // so the culture sees every change.
            InitPersianDateTimeFormat(dateTimeFormat);

            // The private field is written instead of using a public setter, so no check is made
            // that the culture supports this calendar.
            cultureInfoCalendar.SetValue(culture, pc);

            if (saveReadOnly)
            {
                cultureInfoReadOnly.SetValue(culture, true);
            }

            return culture;
        }


        /// <summary>
        /// Does nothing for null. Otherwise it sets the native digits, currency decimal separator
        /// and currency symbol, and leaves the read-only state as it found it.
        /// </summary>
        public static void InitPersianNumberFormat(NumberFormatInfo info)
        {
            if (info == null)
                return;

            bool saveReadOnly = (bool)numberFormatInfoReadOnly.GetValue(info);

            if (saveReadOnly)
            {
                numberFormatInfoReadOnly.SetValue(info, false);
            }

            info.NativeDigits = new string[] { "٠", "١", "٢", "٣", "٤", "٥", "٦", "٧", "٨", "٩" };
            info.CurrencyDecimalSeparator = "/";
            info.CurrencySymbol = "ريال";


            if (saveReadOnly)
            {
                numberFormatInfoReadOnly.SetValue(info, true);
            }
        }

        /// <summary>
        /// Does the same as FixPersianDateTimeFormat called with FixCalendar true: it always
        /// replaces the private calendar field with a new PersianCalendar, then fills in names and
        /// patterns. Null input is ignored.
        /// </summary>
        public static void InitPersianDateTimeFormat(DateTimeFormatInfo info)
        {
            if (info == null)
                return;

            PersianCalendar pc = new PersianCalendar();

            bool saveReadOnly = (bool)dateTimeFormatInfoReadOnly.GetValue(info);

            if (saveReadOnly)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, false);
            }

            dateTimeFormatInfoCalendar.SetValue(info, pc);

            // Day-name arrays must have seven entries indexed by DayOfWeek, so index 0 is Sunday
            // even though FirstDayOfWeek is set to Saturday below.
            info.AbbreviatedDayNames = new string[7]{
                "ی",
                "د", 
                "س", 
                "چ", 
                "پ", 
                "ج", 
                "ش" };
            info.ShortestDayNames = new string[7] {
                "ی", 
                "د",
                "س",
                "چ", 
                "پ",
                "ج", 
                "ش"
            };
            info.DayNames = new string[7]{
                "یکشنبه",
                "دوشنبه", 
                "ﺳﻪشنبه", 
                "چهارشنبه", 
                "پنجشنبه", 
                "جمعه",
                "شنبه"};
            // DateTimeFormatInfo month arrays take thirteen entries; the thirteenth is left empty
            // because the Persian calendar has twelve months.
            info.AbbreviatedMonthNames = new string[13]{
                "فروردین",
                "ارديبهشت" , 
                "خرداد" , 
                "تير" , 
                "مرداد" ,
                "شهریور" , 
                "مهر" , 
                "آبان" , 
                "آذر", 
                "دی" , 
                "بهمن" ,
                "اسفند",
                ""};
            info.MonthNames = new string[13] {
                "فروردین",
                "ارديبهشت",
                "خرداد",
                "تير",
                "مرداد",
                "شهریور",
                "مهر",
                "آبان", 
                "آذر",
                "دی", 
                "بهمن", 
                "اسفند",
                "" };
            info.MonthGenitiveNames = new string[13]
            {
                "فروردین",
                "ارديبهشت" , 
                "خرداد" , 
                "تير" , 
                "مرداد" ,
                "شهریور" , 
                "مهر" , 
                "آبان" , 
                "آذر",
                "دی" , 
                "بهمن" ,
                "اسفند",
                ""};
            info.AMDesignator = "ق.ظ";
            info.PMDesignator = "ب.ظ";
            // In these patterns '/' and ':' are format placeholders that are replaced by the
            // DateSeparator and TimeSeparator when formatting, so "yyyy/MM/dd" does not force a
            // literal slash.
            info.FirstDayOfWeek = DayOfWeek.Saturday;
            info.FullDateTimePattern = "yyyy MMMM dddd, dd HH:mm:ss";
            info.LongDatePattern = "dddd, dd MMMM yyyy";
            info.ShortDatePattern = "yyyy/MM/dd";
            info.YearMonthPattern = "MMM yyyy";

            if (saveReadOnly)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, true);
            }
        }

        /// <summary>
        /// Applies the same names, designators and patterns as InitPersianDateTimeFormat. The
        /// calendar is replaced only when FixCalendar is true, so a caller can keep the existing
        /// calendar and change only the text.
        /// </summary>
        public static void FixPersianDateTimeFormat(DateTimeFormatInfo info, bool FixCalendar)
        {
            if (info == null)
                return;

            PersianCalendar pc = new PersianCalendar();

            bool saveReadOnly = (bool)dateTimeFormatInfoReadOnly.GetValue(info);

            if (saveReadOnly)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, false);
            }
            if (FixCalendar)
                dateTimeFormatInfoCalendar.SetValue(info, pc);

            info.AbbreviatedDayNames = new string[7]{
                "ی",
                "د", 
                "س", 
                "چ", 
                "پ", 
                "ج", 
                "ش" };
            info.ShortestDayNames = new string[7] {
                "ی", 
                "د",
                "س",
                "چ", 
                "پ",
                "ج", 
                "ش"
            };
            info.DayNames = new string[7]{
                "یکشنبه",
                "دوشنبه", 
                "ﺳﻪشنبه", 
                "چهارشنبه", 
                "پنجشنبه", 
                "جمعه",
                "شنبه"};
            info.AbbreviatedMonthNames = new string[13]{
                "فروردین",
                "ارديبهشت" , 
                "خرداد" , 
                "تير" , 
                "مرداد" ,
                "شهریور" , 
                "مهر" , 
                "آبان" , 
                "آذر", 
                "دی" , 
                "بهمن" ,
                "اسفند",
                ""};
            info.MonthNames = new string[13] {
                "فروردین",
                "ارديبهشت",
                "خرداد",
                "تير",
                "مرداد",
                "شهریور",
                "مهر",
                "آبان", 
                "آذر",
                "دی", 
                "بهمن", 
                "اسفند",
                "" };
            info.MonthGenitiveNames = new string[13]
            {
                "فروردین",
                "ارديبهشت" , 
                "خرداد" , 
                "تير" , 
                "مرداد" ,
                "شهریور" , 
                "مهر" , 
                "آبان" , 
                "آذر",
                "دی" , 
                "بهمن" ,
                "اسفند",
                ""};
            info.AMDesignator = "ق.ظ";
            info.PMDesignator = "ب.ظ";
            info.FirstDayOfWeek = DayOfWeek.Saturday;
            info.FullDateTimePattern = "yyyy MMMM dddd, dd HH:mm:ss";
            info.LongDatePattern = "dddd, dd MMMM yyyy";
            info.ShortDatePattern = "yyyy/MM/dd";
            info.YearMonthPattern = "MMM yyyy";

            if (saveReadOnly)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, true);
            }
        }
        #endregion // Static methods


        #region Get calendar and culture info

        /// <summary>
        /// Looks up under a lock and builds the calendar outside it; a second locked check then
        /// decides whether this instance or one stored meanwhile is returned. Two threads may each
        /// build a calendar, but only one is kept.
        /// </summary>
        private static Calendar _getCachedCalendar(CalendarId calendarID)
        {
            // This null check runs outside any lock and only matters if the field has been reset
            // to null.
            if (m_CachedCalendar == null)
                m_CachedCalendar = new Dictionary<CalendarId, Calendar>();

            lock (m_CachedCalendar)
            {
                if (m_CachedCalendar.ContainsKey(calendarID))
                    return m_CachedCalendar[calendarID];
            }

            Calendar calendar = null;

            // The enum's zero value gets a default GregorianCalendar, which is distinct from the
            // USEnglish one built for CalendarId.GREGORIAN.
            if (calendarID == default(CalendarId))
            {
                calendar = new GregorianCalendar();
            }
            else
            {
                switch (calendarID)
                {
                    case CalendarId.GREGORIAN:
                        calendar = new GregorianCalendar(GregorianCalendarTypes.USEnglish);
                        break;
                    case CalendarId.GREGORIAN_ARABIC:
                        calendar = new GregorianCalendar(GregorianCalendarTypes.Arabic);
                        break;
                    case CalendarId.GREGORIAN_ME_FRENCH:
                        calendar = new GregorianCalendar(GregorianCalendarTypes.MiddleEastFrench);
                        break;
                    case CalendarId.GREGORIAN_XLIT_ENGLISH:
                        calendar = new GregorianCalendar(GregorianCalendarTypes.TransliteratedEnglish);
                        break;
                    case CalendarId.GREGORIAN_XLIT_FRENCH:
                        calendar = new GregorianCalendar(GregorianCalendarTypes.TransliteratedFrench);
                        break;
                    case CalendarId.HIJRI:
                        calendar = new HijriCalendar();
                        break;
                    case CalendarId.PERSIAN:
                        calendar = new PersianCalendar();
                        break;
                    default:
                        // Any id without a case here, GREGORIAN_US among them, throws before
                        // anything is cached.
                        throw new Exception("Unsupported Calendar");
                }
            }

            // The lookup and the Add are both locked; an entry added meanwhile by another thread wins.
            lock (m_CachedCalendar)
            {
                if (m_CachedCalendar.ContainsKey(calendarID))
                    return m_CachedCalendar[calendarID];
                m_CachedCalendar.Add(calendarID, calendar);
            }

            return calendar;
        }

        /// <summary>
        /// Returns the cached shared instance, so callers that change it affect every other holder
        /// of that CalendarId.
        /// </summary>
        public static Calendar GetCalendar(CalendarId calendarID)
        {
            return _getCachedCalendar(calendarID);
        }

        /// <summary>
        /// Creates a culture for lcid without user overrides and attaches the given calendar.
        /// Calendars are compared by CalendarId rather than by instance. A match among the
        /// culture's optional calendars goes through the public setter. Any other calendar is
        /// written straight into the private fields of both the culture and its DateTimeFormat,
        /// because the public setter would reject it.
        /// </summary>
        private static CultureInfo _buildCulture(int lcid, Calendar calendar)
        {
            bool isOptionalCalendar = false;

            CultureInfo culture = new CultureInfo(lcid, false);

            Calendar[] optionalCalendars = culture.OptionalCalendars;

            foreach (Calendar oc in optionalCalendars)
            {
                // The loop does not stop at the first match; it only records whether any optional
                // calendar has the same id.
                if (PersianCalendarHelper.GetCalendarIDFromCalendar(oc) == PersianCalendarHelper.GetCalendarIDFromCalendar(calendar))
                    isOptionalCalendar = true;
            }

            if (isOptionalCalendar)
                culture.DateTimeFormat.Calendar = calendar;
            else
            {
                cultureInfoCalendar.SetValue(culture, calendar);
                dateTimeFormatInfoCalendar.SetValue(culture.DateTimeFormat, calendar);
            }
            
            return culture;
        }

        public static CultureInfo DefaultPersianCulture
        {
            get
            {
                CultureInfo culture = PersianCalendarHelper.DefaultPersianCultureReadOnly.Clone() as CultureInfo;
                return culture;
            }
        }

        public static CultureInfo DefaultPersianCultureReadOnly
        {
            get
            {
                if (m_DefaultPersianCulture == null)
                {
                    m_DefaultPersianCulture = new CultureInfo(1065, false);
                    m_DefaultPersianCulture = PersianCalendarHelper.FixPersianCulture(m_DefaultPersianCulture, true);
                    cultureInfoReadOnly.SetValue(m_DefaultPersianCulture, true);
                }

                return m_DefaultPersianCulture;
            }
        }
        /// <summary>
        /// Matches exact runtime types only, so a subclass of any of these calendars, or an
        /// unrelated calendar, is reported as GREGORIAN. Both Localized and USEnglish Gregorian
        /// calendars map to GREGORIAN, and GetCalendar(GREGORIAN) hands back a USEnglish one.
        /// </summary>
        public static CalendarId GetCalendarIDFromCalendar(Calendar calendar)
        {
            if (calendar.GetType() == typeof(PersianCalendar))
                return CalendarId.PERSIAN;
            if (calendar.GetType() == typeof(HijriCalendar))
                return CalendarId.HIJRI;
            if (calendar.GetType() == typeof(GregorianCalendar))
            {
                GregorianCalendar gregorianCalendar = calendar as GregorianCalendar;
                switch (gregorianCalendar.CalendarType)
                {
                    case GregorianCalendarTypes.Arabic:
                        return CalendarId.GREGORIAN_ARABIC;
                    case GregorianCalendarTypes.Localized:
                        return CalendarId.GREGORIAN;
                    case GregorianCalendarTypes.MiddleEastFrench:
                        return CalendarId.GREGORIAN_ME_FRENCH;
                    case GregorianCalendarTypes.TransliteratedEnglish:
                        return CalendarId.GREGORIAN_XLIT_ENGLISH;
                    case GregorianCalendarTypes.TransliteratedFrench:
                        return CalendarId.GREGORIAN_XLIT_FRENCH;
                    default:
                        return CalendarId.GREGORIAN;
                }
            }
            return CalendarId.GREGORIAN;
        }

        /// <summary>
        /// The cache is keyed per thread, so the same lcid and calendar id on two threads give two
        /// separate culture objects. The build happens outside the lock, and the second locked
        /// check keeps whichever entry got stored first.
        /// </summary>
        private static CultureInfo _GetCultureInfo(int lcid, Calendar calendar, int ThreadID)
        {
            GregorianCalendar gc = new GregorianCalendar();

            // Only the calendar's id enters the key, so two different calendar instances with the
            // same id share one cached culture.
            string key = String.Format("{0}-{1}-{2}", lcid, ThreadID,
                PersianCalendarHelper.GetCalendarIDFromCalendar(calendar).ToString());

            if (m_CultureInfoCache == null)
                m_CultureInfoCache = new Dictionary<string, CultureInfo>();

            lock (m_CultureInfoCache)
            {
                if (m_CultureInfoCache.ContainsKey(key))
                    return m_CultureInfoCache[key];
            }

            CultureInfo culture = PersianCalendarHelper._buildCulture(lcid, calendar);

            lock (m_CultureInfoCache)
            {
                if (m_CultureInfoCache.ContainsKey(key))
                    return m_CultureInfoCache[key];
                m_CultureInfoCache.Add(key, culture);
            }

            return culture;

        }

        /// <summary>
        /// Uses the calling thread's managed id as part of the cache key.
        /// </summary>
        public static CultureInfo GetCultureInfo(int lcid, Calendar calendar)
        {
            return _GetCultureInfo(lcid, calendar, Thread.CurrentThread.ManagedThreadId);
        }
        #endregion

        #region Analyze and Parsing DateString implementation
        /// <summary>
        /// Both bound lookups accept only the exact types PersianCalendar, GregorianCalendar and
        /// HijriCalendar; anything else throws, which makes DateInRegularRange throw too.
        /// </summary>
        private static int GetRegularMinimumYear(Calendar calendar)
        {
            if (calendar.GetType() == typeof(PersianCalendar))
                return PersianCalendarMinimumYear;
            if (calendar.GetType() == typeof(GregorianCalendar))
                return GregorianCalendarMinumumYear;
            if (calendar.GetType() == typeof(HijriCalendar))
                return HijriCalendarMinimumYear;

            throw new Exception("Invalid Calendar Type");
        }

        private static int GetRegularMaximumYear(Calendar calendar)
        {
            if (calendar.GetType() == typeof(PersianCalendar))
                return PersianCalendarMaximumYear;
            if (calendar.GetType() == typeof(GregorianCalendar))
                return GregorianCalendarMaximumYear;
            if (calendar.GetType() == typeof(HijriCalendar))
                return HijriCalendarMaximumYear;

            throw new Exception("Invalid Calendar Type");
        }

        /// <summary>
        /// Picks a calendar from a bare year by testing the Persian, Gregorian and Hijri ranges in
        /// order. For example, 1395 gives PERSIAN, 2016 gives GREGORIAN and 1440 gives HIJRI, while
        /// 1429, 1500–1898 and 3000 or more fall back to GREGORIAN.
        /// </summary>
        private static CalendarId GetSuitableCalendar(int Year)
        {
            if ((Year >= PersianCalendarMinimumYear) && (Year < PersianCalendarMaximumYear))
                return CalendarId.PERSIAN;
            if ((Year >= GregorianCalendarMinumumYear) && (Year < GregorianCalendarMaximumYear))
                return CalendarId.GREGORIAN;
            if ((Year >= HijriCalendarMinimumYear) && (Year < HijriCalendarMaximumYear))
                return CalendarId.HIJRI;

            return CalendarId.GREGORIAN;
        }

        /// <summary>
        /// The year is read in the given calendar, not in Gregorian years, before the bounds are
        /// checked.
        /// </summary>
        private static bool DateInRegularRange(DateTime dateTime, Calendar calendar)
        {
            int year = calendar.GetYear(dateTime);

            return (year >= GetRegularMinimumYear(calendar)) && (year < GetRegularMaximumYear(calendar));
        }

        /// <summary>
        /// NoCurrentDateDefault makes a string with only a time use the minimum date rather than
        /// today. A parse that succeeds but lands out of range still returns false, yet leaves the
        /// parsed value in resultDate.
        /// </summary>
        private static bool TryParseRegular(string strDate, DateTimeFormatInfo dateTimeFormatInfo, out DateTime resultDate)
        {
            bool retVal = DateTime.TryParse(strDate, dateTimeFormatInfo,
                DateTimeStyles.NoCurrentDateDefault, out resultDate);

            retVal = retVal && DateInRegularRange(resultDate, dateTimeFormatInfo.Calendar);

            return retVal;
        }

        /// <summary>
        /// Parse Datestring for Persian, Gregorian And Hijri Culture
        /// Try to fit the best culture for parse and print DateString
        /// </summary>
        /// <param name="strDate"></param>
        /// <param name="CultureForParse"></param>
        /// <param name="CultureForFormat"></param>
        /// <param name="resultDate"></param>
        /// <param name="resultString"></param>
        /// <param name="SuitableCulture"></param>
        /// <returns></returns>
        public static bool AnalyzeDateString(string strDate, CultureInfo CultureForParse, CultureInfo CultureForFormat,
            out DateTime resultDate, out string resultString, out CultureInfo SuitableCulture)
        {
            // isSuccess reports only whether an exception occurred. A string that parses under
            // neither culture still returns true with resultString empty, so callers must check
            // resultString.
            bool isSuccess = true;
            const string methodName = "AnalyzeDateString";

            // These defaults are what callers get when parsing fails or throws.
            resultDate = DateTime.MinValue;
            resultString = "";

            DateTimeFormatInfo parseDTFormatInfo = CultureForParse.DateTimeFormat;
            DateTimeFormatInfo printFormatInfo = CultureForFormat.DateTimeFormat;

            // SuitableCulture is returned as CultureForParse unless the retry below chooses
            // another culture.
            SuitableCulture = CultureForParse;

            string CLASS_NAME = typeof(PersianCalendarHelper).Name + ".AnalyzeDateString";

            try
            {
            #region Logging					'0-----10----20----30-----0----0----0----0----0----0----0
            // This makes sure __logger is not null before it is used directly.
            _GetLogger();
            __logger.Start(methodName, "Start {0}", CLASS_NAME);
            __logger.Debug(methodName, "Input DateString:{0}, ParseDateTimeFormatInfo.Calendar:{1}", strDate, parseDTFormatInfo.Calendar.GetType().Name);
            #endregion
            
                __logger.Debug(methodName, "Trying Parse with PraseDateTimeFormatInfo.ShortDatePattern:'{0}'", parseDTFormatInfo.ShortDatePattern);
                SuitableCulture = CultureForParse;
                bool HasPassed = TryParseRegular(strDate, parseDTFormatInfo, out resultDate);
                if (!HasPassed)
                {
                    // A result above MinValue means TryParse succeeded and only the range check
                    // failed. A true parse failure leaves MinValue, and no retry is made.
                    if (resultDate > DateTime.MinValue)
                    {
                        // The year is taken in the parse calendar. For example, a string with year
                        // 2016 parsed under a Persian culture gives Persian year 2016, which is
                        // outside 1300–1428. GetSuitableCalendar(2016) then chooses GREGORIAN, so
                        // the string is parsed again with the LCID 1033 Gregorian culture.
                        int yearOfDate = parseDTFormatInfo.Calendar.GetYear(resultDate);
                        switch (GetSuitableCalendar(yearOfDate))
                        {
                            case CalendarId.GREGORIAN:
                            case CalendarId.GREGORIAN_US:
                            case CalendarId.GREGORIAN_ME_FRENCH:
                            case CalendarId.GREGORIAN_ARABIC:
                            case CalendarId.GREGORIAN_XLIT_ENGLISH:
                            case CalendarId.GREGORIAN_XLIT_FRENCH:
                                // Every Gregorian variant and the default case resolve to the same
                                // cached LCID 1033 culture with the USEnglish Gregorian calendar;
                                // only HIJRI uses LCID 1025.
                                SuitableCulture = PersianCalendarHelper.GetCultureInfo(1033,
                                    PersianCalendarHelper.GetCalendar(CalendarId.GREGORIAN));
                                break;
                            case CalendarId.HIJRI:
                                SuitableCulture = PersianCalendarHelper.GetCultureInfo(1025,
                                    PersianCalendarHelper.GetCalendar(CalendarId.HIJRI));
                                break;
                            default:
                                SuitableCulture = PersianCalendarHelper.GetCultureInfo(1033,
                                    PersianCalendarHelper.GetCalendar(CalendarId.GREGORIAN));
                                break;
                        }
                        CultureInfo EnUsCulture = PersianCalendarHelper.GetCultureInfo(1033,
                                    PersianCalendarHelper.GetCalendar(CalendarId.GREGORIAN));

                        // The retry goes through the same range check against the newly chosen
                        // calendar, so a year that is still out of range leaves HasPassed false.
                        HasPassed = TryParseRegular(strDate, SuitableCulture.DateTimeFormat, out resultDate);
                    }
                }
                if (HasPassed == true)
                {
                    // The date is formatted with the format culture's short pattern and calendar,
                    // so the output can be in a different calendar from the input.
                    resultString = resultDate.ToString(printFormatInfo.ShortDatePattern, printFormatInfo);
                }
            }
            catch (Exception ex)
            {
                // Errors include an unsupported calendar type from the range lookups; they are
                // logged and turn the return value false, while resultString keeps whatever was
                // set before the throw.
                isSuccess = false;

                #region Logging					'0-----10----20----30-----0----0----0----0----0----0----0
                __logger.Error(methodName, "An error occured in {0}:{1}", CLASS_NAME, ex.Message);
                __logger.Returns(methodName, string.Empty, string.Empty);
                #endregion
            }

            #region Logging						'0-----10----20----30-----0----0----0----0----0----0----0
            if (isSuccess)
            {
                __logger.ReturnsOk(methodName, "{0} Successfull", CLASS_NAME);
            }
            else
            {
                __logger.ReturnsFail(methodName, "{0} Failed.", CLASS_NAME);
            }
            #endregion	
            return isSuccess;
        }
        #endregion // Analyze and Parsing DateString implementation
    }
}
