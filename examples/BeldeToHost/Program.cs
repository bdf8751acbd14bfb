using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Crm.Application.Security;
using Microsoft.Crm.Application.Utility;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Caching;
using Microsoft.Crm.Query;
using Microsoft.Crm.Security;
using Microsoft.Xrm.Sdk.Query;

namespace DRANOZA.Alvirex.BeldeTo.Host
{
    /// <summary>
    /// Stands where the native hook engine stands: it routes calls for a CRM member to the method
    /// marked [Rider("Type.Member")] in the BeldeTo assembly, with the CRM object as "this".
    /// </summary>
    public class HookEngine
    {
        readonly Dictionary<string, List<MethodInfo>> riders = new Dictionary<string, List<MethodInfo>>();

        public HookEngine(Assembly beldeTo)
        {
            foreach (var type in beldeTo.GetTypes())
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    foreach (var rider in method.GetCustomAttributesData().Where(a => a.AttributeType.Name == "Rider" && a.ConstructorArguments.Count == 1))
                    {
                        var name = (string)rider.ConstructorArguments[0].Value;
                        if (!riders.ContainsKey(name)) riders[name] = new List<MethodInfo>();
                        riders[name].Add(method);
                    }
        }

        public int Count { get { return riders.Count; } }

        /// <summary>Calls the rider of a CRM member; out arguments come back in args.</summary>
        public object Call(string crmMember, object crmThis, object[] args)
        {
            var method = riders[crmMember].First(m => Fits(m.GetParameters(), args));
            if (method.IsStatic)
                return method.Invoke(null, args);
            // An instance rider runs on the CRM object itself, as the engine does: "this" is not of
            // the rider's class, so the call is emitted without a cast.
            var parameters = method.GetParameters().Select(p => p.ParameterType);
            var call = new DynamicMethod(method.Name, method.ReturnType, new[] { typeof(object) }.Concat(parameters).ToArray(), method.Module, true);
            var il = call.GetILGenerator();
            for (int i = 0; i <= args.Length; i++) il.Emit(OpCodes.Ldarg, (short)i);
            il.Emit(OpCodes.Call, method);
            il.Emit(OpCodes.Ret);
            return call.Invoke(null, new[] { crmThis }.Concat(args).ToArray());
        }

