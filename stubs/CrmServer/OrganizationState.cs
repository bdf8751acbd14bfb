// Stand-in for one CRM organization's database: records by entity, provisioned languages and the
// localized labels ImportTranslation stores and ExportTranslation writes back.
using Microsoft.Xrm.Sdk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Stubs.CrmServer
{
    public class OrganizationState
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public SortedSet<int> Provisioned { get; } = new SortedSet<int> { 1033 };
        public Dictionary<string, Dictionary<Guid, Entity>> Entities { get; } = new Dictionary<string, Dictionary<Guid, Entity>>();
        /// <summary>Localized labels by "entity|object id|column", each with its text per language.</summary>
        public SortedDictionary<string, Dictionary<int, string>> Labels { get; } = new SortedDictionary<string, Dictionary<int, string>>(StringComparer.Ordinal);
        public int PublishCount { get; set; }
        /// <summary>ImportTranslation requests received since the state was loaded.</summary>
        public int ImportCount { get; set; }

        public Dictionary<Guid, Entity> Table(string logicalName)
        {
            Dictionary<Guid, Entity> t;
            if (!Entities.TryGetValue(logicalName, out t)) Entities[logicalName] = t = new Dictionary<Guid, Entity>();
            return t;
        }

        public XElement ToXml()
        {
            return new XElement("Organization", new XAttribute("Name", Name), new XAttribute("Id", Id),
                new XAttribute("Provisioned", string.Join(",", Provisioned)), new XAttribute("Published", PublishCount),
                Entities.Values.SelectMany(t => t.Values).Select(e => new XElement("Entity", new XAttribute("Name", e.LogicalName), new XAttribute("Id", e.Id),
                    e.Attributes.Where(a => a.Value != null).Select(a => AttributeToXml(a.Key, a.Value)))),
                Labels.Select(l => new XElement("Label", new XAttribute("Key", l.Key),
                    l.Value.Select(t => new XElement("Text", new XAttribute("Lcid", t.Key), t.Value)))));
        }

        public static OrganizationState FromXml(XElement o)
        {
            var org = new OrganizationState { Name = (string)o.Attribute("Name"), Id = (Guid?)o.Attribute("Id") ?? Guid.NewGuid(), PublishCount = (int?)o.Attribute("Published") ?? 0 };
            foreach (var p in ((string)o.Attribute("Provisioned") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                org.Provisioned.Add(int.Parse(p));
            foreach (var e in o.Elements("Entity"))
            {
                var entity = new Entity((string)e.Attribute("Name"), (Guid?)e.Attribute("Id") ?? Guid.NewGuid());
                foreach (var a in e.Elements("Attribute"))
                    entity[(string)a.Attribute("Name")] = AttributeFromXml(a);
                org.Table(entity.LogicalName)[entity.Id] = entity;
            }
            foreach (var l in o.Elements("Label"))
                org.Labels[(string)l.Attribute("Key")] = l.Elements("Text").ToDictionary(t => (int)t.Attribute("Lcid"), t => t.Value);
            return org;
        }

        static XElement AttributeToXml(string name, object value)
        {
            string type = value.GetType().Name, text;
            if (value is OptionSetValue) text = ((OptionSetValue)value).Value.ToString(CultureInfo.InvariantCulture);
            else if (value is EntityReference) text = ((EntityReference)value).LogicalName + ":" + ((EntityReference)value).Id;
            else if (value is Money) text = ((Money)value).Value.ToString(CultureInfo.InvariantCulture);
            else if (value is DateTime) text = ((DateTime)value).ToString("o");
            else text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return new XElement("Attribute", new XAttribute("Name", name), new XAttribute("Type", type), text);
        }

        static object AttributeFromXml(XElement a)
        {
            var v = a.Value;
            switch ((string)a.Attribute("Type") ?? "String")
            {
                case "Int32": return int.Parse(v, CultureInfo.InvariantCulture);
                case "Boolean": return bool.Parse(v);
                case "Guid": return Guid.Parse(v);
                case "Decimal": return decimal.Parse(v, CultureInfo.InvariantCulture);
                case "Double": return double.Parse(v, CultureInfo.InvariantCulture);
                case "DateTime": return DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "OptionSetValue": return new OptionSetValue(int.Parse(v, CultureInfo.InvariantCulture));
                case "Money": return new Money(decimal.Parse(v, CultureInfo.InvariantCulture));
                case "EntityReference": var i = v.LastIndexOf(':'); return new EntityReference(v.Substring(0, i), Guid.Parse(v.Substring(i + 1)));
                default: return v;
            }
        }
    }
}
