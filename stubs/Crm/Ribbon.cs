// Stand-in for the Dynamics CRM server's ribbon and label internals (Microsoft.Crm.Application.Ribbon,
// .Application.SharedObjects.Ribbon, the label types of Microsoft.Crm.Metadata and .Caching, and the
// ribbon diff service of Microsoft.Crm.ObjectModel): the types 007's RibbonXml.cs names and the
// members it calls, working on in-memory state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Caching;

namespace Microsoft.Crm.ObjectModel
{
    /// <summary>The organisation's ribbon customisations (ribbondiff records) by id.</summary>
    public class RibbonDiffService
    {
        public readonly Dictionary<Guid, Microsoft.Xrm.Sdk.Entity> RibbonDiffs = new Dictionary<Guid, Microsoft.Xrm.Sdk.Entity>();

        /// <summary>Writes the entity's attributes into the stored record; an unknown record is refused.</summary>
        void UpdateInternal(Microsoft.Xrm.Sdk.Entity entity, object controlMapping, ExecutionContext context, out Guid ribbonDiffMoniker, string originalRDX)
        {
            Microsoft.Xrm.Sdk.Entity stored;
            if (!RibbonDiffs.TryGetValue(entity.Id, out stored))
                throw new CrmException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ribbondiff With Id = {0} Does Not Exist", entity.Id), -2147220969);
            foreach (var attribute in entity.Attributes)
                stored[attribute.Key] = attribute.Value;
            ribbonDiffMoniker = stored.Id;
        }
    }
}

namespace Microsoft.Crm.Metadata
{
    public class LabelDescription
    {
        public string Label { get; set; }
    }

    public class Label
    {
        public LabelDescription LabelDescription { get; set; }
    }

    /// <summary>A label's place: the object and its column.</summary>
    public struct LabelDictionaryKey
    {
        readonly Guid objectId;
        readonly string columnName;

        public LabelDictionaryKey(Guid objectId, string columnName)
        {
            this.objectId = objectId;
            this.columnName = columnName;
        }
    }

    public class LabelDictionary : ConcurrentDictionary<LabelDictionaryKey, Label>
    {
    }

    public static class OrganizationBaseLanguage
    {
        /// <summary>The language of the organisation's culture.</summary>
        public static int GetOrganizationBaseLanguage(IOrganizationContext context)
        {
            return OrganizationCache.Instance().LookupEntry(context.OrganizationId, context).OrgCultureInfo.LCID;
        }
    }
}

namespace Microsoft.Crm.Caching
{
    public class LabelCache
    {
    }

    public class OrganizationLanguagePackVersionCacheData
    {
        public int LanguagePackVersion { get; set; }
        public bool IsCacheSharingEnabled { get; set; }
    }

    public class SystemLabelDictionaryCacheKey
    {
    }

    /// <summary>A server cache of entries by key.</summary>
    public class BasicCrmCache<TKey, TValue> where TValue : class
    {
        readonly ConcurrentDictionary<TKey, TValue> entries = new ConcurrentDictionary<TKey, TValue>();

        public void AddEntry(TKey key, TValue value)
        {
            entries[key] = value;
        }

        public TValue LookupEntry(TKey key, IOrganizationContext context)
        {
            TValue value;
            return entries.TryGetValue(key, out value) ? value : null;
        }
    }
}

namespace Microsoft.Crm.Application.SharedObjects.Ribbon
{
    public class RibbonCommandDefinition
    {
        public string Id { get; set; }
    }

    public class RuleDefinition
    {
        public string Id { get; set; }
    }

    /// <summary>What the client gets to draw a command bar.</summary>
    public class CommandBarDescription
    {
        public string CommandDefinitions { get; set; }
        public string RuleDefinitions { get; set; }
        public string CommandBarLayout { get; set; }
    }
}

namespace Microsoft.Crm.Application.Ribbon
{
    using Microsoft.Crm.Application.SharedObjects.Ribbon;

    public class RibbonPageContext
    {
    }

    public interface IMenuBuilderFactory
    {
    }

    public static class RibbonXml
    {
        /// <summary>A JSON object of the groups, each an object of its definitions by id.</summary>
        public static string BuildCommandJson<T>(Dictionary<string, Dictionary<string, T>> definitions, Func<T, string> toJson)
        {
            return "{" + string.Join(",", definitions.Select(g => Quote(g.Key) + ":{" + string.Join(",", g.Value.Select(d => Quote(d.Key) + ":" + toJson(d.Value))) + "}")) + "}";
        }

        internal static string Quote(string value)
        {
            return "\"" + HttpUtility.JavaScriptStringEncode(value) + "\"";
        }
    }

    public static class RibbonJavaScriptSerialization
    {
        public static string GetCommandJson(RibbonCommandDefinition command)
        {
            return "{\"Id\":" + RibbonXml.Quote(command.Id) + "}";
        }

        public static string GetRuleJson(RuleDefinition rule)
        {
            return "{\"Id\":" + RibbonXml.Quote(rule.Id) + "}";
        }
    }
}