        static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            return parameters.Length == args.Length && parameters.Select((p, i) =>
                args[i] == null || (p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).IsInstanceOfType(args[i])).All(ok => ok);
        }
    }

    /// <summary>A CRM user as the user cache holds it.</summary>
    class CrmUser : IUser
    {
        public int TimeZoneCode { get; set; }
        public CultureInfo Culture { get; set; }
        public CultureInfo GetCulture(Microsoft.Crm.IOrganizationContext context) { return Culture; }
    }

    /// <summary>Organisation settings as the organisation cache holds them.</summary>
    class CrmOrganization : IOrganizationSettings
    {
        public int YearStartWeekCode { get; set; }
        public int FiscalPeriodType { get; set; }
        public DateTime FiscalCalendarStart { get; set; }
        public int FiscalYearDisplayCode { get; set; }
        public CultureInfo OrgCultureInfo { get; set; }
    }

    public static class Program
    {
        static readonly Guid OrganizationId = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a01");

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0].Equals("gndatepart", StringComparison.OrdinalIgnoreCase))
                return GNDatePart(args.Skip(1).ToArray());

            // "2019" picks the CRM 2019 hooks (007); the CRM 2016 hooks (001) are the default.
            var crm2019 = args.Length > 0 && args[0] == "2019";
            if (crm2019) args = args.Skip(1).ToArray();
            var beldeTo = crm2019 ? typeof(DRANOZA.Alvirex.BeldeTo.CRM2019.CrmBeldeTo).Assembly : typeof(DRANOZA.Alvirex.BeldeTo.CRM2016.BeldeTo).Assembly;
            var engine = new HookEngine(beldeTo);
            Console.WriteLine("{0}: {1} riders found", beldeTo.GetName().Name, engine.Count);
            var day = args.Length > 0 ? DateTime.Parse(args[0], CultureInfo.InvariantCulture) : new DateTime(2016, 10, 26, 22, 15, 0);
            foreach (var lcid in new[] { 1065, 1033 })
                RunAs(engine, lcid, day);
            return 0;
        }

        /// <summary>Signs a user in with the given language and calls the hooks as CRM would.</summary>
        public static void RunAs(HookEngine engine, int lcid, DateTime day)
        {
            var userId = Guid.NewGuid();
            var culture = new CultureInfo(lcid);
            SignIn(userId, lcid, culture);
            var context = new ExecutionContext(OrganizationId, userId, lcid);
            Console.WriteLine();
            Console.WriteLine("== User {0} ({1})", lcid, culture.Name);

            var current = (CultureInfo)engine.Call("Microsoft.Crm.Application.Utility.CrmCultureInfo.get_CurrentCulture", null, new object[0]);
            Console.WriteLine("Culture: {0}, calendar {1}, short date {2}", current.Name, current.Calendar.GetType().Name, current.DateTimeFormat.ShortDatePattern);

            var formatted = engine.Call("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime", null, new object[] { day, userId, "d", context });
            Console.WriteLine("Format {0:yyyy-MM-dd}: {1}", day, formatted);

            var text = day.ToString("d", current);
            var parse = new object[] { text, null };
            var ok = (bool)engine.Call("Microsoft.Crm.CalendarUtility.TryParseInputDate", null, parse);
            Console.WriteLine("Parse \"{0}\": {1} {2:yyyy-MM-dd}", text, ok, parse[1]);

            foreach (var op in new[] { ConditionOperator.ThisMonth, ConditionOperator.LastYear })
            {
                var range = new object[] { op, day, CrmSqlSelectCommandStrategy.GetDiff(op, null), context, null, null };
                engine.Call("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateRangeConditionStartAndEnd", null, range);
                Console.WriteLine("{0}: [{1:yyyy-MM-dd}, {2:yyyy-MM-dd})", op, range[4], range[5]);
            }

            var strategy = new CrmSqlSelectCommandStrategy(context);
            var createdOn = new AttributeExpression("opportunity", "createdon");
            createdOn.DateTimeGroupingInfo.GroupingType = DateTimeGroupingType.Month;
            createdOn.DateTimeGroupingInfo.UseUserTimeZone = true;
            var sql = engine.Call("Microsoft.Crm.Query.CrmSqlSelectCommandStrategy.GetDateGroupBySql", strategy, new object[] { createdOn, false });
            Console.WriteLine("Group by month: {0}", sql);
        }

        /// <summary>Fills the stand-in CRM state for one signed-in user.</summary>
        public static void SignIn(Guid userId, int lcid, CultureInfo culture)
        {
            var userInformation = new UserInformation { IsUserAuthenticated = true, UserCulture = culture };
            UserInformation.Current = userInformation;
            User.Current = new User { AppLanguageId = lcid, Culture = culture };
            ApplicationLanguage.Installed.Clear();
            ApplicationLanguage.Installed.Add(1033);
            ApplicationLanguage.Installed.Add(1065);
            ApplicationLanguage.UserLanguages[userInformation] = new Collection<int> { lcid };
            CultureCache.Instance().Clear();
            UserDataCache.Instance().AddEntry(userId, new CrmUser { TimeZoneCode = lcid == 1065 ? 160 : 4, Culture = culture });
            OrganizationCache.Instance().AddEntry(OrganizationId, new CrmOrganization
            {
                YearStartWeekCode = 0,
                FiscalPeriodType = 2003,
                FiscalCalendarStart = new DateTime(2016, 3, 20),
                FiscalYearDisplayCode = 1,
                OrgCultureInfo = new CultureInfo(1033)
            });
        }

        /// <summary>gndatepart [part date]...: as SQL Server calls master.dbo.GNDatePart(part, dt).</summary>
        static int GNDatePart(string[] args)
        {
            var calls = args.Length >= 2
                ? Enumerable.Range(0, args.Length / 2).Select(i => new[] { args[2 * i], args[2 * i + 1] })
                : new[] { "year", "month", "day", "quarter", "dayofyear", "weekday", "iso_week" }
                    .SelectMany(p => new[] { "Oct 26 2016 10:15PM", "Mar 21 2023 12:00AM" }.Select(d => new[] { p, d }));
            foreach (var call in calls)
            {
                var value = DRANOZA.Alvirex.CRM.TSQL.PersianDatePart.GNDatePart(call[0], call[1]);
                Console.WriteLine("GNDatePart('{0}', '{1}') = {2}", call[0], call[1], value.IsNull ? "NULL" : value.Value.ToString(CultureInfo.InvariantCulture));
            }
            return 0;
        }
    }
}
