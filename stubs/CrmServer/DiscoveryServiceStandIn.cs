// Stand-in for a CRM discovery service (IDiscoveryService): lists the server's organizations from its state.
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using System;
using System.Linq;
using System.ServiceModel;

namespace Stubs.CrmServer
{
    public class DiscoveryServiceStandIn : IDiscoveryService
    {
        readonly CrmServerStandIn server;
        readonly Uri address;

        public DiscoveryServiceStandIn(CrmServerStandIn server, Uri address)
        {
            this.server = server;
            this.address = address;
        }

        public DiscoveryResponse Execute(DiscoveryRequest request)
        {
            if (!(request is RetrieveOrganizationsRequest))
                throw new FaultException<DiscoveryServiceFault>(new DiscoveryServiceFault { Message = "Request not supported" }, new FaultReason("Request not supported"));
            var details = new OrganizationDetailCollection();
            foreach (var org in server.Organizations.Values)
            {
                var detail = new OrganizationDetail();
                Set(detail, "UniqueName", org.Name);
                Set(detail, "FriendlyName", org.Name);
                Set(detail, "UrlName", org.Name);
                Set(detail, "OrganizationId", org.Id);
                Set(detail, "OrganizationVersion", "8.2.0.0");
                Set(detail, "State", Microsoft.Xrm.Sdk.Discovery.OrganizationState.Enabled);
                detail.Endpoints[EndpointType.OrganizationService] = new Uri(address, "/" + org.Name + "/XRMServices/2011/Organization.svc").ToString();
                details.Add(detail);
            }
            var response = new RetrieveOrganizationsResponse();
            Set(response, "Details", details);
            return response;
        }

        // OrganizationDetail's setters are internal to the SDK; the service fills them as its serializer would.
        static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property).SetValue(target, value);
        }
    }
}
