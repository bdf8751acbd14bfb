/*
 * Works out the host process from the command line and supplies loggers and the current user's
 * culture. IsMMC caches its answer after the first call, while IsCrmAsyncService checks again on
 * every call. GetCurrentUserCulture returns a fixed culture under the MMC host and otherwise the
 * CRM application's current culture.
 */
using DRANOZA.Alvirex.Logging;
using System;
using System.Globalization;

namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
    public class Utility
    {
        /// <summary>
        /// Null until IsMMC first runs, then holds the cached answer for the rest of the process.
        /// </summary>
        private static bool? isMMC;

        public static bool IsMMC()
        {
            if (!isMMC.HasValue)
            {
                // Lower-cases the command line first, so mmc.exe matches anywhere in it regardless
                // of case.
                isMMC = Environment.CommandLine != null && Environment.CommandLine.ToLower().Contains("mmc.exe");
            }
            return isMMC.Value;
        }

        public static ILogger GetLogger(Type type)
        {
            return EVLogManager.GetLogger(type, "Alvirex.BeldeTo");
        }
        public static bool IsCrmAsyncService()
        {
            return Environment.CommandLine != null &&
                          Environment.CommandLine.ToLower().Contains("crmasync");
        }

        private static CultureInfo FixCulture(CultureInfo culture)
        {
            if (culture != null && culture.LCID == 1065)
            {
                bool shouldFix = culture.Calendar == null ||
                  culture.Calendar.GetType() != typeof(PersianCalendar);
                shouldFix = shouldFix || culture.DateTimeFormat == null ||
                  culture.DateTimeFormat.Calendar.GetType() != typeof(PersianCalendar);
                shouldFix = shouldFix ||
                  culture.DateTimeFormat.ShortDatePattern != "yyyy/mm/dd";
                // Whatever the calendar and pattern checks found, no repair is made inside the CRM
                // async service.
                shouldFix = shouldFix && !IsCrmAsyncService();
                if (shouldFix)
                    culture = PersianCalendarHelper.FixPersianCulture(culture, true);
            }
            return culture;
        }

        public static CultureInfo GetCurrentUserCulture()
        {
            if (IsMMC())
            {
                return new CultureInfo(1033);
            }
            return Microsoft.Crm.Application.Utility.CrmCultureInfo.CurrentCulture;
        }
    }
}
