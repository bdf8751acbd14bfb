using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Web.UI;
using Microsoft.Crm.Application.Security;
using Microsoft.Crm.Application.Utility;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Caching;
using Microsoft.Crm.Controls;
using Microsoft.Crm.Formatting;
using Microsoft.Crm.Metadata;
using Microsoft.Crm.ObjectModel;
using Microsoft.Crm.Query;
using Microsoft.Crm.Sdk;
using Microsoft.Crm.Security;
using Microsoft.Crm.Setup.Database;
using Microsoft.Crm.Tools.Admin;
using Microsoft.Crm.Utility;
using Microsoft.Xrm.Sdk.Query;

namespace DRANOZA.Alvirex.BeldeTo.Host
{
    /// <summary>
    /// Stands where the native hook engine stands: it routes calls for a CRM member to the method
    /// marked [Rider("Type.Member")] in the BeldeTo assembly, with the CRM object as "this".
    /// </summary>
    public class HookEngine
    {
        /// <summary>Every [Rider] method with the CRM member it names, in the assembly's order.</summary>
        public readonly List<KeyValuePair<string, MethodInfo>> Methods = new List<KeyValuePair<string, MethodInfo>>();

        public HookEngine(Assembly beldeTo)
        {
            foreach (var type in beldeTo.GetTypes())
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    foreach (var rider in method.GetCustomAttributesData().Where(a => a.AttributeType.Name == "Rider" && a.ConstructorArguments.Count == 1))
                        Methods.Add(new KeyValuePair<string, MethodInfo>((string)rider.ConstructorArguments[0].Value, method));
        }

        /// <summary>Calls the rider of a CRM member that fits the arguments; out arguments come back in args.</summary>
        public object Call(string crmMember, object crmThis, object[] args)
        {
            return Invoke(Methods.First(m => m.Key == crmMember && Fits(m.Value.GetParameters(), args)).Value, crmThis, args);
        }

        /// <summary>Calls a rider; out arguments of a static rider come back in args.</summary>
        public static object Invoke(MethodInfo method, object crmThis, object[] args)
        {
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

    /// <summary>The formatting context of a CRM formatter call.</summary>
    class FormatterContext : ICrmFormatterContext
    {
        public CultureInfo CultureInfo { get; set; }
    }

    /// <summary>A web resource as the web resource cache describes it.</summary>
    class WebResourceInfo : IWebResourceInfo
    {
        public Guid WebResourceId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The grid of a page: each page's grid derives from AppGrid.</summary>
    class PageGrid : Microsoft.Crm.Application.Controls.AppGrid
    {
        public PageGrid(NameValueCollection parameters) : base(parameters) { }
    }

    /// <summary>One signed-in user's request: the CRM objects and values the hooks are handed.</summary>
    class Request
    {
        readonly int lcid;
        readonly Guid userId = Guid.NewGuid();
        readonly CultureInfo culture, signedInWith;
        readonly ExecutionContext context;
        readonly DateTime day, posted;
        readonly string typed;
        readonly RibbonDiffService ribbonDiffs = new RibbonDiffService();
        readonly object[] crmObjects;

