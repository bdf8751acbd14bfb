// Stand-in for an on-premises Dynamics CRM 2016 server: its organizations, their records, provisioned
// languages and translation labels, reached in-process in place of the WCF organization and discovery
// services. The program's OrganizationServiceEx asks it first, and it answers only for the host
// "crm-standin" (set the registry ServerUrl, or the URL the user types, to http://crm-standin/).
// State is kept in memory and saved after each change to an XML file: $CRM_STANDIN_STATE, else
// <CRM_Server_InstallDir>\CrmServerStandIn.xml (the server keeps its data beside its install folder).
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Stubs.CrmServer
{
    public class CrmServerStandIn
    {
        public const string HostName = "crm-standin";
        static readonly Dictionary<string, CrmServerStandIn> servers = new Dictionary<string, CrmServerStandIn>(StringComparer.OrdinalIgnoreCase);

        public string StatePath { get; private set; }
        public string InstallDir { get; private set; }
        public Dictionary<string, OrganizationState> Organizations { get; } = new Dictionary<string, OrganizationState>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Returns the server for this machine's state file, loading it on first use.</summary>
        public static CrmServerStandIn Current
        {
            get
            {
                string install = null;
                try
                {
                    using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"Software\Microsoft\MSCRM"))
                        install = key?.GetValue("CRM_Server_InstallDir") as string;
                }
                catch { }
                var path = Environment.GetEnvironmentVariable("CRM_STANDIN_STATE");
                if (string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(install)) path = Path.Combine(install, "CrmServerStandIn.xml");
                lock (servers)
                {
                    CrmServerStandIn server;
                    if (!servers.TryGetValue(path ?? "", out server))
                    {
                        server = new CrmServerStandIn { StatePath = path, InstallDir = install };
                        server.Load();
                        servers[path ?? ""] = server;
                    }
                    server.InstallDir = install;
                    return server;
                }
            }
        }

        public static bool IsStandIn(Uri uri)
        {
            return uri != null && string.Equals(uri.Host, HostName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The organization service at .../{org}/XRMServices/2011/Organization.svc, or null for another host.</summary>
        public static Microsoft.Xrm.Sdk.IOrganizationService ConnectOrganization(Uri organizationServiceUri, NetworkCredential credential)
        {
            if (!IsStandIn(organizationServiceUri)) return null;
            var org = organizationServiceUri.Segments.Length > 1 ? organizationServiceUri.Segments[1].TrimEnd('/') : "";
            return new OrganizationServiceStandIn(Current, org, UserOf(credential));
        }

        public static Microsoft.Xrm.Sdk.Discovery.IDiscoveryService ConnectDiscovery(Uri discoveryServiceUri, NetworkCredential credential)
        {
            return IsStandIn(discoveryServiceUri) ? new DiscoveryServiceStandIn(Current, discoveryServiceUri) : null;
        }

        static string UserOf(NetworkCredential credential)
        {
            if (credential == null || string.IsNullOrEmpty(credential.UserName))
                return Environment.UserDomainName + "\\" + Environment.UserName;
            return (string.IsNullOrEmpty(credential.Domain) ? "" : credential.Domain + "\\") + credential.UserName;
        }

        public OrganizationState AddOrganization(string name)
        {
            OrganizationState org;
            if (!Organizations.TryGetValue(name, out org))
            {
                org = new OrganizationState { Name = name, Id = Guid.NewGuid() };
                Organizations[name] = org;
                Save();
            }
            return org;
        }

        /// <summary>Languages whose pack is installed on the server: the base 1033 and each LangPacks\lcid folder holding files.</summary>
        public int[] InstalledLanguages()
        {
            var result = new SortedSet<int> { 1033 };
            var dir = InstallDir == null ? null : Path.Combine(InstallDir, "LangPacks");
            if (dir != null && Directory.Exists(dir))
                foreach (var sub in Directory.GetDirectories(dir))
                {
                    int lcid;
                    if (int.TryParse(Path.GetFileName(sub), out lcid) && Directory.EnumerateFiles(sub, "*", SearchOption.AllDirectories).Any())
                        result.Add(lcid);
                }
            return result.ToArray();
        }

        public void Load()
        {
            Organizations.Clear();
            if (StatePath == null || !File.Exists(StatePath)) return;
            foreach (var o in XDocument.Load(StatePath).Root.Elements("Organization"))
            {
                var org = OrganizationState.FromXml(o);
                Organizations[org.Name] = org;
            }
        }

        public void Save()
        {
            if (StatePath == null) return;
            new XDocument(new XElement("CrmServer", Organizations.Values.Select(x => x.ToXml()))).Save(StatePath);
        }
    }
}
