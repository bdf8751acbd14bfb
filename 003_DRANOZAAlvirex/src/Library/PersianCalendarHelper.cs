/*
 * Adjusts .NET culture objects so that the culture with LCID 1065 formats and parses with
 * PersianCalendar and fixed Persian day names, month names, designators and patterns. It also
 * caches calendars and culture-calendar pairs, and parses date strings whose year may fit a
 * Persian, Gregorian or Hijri range. The framework guards these objects with read-only flags and
 * calendar checks, so the culture helpers use reflection on private CultureInfo, NumberFormatInfo
 * and DateTimeFormatInfo fields: they clear the read-only flag, make their changes and restore the
 * flag. Calendars are cached by CalendarId, and cultures by LCID, thread id and calendar id, each
 * behind a lock on its dictionary. AnalyzeDateString ties these together: it parses with one
 * culture and checks the year against per-calendar ranges, and on a range miss it picks another
 * calendar from that year and parses again.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;



namespace DRANOZA.Alvirex.Library
{
    public class PersianCalendarHelper
    {
        /// <summary>
        /// Year bounds, each counted in that calendar's own years. The minimum is inclusive and the
        /// maximum exclusive, since GetSuitableCalendar and DateInRegularRange both test year &gt;=
        /// min and year &lt; max. Persian therefore covers 1300 to 1428 and Hijri 1430 to 1499, and
        /// a year of 1429 is in none of the three ranges.
        /// </summary>
        const int PersianCalendarMinimumYear = 1300;
        const int PersianCalendarMaximumYear = 1429;
        const int GregorianCalendarMinumumYear = 1900;
        const int GregorianCalendarMaximumYear = 3000;
        const int HijriCalendarMinimumYear = 1430;
        const int HijriCalendarMaximumYear = 1500;
        private static ILogger __logger = new NullLogger(typeof(PersianCalendarHelper));

        /// <summary>
        /// Calendars by id, shared by all threads; only _getCachedCalendar adds entries, and every
        /// access locks the dictionary itself.
        /// </summary>
        static Dictionary<CalendarId, Calendar> m_CachedCalendar = new Dictionary<CalendarId, Calendar>();
        /// <summary>
        /// Cultures keyed by "lcid-threadId-calendarId", filled only by _GetCultureInfo.
        /// </summary>
        static Dictionary<string, CultureInfo> m_CultureInfoCache = new Dictionary<string, CultureInfo>();
        /// <summary>
        /// Built on first use by DefaultPersianCultureReadOnly and left read-only after that.
        /// </summary>
        static CultureInfo m_DefaultPersianCulture;
        
        //mscorlib.dll!System.Globalization.Calendar.ID
        static PropertyInfo calendarID = typeof(Calendar).GetProperty("ID", BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.CultureInfo.m_isReadOnly
        static FieldInfo cultureInfoReadOnly = typeof(CultureInfo).GetField("m_isReadOnly", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.CultureInfo.calendar
        static FieldInfo cultureInfoCalendar = typeof(CultureInfo).GetField("calendar", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.NumberFormatInfo.isReadOnly
        static FieldInfo numberFormatInfoReadOnly = typeof(NumberFormatInfo).GetField("isReadOnly", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.DateTimeFormatInfo.m_isReadOnly
        static FieldInfo dateTimeFormatInfoReadOnly = typeof(DateTimeFormatInfo).GetField("m_isReadOnly", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.DateTimeFormatInfo.calendar
        static FieldInfo dateTimeFormatInfoCalendar = typeof(DateTimeFormatInfo).GetField("calendar", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.DateTimeFormatInfo.m_cultureTableRecord
        static FieldInfo dateTimeFormatInfoCultureTableRecord = typeof(DateTimeFormatInfo).GetField("m_cultureTableRecord", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        //mscorlib.dll!System.Globalization.CultureTableRecord.UseCurrentCalendar
        static MethodInfo cultureTableRecordUseCurrentCalendar;

        /// <summary>
        /// Recreates the logger if the static field has been set to null; AnalyzeDateString calls
        /// this once at its start and uses __logger directly after that.
        /// </summary>
        static ILogger _GetLogger() { if (__logger == null) __logger = (ILogger)(new NullLogger(typeof(PersianCalendarHelper))); return __logger; }
        #region Culture Helpers
        /// <summary>
        /// Returns null, and any culture whose LCID is not 1065, untouched. For LCID 1065 it
        /// changes the given instance in place: the names and patterns of its DateTimeFormat are
        /// replaced, and when UsePersianCalendar is true the format and the culture both get a
        /// PersianCalendar. The read-only flag is cleared first and restored last, so a read-only
        /// culture is still read-only to other callers afterwards.
        /// </summary>
        public static CultureInfo FixPersianCulture(CultureInfo culture, bool UsePersianCalendar)
        {
            if (culture == null || culture.LCID != 1065)
                return culture;

            PersianCalendar persianCalendar = new PersianCalendar();

            bool restoreReadOnlyAttribute = (bool)cultureInfoReadOnly.GetValue(culture);
            if (restoreReadOnlyAttribute == true)
            {
                cultureInfoReadOnly.SetValue(culture, false);
            }

            // The format object has its own read-only flag, which FixPersianDateTimeFormat clears
            // and restores by itself.
            FixPersianDateTimeFormat(culture.DateTimeFormat, UsePersianCalendar);

            if (UsePersianCalendar)
                cultureInfoCalendar.SetValue(culture, persianCalendar);
            if (restoreReadOnlyAttribute == true)
            {
                cultureInfoReadOnly.SetValue(culture, true);
            }

            return culture;
        }
        /// <summary>
        /// Like FixPersianCulture with the calendar always set. It first installs the caller's
        /// DateTimeFormatInfo on the culture and then fills that same object with the Persian
        /// calendar, names and patterns, so the caller's instance is changed too. Null cultures and
        /// cultures with an LCID other than 1065 come back unchanged.
        /// </summary>
        public static CultureInfo SetPersianCalendar(CultureInfo culture, DateTimeFormatInfo dateTimeFormat)
        {
            if (culture == null || culture.LCID != 1065)
                return culture;

            PersianCalendar persianCalendar = new PersianCalendar();
            bool restoreReadOnlyAttribute = (bool)cultureInfoReadOnly.GetValue(culture);
            if (restoreReadOnlyAttribute == true)
            {
                cultureInfoReadOnly.SetValue(culture, false);
            }
            // The public DateTimeFormat setter throws on a read-only culture, which is why the
            // flag was cleared above.
            culture.DateTimeFormat = dateTimeFormat;
            // This also sets the format's calendar field, so the format and the culture each end
            // up with a PersianCalendar, as two separate instances.
            InitPersianDateTimeFormat(dateTimeFormat);
            cultureInfoCalendar.SetValue(culture, persianCalendar);
            if (restoreReadOnlyAttribute == true)
            {
                cultureInfoReadOnly.SetValue(culture, true);
            }
            return culture;
        }        
        /// <summary>
        /// Changes the given NumberFormatInfo in place: its native digit strings, a "/" currency
        /// decimal separator and a currency symbol. Null is ignored. The public setters throw on a
        /// read-only instance, so the private flag is cleared around them and then restored.
        /// </summary>
        public static void InitPersianNumberFormat(NumberFormatInfo info)
        {
            if (info == null)
                return;

            bool readOnly = (bool)numberFormatInfoReadOnly.GetValue(info);

            if (readOnly == true)
            {
                numberFormatInfoReadOnly.SetValue(info, false);
            }
            // NativeDigits takes exactly ten strings, for the digits 0 to 9 in order.
            info.NativeDigits = new string[] { "٠", "١", "٢", "٣", "٤", "٥", "٦", "٧", "٨", "٩" };
            info.CurrencyDecimalSeparator = "/";
            info.CurrencySymbol = "ريال";
            if (readOnly == true)
            {
                numberFormatInfoReadOnly.SetValue(info, true);
            }
        }
        /// <summary>
        /// Always puts a new PersianCalendar into the format's private calendar field, then sets
        /// the same names, designators, first day and patterns as FixPersianDateTimeFormat; null is
        /// ignored. Writing the field avoids the public Calendar setter, which rejects calendars
        /// the culture does not list as optional.
        /// </summary>
        public static void InitPersianDateTimeFormat(DateTimeFormatInfo info)
        {
            if (info == null)
                return;

            PersianCalendar persianCalendar = new PersianCalendar();
            bool readOnly = (bool)dateTimeFormatInfoReadOnly.GetValue(info);
            if (readOnly == true)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, false);
            }

            dateTimeFormatInfoCalendar.SetValue(info, persianCalendar);

            // Day arrays are indexed by DayOfWeek, so index 0 is Sunday even though FirstDayOfWeek
            // is set to Saturday below.
            info.AbbreviatedDayNames = new string[] { "ی", "د", "س", "چ", "پ", "ج", "ش" };
            info.ShortestDayNames = new string[] { "ی", "د", "س", "چ", "پ", "ج", "ش" };
            info.DayNames = new string[] { "یکشنبه", "دوشنبه", "ﺳﻪشنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه" };
            // Month arrays take 13 entries; the trailing empty string fills the thirteenth-month
            // slot.
            info.AbbreviatedMonthNames = new string[] { "فروردین", "ارديبهشت", "خرداد", "تير", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند", "" };
            info.MonthNames = new string[] { "فروردین", "ارديبهشت", "خرداد", "تير", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند", "" };
            info.MonthGenitiveNames = new string[] { "فروردین", "ارديبهشت", "خرداد", "تير", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند", "" };
            info.AMDesignator = "ق.ظ";
            info.PMDesignator = "ب.ظ";
            info.FirstDayOfWeek = DayOfWeek.Saturday;
            info.FullDateTimePattern = "yyyy MMMM dddd, dd HH:mm:ss";
            info.LongDatePattern = "dddd, dd MMMM yyyy";
            // With the Persian calendar in place, this pattern formats Persian years: a date in
            // Persian year 1402, month 5, day 10 prints as 1402/05/10.
            info.ShortDatePattern = "yyyy/MM/dd";
            info.YearMonthPattern = "MMM yyyy";

            if (readOnly == true)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, true);
            }
        }
        /// <summary>
        /// Makes the same changes as InitPersianDateTimeFormat, except that the calendar is
        /// replaced only when FixCalendar is true. With false, the names and patterns change while
        /// the format keeps its current calendar. The read-only flag is handled the same way.
        /// </summary>
        public static void FixPersianDateTimeFormat(DateTimeFormatInfo info, bool FixCalendar)
        {
            if (info == null)
                return;

            PersianCalendar persianCalendar = new PersianCalendar();
            bool readOnly = (bool)dateTimeFormatInfoReadOnly.GetValue(info);
            if (readOnly == true)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, false);
            }

            if (FixCalendar)
                dateTimeFormatInfoCalendar.SetValue(info, persianCalendar);

            info.AbbreviatedDayNames = new string[] { "ی", "د", "س", "چ", "پ", "ج", "ش" };
            info.ShortestDayNames = new string[] { "ی", "د", "س", "چ", "پ", "ج", "ش" };
            info.DayNames = new string[] { "یکشنبه", "دوشنبه", "ﺳﻪشنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه" };
            info.AbbreviatedMonthNames = new string[] { "فروردین", "ارديبهشت", "خرداد", "تير", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند", "" };
            info.MonthNames = new string[] { "فروردین", "ارديبهشت", "خرداد", "تير", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند", "" };
            info.MonthGenitiveNames = new string[] { "فروردین", "ارديبهشت", "خرداد", "تير", "مرداد", "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند", "" };
            info.AMDesignator = "ق.ظ";
            info.PMDesignator = "ب.ظ";
            info.FirstDayOfWeek = DayOfWeek.Saturday;
            info.FullDateTimePattern = "yyyy MMMM dddd, dd HH:mm:ss";
            info.LongDatePattern = "dddd, dd MMMM yyyy";
            info.ShortDatePattern = "yyyy/MM/dd";
            info.YearMonthPattern = "MMM yyyy";

            if (readOnly == true)
            {
                dateTimeFormatInfoReadOnly.SetValue(info, true);
            }
        }
        #endregion

        #region Calendar Helpers
        /// <summary>
        /// Returns one Calendar per CalendarId and builds it on first request. The lookup and the
        /// insert are two separate locked steps with construction between them, so two threads can
        /// both build a calendar for the same id.
        /// </summary>
        static Calendar _getCachedCalendar(CalendarId calendarID)
        {
            // Later calls return the same cached instance for each id.
            lock (m_CachedCalendar)
                if (m_CachedCalendar.ContainsKey(calendarID))
                    return m_CachedCalendar[calendarID];

            Calendar calendar = null;

            // Whichever CalendarId member has the zero value takes this branch instead of its
            // switch case and gets a default-constructed GregorianCalendar.
            if (calendarID == default(CalendarId))
            {
                calendar = new GregorianCalendar();
            }
            else
                switch (calendarID)
                {
                    // GREGORIAN is built as USEnglish; GetCalendarIDFromCalendar has no USEnglish
                    // case, and its fallback return maps that type back to GREGORIAN.
                    case CalendarId.GREGORIAN: calendar = new GregorianCalendar(GregorianCalendarTypes.USEnglish); break;
                    case CalendarId.GREGORIAN_ARABIC: calendar = new GregorianCalendar(GregorianCalendarTypes.Arabic); break;
                    case CalendarId.GREGORIAN_ME_FRENCH: calendar = new GregorianCalendar(GregorianCalendarTypes.MiddleEastFrench); break;
                    case CalendarId.GREGORIAN_XLIT_ENGLISH: calendar = new GregorianCalendar(GregorianCalendarTypes.TransliteratedEnglish); break;
                    case CalendarId.GREGORIAN_XLIT_FRENCH: calendar = new GregorianCalendar(GregorianCalendarTypes.TransliteratedFrench); break;
                    case CalendarId.HIJRI: calendar = new HijriCalendar(); break;
                    case CalendarId.PERSIAN: calendar = new PersianCalendar(); break;
                    // Any other nonzero id throws here, before anything is cached for it.
                    default: throw new Exception("Unsupported Calendar");
                }
            // An entry added meanwhile by another thread wins.
            lock (m_CachedCalendar)
            {
                if (m_CachedCalendar.ContainsKey(calendarID))
                    return m_CachedCalendar[calendarID];
                m_CachedCalendar.Add(calendarID, calendar);
            }
            return calendar;
        }
        /// <summary>
        /// Callers share the cached instance, so a change to a returned calendar is seen by every
        /// other user of that id.
        /// </summary>
        public static Calendar GetCalendar(CalendarId calendarID)
        {
            return _getCachedCalendar(calendarID);
        }
        #endregion

        #region Culture-Calendar Cominations Helpers
        /// <summary>
        /// Creates a new culture for lcid with user overrides off and gives it the calendar. The
        /// calendar is matched against OptionalCalendars by CalendarId, not by instance, so two
        /// Gregorian variants that both map to GREGORIAN count as a match. On a match the public
        /// DateTimeFormat.Calendar setter is used; otherwise the private calendar fields of the
        /// culture and of its format are written, bypassing the public setter's check.
        /// </summary>
        static CultureInfo _buildCulture(int lcid, Calendar calendar)
        {
            bool foundCalendarInOptionals=false;
            CultureInfo culture = new CultureInfo(lcid, false);

            Calendar[] optionals=culture.OptionalCalendars;
            for(int i=0;i<optionals.Length;i++)
            {
                Calendar myCalendar=optionals[i];
                if (GetCalendarIDFromCalendar(myCalendar) == GetCalendarIDFromCalendar(calendar))
                    foundCalendarInOptionals = true;
            }

            if (foundCalendarInOptionals)
                culture.DateTimeFormat.Calendar = calendar;
            else
            {
                // Both fields are set so that culture.Calendar and culture.DateTimeFormat.Calendar
                // return the same instance.
                cultureInfoCalendar.SetValue(culture, calendar);
                dateTimeFormatInfoCalendar.SetValue(culture.DateTimeFormat, calendar);
            }

            return culture;
        }

        /// <summary>
        /// Returns a clone of the shared read-only culture; CultureInfo.Clone gives a writable
        /// copy, so callers can change it without touching the shared one.
        /// </summary>
        static CultureInfo DefaultPersianCulture { get { CultureInfo culture = DefaultPersianCultureReadOnly.Clone() as CultureInfo; return culture; } }
        /// <summary>
        /// On first access, creates a fresh LCID 1065 culture, passes it through FixPersianCulture
        /// with the Persian calendar and marks it read-only through the private flag, so public
        /// setters on the shared instance throw.
        /// </summary>
        public static CultureInfo DefaultPersianCultureReadOnly
        {
            get
            {
                if (m_DefaultPersianCulture == null)
                {
                    m_DefaultPersianCulture = new CultureInfo(1065, false);
                    // For LCID 1065, FixPersianCulture returns the same instance it was given, so
                    // this assignment keeps the new culture.
                    m_DefaultPersianCulture = FixPersianCulture(m_DefaultPersianCulture, true);
                    cultureInfoReadOnly.SetValue(m_DefaultPersianCulture, true);
                }
                return m_DefaultPersianCulture;
            }
        }

        /// <summary>
        /// Maps a calendar to a CalendarId by its exact runtime type, so an instance of a derived
        /// type matches none of these checks. For GregorianCalendar the CalendarType decides:
        /// Localized and USEnglish, which has no case, both give GREGORIAN. Any other type, such as
        /// a JapaneseCalendar, also returns GREGORIAN. A null calendar throws at the first GetType.
        /// </summary>
        public static CalendarId GetCalendarIDFromCalendar(Calendar calendar)
        {
            if (calendar.GetType() == typeof(PersianCalendar))
                return CalendarId.PERSIAN;
            if (calendar.GetType() == typeof(HijriCalendar))
                return CalendarId.HIJRI;
            else if (calendar.GetType() == typeof(GregorianCalendar))
            {
                GregorianCalendar cal = calendar as GregorianCalendar;
                switch (cal.CalendarType)
                {
                    case GregorianCalendarTypes.Arabic: return CalendarId.GREGORIAN_ARABIC;
                    case GregorianCalendarTypes.Localized: return CalendarId.GREGORIAN;
                    case GregorianCalendarTypes.MiddleEastFrench: return CalendarId.GREGORIAN_ME_FRENCH;
                    case GregorianCalendarTypes.TransliteratedEnglish: return CalendarId.GREGORIAN_XLIT_ENGLISH;
                    case GregorianCalendarTypes.TransliteratedFrench: return CalendarId.GREGORIAN_XLIT_FRENCH;
                }
                return CalendarId.GREGORIAN;
            }
            else
                return CalendarId.GREGORIAN;//Default
        }

        /// <summary>
        /// Builds a culture once per key of LCID, thread id and calendar id, for example
        /// "1065-12-PERSIAN" for LCID 1065, managed thread 12 and a PersianCalendar. The thread id
        /// is in the key, so only the calling thread adds its own key, and the unlocked build
        /// cannot lead to a duplicate Add. The key uses the calendar's id rather than the instance,
        /// so a later call with another object of the same id gets the culture built with the first
        /// one.
        /// </summary>
        static CultureInfo _GetCultureInfo(int lcid, Calendar calendar, int ThreadID)
        {
            string item = string.Format("{0}-{1}-{2}", lcid, ThreadID, GetCalendarIDFromCalendar(calendar).ToString());
             
            if (m_CultureInfoCache == null)
                m_CultureInfoCache = new Dictionary<string, CultureInfo>();
            CultureInfo culture;
            lock (m_CultureInfoCache)
                if (m_CultureInfoCache.TryGetValue(item, out culture))
                    return culture;
            // The culture is built outside the lock; only the lookup and the Add are locked.
            culture = _buildCulture(lcid, calendar);
            lock (m_CultureInfoCache)
                m_CultureInfoCache.Add(item, culture);
            return culture;
        }
        /// <summary>
        /// Keys the cache by the current managed thread id. Cultures returned here are not shared
        /// with other threads, but they are reused across calls on the same thread, so changes made
        /// to them persist.
        /// </summary>
        public static CultureInfo GetCultureInfo(int lcid, Calendar calendar)
        {
            return _GetCultureInfo(lcid, calendar, Thread.CurrentThread.ManagedThreadId);
        }
        #endregion

        #region Parsing Helpers

        /// <summary>
        /// Inclusive lower year bound for the calendar's exact type; any other type, derived ones
        /// included, throws, and AnalyzeDateString catches that as a failure.
        /// </summary>
        static int GetRegularMinimumYear(Calendar calendar)
        {
            if (calendar.GetType() == typeof(PersianCalendar))
                return PersianCalendarMinimumYear;
            if (calendar.GetType() == typeof(GregorianCalendar))
                return GregorianCalendarMinumumYear;
            if (calendar.GetType() == typeof(HijriCalendar))
                return HijriCalendarMinimumYear;

            throw new Exception("Invalid Calendar Type");
        }
        /// <summary>
        /// Exclusive upper year bound, chosen by exact type like the minimum; other types throw.
        /// </summary>
        static int GetRegularMaximumYear(Calendar calendar)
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
        /// that order. 1402 gives PERSIAN, 2023 gives GREGORIAN and 1445 gives HIJRI, while 1429,
        /// 1200 and 3000 match none and fall back to GREGORIAN.
        /// </summary>
        static CalendarId GetSuitableCalendar(int Year)
        {
            if (Year >= PersianCalendarMinimumYear && Year < PersianCalendarMaximumYear)
                return CalendarId.PERSIAN;
            if (Year >= GregorianCalendarMinumumYear && Year < GregorianCalendarMaximumYear)
                return CalendarId.GREGORIAN;
            if (Year >= HijriCalendarMinimumYear && Year < HijriCalendarMaximumYear)
                return CalendarId.HIJRI;
            return CalendarId.GREGORIAN;
        }
        /// <summary>
        /// Reads the year in the given calendar, not in Gregorian, and requires minimum &lt;= year
        /// &lt; maximum. A PersianCalendar date in Persian year 1402 passes; Persian year 2023
        /// fails because 2023 &gt;= 1429.
        /// </summary>
        static bool DateInRegularRange(DateTime dateTime, Calendar calendar)
        {
            int year = calendar.GetYear(dateTime);
            return (year < GetRegularMinimumYear(calendar)
                    || year >= GetRegularMaximumYear(calendar)) == false;
        }
        /// <summary>
        /// Succeeds only if DateTime.TryParse succeeds and the parsed year, read in the format's
        /// own calendar, is in range. With NoCurrentDateDefault, a time-only string takes 1/1/0001
        /// as its date, which then fails the range check. On a range miss resultDate still holds
        /// the parsed value; on a parse failure it is DateTime.MinValue.
        /// </summary>
        static bool TryParseRegular(string strDate, DateTimeFormatInfo dateTimeFormatInfo, out DateTime resultDate)
        {
            bool result = DateTime.TryParse(strDate, dateTimeFormatInfo, DateTimeStyles.NoCurrentDateDefault, out resultDate);
            result = result && DateInRegularRange(resultDate, dateTimeFormatInfo.Calendar);
            return result;
        }
        #endregion

        #region AnalyseDateString
        /// <summary>
        /// Parses strDate with CultureForParse and, on success, writes it to resultString using
        /// CultureForFormat's ShortDatePattern; SuitableCulture reports the culture that was used
        /// for parsing. The return value is false only when an exception was caught. A string that
        /// fails both parse attempts still returns true with resultString empty, so callers must
        /// check resultString as well.
        /// </summary>
        public static bool AnalyzeDateString(string strDate, System.Globalization.CultureInfo CultureForParse, System.Globalization.CultureInfo CultureForFormat, out System.DateTime resultDate, out string resultString, out System.Globalization.CultureInfo SuitableCulture)
        {
            bool isSuccess = true;
            string _functionName = "AnalyzeDateString";
            // Out parameters must be assigned before any return, including the exception path, so
            // they get defaults first.
            resultDate = System.DateTime.MinValue;
            resultString = "";
            System.Globalization.DateTimeFormatInfo DateTimeFormatInfoParse = CultureForParse.DateTimeFormat;
            System.Globalization.DateTimeFormatInfo DateTimeFormatInfoFormat = CultureForFormat.DateTimeFormat;
            SuitableCulture = CultureForParse;
            string st = typeof(PersianCalendarHelper).Name + "." + _functionName;

            #region Body
            try
            {

                // عمليات اصلي    
                _GetLogger().Start(_functionName, "Start {0}", st);
                __logger.Debug(_functionName, "Input DateString:{0}, ParseDateTimeFormatInfo.Calendar:{1}", strDate, DateTimeFormatInfoParse.Calendar.GetType().Name);
                __logger.Debug(_functionName, "Trying Parse with PraseDateTimeFormatInfo.ShortDatePattern:'{0}'", DateTimeFormatInfoParse.ShortDatePattern);
                SuitableCulture = CultureForParse;

                bool tryParseResult = TryParseRegular(strDate, DateTimeFormatInfoParse, out resultDate);
                if (tryParseResult == false)//Parse is not successfull, try to use other calendar for parsing
                {
                    // A failed TryParse leaves MinValue, so this branch runs only when the text
                    // parsed but its year was outside the parse calendar's range.
                    if (resultDate > System.DateTime.MinValue)
                    {
                        // The year is taken in the parse calendar. For example, "2023/05/10" read
                        // with a PersianCalendar yields Persian year 2023. That maps to GREGORIAN,
                        // so the string is parsed again with the culture
                        // PersianCultureHelper.GetCultureInfo returns for LCID 1033 and the cached
                        // GREGORIAN calendar.
                        int year = DateTimeFormatInfoParse.Calendar.GetYear(resultDate);
                        switch (GetSuitableCalendar(year))
                        {
                            case CalendarId.GREGORIAN:
                            case CalendarId.GREGORIAN_US:
                            case CalendarId.GREGORIAN_ME_FRENCH:
                            case CalendarId.GREGORIAN_ARABIC:
                            case CalendarId.GREGORIAN_XLIT_ENGLISH:
                            case CalendarId.GREGORIAN_XLIT_FRENCH:
                                SuitableCulture = PersianCultureHelper.GetCultureInfo(1033, GetCalendar(CalendarId.GREGORIAN));
                                break;
                            case CalendarId.HIJRI:
                                SuitableCulture = PersianCultureHelper.GetCultureInfo(1025, GetCalendar(CalendarId.HIJRI));
                                break;
                            default:
                                SuitableCulture = PersianCultureHelper.GetCultureInfo(1033, GetCalendar(CalendarId.GREGORIAN));
                                break;
                        }
                        System.Globalization.CultureInfo CultureForParseWithoutPersian = PersianCultureHelper.GetCultureInfo(1033, GetCalendar(CalendarId.GREGORIAN));
                        // The retry goes through the range check again, now against the new
                        // culture's calendar, so the year must fit that calendar's range too.
                        tryParseResult = TryParseRegular(strDate, SuitableCulture.DateTimeFormat, out resultDate);
                    }
                }
                if (tryParseResult == true)
                {
                    // The result is formatted in CultureForFormat's calendar, so a date parsed in
                    // one calendar can be written in another, for example Gregorian input shown as
                    // a Persian yyyy/MM/dd.
                    resultString = resultDate.ToString(DateTimeFormatInfoFormat.ShortDatePattern, DateTimeFormatInfoFormat);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and not rethrown; the out values keep whatever was
                // assigned before the throw.
                isSuccess = false;
                __logger.Error(_functionName, "An error occured in {0}:{1}", st, exp.Message);
                __logger.Returns(_functionName, string.Empty, string.Empty);
            }
            #endregion
            if (isSuccess)
                __logger.ReturnsOk(_functionName, "{0} Successfull", st);
            else
                __logger.ReturnsFail(_functionName, "{0} Failed.", st);
            return isSuccess;
        }
        #endregion
    }
}
