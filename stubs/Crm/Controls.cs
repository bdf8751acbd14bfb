// Stand-in for the Dynamics CRM web controls (Microsoft.Crm.Controls, .Application.Controls) and
// setup database helper (Microsoft.Crm.Setup.Database): the fields and members the BeldeTo hooks
// reach, directly or by reflection, with in-memory state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Crm.Application.Utility;

namespace Microsoft.Crm.Controls
{
    public class MonthCalendar
    {
        DateTime _localNow;

        public MonthCalendar(DateTime localNow)
        {
            _localNow = localNow;
        }
    }

    /// <summary>The scripts, styles, resources and client variables a page renders.</summary>
    public class PageResourceManager
    {
        public Dictionary<string, CrmUri> _styles = new Dictionary<string, CrmUri>();
        public Dictionary<string, CrmUri> _scripts = new Dictionary<string, CrmUri>();
        Dictionary<string, bool> _scriptsDetails = new Dictionary<string, bool>();
        readonly List<string> _objectTags = new List<string>();

        public readonly Dictionary<string, string> Resources = new Dictionary<string, string>();
        public readonly Dictionary<string, string> ClientVars = new Dictionary<string, string>();

        public bool HasRendered { get; set; }

        public void SetResource(string resourceId, string value)
        {
            Resources[resourceId] = value;
        }

        public void SetClientVar(string varId, string varValue)
        {
            ClientVars[varId] = varValue;
        }

        public void SetClientVar(string varId, bool varValue)
        {
            ClientVars[varId] = varValue ? "true" : "false";
        }

        public void SetScriptFile(string file)
        {
            var key = file.ToLowerInvariant();
            if (!IsScriptFileLoaded(key))
            {
                _scripts.Add(key, CrmUri.Create(file, null));
                _scriptsDetails.Add(key, false);
            }
        }

        bool IsScriptFileLoaded(string scriptFilePath)
        {
            return _scripts.ContainsKey(scriptFilePath.ToLowerInvariant());
        }

        void SetShortMonthNamesResource()
        {
            SetResource("LOCID_SHORT_MONTH_NAMES", string.Join(",", CrmCultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames));
        }

        static string PrepareDatePattern(string shortDateFormat)
        {
            return shortDateFormat;
        }

        void AddObjectTag(CrmUri file)
        {
            _objectTags.Add(file.Path);
        }

        /// <summary>The stand-in holds no page strings (null).</summary>
        string GetInternalString(string resourceId)
        {
            return null;
        }
    }
}

namespace Microsoft.Crm.Application.Controls
{
    /// <summary>A grid of a page (each page's grid derives from it), with the request's parameters.</summary>
    public class AppGrid
    {
        public AppGrid(NameValueCollection parameters)
        {
            Parameters = parameters;
        }

        NameValueCollection Parameters { get; set; }
    }
}

namespace Microsoft.Crm.Setup.Database
{
    public class SupportedCollationDictionary : Dictionary<int, string>
    {
    }

    public static class DatabaseUtility
    {
        static SupportedCollationDictionary collationMap = new SupportedCollationDictionary();

        /// <summary>The collation an organisation of the language gets; null for a language the map lacks.</summary>
        public static string GetCollation(int lcid)
        {
            string collation;
            return collationMap.TryGetValue(lcid, out collation) ? collation : null;
        }
    }
}
