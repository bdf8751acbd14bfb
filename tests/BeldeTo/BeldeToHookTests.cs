using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DRANOZA.Alvirex.BeldeTo.CRM2016;
using Crm2016 = DRANOZA.Alvirex.BeldeTo.CRM2016.BeldeTo;
using DRANOZA.Alvirex.BeldeTo.Host;
using DRANOZA.Alvirex.CRM.TSQL;
using Microsoft.Crm;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Caching;
using Microsoft.Crm.Metadata;
using Microsoft.Crm.Query;
using Microsoft.Xrm.Sdk.Query;
using Xunit;

namespace DRANOZA.Parnian.Tests.BeldeTo
{
    /// <summary>The CRM 2016 hooks called through the example host, as the hook engine calls them.</summary>
    public class BeldeToHookTests
    {
        static readonly HookEngine Engine = new HookEngine(typeof(DRANOZA.Alvirex.BeldeTo.CRM2016.BeldeTo).Assembly);
        static readonly Guid Org = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a01");
        static readonly DateTime Day = new DateTime(2016, 10, 26, 22, 15, 0);

        static ExecutionContext SignIn(int lcid)
        {
            var user = Guid.NewGuid();
            Program.SignIn(user, lcid, new CultureInfo(lcid));
            Engine.Call("Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentCulture", null, new object[0]);
            return new ExecutionContext(Org, user, lcid);
        }

        static string Format(DateTime date, ExecutionContext context)
        {
            return (string)Engine.Call("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime", null, new object[] { date, context.Caller, "yyyy/MM/dd", context });
        }

        [Fact]
        public void FormattingFollowsTheUserCalendarAndReadsOldYearsAsPersian()
        {
            var persian = SignIn(1065);
            Assert.Equal("1395/08/05", Format(Day, persian));
            // A year below 1899 is a Persian date typed into a Gregorian field.
            Assert.Equal("1395/08/05", Format(new DateTime(1395, 8, 5), persian));
            var english = SignIn(1033);
            Assert.Equal("2016/10/26", Format(Day, english));
            Assert.Equal("2016/10/26", Format(new DateTime(1395, 8, 5), english));
        }

        [Fact]
        public void ParsingReadsPersianTextAndRejectsDatesBefore1900()
        {
            SignIn(1065);
            DateTime parsed;
            Assert.True(Crm2016.Microsoft_Crm_CalendarUtility_TryParseInputDate("1395/08/05", out parsed));
            Assert.Equal(new DateTime(2016, 10, 26), parsed);
            Assert.False(Crm2016.Microsoft_Crm_CalendarUtility_TryParseInputDate("1270/01/01", out parsed));
            Assert.False(Crm2016.Microsoft_Crm_CalendarUtility_TryParseInputDate("not a date", out parsed));
            SignIn(1033);
            Assert.True(Crm2016.Microsoft_Crm_CalendarUtility_TryParseInputDate("10/26/2016", out parsed));
            Assert.Equal(new DateTime(2016, 10, 26), parsed);
            Assert.False(Crm2016.Microsoft_Crm_CalendarUtility_TryParseInputDate("1/1/1899", out parsed));
        }

        [Theory]
        [InlineData(1065, ConditionOperator.ThisMonth, "2016-10-22", "2016-11-21")]
        [InlineData(1065, ConditionOperator.LastYear, "2015-03-21", "2016-03-20")]
        [InlineData(1065, ConditionOperator.ThisYear, "2016-03-20", "2017-03-21")]
        [InlineData(1033, ConditionOperator.ThisMonth, "2016-10-01", "2016-11-01")]
        [InlineData(1033, ConditionOperator.LastYear, "2015-01-01", "2016-01-01")]
        public void DateRangeConditionsStepInTheUserCalendar(int lcid, ConditionOperator op, string start, string end)
        {
            var context = SignIn(lcid);
            DateTime rangeStart, rangeEnd;
            var diff = CrmSqlSelectCommandStrategy.GetDiff(op, null);
            BeldeTo_CrmSqlSelectCommandStrategy.GetDateRangeConditionStartAndEnd(op, Day, diff, context, out rangeStart, out rangeEnd);
            Assert.Equal(DateTime.Parse(start, CultureInfo.InvariantCulture), rangeStart);
            Assert.Equal(DateTime.Parse(end, CultureInfo.InvariantCulture), rangeEnd);
        }

