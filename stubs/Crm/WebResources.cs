// Stand-in for the Dynamics CRM server's web-resource store (Microsoft.Crm.Application.Platform,
// Microsoft.Crm.ObjectModel, the web-resource cache of Microsoft.Crm.Caching and the query and
// entity-collection types they use): an in-memory list of web-resource records.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Crm.Application.Security;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Caching;
using Microsoft.Crm.Query;

namespace Microsoft.Crm.Application.Platform
{
    /// <summary>An application-side record wrapping an SDK entity.</summary>
    public class Entity
    {
        public Entity(Microsoft.Xrm.Sdk.Entity innerEntity)
        {
            InnerEntity = innerEntity;
        }

        public Microsoft.Xrm.Sdk.Entity InnerEntity { get; private set; }
    }

    public class ApplicationEntityCollection : List<Entity>
    {
    }

    /// <summary>Web resources by name, published and unpublished (content is Base64).</summary>
    public static class DataSource
    {
        public static readonly List<Microsoft.Xrm.Sdk.Entity> Published = new List<Microsoft.Xrm.Sdk.Entity>();
        public static readonly List<Microsoft.Xrm.Sdk.Entity> Unpublished = new List<Microsoft.Xrm.Sdk.Entity>();

        public static ApplicationEntityCollection GetWebResources(string name, UserInformation userInformation)
        {
            return Find(Published, name);
        }

        public static ApplicationEntityCollection GetUnpublishedWebResources(string name, UserInformation userInformation)
        {
            return Find(Unpublished, name);
        }

        static ApplicationEntityCollection Find(List<Microsoft.Xrm.Sdk.Entity> store, string name)
        {
            var result = new ApplicationEntityCollection();
            // Each call hands out a copy, as a fresh read from the database would.
            foreach (var record in store.Where(e => string.Equals(e.GetAttributeValue<string>("name"), name, StringComparison.OrdinalIgnoreCase)))
            {
                var copy = new Microsoft.Xrm.Sdk.Entity(record.LogicalName, record.Id);
                foreach (var attribute in record.Attributes)
                    copy[attribute.Key] = attribute.Value;
                result.Add(new Entity(copy));
            }
            return result;
        }
    }
}

namespace Microsoft.Crm.Caching
{
    public interface IWebResourceInfo
    {
        Guid WebResourceId { get; }
        string Name { get; }
    }

    public class WebResourceInfoCache
    {
        static readonly WebResourceInfoCache instance = new WebResourceInfoCache();
        readonly List<IWebResourceInfo> entries = new List<IWebResourceInfo>();

        public static WebResourceInfoCache Instance()
        {
            return instance;
        }

        public void AddEntry(IWebResourceInfo info)
        {
            entries.Add(info);
        }

        public IWebResourceInfo GetWebResourceInfoByName(string name, ExecutionContext context)
        {
            return entries.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<IWebResourceInfo> GetWebResourceInfoByIds(List<Guid> ids, int componentType, ExecutionContext context)
        {
            return entries.Where(e => ids.Contains(e.WebResourceId)).ToList();
        }
    }
}

namespace Microsoft.Crm.BusinessEntities
{
    public class BusinessEntityCollection : List<Microsoft.Xrm.Sdk.Entity>
    {
        public BusinessEntityCollection(string entityName, Guid organizationId)
        {
            EntityName = entityName;
        }

        public string EntityName { get; private set; }
        public string PagingCookie { get; set; }
        public bool MoreRecords { get; set; }
    }
}

namespace Microsoft.Crm.Query
{
    public class ColumnSet : List<string>
    {
        public void AddColumns(string[] columns)
        {
            AddRange(columns);
        }
    }

    public class PageInfo
    {
        public int PageNumber { get; set; } = 1;
        public int Count { get; set; } = 5000;
        public string PagingCookie { get; set; }
    }

    public class EntityExpression
    {
        public EntityExpression(string entityName, ExecutionContext context)
        {
            EntityName = entityName;
        }

        public string EntityName { get; private set; }
        public ColumnSet ColumnSet { get; } = new ColumnSet();
        public bool SkipEnumValueLabels { get; set; }
        public PageInfo PageInfo { get; } = new PageInfo();
    }
}

namespace Microsoft.Crm.ObjectModel
{
    public class WebResourceService
    {
        /// <summary>The components each web resource depends on.</summary>
        public static readonly Dictionary<Guid, List<Guid>> Dependencies = new Dictionary<Guid, List<Guid>>();

        WebResourceInfoCache _webResourceInfoCache = WebResourceInfoCache.Instance();

        /// <summary>Pages through the published web resources, keeping the requested columns.</summary>
        public BusinessEntityCollection RetrieveMultiple(EntityExpression expression, ExecutionContext context)
        {
            var all = Microsoft.Crm.Application.Platform.DataSource.Published;
            var page = all.Skip((expression.PageInfo.PageNumber - 1) * expression.PageInfo.Count).Take(expression.PageInfo.Count);
            var result = new BusinessEntityCollection(expression.EntityName, context.OrganizationId);
            foreach (var record in page)
            {
                var copy = new Microsoft.Xrm.Sdk.Entity(record.LogicalName, record.Id);
                foreach (var column in expression.ColumnSet.Where(record.Contains))
                    copy[column] = record[column];
                result.Add(copy);
            }
            result.MoreRecords = expression.PageInfo.PageNumber * expression.PageInfo.Count < all.Count;
            result.PagingCookie = expression.PageInfo.PageNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }

        List<Guid> GetRequiredComponentsForWebResource(ExecutionContext context, Guid webResourceId)
        {
            List<Guid> components;
            return Dependencies.TryGetValue(webResourceId, out components) ? components : null;
        }
    }
}
