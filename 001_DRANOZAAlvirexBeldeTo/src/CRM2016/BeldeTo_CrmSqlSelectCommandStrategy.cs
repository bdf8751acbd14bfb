/*
 * Computes query date windows in the current user's culture calendar, so month and year bounds
 * follow that calendar (for example a Persian one) instead of always being Gregorian.
 * GetDateRangeConditionStartAndEnd gives a start and end one period apart, counted from the start
 * of the current day, month, year or work week. GetDateDifferenceConditionStartAndEnd moves
 * contextDateTime by a signed difference and puts the two ends in order. Both methods use
 * CrmSqlSelectCommandStrategy to classify the operator, and the range method also uses it for the
 * week start. A static counter guards a one-time success notice.
 */
using DRANOZA.Alvirex.Library.BeldeTo.Attributes;
using Microsoft.Crm;
using Microsoft.Crm.Query;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections;
using System.Globalization;


namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
	[Rider]
	public class BeldeTo_CrmSqlSelectCommandStrategy
	{
		/// <summary>
		/// Shared by the static methods for trace, error and one-time notices.
		/// </summary>
		protected static ILogger log = Utility.GetLogger(typeof(BeldeTo_CrmSqlSelectCommandStrategy));

		[Rider("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateRangeConditionStartAndEnd")]
		[RideIf("!mmc.exe")]
		public static void GetDateRangeConditionStartAndEnd(
			ConditionOperator conditionOperator,
			DateTime contextDateTime,
			int difference, OrganizationContext context,
			out DateTime rangeStart, out DateTime rangeEnd)
		{
			Exceptions.ThrowIfNull(context, "context");
			// Uses culture 1033 when no user culture is found; that culture's Calendar drives the
			// month and year arithmetic below.
			var culture = Utility.GetCurrentUserCulture() ?? new CultureInfo(1033);
			Calendar calendar = culture.Calendar;


			#region Logging
			log.TraceFormat(@"'GetDateRangeConditionStartAndEnd' starts ContextDate: '{0}', conditionOperator: '{1}', Culture: '{2}', Calendar: '{3}'",         contextDateTime.ToString(culture), conditionOperator.ToString(), culture.Name, calendar.GetType().Name);
			#endregion

			// Any failure is logged at error level and rethrown unchanged, so callers see the same
			// exception.
			try
			{

				// The contextDateTime Calendar type does'nt match the selected/fetched culture Calendar type. Fallback to pure Gergorian calendar
				if (contextDateTime < calendar.MinSupportedDateTime || contextDateTime > calendar.MaxSupportedDateTime)
					calendar = new GregorianCalendar();

				// Example: with a Persian calendar and contextDateTime in month 5 of year 1402, a
				// DateTimeMonth operator with difference -1 gives rangeStart at 1402/4/1 and
				// rangeEnd at 1402/5/1, both held as ordinary DateTime values.
				switch (CrmSqlSelectCommandStrategy.GetDateTimePart(conditionOperator))
				{
					// A day has the same length in every calendar, so this case skips the
					// calendar: difference 0 gives midnight today to midnight tomorrow.
					case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeDay:
						DateTime dateTimeDay = contextDateTime.Date;
						rangeStart = dateTimeDay.AddDays(difference);
						rangeEnd = dateTimeDay.AddDays((difference + 1));
						break;
					case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeMonth:

						DateTime firstDayOfCurrentMonth = calendar.ToDateTime(calendar.GetYear(contextDateTime), calendar.GetMonth(contextDateTime), 1, 0, 0, 0, 0);
						rangeStart = calendar.AddMonths(firstDayOfCurrentMonth, difference);
						rangeEnd = calendar.AddMonths(firstDayOfCurrentMonth, difference + 1);
						break;
					case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeYear:

						DateTime firstDayOfCurrentYear = calendar.ToDateTime(calendar.GetYear(contextDateTime), 1, 1, 0, 0, 0, 0);
						rangeStart = calendar.AddYears(firstDayOfCurrentYear, difference);
						rangeEnd = calendar.AddYears(firstDayOfCurrentYear, difference + 1);
						break;
					// Weeks start from the work-week start date taken from the organization
					// context and move in whole seven-day steps, whatever the calendar.
					case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeWeek:
						DateTime workWeekStartDate = CrmSqlSelectCommandStrategy.GetWorkWeekStartDate(contextDateTime, context);
						rangeStart = workWeekStartDate.AddDays(difference * 7);
						rangeEnd = workWeekStartDate.AddDays((difference + 1) * 7);
						break;
					// Operators that are not day, week, month or year ranges end here, before any
					// range is assigned.
					default:
						throw new CrmException("Condition operator not a date range operator", -2147220989);
				}


				#region Logging
				culture = culture ?? new CultureInfo(1065);
				log.TraceFormat(@"'GetDateRangeConditionStartAndEnd' successfully completed. ContextDat: '{0}', rangeStart: '{1}', rangeEnd: '{2}', Calendar: '{3}'", contextDateTime.ToString(culture), rangeStart.ToString(culture), rangeEnd.ToString(culture), calendar.GetType().Name);
				#endregion
			}
			catch (Exception ex)
			{
				log.ErrorFormat("An error occured in 'GetDateRangeConditionStartAndEnd' BlueRided method. Err: {0}", ex);
				throw;
			}


			// Only calls made while the static counter is still zero emit the notice. The counter
			// is shared across all calls.
			if (GetDateRangeConditionStartAndEnd_Log_Count < 1)
			{
				GetDateRangeConditionStartAndEnd_Log_Count++;
				log.CriticlaInfoFormat("Method 'GetDateRangeConditionStartAndEnd' successfully completed. This message will be sent once to indicate that this method has been successfully BlueRided.");
			}
		}

		private static int GetDateRangeConditionStartAndEnd_Log_Count = 0;

		/// <summary>
		/// Gets the date 
		/// </summary>
		/// <param name="conditionOperator">The condition operator.</param>
		/// <param name="contextDateTime">The context date time.</param>
		/// <param name="values">The values.</param>
		/// <returns></returns>
		public static DateTime GetOneSideBoundedConditionDate(
			ConditionOperator conditionOperator, DateTime contextDateTime, ArrayList values)
		{
			// GetDiff turns the operator and its values into a day count, and the result is
			// midnight of the context date moved by that many days.
			int difference = CrmSqlSelectCommandStrategy.GetDiff(conditionOperator, values);
			return contextDateTime.Date.AddDays((double)difference);
		}


		[Rider("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateDifferenceConditionStartAndEnd")]
		[RideIf("!mmc.exe")]
		public static void GetDateDifferenceConditionStartAndEnd(
		  ConditionOperator conditionOperator, DateTime contextDateTime, int difference, out DateTime differenceStart, out DateTime differenceEnd)
		{
			CrmSqlSelectCommandStrategy.DateTimePart dateTimePart = CrmSqlSelectCommandStrategy.GetDateTimePart(conditionOperator);
			DateTime date = contextDateTime.Date;
			CultureInfo culture;

			// Under MMC culture 1033 is forced. Otherwise the user culture is used, with the same
			// fallback as the range method.
			if (Utility.IsMMC()) { culture = new CultureInfo(1033); }
			else { culture = Utility.GetCurrentUserCulture() ?? new CultureInfo(1033); }


			Calendar calendar =  culture.Calendar;


			DateTime dateTime;
			switch (dateTimePart)
			{
				case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeMinute:
					dateTime = contextDateTime.AddMinutes((double)difference);
					break;
				case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeHour:
					// OlderThanXHours keeps the minutes, drops the seconds and shifts by whole
					// hours, so 14:37:20 with -2 gives 12:37. Other hour operators count from the
					// top of the current hour, so 14:37 with 2 gives 16:00.
					dateTime = conditionOperator == ConditionOperator.OlderThanXHours ? new DateTime(contextDateTime.Year, contextDateTime.Month, contextDateTime.Day, contextDateTime.Hour, contextDateTime.Minute, 0).AddHours((double)difference) : date.AddHours((double)(contextDateTime.Hour + difference));
					break;
				case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeDay:
					dateTime = date.AddDays((double)difference);
					break;
				case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeMonth:
					// Months and years step through the culture calendar's own month and year
					// lengths. Days and weeks use plain day arithmetic.
					dateTime = calendar.AddMonths(date, difference);
					break;
				case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeYear:
					dateTime = calendar.AddYears(date, difference);
					break;
				case CrmSqlSelectCommandStrategy.DateTimePart.DateTimeWeek:
					dateTime = date.AddDays((double)(difference * 7));
					break;
				default:
					throw new CrmException("Condition operator not a date difference operator", -2147220989);
			}
			// With a negative difference the window runs from the shifted value up to
			// contextDateTime; otherwise it runs from contextDateTime up to the shifted value.
			if (difference < 0)
			{
				differenceStart = dateTime;
				differenceEnd = contextDateTime;
			}
			else
			{
				differenceStart = contextDateTime;
				differenceEnd = dateTime;
				if (dateTimePart == CrmSqlSelectCommandStrategy.DateTimePart.DateTimeHour)
				{
					// A forward window whose context is not on an exact hour (hour part) or exact
					// midnight (other parts) is pushed one more unit. For example, 10:15 with a
					// 3-day difference ends at midnight four days later, and 14:37 with 2 hours
					// ends at 17:00.
					if (contextDateTime.Minute == 0 && contextDateTime.Second == 0 && contextDateTime.Millisecond == 0)
						return;
					differenceEnd = differenceEnd.AddHours(1.0);
				}
				else
				{
					if (contextDateTime.Hour == 0 && contextDateTime.Minute == 0 && (contextDateTime.Second == 0 && contextDateTime.Millisecond == 0))
						return;
					differenceEnd = differenceEnd.AddDays(1.0);
				}
			}
		}


	}
}
