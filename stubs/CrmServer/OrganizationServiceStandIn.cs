// Stand-in for a CRM organization service (IOrganizationService): record operations over the
// organization's in-memory tables and the requests the CRM module executes, answered from that state.
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Stubs.CrmServer
{
    public class OrganizationServiceStandIn : IOrganizationService
    {
        static readonly XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
        readonly CrmServerStandIn server;
        readonly string organizationName, userName;

        public OrganizationServiceStandIn(CrmServerStandIn server, string organizationName, string userName)
        {
            this.server = server;
            this.organizationName = organizationName;
            this.userName = userName;
        }

        static FaultException<OrganizationServiceFault> Fault(string message, params object[] args)
        {
            var text = string.Format(message, args);
            return new FaultException<OrganizationServiceFault>(new OrganizationServiceFault { Message = text }, new FaultReason(text));
        }

        OrganizationState Org
        {
            get
            {
                OrganizationState org;
                if (!server.Organizations.TryGetValue(organizationName ?? "", out org))
                    throw Fault("The organization '{0}' does not exist.", organizationName);
                return org;
            }
        }

        static Entity Copy(Entity source, ColumnSet columns)
        {
            var result = new Entity(source.LogicalName, source.Id);
            foreach (var a in source.Attributes)
                if (columns == null || columns.AllColumns || columns.Columns.Contains(a.Key))
                    result[a.Key] = a.Value;
            return result;
        }

        public Guid Create(Entity entity)
        {
            var org = Org;
            var id = entity.Id == Guid.Empty ? Guid.NewGuid() : entity.Id;
            var table = org.Table(entity.LogicalName);
            if (table.ContainsKey(id)) throw Fault("A record with id {0} already exists in {1}.", id, entity.LogicalName);
            var stored = Copy(entity, null);
            stored.Id = id;
            stored[entity.LogicalName + "id"] = id;
            table[id] = stored;
            server.Save();
            return id;
        }

        public Entity Retrieve(string entityName, Guid id, ColumnSet columnSet)
        {
            Entity e;
            if (!Org.Table(entityName).TryGetValue(id, out e)) throw Fault("{0} With Id = {1} Does Not Exist", entityName, id);
            return Copy(e, columnSet);
        }

        public void Update(Entity entity)
        {
            Entity e;
            if (!Org.Table(entity.LogicalName).TryGetValue(entity.Id, out e)) throw Fault("{0} With Id = {1} Does Not Exist", entity.LogicalName, entity.Id);
            foreach (var a in entity.Attributes) e[a.Key] = a.Value;
            server.Save();
        }

        public void Delete(string entityName, Guid id)
        {
            if (!Org.Table(entityName).Remove(id)) throw Fault("{0} With Id = {1} Does Not Exist", entityName, id);
            server.Save();
        }

        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            throw Fault("Associate is not supported by this server.");
        }

        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities)
        {
            throw Fault("Disassociate is not supported by this server.");
        }

        public EntityCollection RetrieveMultiple(QueryBase query)
        {
            string entityName;
            ColumnSet columns;
            Func<Entity, bool> match;
            PagingInfo page;
            var qe = query as QueryExpression;
            var qa = query as QueryByAttribute;
            if (qe != null)
            {
                entityName = qe.EntityName; columns = qe.ColumnSet; page = qe.PageInfo;
                match = e => Matches(e, qe.Criteria);
            }
            else if (qa != null)
            {
                entityName = qa.EntityName; columns = qa.ColumnSet; page = qa.PageInfo;
                match = e => qa.Attributes.Select((name, i) => Equal(e.Contains(name) ? e[name] : null, qa.Values[i])).All(x => x);
            }
            else throw Fault("Query type {0} is not supported by this server.", query == null ? "null" : query.GetType().Name);

            var all = Org.Table(entityName).Values.Where(match).ToList();
            var result = new EntityCollection { EntityName = entityName };
            IEnumerable<Entity> rows = all;
            if (page != null && page.Count > 0)
            {
                var skip = (Math.Max(page.PageNumber, 1) - 1) * page.Count;
                rows = all.Skip(skip).Take(page.Count);
                result.MoreRecords = all.Count > skip + page.Count;
                result.PagingCookie = result.MoreRecords ? (page.PageNumber + 1).ToString() : null;
            }
            result.Entities.AddRange(rows.Select(e => Copy(e, columns)));
            result.TotalRecordCount = all.Count;
            return result;
        }

        static bool Matches(Entity e, FilterExpression filter)
        {
            if (filter == null) return true;
            var parts = filter.Conditions.Select(c => Matches(e, c)).Concat(filter.Filters.Select(f => Matches(e, f))).ToList();
            if (parts.Count == 0) return true;
            return filter.FilterOperator == LogicalOperator.Or ? parts.Any(x => x) : parts.All(x => x);
        }

        static bool Matches(Entity e, ConditionExpression c)
        {
            var value = e.Contains(c.AttributeName) ? e[c.AttributeName] : null;
            var arg = c.Values.Count > 0 ? c.Values[0] : null;
            switch (c.Operator)
            {
                case ConditionOperator.Equal: return Equal(value, arg);
                case ConditionOperator.NotEqual: return !Equal(value, arg);
                case ConditionOperator.Null: return value == null;
                case ConditionOperator.NotNull: return value != null;
                case ConditionOperator.In: return c.Values.Any(v => Equal(value, v));
                case ConditionOperator.Like:
                case ConditionOperator.NotLike:
                    var pattern = "^" + Regex.Escape(Convert.ToString(arg)).Replace("%", ".*").Replace("_", ".") + "$";
                    var like = value != null && Regex.IsMatch(Convert.ToString(value), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    return c.Operator == ConditionOperator.Like ? like : !like;
                default: throw Fault("Condition operator {0} is not supported by this server.", c.Operator);
            }
        }

        static bool Equal(object value, object arg)
        {
            if (value is OptionSetValue) value = ((OptionSetValue)value).Value;
            if (value is EntityReference) value = ((EntityReference)value).Id;
            if (value == null || arg == null) return value == null && arg == null;
            if (value is string || arg is string) return string.Equals(Convert.ToString(value), Convert.ToString(arg), StringComparison.OrdinalIgnoreCase);
            if (value is Guid || arg is Guid) return value.Equals(arg);
            try { return Convert.ToDecimal(value) == Convert.ToDecimal(arg); } catch { return value.Equals(arg); }
        }

        public OrganizationResponse Execute(OrganizationRequest request)
        {
            var org = Org;
            if (request is WhoAmIRequest) return WhoAmI(org);
            if (request is RetrieveInstalledLanguagePacksRequest)
                return Response(new RetrieveInstalledLanguagePacksResponse(), "RetrieveInstalledLanguagePacks", server.InstalledLanguages());
            if (request is RetrieveProvisionedLanguagesRequest)
                return Response(new RetrieveProvisionedLanguagesResponse(), "RetrieveProvisionedLanguages", org.Provisioned.ToArray());
            if (request is RetrieveAvailableLanguagesRequest)
                return Response(new RetrieveAvailableLanguagesResponse(), "LocaleIds", server.InstalledLanguages());
            if (request is ProvisionLanguageRequest)
            {
                var lcid = ((ProvisionLanguageRequest)request).Language;
                if (!server.InstalledLanguages().Contains(lcid)) throw Fault("The language pack for {0} is not installed on the server.", lcid);
                org.Provisioned.Add(lcid);
                server.Save();
                return new ProvisionLanguageResponse();
            }
            if (request is DeprovisionLanguageRequest)
            {
                var lcid = ((DeprovisionLanguageRequest)request).Language;
                if (lcid == 1033) throw Fault("The base language cannot be deprovisioned.");
                if (!org.Provisioned.Remove(lcid)) throw Fault("The language {0} is not provisioned.", lcid);
                server.Save();
                return new DeprovisionLanguageResponse();
            }
            if (request is PublishAllXmlRequest)
            {
                org.PublishCount++;
                server.Save();
                return new PublishAllXmlResponse();
            }
            if (request is ExportTranslationRequest)
                return Response(new ExportTranslationResponse(), "ExportTranslationFile", ExportTranslation(org, ((ExportTranslationRequest)request).SolutionName));
            if (request is ImportTranslationRequest)
            {
                ImportTranslation(org, ((ImportTranslationRequest)request).TranslationFile);
                org.ImportCount++;
                server.Save();
                return new ImportTranslationResponse();
            }
            throw Fault("The request {0} is not supported by this server.", request == null ? "null" : request.RequestName);
        }

        static OrganizationResponse Response(OrganizationResponse response, string key, object value)
        {
            response.Results[key] = value;
            return response;
        }

        OrganizationResponse WhoAmI(OrganizationState org)
        {
            var users = org.Table("systemuser");
            var user = users.Values.FirstOrDefault(x => string.Equals(x.GetAttributeValue<string>("domainname"), userName, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                // The first user to reach the organization is its administrator, with default settings.
                var id = Create(new Entity("systemuser") { ["domainname"] = userName, ["fullname"] = userName });
                Create(new Entity("usersettings", id) { ["systemuserid"] = id, ["uilanguageid"] = 1033 });
                user = users[id];
            }
            var response = new WhoAmIResponse();
            response.Results["UserId"] = user.Id;
            response.Results["BusinessUnitId"] = org.Id;
            response.Results["OrganizationId"] = org.Id;
            return response;
        }

        byte[] ExportTranslation(OrganizationState org, string solutionName)
        {
            var languages = new[] { 1033 }.Concat(org.Provisioned.Where(x => x != 1033)).ToList();
            Func<object, XElement> cell = v => new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), v));
            Func<IEnumerable<object>, XElement> row = vs => new XElement(ss + "Row", vs.Select(cell));
            Func<string, IEnumerable<XElement>, XElement> sheet = (name, rows) => new XElement(ss + "Worksheet", new XAttribute(ss + "Name", name), new XElement(ss + "Table", rows));
            var workbook = new XElement(ss + "Workbook", new XAttribute("xmlns", ss.NamespaceName), new XAttribute(XNamespace.Xmlns + "ss", ss.NamespaceName),
                sheet("Information", new[] {
                    row(new object[] { "Organization Id", org.Id }), row(new object[] { "Organization Name", org.Name }),
                    row(new object[] { "Exported On", DateTime.UtcNow.ToString("s") }), row(new object[] { "Base Language Code", 1033 }),
                    row(new object[] { "Solution Name", solutionName }) }),
                sheet("Display Strings", new[] { row(new object[] { "Entity Name", "Display String Key" }.Concat(languages.Cast<object>())) }),
                sheet("Localized Labels", new[] { row(new object[] { "Entity Name", "Object Id", "Object Column Name" }.Concat(languages.Cast<object>())) }
                    .Concat(org.Labels.Select(l => row(l.Key.Split('|').Concat(languages.Select(x => l.Value.ContainsKey(x) ? l.Value[x] : "")))))));
            var xml = new XDocument(new XDeclaration("1.0", "utf-8", null), new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""), workbook);
            using (var output = new MemoryStream())
            {
                using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    using (var w = new StreamWriter(zip.CreateEntry("[Content_Types].xml").Open()))
                        w.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"xml\" ContentType=\"application/octet-stream\" /></Types>");
                    using (var w = new StreamWriter(zip.CreateEntry("CrmTranslations.xml").Open(), new UTF8Encoding(false)))
                        xml.Save(w);
                }
                return output.ToArray();
            }
        }

        static List<string> Cells(XElement row)
        {
            var values = new List<string>();
            foreach (var c in row.Elements(ss + "Cell"))
            {
                var index = (int?)c.Attribute(ss + "Index");
                while (index.HasValue && values.Count < index.Value - 1) values.Add("");
                values.Add(c.Element(ss + "Data")?.Value ?? "");
            }
            return values;
        }

        void ImportTranslation(OrganizationState org, byte[] file)
        {
            XDocument xml;
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(file)))
                {
                    var entry = zip.Entries.FirstOrDefault(x => x.Name.Equals("CrmTranslations.xml", StringComparison.OrdinalIgnoreCase));
                    if (entry == null) throw Fault("The translation file has no CrmTranslations.xml.");
                    using (var s = entry.Open()) xml = XDocument.Load(s);
                }
            }
            catch (InvalidDataException ex) { throw Fault("The translation file is not a valid zip file: {0}", ex.Message); }
            var sheet = xml.Root.Elements(ss + "Worksheet").FirstOrDefault(x => (string)x.Attribute(ss + "Name") == "Localized Labels");
            if (sheet == null) throw Fault("The translation file has no Localized Labels sheet.");
            var rows = sheet.Descendants(ss + "Row").Select(Cells).ToList();
            if (rows.Count == 0) return;
            var header = rows[0];
            // Only languages provisioned in the organization are imported, as the server does.
            var columns = Enumerable.Range(3, Math.Max(0, header.Count - 3))
                .Select(i => { int lcid; int.TryParse(header[i], out lcid); return new { i, lcid }; })
                .Where(x => org.Provisioned.Contains(x.lcid)).ToList();
            foreach (var r in rows.Skip(1).Where(r => r.Count >= 3))
            {
                var key = r[0] + "|" + r[1] + "|" + r[2];
                Dictionary<int, string> texts;
                if (!org.Labels.TryGetValue(key, out texts)) org.Labels[key] = texts = new Dictionary<int, string>();
                foreach (var c in columns.Where(c => c.i < r.Count && r[c.i] != ""))
                    texts[c.lcid] = r[c.i];
            }
        }
    }
}
