/*
 * Replaces CRM's date validation so that values whose year falls in a Persian-calendar range are
 * read as Persian dates before the usual checks. PersianFixup treats the year, month and day
 * fields of such values as Persian calendar parts and converts them to an ordinary DateTime.
 * ValidateDateTime and ValidateDate both run this conversion and then reject values outside
 * CrmDateTime's supported bounds with CrmArgumentOutOfRangeException.
 */
namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
  using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
  using Microsoft.Crm;
  using Microsoft.Crm.Metadata;
  using System;
  using System.Globalization;
  using Microsoft.Crm.BusinessEntities;

  [Rider]
  public class BeldeTo_CrmDateTime
  {
    private static DateTime PersianFixup(DateTime dateTime)
    {
      var persianCalendar = new PersianCalendar();
      // Only years 1001 to 1898 are reinterpreted. The DateTime constructor that takes a Calendar
      // yields Unspecified kind, so a converted value loses any Utc or Local kind.
      if (dateTime.Year < 1899 && dateTime.Year > 1000)
      {
        try
        {
          int day = dateTime.Day;
          // Persian months 7 to 11 have 30 days, so day 31 in month 7 is clamped to 30 instead of
          // making the constructor throw.
          if (day > persianCalendar.GetDaysInMonth(dateTime.Year, dateTime.Month))
          {
            day = persianCalendar.GetDaysInMonth(dateTime.Year, dateTime.Month);
          }
          DateTime result = new DateTime(dateTime.Year, dateTime.Month, day,
            dateTime.Hour, dateTime.Minute, dateTime.Second,
            dateTime.Millisecond, new PersianCalendar());
          return result;
        }
        catch
        {
        }
      }
      // Reached for years outside the range and whenever the conversion throws; in both cases the
      // input is returned unchanged.
      return dateTime;
    }

    [Rider("Microsoft.Crm.BusinessEntities.CrmDateTime.ValidateDateTime")]
    public DateTime ValidateDateTime(string parameterName, DateTime dateTime, Behavior behavior) {

        // ValidateDate applies the Persian fixup itself, so a date-only value goes to it as given.
        if (behavior == Behavior.DateOnly) {

            return ValidateDate(dateTime);
        }

        // The conversion runs before the bound checks, so the limits apply to the converted
        // Gregorian value.
        dateTime = PersianFixup(dateTime);

        if (dateTime < Microsoft.Crm.BusinessEntities.CrmDateTime.CrmMinValue) {
            throw new CrmArgumentOutOfRangeException(parameterName, dateTime, string.Format(CultureInfo.InvariantCulture, 
              "DateTime is less than minumum value supported by CrmDateTime. Actual value: {0}, Minimum value supported: {1}",
            new object[] { dateTime, Microsoft.Crm.BusinessEntities.CrmDateTime.CrmMinValue }), -2147220935);
        }

        if (dateTime > Microsoft.Crm.BusinessEntities.CrmDateTime.MaxValue) {

            throw new CrmArgumentOutOfRangeException(parameterName, dateTime, string.Format(CultureInfo.InvariantCulture,
              "DateTime is greater than maximum value supported by CrmDateTime. Actual value: {0}, Maximum value supported: {1}",
            new object[] { dateTime, Microsoft.Crm.BusinessEntities.CrmDateTime.MaxValue }), -2147220935);
        }

        // Time-zone-independent values are forced to Unspecified kind; for the other behaviors the
        // incoming kind is kept.
        DateTimeKind dateTimeKind = dateTime.Kind;

        if (behavior == Behavior.TimeZoneIndependent) {
            dateTimeKind = DateTimeKind.Unspecified;
        }

        // Integer division by 10,000,000 ticks (one second) drops the sub-second part, so
        // 12:30:45.678 becomes 12:30:45.000.
        return new DateTime(dateTime.Ticks / 10000000L * 10000000L, dateTimeKind);
    }

    [Rider("Microsoft.Crm.BusinessEntities.CrmDateTime.ValidateDate")]
    public DateTime ValidateDate(DateTime dateTime)
    {
        dateTime = PersianFixup(dateTime);

        // Only the date parts are compared, so any time of day on the minimum or maximum date
        // still passes.
        if (dateTime.Date < Microsoft.Crm.BusinessEntities.CrmDateTime.CrmMinValue.Date) {

            throw new CrmArgumentOutOfRangeException("dateOnly", dateTime, string.Format(CultureInfo.InvariantCulture, 
              "Date is less than the minumum value supported by CrmDateTime. Actual value: {0}, Minimum value supported: {1}",
              new object[] { dateTime.Date, Microsoft.Crm.BusinessEntities.CrmDateTime.CrmMinValue.Date }), -2147220935);
        }

        if (dateTime.Date > Microsoft.Crm.BusinessEntities.CrmDateTime.MaxValue.Date)
        {

            throw new CrmArgumentOutOfRangeException("dateOnly", dateTime, string.Format(CultureInfo.InvariantCulture,
              "Date is greater than maximum value supported by CrmDateTime. Actual value: {0}, Maximum value supported: {1}",
              new object[] { dateTime.Date, Microsoft.Crm.BusinessEntities.CrmDateTime.MaxValue.Date }), -2147220935);
        }

        // Drops the time of day and sets Unspecified kind, so 13:45 on a day becomes midnight of
        // that same day.
        return new DateTime(dateTime.Ticks, DateTimeKind.Unspecified).Date;
    }
  }
}