        public Request(HookEngine engine, int lcid, string date)
        {
            this.lcid = lcid;
            culture = new CultureInfo(lcid);
            signedInWith = Program.SignIn(userId, lcid, culture);
            context = new ExecutionContext(Program.OrganizationId, userId, lcid);
            var isDate = date != null && DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
            if (!isDate) day = Program.DefaultDay;
            // The user sees the date in the user's own format and types it so; text that is no
            // yyyy-MM-dd date is what the user typed.
            typed = date != null && !isDate ? date : Format(engine, "d");
            // A form posts the digits it shows; a day the DateTime type cannot hold so is posted as stored.
            if (!DateTime.TryParseExact(Format(engine, "yyyy'-'MM'-'dd HH':'mm':'ss"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out posted))
                posted = day;
            ribbonDiffs.RibbonDiffs[Program.RibbonDiffId] = new Microsoft.Xrm.Sdk.Entity("ribbondiff", Program.RibbonDiffId) { ["rdx"] = "<RibbonDiffXml />" };
            crmObjects = new object[] { new CrmSqlSelectCommandStrategy(context), new PageGrid(new NameValueCollection { { "filter", "#" } }), new MonthCalendar(day), new WebResourceService(), ribbonDiffs };
        }

        public CultureInfo Culture { get { return culture; } }

        string Format(HookEngine engine, string format)
        {
            return (string)engine.Call("Microsoft.Crm.Formatting.CrmFormatter.CrmFormatDateTime", null, new object[] { day, userId, format, context });
        }

        /// <summary>The CRM object whose member the rider replaces (null for a static member or one without a stand-in).</summary>
        public object This(string rider)
        {
            var crmType = rider.Substring(0, rider.LastIndexOf('.'));
            return crmObjects.FirstOrDefault(o =>
            {
                for (var type = o.GetType(); type != null; type = type.BaseType)
                    if (type.FullName == crmType) return true;
                return false;
            });
        }

        /// <summary>The argument CRM hands in for a parameter, by its type and name.</summary>
        public object Arg(MethodInfo method, ParameterInfo p, object[] before)
        {
            var type = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
            if (p.IsOut) return null;
            switch (p.Name)
            {
                case "time":
                case "dateTime": return posted;
                case "dayDate":
                case "cellDate": return day.AddDays(1); // the next day's cell of the month calendar
                case "difference": return CrmSqlSelectCommandStrategy.GetDiff((ConditionOperator)before[0], new ArrayList { 1 });
                case "webResourceId": return Program.PageScriptId;
                case "entity": return new Microsoft.Xrm.Sdk.Entity("ribbondiff", Program.RibbonDiffId) { ["rdx"] = "<RibbonDiffXml><CustomActions LCID=\"" + lcid + "\" /></RibbonDiffXml>" };
                case "webResource": return Microsoft.Crm.Application.Platform.DataSource.Published[0];
            }
            if (type == typeof(string))
                switch (p.Name)
                {
                    case "dateToParse": return typed;
                    case "formatString": return "d";
                    case "message": return "Cannot load resource LanguageName_" + lcid;
                    case "webResourceName": return Program.CommonJs;
                    case "preview": return "0";
                    case "parameterName": return "createdon";
                }
            if (type == typeof(DateTime)) return day;
            if (type == typeof(int)) return p.Name == "errorCode" ? -2147220970 : lcid;
            if (type == typeof(bool)) return false;
            if (type == typeof(Guid)) return userId;
            if (type == typeof(object[])) return new object[] { lcid };
            if (type == typeof(CultureInfo)) return culture;
            if (type == typeof(ICrmFormatterContext)) return new FormatterContext { CultureInfo = culture };
            if (type == typeof(ConditionOperator)) return method.Name.Contains("Range") ? ConditionOperator.ThisMonth : ConditionOperator.LastXMonths;
            if (type == typeof(Behavior)) return Behavior.UserLocal;
            if (type == typeof(HtmlTextWriter)) return new HtmlTextWriter(new StringWriter());
            if (type == typeof(AttributeExpression))
            {
                var createdOn = new AttributeExpression("opportunity", "createdon");
                createdOn.DateTimeGroupingInfo.GroupingType = DateTimeGroupingType.Month;
                createdOn.DateTimeGroupingInfo.UseUserTimeZone = true;
                return createdOn;
            }
            if (type.IsInstanceOfType(context)) return context;
            throw new NotSupportedException("No CRM argument for " + p.Name + " of " + method.Name);
        }

        /// <summary>What a hook left in the CRM state, where its effect is there.</summary>
        public string After(string rider)
        {
            switch (Program.Short(rider))
            {
                case "CrmCultureInfo.get_CurrentUICulture":
                    return "UI language in the user's settings " + signedInWith.Name + " -> " + UserInformation.Current.UserCulture.Name;
                case "DatabaseUtility.InitCollationMaps":
                    return "collation of " + lcid + " " + DatabaseUtility.GetCollation(lcid);
                case "RibbonDiffService.Update":
                    return "stored rdx " + ribbonDiffs.RibbonDiffs[Program.RibbonDiffId]["rdx"];
            }
            return null;
        }
    }

