/*
 * Replaces CRM query helpers that turn relative date condition operators into concrete date
 * bounds. Month and year steps follow the calendar of the current user's culture rather than
 * always the Gregorian calendar. Inside MMC, culture 1033 is used; elsewhere the user culture is
 * used, with the same fallback. Each helper classifies the operator through
 * CrmSqlSelectCommandStrategy.GetDateTimePart and writes its bounds to out parameters.
 * GetOneSideBoundedConditionDate gives a single day-aligned bound from GetDiff.
 */
namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
  using Microsoft.Crm.Query;
  using System;
  using Microsoft.Crm;
  using Microsoft.Crm.BusinessEntities;
  using System.Collections;
  using System.Globalization;
  using Microsoft.Xrm.Sdk.Metadata.Query;
  using Microsoft.Xrm.Sdk.Metadata;
  using Xrm = Microsoft.Xrm.Sdk;
  using Microsoft.Crm.Metadata;
  using Microsoft.Xrm.Sdk.Messages;
  using Microsoft.Xrm.Sdk.Query;
  using Microsoft.Xrm.Sdk;
  using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
  using DRANOZA.Alvirex.BeldeTo.CRM2016;

  [Rider]
  public class BeldeTo_CrmSqlSelectCommandStrategy
  {
    public static DateTime GetOneSideBoundedConditionDate(Xrm.Query.ConditionOperator conditionOperator, DateTime contextDateTime, ArrayList values)
    {
      int difference = CrmSqlSelectCommandStrategy.GetDiff(conditionOperator, values);

      // The bound is aligned to midnight: a context of 15:30 on day D with a difference of -7
      // gives midnight of D-7.
      DateTime now = contextDateTime.Date.AddDays((double)difference);

      return now;
    }

    protected static ILogger log = Utility.GetLogger(typeof(BeldeTo_CrmSqlSelectCommandStrategy));

    private static int GetDateRangeConditionStartAndEnd_Log_Count = 0;

    [RideIf("!mmc.exe")]
    [Rider("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateRangeConditionStartAndEnd")]
    public static void GetDateRangeConditionStartAndEnd(Xrm.Query.ConditionOperator conditionOperator, DateTime contextDateTime, int difference, OrganizationContext context, out DateTime rangeStart, out DateTime rangeEnd)
    {
      Exceptions.ThrowIfNull((object)context, "context");
      CultureInfo cultureInfo = (CultureInfo)null;

      // Because of the fallback, cultureInfo is never null at this point.
      cultureInfo = (Utility.IsMMC() ? new CultureInfo(1033) : (Utility.GetCurrentUserCulture() ?? new CultureInfo(1033)));
      Calendar calendar = cultureInfo.Calendar;
      try
      {
        // Calendar methods throw for dates outside the supported range, so such context dates
        // switch to the Gregorian calendar.
        if (contextDateTime < calendar.MinSupportedDateTime || contextDateTime > calendar.MaxSupportedDateTime)
          calendar = (Calendar)new GregorianCalendar();

        switch (CrmSqlSelectCommandStrategy.GetDateTimePart(conditionOperator))
        {
          case CrmSqlSelectCommandStrategy.DateTimePart.Day:
            // The day range is half-open and ignores the culture calendar: a difference of 0 gives
            // [midnight today, midnight tomorrow), and -1 gives yesterday.
            DateTime now = contextDateTime.Date;
            rangeStart = now.AddDays((double)difference);
            rangeEnd = now.AddDays((double)(difference + 1));
            return;
          case CrmSqlSelectCommandStrategy.DateTimePart.Month:
            // The month start is taken in the culture calendar, so with a Persian calendar the
            // range starts on day 1 of the Persian month. A difference of -1 gives [start of the
            // previous month, start of this month).
            DateTime monthStart = calendar.ToDateTime(calendar.GetYear(contextDateTime), calendar.GetMonth(contextDateTime), 1, 0, 0, 0, 0);
            rangeStart = calendar.AddMonths(monthStart, difference);
            rangeEnd = calendar.AddMonths(monthStart, difference + 1);
            return;
          case CrmSqlSelectCommandStrategy.DateTimePart.Year:
            // Works like the month case, but on day 1 of month 1 of the current calendar year.
            DateTime yearStart = calendar.ToDateTime(calendar.GetYear(contextDateTime), 1, 1, 0, 0, 0, 0);
            rangeStart = calendar.AddYears(yearStart, difference);
            rangeEnd = calendar.AddYears(yearStart, difference + 1);
            return;
          case CrmSqlSelectCommandStrategy.DateTimePart.Week:
            // Weeks are counted from the organization's work-week start, and each step of
            // difference moves seven days.
            DateTime workWeekStartDate = CrmSqlSelectCommandStrategy.GetWorkWeekStartDate(contextDateTime, context);
            rangeStart = workWeekStartDate.AddDays((double)(difference * 7));
            rangeEnd = workWeekStartDate.AddDays((double)((difference + 1) * 7));
            return;
          default:
            throw new CrmException("Condition operator not a date range operator", -2147220989);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    [Rider("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateDifferenceConditionStartAndEnd")]
    [RideIf("!mmc.exe")]
    public static void GetDateDifferenceConditionStartAndEnd(Xrm.Query.ConditionOperator conditionOperator, DateTime contextDateTime, int difference, out DateTime differenceStart, out DateTime differenceEnd)
    {
      Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.DateTimePart dateTimePart = CrmSqlSelectCommandStrategy.GetDateTimePart(conditionOperator);
      DateTime date = contextDateTime.Date;
      DateTime shiftedDate;
      CultureInfo cultureInfo = (Utility.IsMMC() ? new CultureInfo(1033) : (Utility.GetCurrentUserCulture() ?? new CultureInfo(1033)));
      Calendar calendar = cultureInfo.Calendar;
      switch (dateTimePart)
      {
        case CrmSqlSelectCommandStrategy.DateTimePart.Minute:
          shiftedDate = contextDateTime.AddMinutes((double)difference);
          break;
        case CrmSqlSelectCommandStrategy.DateTimePart.Hour:
          // OlderThanXHours keeps the minutes and drops the seconds: 14:25:30 with -3 gives
          // 11:25:00. The other hour operators align to the hour: 14:25:30 with 3 gives 17:00.
          shiftedDate = conditionOperator == Xrm.Query.ConditionOperator.OlderThanXHours ? new DateTime(contextDateTime.Year, contextDateTime.Month, contextDateTime.Day, contextDateTime.Hour, contextDateTime.Minute, 0).AddHours((double)difference) : date.AddHours((double)(contextDateTime.Hour + difference));
          break;
        case CrmSqlSelectCommandStrategy.DateTimePart.Day:
          // Day, week, month and year shifts start from midnight of the context date, not from its
          // time of day.
          shiftedDate = date.AddDays((double)difference);
          break;
        case CrmSqlSelectCommandStrategy.DateTimePart.Month:
          shiftedDate = calendar.AddMonths(date, difference);
          break;
        case CrmSqlSelectCommandStrategy.DateTimePart.Year:
          shiftedDate = calendar.AddYears(date, difference);
          break;
        case CrmSqlSelectCommandStrategy.DateTimePart.Week:
          shiftedDate = date.AddDays((double)(difference * 7));
          break;
        default:
          throw new CrmException("Condition operator not a date difference operator", -2147220989);
      }
      // A negative difference puts the shifted point first, so the range runs backward from the
      // context time.
      if (difference < 0)
      {
        differenceStart = shiftedDate;
        differenceEnd = contextDateTime;
      }
      else
      {
        differenceStart = contextDateTime;
        differenceEnd = shiftedDate;
        // A forward hour range is widened by one hour unless the context time is exactly on the
        // hour: 14:25 with +3 ends at 18:00, while 14:00 with +3 ends at 17:00.
        if (dateTimePart == CrmSqlSelectCommandStrategy.DateTimePart.Hour)
        {
          if (contextDateTime.Minute == 0 && contextDateTime.Second == 0 && contextDateTime.Millisecond == 0)
            return;
          differenceEnd = differenceEnd.AddHours(1.0);
        }
        else
        {
          // Other forward ranges are widened by one day unless the context time is exactly
          // midnight, so that the whole last day is included.
          if (contextDateTime.Hour == 0 && contextDateTime.Minute == 0 && (contextDateTime.Second == 0 && contextDateTime.Millisecond == 0))
            return;
          differenceEnd = differenceEnd.AddDays(1.0);
        }
      }
    }
  }
}
