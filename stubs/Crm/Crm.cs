// Stand-in for the Dynamics CRM server assembly Microsoft.Crm (namespace Microsoft.Crm and its
// small helper namespaces): only what the BeldeTo hooks call, working on in-memory state.
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace Microsoft.Crm
{
    public interface IOrganizationContext
    {
        Guid OrganizationId { get; }
    }

    public interface IOrganizationContextEx : IOrganizationContext
    {
    }

    /// <summary>The organisation a request runs in.</summary>
    public class OrganizationContext : IOrganizationContextEx
    {
        public OrganizationContext(Guid organizationId)
        {
            OrganizationId = organizationId;
        }

        public Guid OrganizationId { get; private set; }
    }

    public class CrmException : Exception
    {
        public CrmException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public CrmException(int errorCode, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, "CRM error 0x{0:X8}", errorCode) + (args == null || args.Length == 0 ? "" : ": " + string.Join(", ", args)))
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    public class CrmArgumentOutOfRangeException : ArgumentOutOfRangeException
    {
        public CrmArgumentOutOfRangeException(string paramName, object actualValue, string message, int errorCode)
            : base(paramName, actualValue, message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    public static class Exceptions
    {
        public static void ThrowIfNull(object value, string parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
        }
    }

    public enum CalendarType
    {
        Gregorian = 0,
        YearInLocalizedCalendar = 1
    }

    public static class LocaleValues
    {
        /// <summary>Gregorian calendars count the year as such; any other calendar localises the year.</summary>
        public static CalendarType GetCalendarType(Calendar calendar)
        {
            return calendar is GregorianCalendar ? CalendarType.Gregorian : CalendarType.YearInLocalizedCalendar;
        }
    }

    /// <summary>Where the web application runs: the Outlook client, a hoster, or neither.</summary>
    public static class RegControl
    {
        public static bool ClientContext;
        public static bool HosterContext;

        public static bool IsInClientContext()
        {
            return ClientContext;
        }

        public static bool IsInHosterContext()
        {
            return HosterContext;
        }
    }

    public static class CrmEncodeDecode
    {
        public static void CrmWriteHtmlAttribute(string name, string value, HtmlTextWriter writer)
        {
            writer.WriteAttribute(name, CrmHtmlAttributeEncode(value), false);
        }

        public static void CrmHtmlEncode(string value, HtmlTextWriter writer)
        {
            writer.Write(HttpUtility.HtmlEncode(value));
        }

        public static string CrmHtmlAttributeEncode(string value)
        {
            return HttpUtility.HtmlAttributeEncode(value);
        }

        public static string CrmJavaScriptEncodeNoQuotes(string value)
        {
            var encoded = HttpUtility.JavaScriptStringEncode(value);
            return encoded;
        }
    }

    public class ApprovedSolutionHelper
    {
    }
}

namespace Microsoft.Crm.Platform
{
    public static class ConvertHelper
    {
        /// <summary>SQL datetime cannot hold dates before 1753; those go as DBNull.</summary>
        public static object ToSqlParameter(DateTime value)
        {
            if (value < new DateTime(1753, 1, 1))
                return DBNull.Value;
            return value;
        }
    }
}

namespace Microsoft.Crm.Sdk
{
    [Flags]
    public enum AccessRights
    {
        ReadAccess = 1,
        WriteAccess = 2
    }
}

namespace Microsoft.Crm.Diagnostics
{
    public static class Debug
    {
        public static void AssertEx(bool condition, string message)
        {
            System.Diagnostics.Debug.Assert(condition, message);
        }
    }
}

namespace Microsoft.Crm.Metadata
{
    /// <summary>How a date-time attribute stores its value.</summary>
    public enum Behavior
    {
        UserLocal = 1,
        DateOnly = 2,
        TimeZoneIndependent = 3
    }
}

namespace Microsoft.Crm.Formatting
{
    public interface ICrmFormatterContext
    {
        CultureInfo CultureInfo { get; }
    }
}

namespace Microsoft.Crm.Tools.Admin
{
    /// <summary>Deployment Manager strings; in-memory table.</summary>
    public static class DMSnapInResource
    {
        public static readonly System.Collections.Generic.Dictionary<string, string> Strings = new System.Collections.Generic.Dictionary<string, string>();

        public static string GetString(string name)
        {
            string value;
            return Strings.TryGetValue(name, out value) ? value : null;
        }
    }
}