    public static class Program
    {
        public static readonly Guid OrganizationId = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a01");
        public static readonly Guid PageScriptId = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a02");
        public static readonly Guid RibbonDiffId = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a03");
        static readonly Guid AppCommon1033Id = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a04");
        static readonly Guid AppCommon1065Id = new Guid("6d3a2c7e-1f40-4d8a-9a55-0c2b1e9f0a05");
        public const string CommonJs = "Common/common.js";
        public static readonly DateTime DefaultDay = new DateTime(2016, 10, 26, 22, 15, 0);
        static bool seeded;

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0].Equals("gndatepart", StringComparison.OrdinalIgnoreCase))
                return GNDatePart(args.Skip(1).ToArray());

            // "2019" picks the CRM 2019 hooks (007); the CRM 2016 hooks (001) are the default.
            var crm2019 = args.Length > 0 && args[0] == "2019";
            if (crm2019) args = args.Skip(1).ToArray();
            var beldeTo = crm2019 ? typeof(DRANOZA.Alvirex.BeldeTo.CRM2019.CrmBeldeTo).Assembly : typeof(DRANOZA.Alvirex.BeldeTo.CRM2016.BeldeTo).Assembly;
            var engine = new HookEngine(beldeTo);
            Console.WriteLine("{0}: {1} [Rider] methods", beldeTo.GetName().Name, engine.Methods.Count);
            foreach (var lcid in new[] { 1065, 1033 })
                RunAs(engine, lcid, args.Length > 0 ? args[0] : null);
            return 0;
        }

        /// <summary>
        /// Signs a user in and calls every [Rider] method as CRM calls the member it names, printing
        /// and returning what each gives back. The date (yyyy-MM-dd, else a default) is the record's
        /// date; the user types it in the user's own format, and other text is handed on as typed.
        /// </summary>
        public static Dictionary<MethodInfo, string> RunAs(HookEngine engine, int lcid, string date)
        {
            var request = new Request(engine, lcid, date);
            Console.WriteLine();
            Console.WriteLine("== User {0} ({1})", lcid, request.Culture.Name);
            var results = new Dictionary<MethodInfo, string>();
            // CRM resolves the request's cultures first.
            foreach (var hook in engine.Methods.OrderBy(m => !m.Key.Contains(".CrmCultureInfo.")))
            {
                var parameters = hook.Value.GetParameters();
                var args = new object[parameters.Length];
                for (int i = 0; i < args.Length; i++)
                    args[i] = request.Arg(hook.Value, parameters[i], args);
                var shown = string.Join(", ", parameters.Select(p => Show(p, args[p.Position])));
                string result;
                try
                {
                    var returned = HookEngine.Invoke(hook.Value, request.This(hook.Key), args);
                    result = string.Join("; ", (hook.Value.ReturnType == typeof(void) ? new string[0] : new[] { Describe(returned) })
                        .Concat(parameters.Where(p => p.IsOut || p.ParameterType == typeof(HtmlTextWriter)).Select(p => p.Name + " " + Describe(args[p.Position])))
                        .Concat(new[] { request.After(hook.Key) }.Where(a => a != null)));
                }
                catch (TargetInvocationException e)
                {
                    result = "throws " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
                }
                results[hook.Value] = result == "" ? "done" : result;
                Console.WriteLine("{0}({1}) = {2}", Short(hook.Key), shown, results[hook.Value]);
            }
            return results;
        }

        /// <summary>"Type.Member" of a CRM member's full name.</summary>
        public static string Short(string member)
        {
            return member.Substring(member.LastIndexOf('.', member.LastIndexOf('.') - 1) + 1);
        }

        static string Show(ParameterInfo p, object value)
        {
            if (p.IsOut) return "out " + p.Name;
            if (value is string) return "\"" + value + "\"";
            if (value is object[]) return string.Join(", ", ((object[])value).Select(Describe));
            return value is DateTime || value is Enum || value is bool || value is int ? Describe(value) : p.Name;
        }

