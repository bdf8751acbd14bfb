// Stand-in for the Dynamics CRM server's user, organisation and culture state (Microsoft.Crm.Caching,
// .BusinessEntities, .Security, .Utility, .Application.Security/.Utility/.Commands): in-memory
// caches filled by the host, read by the BeldeTo hooks.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Crm.Application.Security;

namespace Microsoft.Crm.BusinessEntities
{
    /// <summary>The caller of a request, in its organisation.</summary>
    public class ExecutionContext : OrganizationContext
    {
        public ExecutionContext(Guid organizationId, Guid caller, int callerLanguageCode)
            : base(organizationId)
        {
            Caller = caller;
            CallerLanguageCode = callerLanguageCode;
        }

        public Guid Caller { get; private set; }
        public int CallerLanguageCode { get; private set; }
    }

    public static class CrmDateTime
    {
        /// <summary>The range SQL Server's datetime can hold.</summary>
        public static readonly DateTime CrmMinValue = new DateTime(1753, 1, 1);
        public static readonly DateTime MaxValue = new DateTime(9999, 12, 30, 23, 59, 59);
    }
}

namespace Microsoft.Crm.Caching
{
    public interface IUser
    {
        int TimeZoneCode { get; }
        CultureInfo GetCulture(IOrganizationContext context);
    }

    public interface IOrganizationSettings
    {
        int YearStartWeekCode { get; }
        int FiscalPeriodType { get; }
        DateTime FiscalCalendarStart { get; }
        int FiscalYearDisplayCode { get; }
        CultureInfo OrgCultureInfo { get; }
    }

    /// <summary>The entries of one server cache by id, filled by the host.</summary>
    public class EntryCache<T> where T : class
    {
        readonly Dictionary<Guid, T> entries = new Dictionary<Guid, T>();

        public void AddEntry(Guid id, T entry)
        {
            lock (entries) entries[id] = entry;
        }

        public T LookupEntry(Guid id, IOrganizationContext context)
        {
            T entry;
            lock (entries) return entries.TryGetValue(id, out entry) ? entry : null;
        }
    }

    public class UserDataCache : EntryCache<IUser>
    {
        static readonly UserDataCache instance = new UserDataCache();
        public static UserDataCache Instance() { return instance; }
    }

    public class OrganizationCache : EntryCache<IOrganizationSettings>
    {
        static readonly OrganizationCache instance = new OrganizationCache();
        public static OrganizationCache Instance() { return instance; }
    }
}

namespace Microsoft.Crm.Security
{
    /// <summary>The signed-in CRM user's settings.</summary>
    public class User
    {
        public static User Current { get; set; }

        public int AppLanguageId { get; set; }

        /// <summary>The user's formatting culture (one instance per user, as CRM caches it).</summary>
        public CultureInfo Culture { get; set; }

        public CultureInfo GetCulture(UserInformation userInformation)
        {
            return Culture;
        }

        /// <summary>The access rights each signed-in user holds on each entity, filled by the host.</summary>
        public static readonly Dictionary<UserInformation, Dictionary<string, Microsoft.Crm.Sdk.AccessRights>> Privileges = new Dictionary<UserInformation, Dictionary<string, Microsoft.Crm.Sdk.AccessRights>>();

        /// <summary>True when the user holds every right asked for on the entity.</summary>
        public static bool HasPrivilege(string entityName, Microsoft.Crm.Sdk.AccessRights rights, UserInformation userInformation)
        {
            Dictionary<string, Microsoft.Crm.Sdk.AccessRights> held;
            Microsoft.Crm.Sdk.AccessRights onEntity;
            return userInformation != null && Privileges.TryGetValue(userInformation, out held)
                && held.TryGetValue(entityName, out onEntity) && (onEntity & rights) == rights;
        }
    }
}

namespace Microsoft.Crm.Application.Security
{
    public class UserInformation
    {
        public static UserInformation Current { get; set; }

        public bool IsUserAuthenticated { get; set; }

