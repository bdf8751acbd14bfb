/*
 * Looks up, through the CRM deployment web service, which SQL Server instance and database hold a
 * named organization. Both overloads create a deployment service client for a URL, attach the
 * given Windows credentials, send a RetrieveRequest for the Organization entity by name, and copy
 * its SqlServerName and DatabaseName into the out parameters. The first overload builds the
 * Deployment.svc URL from a server name and an optional port, while the second takes the full URL.
 * Both return true only when both values are non-blank, and service errors reach the caller.
 */
using DRANOZA.Alvirex.Crm2011WebService;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using System;
using System.Data.SqlClient;
using System.Net;
using System.ServiceModel;
using Microsoft.Xrm.Sdk.Deployment;
using Microsoft.Xrm.Sdk.Deployment.Proxy;

namespace DRANOZA.Alvirex.CRM2016
{
    class CrmDBUtil
    {


        public static bool GetCrmDBInformation(string serverName, string port, string organiztionName, NetworkCredential credentails, out string sqlServerInstance, out string dataBaseName)
        {

            bool worked = false;

            // Both out parameters are assigned before the call so they have a defined value on
            // every path that returns.
            sqlServerInstance = null;
            dataBaseName = null;

            string url = string.IsNullOrWhiteSpace(port) ? string.Format("http://{0}/XRMDeployment/2011/Deployment.svc", serverName) :
                                                            string.Format("http://{0}:{1}/XRMDeployment/2011/Deployment.svc", serverName, port);

            try
            {

                var deploymentServiceClient =
                   ProxyClientHelper.CreateClient(new Uri(url));

                // This overload also authenticates with the credentials passed in.
                deploymentServiceClient.ClientCredentials.Windows.ClientCredential = credentails;
                var org = new RetrieveRequest();
                org.EntityType = DeploymentEntityType.Organization;
                org.InstanceTag = new EntityInstanceId();
                org.InstanceTag.Name = organiztionName;
                var orgresponse = (RetrieveResponse)deploymentServiceClient.Execute(org);


                string sqlServerNameId = ((Organization)orgresponse.Entity).SqlServerName;
                string databaseName = ((Organization)orgresponse.Entity).DatabaseName;
                dataBaseName = databaseName;
                sqlServerInstance = sqlServerNameId;

                // A response whose organization lacks either value still returns normally, but
                // with false.
                worked = !string.IsNullOrWhiteSpace(dataBaseName) && !string.IsNullOrWhiteSpace(sqlServerInstance);

            }
            catch (Exception exc)
            {
                throw;
            }


            return worked;
        }


        /// <summary>
        /// Same lookup as the overload above, except the caller passes the whole deployment service
        /// URL, which must be absolute because it goes to new Uri.
        /// </summary>
        public static bool GetCrmDBInformation(string url, string organiztionName, NetworkCredential credentails, out string sqlServerInstance, out string dataBaseName)
        {
            bool worked = false;

            sqlServerInstance = null;
            dataBaseName = null;

            try
            {

                var deploymentServiceClient =
                   ProxyClientHelper.CreateClient(new Uri(url));

                deploymentServiceClient.ClientCredentials.Windows.ClientCredential = credentails;
                var org = new RetrieveRequest();
                org.EntityType = DeploymentEntityType.Organization;
                org.InstanceTag = new EntityInstanceId();
                org.InstanceTag.Name = organiztionName;
                var orgresponse = (RetrieveResponse)deploymentServiceClient.Execute(org);


                string sqlServerNameId = ((Organization)orgresponse.Entity).SqlServerName;
                string databaseName = ((Organization)orgresponse.Entity).DatabaseName;
                dataBaseName = databaseName;
                sqlServerInstance = sqlServerNameId;

                worked = !string.IsNullOrWhiteSpace(dataBaseName) && !string.IsNullOrWhiteSpace(sqlServerInstance);

            }
            catch (Exception exc)
            {
                throw;
            }


            return worked;
        }
    }
}
