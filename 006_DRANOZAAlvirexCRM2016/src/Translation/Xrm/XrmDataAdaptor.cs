/*
 * Moves translation rows between a DataTable of LocalizedLableRow and the gn_translationentry
 * records of a Dynamics CRM organization service. Fill pages through the records 1000 at a time
 * and adds each one to the table, reporting progress against a FetchXML count of all records.
 * Update walks the table's selected changes and sends updates or creates through Map, which turns
 * a row into an Entity. Each failure is handed back to the table's ReportError, which decides
 * whether processing continues or stops with an exception.
 */
using DRANOZA.Alvirex.CRM2016.Translation;
using DRANOZA.Alvirex.CRM2016.Translation.Data;
using DRANOZA.Alvirex.Library;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation.Xrm
{
    public class XrmTest
    {
        public static void Test()
        {
        }
    }
    class XrmDataAdaptor : Data.IDataAdaptor<Data.LocalizedLableRow>
    {
        public IOrganizationService Service { get; set; }
        protected readonly Library.ILogger log = typeof(XrmDataAdaptor).GetParnianLogger();

        public XrmDataAdaptor(IOrganizationService service)
        {
            this.Service = service;
        }
        /// <summary>
        /// Every mapped field is written even when its value is null, so an update also clears
        /// attributes the row leaves empty. Both gn_name and gn_entityname receive the row's
        /// EntityName.
        /// </summary>
        public Entity Map(Data.LocalizedLableRow model)
        {
            Entity entity = new Entity();
            entity.LogicalName = EntityLogicalName;
            entity.Id = model.CrmId;
            entity.Attributes[FLD_NAME] = model.EntityName;
            entity.Attributes[FLD_ENTITYNAME] = model.EntityName;
            entity.Attributes[FLD_ObjectID] = model.ObjectId;
            entity.Attributes[FLD_OBJECT_COLUMN_NAME] = model.ObjectColumnName;
            entity.Attributes[FLD_EN_1033] = model.En;
            entity.Attributes[FLD_FA_1065] = model.Fa;
            entity.Attributes[FLD_AR_1025] = model.Ar;
            entity.Attributes[FLD_IsTranslated] = model.IsTranslated;
            // gn_lastversion stores the Persian text of the row's Original snapshot, or null when
            // the row has none.
            entity.Attributes[FLD_LatestVersion] = model.Original == null ? null : model.Original.Fa;
            return entity;
        }

        public const string FLD_NAME = "gn_name";
        public const string FLD_ENTITYNAME = "gn_entityname";

        public const string FLD_ObjectID = "gn_objectid";
        public const string FLD_OBJECT_COLUMN_NAME = "gn_objectcolumnname";

        public const string FLD_EN_1033 = "gn_en_1033";
        public const string FLD_FA_1065 = "gn_fa_1065";
        public const string FLD_AR_1025 = "gn_ar_1025";
        public const string FLD_IsTranslated = "gn_istranslated";

        public const string FLD_LatestVersion = "gn_lastversion";
        public const string FLD_ProductName = "gn_productname";
        public const string FLD_ModifiedOn = "modifiedon";
        public const string EntityLogicalName = "gn_translationentry";
        /// <summary>
        /// Uses an aggregate FetchXML count over createdon. The service returns a single record
        /// whose first attribute is the aliased count, and this method unwraps that value.
        /// </summary>
        public int FetchXmlCount()
        {
            string fetchXml = $"<fetch mapping='logical' distinct='false' aggregate='true'>" +
                    $" <entity name='{EntityLogicalName}'><attribute name='createdon' aggregate='count' alias='entityCount' /></entity></fetch>";
            FetchExpression query = new FetchExpression(fetchXml);
            EntityCollection results = Service.RetrieveMultiple(query);
            return (int)(results.Entities[0].Attributes.ToList()[0].Value as AliasedValue).Value;
        }

        /// <summary>
        /// Row failures, including the unsupported delete, are caught per row, so one bad row does
        /// not skip the progress report for the others unless ReportError refuses it.
        /// </summary>
        public void Update(DataTable<LocalizedLableRow> table)
        {
            var changes = table.SelectedChanges;
            int total = changes.Count, n = 0;
            foreach (var row in changes)
            {
                try
                {
                    switch (row.Status)
                    {
                        case RowStatus.Modified:
                            Service.Update(Map(row));
                            break;
                        case RowStatus.Added:
                            Entity ent = Map(row);
                            // New records get a client-generated id, so the id carried by the
                            // added row is not used for the create.
                            ent.Id = Guid.NewGuid();
                            Service.Create(ent);
                            break;
                        case RowStatus.Deleted:
                            throw new NotSupportedException("Deleting translation entries is not supported.");
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // When the table declines to absorb the error, the error is logged and
                    // rethrown with the row text, ending the loop.
                    if (!table.ReportError(row, e))
                    {
                        log.Error(nameof(Update), "An error occured while trying to update this 'DataRow': '{0}', Err:{1}", row, e);
                        throw new Exception($"An error occured while trying to update this 'DataRow': '{row}', Err:{e}");
                    }
                }
                n++;
                // total is non-zero inside the loop because the loop only runs over existing
                // changes. With 3 changes the reported percentages are 33, 66 and 100.
                table.ReportProgress((n * 100) / total, row);
            }
        }

        public void Fill(DataTable<LocalizedLableRow> table)
        {
            // Records are fetched 1000 per page, starting from page 1 with no paging cookie.
            int take = 1000, pg = 1;
            QueryExpression query = new QueryExpression();
            query.ColumnSet = new ColumnSet(FLD_AR_1025, FLD_EN_1033, FLD_FA_1065, FLD_OBJECT_COLUMN_NAME, FLD_ObjectID, FLD_ENTITYNAME, FLD_ProductName, FLD_ModifiedOn);
            query.EntityName = EntityLogicalName;
            // The not-translated filter limits the query to records whose gn_istranslated is
            // false.
            if (table.Filter != null && table.Filter.OnlyNotTranslated)
                query.Criteria.AddCondition(EntityLogicalName, FLD_IsTranslated, Microsoft.Xrm.Sdk.Query.ConditionOperator.Equal, false);
            query.PageInfo = new PagingInfo();
            query.PageInfo.Count = take;
            query.PageInfo.PageNumber = pg;
            query.PageInfo.PagingCookie = null;
            var s = Service;
            // The count is taken over all translation records without the filter, so a filtered
            // load can end below 100 percent. A zero count is replaced by 1 to avoid dividing by
            // zero.
            var count = this.FetchXmlCount();
            int n = 0;
            Func<Entity, string, object> get = (e, f) => e.Attributes.ContainsKey(f) ? e.Attributes[f] : null;//<-- Attributes without a value are left out by the service
            while (true)
            {
                EntityCollection set = s.RetrieveMultiple(query);
                if (set.Entities != null)
                    foreach (Entity entity in set.Entities)
                    {
                        LocalizedLableRow row = new LocalizedLableRow();
                        row.CrmId = entity.Id;
                        row.EntityName = (string)get(entity, FLD_ENTITYNAME);
                        row.ObjectColumnName = (string)get(entity, FLD_OBJECT_COLUMN_NAME);
                        row.ObjectId = (string)get(entity, FLD_ObjectID);
                        row.En = (string)get(entity, FLD_EN_1033);
                        row.Fa = (string)get(entity, FLD_FA_1065);
                        row.Ar = (string)get(entity, FLD_AR_1025);
                        row.ModifiedOn = (DateTime)entity[FLD_ModifiedOn];
                        table.InternalAdd(row);
                        ++n;
                        table.ReportProgress((n * 100) / (count == 0 ? 1 : count), row);
                    }//add them to the table
                // The next page is requested with the cookie from the previous result, and the
                // loop ends when the service reports no more records.
                if (set.MoreRecords)
                {
                    query.PageInfo.PageNumber++;
                    query.PageInfo.PagingCookie = set.PagingCookie;
                }
                else
                    break;
            }
        }
    }
}
