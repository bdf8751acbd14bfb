using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
using Microsoft.Crm;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Metadata;
using System;
using System.Globalization;
using System.Linq;

namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
  /// <summary>
  /// Adds support for persian date time directly from the client.
  /// </summary>
  [Rider]
  public class BeldeTo_CrmDateTime
	{
		/// <summary>
		/// Validates and possibly alters the date time based on the setting/behavior of a DateTime attribute.
		/// </summary>
		/// <param name="parameterName">The parameter name to include in the exception.</param>
		/// <param name="dateTime">The DateTime to validate.</param>
		/// <param name="behavior">The behavior that informs how this datetime should be validated.</param>
		/// <returns>Return an updated DateTime based on settings</returns>
		[Rider("Microsoft.Crm.BusinessEntities.CrmDateTime.ValidateDateTime")]
		public DateTime ValidateDateTime(string parameterName, DateTime dateTime, Behavior behavior)
		{
			// ValidateDate converts a Persian-calendar year itself, so a date-only value goes to it as given.
			if (behavior == Behavior.DateOnly)
				return ValidateDate(dateTime);
			// Converts a Persian-calendar year before the range checks, so those checks see the
			// Gregorian value.
			dateTime = PersianFixup(dateTime);

			if (dateTime < CrmDateTime.CrmMinValue)
				throw new CrmArgumentOutOfRangeException(parameterName, dateTime, String.Format(CultureInfo.InvariantCulture, "DateTime is less than minumum value supported by CrmDateTime. Actual value: {0}, Minimum value supported: {1}", dateTime, CrmDateTime.CrmMinValue), -2147220935);
			if (dateTime > CrmDateTime.MaxValue)
				throw new CrmArgumentOutOfRangeException(parameterName, dateTime, String.Format(CultureInfo.InvariantCulture, "DateTime is greater than maximum value supported by CrmDateTime. Actual value: {0}, Maximum value supported: {1}", dateTime, CrmDateTime.MaxValue), -2147220935);

			DateTimeKind kind = dateTime.Kind;
			// Time-zone independent values lose their kind so they are stored without conversion.
			if (behavior == Behavior.TimeZoneIndependent)
				kind = DateTimeKind.Unspecified;
			// Truncates to whole seconds: 10,000,000 ticks are one second, so 12:00:00.750 becomes
			// 12:00:00.
			return new DateTime(dateTime.Ticks / 10000000 * 10000000, kind);
		}

		private static DateTime PersianFixup(DateTime dateTime)
		{
			// Only years strictly between 1000 and 1899 are read as Persian, e.g. 1402-01-01
			// becomes 2023-03-21; years from 1899 on pass through as Gregorian.
			if (dateTime.Year < 1899 && dateTime.Year > 1000)
			{
				try
				{
					// Throws for Persian dates that do not exist, such as day 31 in month 7, which
					// the catch keeps as given.
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond, new PersianCalendar());
				}
				catch
				{
					// Not a valid Persian date; keep the value as it is.
				}
			}
			return dateTime;
		}

		/// <summary>
		/// Validates the DateTime as a DateOnly attribute
		/// </summary>
		/// <param name="dateTime">The DateTime to validate</param>
		/// <returns></returns>
		[Rider("Microsoft.Crm.BusinessEntities.CrmDateTime.ValidateDate")]
		public DateTime ValidateDate(DateTime dateTime)
		{
			// When setting or getting a DateOnly value, the time component of the DateTime is ignored. 
			// So we don't need to validate the time portion of the DateTime.
			dateTime = PersianFixup(dateTime);
			DateTime dateTime1 = dateTime.Date;
			DateTime dateTime2 = CrmDateTime.CrmMinValue;
			// Compares dates only, so any time of day on the boundary days is accepted.
			if (dateTime1 < dateTime2.Date)
				throw new CrmArgumentOutOfRangeException("dateOnly", dateTime, String.Format((IFormatProvider) CultureInfo.InvariantCulture, "Date is less than the minumum value supported by CrmDateTime. Actual value: {0}, Minimum value supported: {1}", (object) dateTime.Date, (object) CrmDateTime.CrmMinValue.Date), -2147220935);
			DateTime dateTime3 = dateTime.Date;
			dateTime2 = CrmDateTime.MaxValue;
			if (dateTime3 > dateTime2.Date)
				throw new CrmArgumentOutOfRangeException("dateOnly", dateTime, String.Format((IFormatProvider) CultureInfo.InvariantCulture, "Date is greater than maximum value supported by CrmDateTime. Actual value: {0}, Maximum value supported: {1}", (object) dateTime.Date, (object) CrmDateTime.MaxValue.Date), -2147220935);
			// The result always has kind Unspecified and a midnight time.
			return new DateTime(dateTime.Ticks, DateTimeKind.Unspecified).Date;
		}
	}
}