        static string Describe(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var culture = value as CultureInfo;
            if (culture != null) return culture.Name + ", " + culture.DateTimeFormat.Calendar.GetType().Name + ", " + culture.DateTimeFormat.ShortDatePattern;
            var resource = value as Microsoft.Crm.Application.Platform.Entity;
            if (resource != null) return Encoding.UTF8.GetString(Convert.FromBase64String(resource.InnerEntity.GetAttributeValue<string>("content")));
            var resources = value as IEnumerable<IWebResourceInfo>;
            if (resources != null) return string.Join(", ", resources.Select(r => r.Name));
            var writer = value as HtmlTextWriter;
            if (writer != null) return writer.InnerWriter.ToString();
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills the stand-in CRM state for one signed-in user and returns the UI culture the user
        /// signed in with: the other language, since changed in the user's settings.
        /// </summary>
        public static CultureInfo SignIn(Guid userId, int lcid, CultureInfo culture)
        {
            Seed();
            var signedInWith = new CultureInfo(lcid == 1065 ? 1033 : 1065);
            var userInformation = new UserInformation { IsUserAuthenticated = true, UserCulture = signedInWith };
            UserInformation.Current = userInformation;
            User.Current = new User { AppLanguageId = lcid, Culture = culture };
            ApplicationLanguage.Installed.Clear();
            ApplicationLanguage.Installed.Add(1033);
            ApplicationLanguage.Installed.Add(1065);
            ApplicationLanguage.UserLanguages[userInformation] = new Collection<int> { lcid };
            // The Persian user may write the user settings, the English user only read them.
            User.Privileges[userInformation] = new Dictionary<string, AccessRights> { { "usersettings", lcid == 1065 ? AccessRights.ReadAccess | AccessRights.WriteAccess : AccessRights.ReadAccess } };
            CultureCache.Instance().Clear();
            CultureCache.Instance().AddEntry("CurrentUICulture", signedInWith);
            UserDataCache.Instance().AddEntry(userId, new CrmUser { TimeZoneCode = lcid == 1065 ? 160 : 4, Culture = culture });
            OrganizationCache.Instance().AddEntry(OrganizationId, new CrmOrganization
            {
                YearStartWeekCode = 0,
                FiscalPeriodType = 2003,
                FiscalCalendarStart = new DateTime(2016, 3, 20),
                FiscalYearDisplayCode = 1,
                OrgCultureInfo = new CultureInfo(1033)
            });
            return signedInWith;
        }

        /// <summary>The server's strings and web resources, the same for every user.</summary>
        static void Seed()
        {
            if (seeded) return;
            seeded = true;
            AppResourceManager.Default.Strings[1033] = new Dictionary<string, string>
            {
                { "Grid_JumpBar_Alphabet", "(#:#),(A:A),(B:B),(C:C)" },
                { "Grid_JumpBar_Number_Indicator", "#" },
                { "Grid_JumpBar_Number_ToolTip", "Numbers" }
            };
            AppResourceManager.Default.Strings[1065] = new Dictionary<string, string>
            {
                { "Grid_JumpBar_Alphabet", "(#:#),(آ:آ),(ب:ب),(پ:پ)" },
                { "Grid_JumpBar_Number_Indicator", "#" },
                { "Grid_JumpBar_Number_ToolTip", "اعداد" }
            };
            DMSnapInResource.Strings["LanguageName_1033"] = "English";
            // A page script that needs the English AppCommon strings; the AppCommon resx files.
            WebResourceService.Dependencies[PageScriptId] = new List<Guid> { AppCommon1033Id };
            WebResourceInfoCache.Instance().AddEntry(new WebResourceInfo { WebResourceId = AppCommon1033Id, Name = "AppCommon/Localization/Languages/AppCommon.1033.resx" });
            WebResourceInfoCache.Instance().AddEntry(new WebResourceInfo { WebResourceId = AppCommon1065Id, Name = "AppCommon/Localization/Languages/AppCommon.1065.resx" });
            var languages = "var languages = [new Common.Models.Language(\"English\",\"1033\",\"English - United States (1033)\"),new Common.Models.Language(\"Hebrew\",\"1037\",\"Hebrew - Israel (1037)\")];";
            Microsoft.Crm.Application.Platform.DataSource.Published.Add(new Microsoft.Xrm.Sdk.Entity("webresource", Guid.NewGuid())
            {
                ["name"] = CommonJs,
                ["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(languages))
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