        public CultureInfo UserCulture { get; set; }
    }
}

namespace Microsoft.Crm.Utility
{
    /// <summary>Localised application strings by language (LCID) and name, filled by the host.</summary>
    public class AppResourceManager
    {
        public static readonly AppResourceManager Default = new AppResourceManager();

        public readonly Dictionary<int, Dictionary<string, string>> Strings = new Dictionary<int, Dictionary<string, string>>();

        /// <summary>The string given for the culture's language; null when that language has none by the name.</summary>
        public string GetCultureString(string name, CultureInfo culture, UserInformation userInformation)
        {
            Dictionary<string, string> strings;
            string value;
            return Strings.TryGetValue(culture.LCID, out strings) && strings.TryGetValue(name, out value) ? value : null;
        }
    }
}

namespace Microsoft.Crm.Application.Utility
{
    public static class ApplicationLanguage
    {
        /// <summary>Language packs installed on the server.</summary>
        public static readonly Collection<int> Installed = new Collection<int> { 1033 };
        public static readonly Dictionary<UserInformation, Collection<int>> UserLanguages = new Dictionary<UserInformation, Collection<int>>();

        public static Collection<int> GetAvailableLanguages(UserInformation userInformation)
        {
            return Installed;
        }

        public static Collection<int> GetUserLanguages(UserInformation userInformation)
        {
            Collection<int> languages;
            if (userInformation != null && UserLanguages.TryGetValue(userInformation, out languages))
                return languages;
            return new Collection<int>();
        }

        /// <summary>The first of the user's languages that is installed, else the first installed.</summary>
        public static int GetPreferredLanguage(Collection<int> userLanguages, Collection<int> availableLanguages)
        {
            foreach (var lcid in userLanguages)
                if (availableLanguages.Contains(lcid))
                    return lcid;
            return availableLanguages.Count > 0 ? availableLanguages[0] : 0;
        }
    }

    /// <summary>Per-request culture cache.</summary>
    public class CultureCache
    {
        [ThreadStatic]
        static CultureCache instance;
        readonly Dictionary<string, CultureInfo> entries = new Dictionary<string, CultureInfo>();

        public static CultureCache Instance()
        {
            return instance ?? (instance = new CultureCache());
        }

        public CultureInfo LookupEntry(string name)
        {
            CultureInfo culture;
            return entries.TryGetValue(name, out culture) ? culture : null;
        }

        public void AddEntry(string name, CultureInfo culture)
        {
            entries[name] = culture;
        }

        public void Clear()
        {
            entries.Clear();
        }
    }

    /// <summary>The request's cultures: the cached entry, else the user's.</summary>
    public static class CrmCultureInfo
    {
        public static CultureInfo CurrentCulture
        {
            get
            {
                return CultureCache.Instance().LookupEntry("CurrentCulture")
                    ?? (Microsoft.Crm.Security.User.Current == null ? null : Microsoft.Crm.Security.User.Current.GetCulture(UserInformation.Current))
                    ?? CultureInfo.CurrentCulture;
            }
        }

        public static CultureInfo CurrentUICulture
        {
            get
            {
                return CultureCache.Instance().LookupEntry("CurrentUICulture")
                    ?? (UserInformation.Current == null ? null : UserInformation.Current.UserCulture)
                    ?? CultureInfo.CurrentUICulture;
            }
        }
    }

    public class CrmUri
    {
        public string Path { get; set; }

        public static CrmUri Create(string path, UserInformation userInformation)
        {
            return new CrmUri { Path = path };
        }

        public override string ToString()
        {
            return Path;
        }
    }
}

namespace Microsoft.Crm.Application.Commands
{
    public static class ApplicationCommand
    {
        /// <summary>Stores the UI language in the user's settings.</summary>
        public static void UpdateUserSettingsUICulture(int lcid, UserInformation userInformation, bool refresh)
        {
            if (userInformation != null)
                userInformation.UserCulture = new CultureInfo(lcid);
        }
    }
}