        [Fact]
        public void GroupBySqlUsesGNDatePartForPersianCallersAndFiscalFunctionsForFiscalGroups()
        {
            string Sql(ExecutionContext context, DateTimeGroupingType grouping, bool weekAndYear = false, HookEngine engine = null)
            {
                var createdOn = new AttributeExpression("opportunity", "createdon");
                createdOn.DateTimeGroupingInfo.GroupingType = grouping;
                return (string)(engine ?? Engine).Call("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateGroupBySql", new CrmSqlSelectCommandStrategy(context), new object[] { createdOn, weekAndYear });
            }

            Assert.Equal("master.dbo.GNDatePart('Month',[opportunity].[createdon])", Sql(SignIn(1065), DateTimeGroupingType.Month));
            Assert.Equal("DATEPART(Quarter,[opportunity].[createdon])", Sql(SignIn(1033), DateTimeGroupingType.Quarter));
            Assert.Equal("dbo.fn_GetFiscalPeriodAndYear(@FiscalCalStart, 1, 12, [opportunity].[createdon], '-1')", Sql(SignIn(1065), DateTimeGroupingType.FiscalPeriod));
            // ISO weeks (year start week code 2): the Persian week-and-year group passes the parts as SQL strings.
            var persian = SignIn(1065);
            var settings = OrganizationCache.Instance().LookupEntry(Org, persian);
            settings.GetType().GetProperty("YearStartWeekCode").SetValue(settings, 2);
            foreach (var engine in new[] { Engine, new HookEngine(typeof(DRANOZA.Alvirex.BeldeTo.CRM2019.CrmBeldeTo).Assembly) })
                Assert.Contains("master.dbo.GNDatePart('ISO_WEEK', [opportunity].[createdon]) >=52 THEN master.dbo.GNDatePart('YEAR', [opportunity].[createdon]) - 1", Sql(persian, DateTimeGroupingType.Year, true, engine));
        }

        [Fact]
        public void SavedPersianDatesAreConvertedAndOutOfRangeDatesRefused()
        {
            var hook = new BeldeTo_CrmDateTime();
            Assert.Equal(new DateTime(2023, 3, 21, 10, 30, 15), hook.ValidateDateTime("on", new DateTime(1402, 1, 1, 10, 30, 15, 900), Behavior.UserLocal));
            Assert.Equal(new DateTime(2023, 3, 21), hook.ValidateDate(new DateTime(1402, 1, 1, 10, 30, 0)));
            // A date-only Persian date is converted once, even when its Gregorian year is still below 1899.
            Assert.Equal(new DateTime(1891, 3, 21), hook.ValidateDateTime("on", new DateTime(1270, 1, 1), Behavior.DateOnly));
            Assert.Equal(new DateTime(1891, 3, 21), new DRANOZA.Alvirex.BeldeTo.CRM2019.BeldeTo_CrmDateTime().ValidateDateTime("on", new DateTime(1270, 1, 1), Behavior.DateOnly));
            Assert.Throws<CrmArgumentOutOfRangeException>(() => hook.ValidateDateTime("on", new DateTime(900, 1, 1), Behavior.UserLocal));
        }

        [Theory]
        [InlineData(false, 20, "2025-03-20", "1403/12/30", "True; parsed 2025-03-20 00:00:00")]
        [InlineData(true, 28, "notadate", "1395/08/05", "False; parsed 0001-01-01 00:00:00")]
        public void TheHostCallsEveryRiderMethodForEachUser(bool crm2019, int riders, string date, string persianDay, string persianParse)
        {
            var engine = new HookEngine(crm2019 ? typeof(DRANOZA.Alvirex.BeldeTo.CRM2019.CrmBeldeTo).Assembly : typeof(Crm2016).Assembly);
            var persian = Program.RunAs(engine, 1065, date);
            var english = Program.RunAs(engine, 1033, date);
            foreach (var results in new[] { persian, english })
            {
                Assert.Equal(riders, results.Count);
                Assert.All(results.Where(r => !r.Key.Name.EndsWith("Assert")), r => Assert.DoesNotContain("throws", r.Value));
            }
            Func<Dictionary<MethodInfo, string>, string, int, string> of = (results, rider, arity) =>
                results[engine.Methods.First(m => m.Key == rider && m.Value.GetParameters().Length == arity).Value];
            Assert.Equal(persianDay, of(persian, "Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime", 3));
            Assert.Equal(persianParse, of(persian, "Microsoft.Crm.CalendarUtility.TryParseInputDate", 2));
            // Only the Persian user may write the user settings back.
            Assert.EndsWith("en-US -> fa-IR", of(persian, "Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentUICulture", 0));
            Assert.EndsWith("fa-IR -> fa-IR", of(english, "Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentUICulture", 0));
            Assert.Contains("<TD filter=\"\u0628\">", of(persian, "Microsoft.Crm.Application.Controls.AppGrid.RenderJumpBarAlphabet", 1));
        }

        [Theory]
        [InlineData("year", "Oct 26 2016 10:15PM", 1395)]
        [InlineData("MONTH", "Oct 26 2016 10:15PM", 8)]
        [InlineData("quarter", "Oct 26 2016 10:15PM", 3)]
        [InlineData("dayofyear", "Mar 21 2023 12:00AM", 1)]
        [InlineData("hour", "Oct 26 2016 10:15PM", 22)]
        [InlineData("iso_week", "Oct 26 2016 10:15PM", null)]
        [InlineData(null, "Oct 26 2016 10:15PM", null)]
        [InlineData("day", "not a date", null)]
        public void GNDatePartGivesPersianPartsOrNull(string part, string date, int? expected)
        {
            var value = PersianDatePart.GNDatePart(part, date);
            Assert.Equal(expected, value.IsNull ? (int?)null : value.Value);
        }
    }
}
