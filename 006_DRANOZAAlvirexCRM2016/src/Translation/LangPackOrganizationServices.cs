/*
 * Extends the organization service base with the CRM calls a language-pack tool needs. These calls
 * queue language provisioning, publish all customizations and query web resources, custom control
 * resources and solutions. They also create, update and delete web resources. The query methods
 * build a QueryExpression with all columns, run RetrieveMultiple on the service from
 * TryGetService(true, true) and wrap each entity in a typed object. When a query fails, the
 * message is logged and an empty list is returned (or null for the single lookup). Update and
 * ProvisionLanguageEx let exceptions reach the caller, and PublishAllCostumization turns any
 * failure into false.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class LangPackOrganizationServices :  OrganizationServiceEx
    {
        /// <summary>
        /// Shared logger for the class; failures in the query methods end here instead of being
        /// thrown.
        /// </summary>
        protected readonly static DRANOZA.Alvirex.Library.ILogger log = DRANOZA.Alvirex.Library.ParnianModuleExtensions.GetParnianLogger(typeof(LangPackOrganizationServices));
        private IOrganizationService _organizationService;
        private IDiscoveryService _discoveryService;

        public LangPackOrganizationServices(string url, string organizationName, string userName, string password) : base(url,organizationName, userName, password)
       {
        }


        private IOrganizationService OrganizationService
        {
            get
            {
                return TryGetService(false, false);
            }
        }
        /// <summary>
        /// Wraps the provisioning request in an ExecuteAsyncRequest so the server queues it as a
        /// background job instead of running it inside this call. The result is true once a
        /// response comes back; it does not mean the language is already installed. Exceptions are
        /// rethrown to the caller.
        /// </summary>
        public bool ProvisionLanguageEx(int langId)
        {
            bool result = false;
            try
            {

                var p = new ProvisionLanguageRequest();
                p.Language = langId;
                var x = new Microsoft.Xrm.Sdk.Messages.ExecuteAsyncRequest();
                x.Request = p;
                result = Execute(x) != null;
            }
            catch (Exception)
            {

                throw;
            }

            return result;
        }
        /// <summary>
        /// Deletes the record by the logical name and id of the wrapped entity.
        /// </summary>
        public void Delete(XrmWebResource r)
        {
            TryGetService(true, true).Delete(r.CrmEntity.LogicalName, r.CrmEntity.Id);
        }
        /// <summary>
        /// Returns the first custom control resource whose webresourceid equals the given id. It
        /// returns null when none matches or when the query fails; a failure is only logged.
        /// </summary>
        public XrmCustomControlResource RetreiveCustomControlResuorceByWebResourceId(Guid webresourceId)
        {
            XrmCustomControlResource CRM_CUSTOM_CONTROL_RESOURCE = null;
            try
            {

                var service = TryGetService(true, true);
                var queryExpression = new QueryExpression();
                queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
                queryExpression.EntityName = "customcontrolresource";
                queryExpression.Criteria = new FilterExpression();
                queryExpression.Criteria.AddCondition("webresourceid", ConditionOperator.Equal, webresourceId);
                var entities = service.RetrieveMultiple(queryExpression);
                CRM_CUSTOM_CONTROL_RESOURCE = (from x in entities.Entities select new XrmCustomControlResource(x.Attributes)).ToList().FirstOrDefault();

            }
            catch (Exception ex)
            {

                log.Error("", "An error occured while trying to 'Retrive Web Resources'. Error:{0}", ex.Message);

            }

            return CRM_CUSTOM_CONTROL_RESOURCE;
        }

        /// <summary>
        /// Matches names that contain the text anywhere, so "fa" matches any resource name
        /// containing "fa". Returns an empty list on failure.
        /// </summary>
        public List<XrmCustomControlResource> RetreiveCustomControlResorces(string name)
        {
            List<XrmCustomControlResource> CRM_CUSTOM_CONTROL_RESOURCES = new List<XrmCustomControlResource>();
            try
            {

                var service = TryGetService(true, true);
                var queryExpression = new QueryExpression();
                queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
                queryExpression.EntityName = "customcontrolresource";
                queryExpression.Criteria = new FilterExpression();
                queryExpression.Criteria.AddCondition("name", ConditionOperator.Like, string.Format("%{0}%", name));
                var entities = service.RetrieveMultiple(queryExpression);
                CRM_CUSTOM_CONTROL_RESOURCES = (from x in entities.Entities select new XrmCustomControlResource(x.Attributes)).ToList();

            }
            catch (Exception ex)
            {

                log.Error("", "An error occured while trying to 'Retrive Web Resources'. Error:{0}", ex.Message);

            }

            return CRM_CUSTOM_CONTROL_RESOURCES;

        }
   

        /// <summary>
        /// Applies no criteria, and no paging info is set, so only the first page of records the
        /// server returns comes back.
        /// </summary>
        public List<XrmCustomControlResource> RetreiveCustomControlResorces()
        {
            List<XrmCustomControlResource> CRM_CUSTOM_CONTROL_RESOURCES = new List<XrmCustomControlResource>();
            try
            {

                var service = TryGetService(true, true);
                var queryExpression = new QueryExpression();
                queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
                queryExpression.EntityName = "customcontrolresource";

                var entities = service.RetrieveMultiple(queryExpression);
                CRM_CUSTOM_CONTROL_RESOURCES = (from x in entities.Entities select new XrmCustomControlResource(x.Attributes)).ToList();

            }
            catch (Exception ex)
            {

                log.Error("", "An error occured while trying to 'Retrive Web Resources'. Error:{0}", ex.Message);

            }

            return CRM_CUSTOM_CONTROL_RESOURCES;

        }
        /// <summary>
        /// Returns the solution records from the first page of results, or an empty list when the
        /// query fails.
        /// </summary>
        public List<XrmSolution> RetreiveSolutions()
        {
            List<XrmSolution> CRM_CUSTOM_CONTROL_RESOURCES = new List<XrmSolution>();
            try
            {

                var service = TryGetService(true, true);
                var queryExpression = new QueryExpression();
                queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
                queryExpression.EntityName = "solution";

                var entities = service.RetrieveMultiple(queryExpression);
                CRM_CUSTOM_CONTROL_RESOURCES = (from x in entities.Entities select new XrmSolution(x.Attributes)).ToList();

            }
            catch (Exception ex)
            {

                log.Error("", "An error occured while trying to 'Retrive Web Resources'. Error:{0}", ex.Message);

            }

            return CRM_CUSTOM_CONTROL_RESOURCES;

        }
        /// <summary>
        /// The single condition makes the Or operator irrelevant here: a web resource matches when
        /// its name contains the given text.
        /// </summary>
        public List<XrmWebResource> RetrieveWebResources(string name)
        {
            List<XrmWebResource> webResources = new List<XrmWebResource>();
            string title = "RetrieveWebResources";
            try
            {

                var service = TryGetService(true, true);
                var queryExpression = new QueryExpression();
                queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
                queryExpression.EntityName = "webresource";
                queryExpression.Criteria = new FilterExpression(LogicalOperator.Or);
                queryExpression.Criteria.AddCondition("name", ConditionOperator.Like, string.Format("%{0}%", name));

                var entities = service.RetrieveMultiple(queryExpression);
                webResources = (from x in entities.Entities select new XrmWebResource(x)).ToList();
                log.Informantion(title, "#{0} Web Resources successfully retrived for language: '{1}' ", webResources.Count, name);
            }
            catch (Exception ex)
            {

                log.Error(title, "An error occured while trying to 'Retrive Web Resources'. Error:{0}", ex.Message);

            }
            
            return webResources;

        }
    
        public XrmWebResource RetreiveWebResource(string name,int langCode)
        {
           return null;
        }
        /// <summary>
        /// A web resource matches when either condition holds. For langCode 1065, that is a name
        /// containing "1065" or a languagecode equal to 1065.
        /// </summary>
        public List<XrmWebResource> RetrieveWebResources(int langCode)
        {
            List<XrmWebResource> webResources = new List<XrmWebResource>();
            string title = "RetrieveWebResources";
            try
            {

                var service = TryGetService(true, true);
                var queryExpression = new QueryExpression();
                queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
                queryExpression.EntityName = "webresource";
                queryExpression.Criteria = new FilterExpression(LogicalOperator.Or);
                queryExpression.Criteria.AddCondition("name", ConditionOperator.Like, string.Format("%{0}%", langCode));
                queryExpression.Criteria.AddCondition("languagecode", ConditionOperator.Equal, langCode );

                var entities = service.RetrieveMultiple(queryExpression);
                webResources = (from x in entities.Entities select new XrmWebResource(x)).ToList();
                log.Informantion(title, "#{0} Web Resources successfully retrived for language: '{1}' ", webResources.Count, langCode);
            }
            catch (Exception ex)
            {

                log.Error(title, "An error occured while trying to 'Retrive Web Resources'. Error:{0}", ex.Message);

            }
            
            return webResources;

        }
        /// <summary>
        /// Publishes all customizations and returns true when a response comes back. Any exception
        /// is swallowed and reported as false.
        /// </summary>
        public bool PublishAllCostumization()
        {
            try
            {

                var request = new PublishAllXmlRequest();
                return (Execute(request) != null);
            }
            catch
            {

            }

            return false;

        }
        /// <summary>
        /// An empty id means the record is new, so it is created and the returned id is stored on
        /// the entity; a second call then updates the same record instead of creating another. On
        /// failure the message is logged and the exception rethrown, so the method only ever
        /// returns true.
        /// </summary>
        public bool Update(XrmWebResource resource)
        {
            bool result = false;
            try
            {
                var id = resource.CrmEntity.Id;
                if(resource.CrmEntity.Id== Guid.Empty)
                    resource.CrmEntity.Id = TryGetService(true, true).Create(resource.CrmEntity);
                else TryGetService(true, true).Update(resource.CrmEntity);
                result = true;
            }
            catch (Exception ex)
            {
                log.Error("", "An error occured while trying to update WebResource. Err:{0}", ex.Message);
                throw;
            }
           return result;

        }
    /// <summary>
    /// Queries incident records with all columns and discards the result; nothing is returned.
    /// </summary>
    public void Test1()
        {

        var service = TryGetService(true, true);
             var queryExpression = new QueryExpression();
            queryExpression.ColumnSet = new ColumnSet() { AllColumns = true };
            queryExpression.EntityName = "incident";

            var entities = service.RetrieveMultiple(queryExpression);
        }
                
    }
}
