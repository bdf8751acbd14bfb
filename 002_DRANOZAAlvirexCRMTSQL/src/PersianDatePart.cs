/*
 * Exposes a SQL Server function that parses a date string and returns one named component of it in
 * the Persian calendar. The part name is lower-cased, so matching ignores case, and an unknown
 * name, a null argument or an unparsable date yields SQL NULL.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Globalization;

namespace DRANOZA.Alvirex.CRM.TSQL
{
    public static class PersianDatePart
    {
        [Microsoft.SqlServer.Server.SqlFunction]
        public static SqlInt32 GNDatePart(string part, string dt)
        {
            try
            {
                part = part.ToLower();
                PersianCalendar pc = new PersianCalendar();
                // With no format provider, parsing follows the server thread's current culture.
                DateTime d = DateTime.Parse(dt);
                int quarter;
                if (part == "year")
                    return pc.GetYear(d);
                if (part == "quarter")
                {
                    // Months 1–3 give quarter 1, 4–6 give 2, 7–9 give 3 and 10–12 give 4; Persian
                    // month 7, for example, returns 3.
                    quarter = pc.GetMonth(d);
                    if (quarter <= 3)
                        return 1;
                    if (quarter <= 6)
                        return 2;
                    if (quarter <= 9)
                        return 3;
                    return 4;
                }
                if (part == "month")
                    return pc.GetMonth(d);
                if (part == "dayofyear")
                    return pc.GetDayOfYear(d);
                if (part == "day")
                    return pc.GetDayOfMonth(d);
                if (part == "week")
                    return pc.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Saturday);
                if (part == "weekday")
                    return (int)pc.GetDayOfWeek(d);
                if (part == "hour")
                    return pc.GetHour(d);
                if (part == "minute")
                    return pc.GetMinute(d);
                if (part == "second")
                    return pc.GetSecond(d);
                if (part == "millisecond")
                    return (int)pc.GetMilliseconds(d);
                if (part == "microsecond")
                    return (int)(pc.GetMilliseconds(d) * 1000);
                if (part == "nanosecond")
                    return (int)(pc.GetMilliseconds(d) * 1000000);
                return SqlInt32.Null;
            }
            catch
            {
                return SqlInt32.Null;
            }
        }
    }
}
