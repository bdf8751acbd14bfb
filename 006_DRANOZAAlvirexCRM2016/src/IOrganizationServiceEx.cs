/*
 * Wraps a CRM SDK connection. init takes the server URL, organization and credentials and returns
 * an IOrganizationServiceEx, so setup can be chained. TryGetService and TryGetDiscoverService
 * default both refresh and throwException to true, and GetUserId returns a nullable Guid.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;

namespace DRANOZA.Alvirex.CRM2016
{
    public interface IOrganizationServiceEx
    {
        IOrganizationServiceEx init(string url, string organizationName, string userName, string password);
        IOrganizationService TryGetService(bool refresh = true, bool throwException = true);
        IDiscoveryService TryGetDiscoverService(bool refresh = true, bool throwException = true);
        IEnumerable<string> GetOrganizationNames();
        string UserName { get; }
        string Password { get; }
        string OrganizationName { get; }
        bool IsConnected();
        bool Update(Translation.XrmWebResource entity);
        void Test();
        Guid? GetUserId();     
    }
}
