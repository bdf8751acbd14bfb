/*
 * Wraps a Dynamics CRM organization connection and its discovery service behind
 * IOrganizationServiceEx, adding helpers for translations, language packs, publishing and web
 * resource saves. init parses the server URL into an XrmUri and turns the user name into an
 * XrmCredentialHelper, and clears both cached services. TryGetService and TryGetDiscoverService
 * then build proxies lazily from that URI and those credentials. Most helpers go through
 * TryGetService(true, true) or Execute, which rebuild the organization proxy on each call.
 * Translation import and export move zipped XML packages in memory with System.IO.Compression.
 */
using DRANOZA;
using DRANOZA.Alvirex.BeldeTo.CRM2016;
using DRANOZA.Alvirex.BeldeTo.CRM2019;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.Text;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Holds one connection target at a time; calling init again retargets the same instance and
    /// drops both cached services.
    /// </summary>
    public class OrganizationServiceEx : IOrganizationServiceEx
    {
        protected static readonly ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(OrganizationServiceEx));

        /// <summary>
        /// Parsed server URI that also carries the organization name; every service URI is derived
        /// from it.
        /// </summary>
        private XrmUri _uri;
        private XrmCredentialHelper _credential;
        /// <summary>
        /// Cached organization proxy; replaced whenever TryGetService is called with refresh set,
        /// and left null after init until the first call.
        /// </summary>
        private IOrganizationService _organizationService;
        private IDiscoveryService _discoveryService;
        /// <summary>
        /// Only assigned by the utils constructor; init reads it when given a blank URL.
        /// </summary>
        ICrmModuleUtils utils;

        public string UserName { get; private set; }
        public string DomainName { get; private set; }
        public string Password { get; private set; }
        public string ServerUrl { get; private set; }
        public string OrganizationName { get; private set; }

        /// <summary>
        /// Connects to the server URL that utils supplies, with no organization name and blank
        /// credentials, so the default network credentials of the process are used.
        /// </summary>
        public OrganizationServiceEx(ICrmModuleUtils utils)
        {

            // Must be assigned before init runs, because init falls back to utils for a blank URL.
            this.utils = utils;
            init(utils.GetServerUrl(false), "", "", "");
        }

        /// <summary>
        /// Initialize new Instance of OrganizationServiceEx.
        /// </summary>
        /// <param name="url"> Service(server Organization Service OR Discovery Service) Url. Example: http://server/  </param>
        /// <param name="organizationName"> Organization Name. </param>
        /// <param name="userName"> Domain\User Name. Example: DOMAIN\user   </param>
        /// <param name="password">  User Password </param>
        public OrganizationServiceEx(string url, string organizationName, string userName, string password)
        {
            init(url, organizationName, userName, password);
        }



        /// <summary>
        /// Resets all connection state and returns this, so a call can be chained straight into
        /// another member.
        /// </summary>
        public IOrganizationServiceEx init(string url, string organizationName, string userName, string password)
        {
            OrganizationName = organizationName;
            UserName = userName;
            Password = password;

            // A null or whitespace URL is replaced by utils.GetServerUrl(false).
            url = string.IsNullOrWhiteSpace(url) ? utils.GetServerUrl(false) : url;

            // TryCreate turns a malformed URL into null instead of a UriFormatException, which the
            // next check reports with the expected format.
            _uri = XrmUri.TryCreate(url, organizationName);

            if (_uri == null)
            {
                throw new InvalidOperationException(string.Format("Invalid Url:{0}. Url should be in format 'http://your_server_name/", url));
            }
            _credential = new XrmCredentialHelper(userName, password);
            // Clearing both caches makes the next TryGetService or TryGetDiscoverService call
            // build new proxies for the new URI and credentials.
            _organizationService = null;
            _discoveryService = null;

            return this;
        }

        /// <summary>
        /// Imports the given CrmTranslation XML into the organization.
        /// </summary>
        /// <param name="translation"></param>
        /// <returns></returns>
        public bool ImportCrmTranslation(string translation)
        {
            bool ret = false;
            try
            {
                // Content-types part for the package, declaring every .xml entry as octet-stream;
                // ImportTranslationRequest expects the translation inside such a zip.
                string contentType = "<?xml version='1.0' encoding='UTF-8'?>" +
                                            "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'>" +
                                                "<Default ContentType='application/octet-stream' Extension='xml'/>" +
                                            "</Types>";




                // Builds a new proxy; a null result becomes an exception here, because
                // TryGetService logs connect errors instead of throwing them.
                var orgServices = TryGetService(true, true);
                if (orgServices == null) { throw new Exception(string.Format("Organization Service is required.")); }

                using (var output = new MemoryStream())
                {
                    // The archive must be disposed before output.ToArray is read, or the zip
                    // central directory is not yet written and the bytes form an incomplete zip.
                    // leaveOpen is false, so disposal also closes output, but MemoryStream.ToArray
                    // still works on a closed stream.
                    using (var zip = new ZipArchive(output, ZipArchiveMode.Create, false))
                    {
                        var contentTypeFile = zip.CreateEntry("[Content_Types].xml");
                        using (var sw = new StreamWriter(contentTypeFile.Open()))
                        {
                            sw.Write(contentType);
                            sw.Close();
                        }

                        var transFile = zip.CreateEntry("CrmTranslations.xml");
                        using (var sw = new StreamWriter(transFile.Open()))
                        {
                            sw.Write(translation);
                            sw.Close();
                        }
                    }

                    // Sends the whole package as a byte array; the method returns true whenever
                    // the server gives back any response, and server faults propagate to the
                    // caller.
                    ImportTranslationRequest importRequest = new ImportTranslationRequest();
                    importRequest.TranslationFile = output.ToArray();

                    var response = (ImportTranslationResponse)orgServices.Execute(importRequest);

                    ret = response != null;
                }

            }
            catch (Exception)
            {
                throw;
            }
            return ret;
        }


        /// <summary>
        /// Reads every ribbondiff record whose difftype is 3 with all columns. For each one whose
        /// rdx text, upper-cased, contains the given phrase, it replaces that phrase and the
        /// literal "1025" with the given replacements and writes the record back.
        /// </summary>
        public void Test()
        {
            QueryByAttribute q = new QueryByAttribute("ribbondiff");
            q.ColumnSet = new ColumnSet(true);
            q.Attributes.AddRange("difftype");
            q.Values.AddRange(3);

            var ent = TryGetService(true, true).RetrieveMultiple(q);

            var req = new RetrieveApplicationRibbonRequest();
            var res = TryGetService(true, true).Execute(req);

            foreach (var item in ent.Entities)
            {
                string rdx = item.GetAttributeValue<string>("rdx");
                string val = "إضافة إلى قائمة التسويق";
                if (rdx != null && rdx.ToUpper().Contains(val))
                {
                    rdx = rdx.Replace(val, "لیست بازاریابی");
                    rdx = rdx.Replace("1025", "1065");
                    item["rdx"] = rdx;
                    TryGetService(true, true).Update(item);
                }
            }
        }

        /// <summary>
        /// Retrieves a value indicating whether the the conection is esthablished successfully and returned UserId and OrganizationId.
        /// </summary>
        /// <returns>
        ///     <list type="bullet">
        ///         <item>
        ///             <description>False, if the connection is no longer esthablished.</description>
        ///         </item>
        ///         <item>
        ///             <description>True, if the connection is still esthablished.</description>
        ///         </item>
        ///     </list>
        /// </returns>
        public bool IsConnected()
        {
            // Reuses the cached proxy if there is one; GetUserId then runs WhoAmI, so this is true
            // only when the server actually answers, and any failure makes it false.
            return TryGetService(false, false) != null && GetUserId() != null;
        }

        /// <summary>
        /// Gets the <see cref="IOrganizationService"/> instance. 
        /// </summary>
        private IOrganizationService OrganizationService { get { return TryGetService(false, false); } }

        /// <summary>
        /// Rebuilds the proxy, then reads the organization id from a WhoAmI call; any exception,
        /// including a null service, yields null.
        /// </summary>
        public Guid? GetOrganizationId()
        {
            try
            {
                var service = TryGetService(true, true);
                var query = new WhoAmIRequest();
                var result = (WhoAmIResponse)service.Execute(query);

                return result.OrganizationId;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetOrganizationId, this reuses the cached proxy; any failure yields null.
        /// </summary>
        public Guid? GetUserId()
        {
            try
            {
                var service = TryGetService(false, false);
                var query = new WhoAmIRequest();
                var result = (WhoAmIResponse)service.Execute(query);

                return result.UserId;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieve and existing Discovery Service or create new Discovery service. 
        /// </summary>
        /// <param name="refresh"> <c>true</c> if new discovery service has to be created; otherwise, <c>false</c>.</param> 
        /// <param name="throwException"> <c>true</c> if an exception has to be thrown in case the discovery service is null; otherwise, <c>false</c>.</param>
        /// <returns> <see cref="IDiscoveryService" /> instance.</returns>
        public IDiscoveryService TryGetDiscoverService(bool refresh = true, bool throwException = true)
        {

            // refresh defaults to true, so a plain call always builds a new discovery proxy. Any
            // exception is swallowed, leaving the field with its previous value.
            if (_discoveryService == null || refresh)
            {
                try
                {
                    // No management configuration is built when CrmServerStandIn.IsStandIn accepts
                    // the URI. ConnectDiscovery is tried first, and a DiscoveryServiceProxy is
                    // built only when it returns null.
                    var serviceConfiguration = Stubs.CrmServer.CrmServerStandIn.IsStandIn(_uri) ? null : ServiceConfigurationFactory.CreateManagement<IDiscoveryService>(_uri.GetDiscoveryServiceUri()); // Create Discovery Service Uri.
                    _discoveryService = Stubs.CrmServer.CrmServerStandIn.ConnectDiscovery(_uri.GetDiscoveryServiceUri(), _credential.GetClientCredentials().Windows.ClientCredential)
                        ?? new DiscoveryServiceProxy(serviceConfiguration, _credential.GetClientCredentials());                  // Create Discovery Service.
                }
                catch 
                {}
            }

            return _discoveryService;
        }

        /// <summary>
        /// Retrieve and existing Organization <see cref="IOrganizationService"/> or create new Organization <see cref="IOrganizationService"/>. 
        /// </summary>
        /// <param name="refresh"> <c>true</c> if new organization service is required; otherwise, <c>false</c>.</param> 
        /// <param name="throwException"> <c>true</c> if an exception should thrown in case of organization service is null; otherwise, <c>false</c>.</param>
        /// <returns> <see cref="IOrganizationService" /> instance.</returns>
        public IOrganizationService TryGetService(bool refresh = true, bool throwException = true)
        {
            // Any exception in this block is logged and not rethrown, even with throwException
            // set, so callers must check for null or for a previously cached proxy.
            if ((_organizationService == null) || refresh)
            {
                try
                {
                    // An organization name is required only when throwException is set; otherwise
                    // a proxy is attempted against the URI without one.
                    if (!_uri.HasOrganizationName && throwException)
                    {
                        throw new InvalidOperationException(string.Format("Invalid Organization Name:'{0}'. To open an organization service we need a valid orgaanization name.", _uri.OrganizationName));
                    }

                    // ConnectOrganization is tried with the Windows network credential first. Only
                    // when it returns null is a WCF OrganizationServiceProxy created from the full
                    // ClientCredentials.
                    _organizationService = Stubs.CrmServer.CrmServerStandIn.ConnectOrganization(_uri.GetOrganizationServiceUri(), _credential.GetClientCredentials().Windows.ClientCredential)
                        ?? new OrganizationServiceProxy(_uri.GetOrganizationServiceUri(), null, _credential.GetClientCredentials(), null);    //Create Organization Service.
                    // Twelve minutes, only for real proxies, so long operations such as
                    // translation import or publish-all are not cut off at the proxy's default
                    // timeout.
                    if (_organizationService is OrganizationServiceProxy) ((OrganizationServiceProxy)_organizationService).Timeout = new TimeSpan(0, 12, 0);
                    if (_organizationService == null && throwException)
                    {
                        throw new InvalidOperationException(string.Format("Organization Service Connection Failed. Url:'{0}', UserName:'{1}\\{2}'", _uri.GetOrganizationServiceUri().ToString(), _credential.DomainName, _credential.UserName));
                    }
                }
                catch (Exception icex)
                {
                    log.ErrorFormat("An error occured while trying to connect to organization service. Error: {0}", icex.Message);
                }
            }

            return _organizationService;
        }

        /// <summary>
        /// Enumerate names of all available organizations.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"> in case of discovery service is null.</exception>
        public IEnumerable<string> GetOrganizationNames()
        {

            try
            {
                // Always builds a new discovery proxy; the null check that follows turns a failed
                // connect into an exception.
                var discovery = TryGetDiscoverService(true, true);
                if (discovery == null) { throw new InvalidOperationException(string.Format("Invalid or unavailable discovery service. To enumerate organization names we need a valid discovery service.")); }

                var request = new RetrieveOrganizationsRequest
                {
                    AccessType = EndpointAccessType.Default,
                    Release = OrganizationRelease.Current,
                };

                var response = (RetrieveOrganizationsResponse)discovery.Execute(request);

                // Returns each organization's UniqueName, or an empty list when the response has
                // no details.
                var ret = (response != null && response.Details != null) ? response.Details.Select(x => x.UniqueName).ToList() : new List<string>();
                return ret;


            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown unchanged.
                Console.WriteLine(ex);
                throw;
            }
            
        }

        /// <summary>
        /// Check if an organization is exists.
        /// </summary>
        /// <param name="name">Organization Name.</param>
        /// <returns></returns>
        public bool OrganizationExists(string name)
        {

            // Short-circuits: no cached or buildable proxy, or a null name, gives false without
            // querying discovery. Otherwise the name is matched case-insensitively, so "ORG1"
            // matches a listed "org1".
            return TryGetService(false, false) != null && name != null &&
                   GetOrganizationNames().Where(x => x != null && x.ToLowerInvariant() == name.ToLowerInvariant()).FirstOrDefault() != null;
        }


        /// <summary>
        /// Get CrmTranslation Export XML as string
        /// </summary>
        /// <returns></returns>
        public string GetTranslationExportAsString()
        {
            // Decodes the extracted CrmTranslations XML bytes as UTF-8.
            byte[] bytes = GetTranslationExportAsByteArray();
            string file = Encoding.UTF8.GetString(bytes);

            return file;
        }


        /// <summary>
        /// Get CrmTranslation Export XML as ByteArray
        /// </summary>
        /// <returns></returns>
        public byte[] GetTranslationExportAsByteArray()
        {
            // Rebuilt outside the try, so a null service shows up as a NullReferenceException at
            // Execute and is logged below.
            var service = TryGetService(true, true);

            byte[] bytes = null;

            try
            {
                var request = new ExportTranslationRequest();
                // Exports the translations of the solution with the unique name "Default".
                request.SolutionName = "Default";

                var xml = (ExportTranslationResponse)service.Execute(request);


                // The response is a zip; the stream is wrapped without being copied.
                var stream = new MemoryStream((byte[])(xml.ExportTranslationFile));
                ZipArchive zf = new ZipArchive(stream);

                // Takes the first entry, in archive order, whose name contains "crmtranslation" in
                // any case or whose uncompressed length exceeds 1,000,000 bytes. The size test can
                // therefore pick a large entry with another name if it comes first.
                var file = zf.Entries == null ? null : zf.Entries.Where(x => x.Name != null && (x.Length > 1000000 || x.Name.ToLowerInvariant().Contains("crmtranslation"))).FirstOrDefault();



                if (file != null)
                {
                    using (var fs = file.Open())
                    {
                        using (var mem = new MemoryStream())
                        {
                            fs.CopyTo(mem);
                            bytes = mem.ToArray();
                        }
                    }
                }
                else
                {
                    // No matching entry is reported as an exception, which the catch logs and
                    // rethrows.
                    throw new InvalidOperationException(string.Format("Invalid File. We failed to decompress the zip file eported as 'CrmTranslation'"));
                }
            }
            catch (Exception ex)
            {
                log.Error("", "An error occured while trying to get 'CrmTranslation' export xml file: {0}", ex.Message);
                throw;
            }

            return bytes;
        }


        /// <summary>
        /// The response is expected to hold one result value that is an int array; its first value
        /// is converted to a list. No results gives an empty list, and an array of three ints gives
        /// a three-item list.
        /// </summary>
        public List<int> RetrieveInstalledLanguagePacks()
        {
            List<int> ret = new List<int>();

            var req = new RetrieveInstalledLanguagePacksRequest();
            var res = Execute(req);
            // Values are read positionally, so the key name of the result does not matter; only
            // the first value is used.
            ret = !(res != null && res.Results != null && res.Results.Count >= 1) ? new List<int>() :
                   (res.Results.Values.ToList()[0] as int[]).ToList();

            return ret;
        }



        /// <summary>
        /// Same extraction as RetrieveInstalledLanguagePacks, applied to the provisioned-languages
        /// response.
        /// </summary>
        public List<int> RetrieveProvisionedLanguagePacks()
        {
            List<int> ret = new List<int>();

            var req = new RetrieveProvisionedLanguagesRequest();
            var res = Execute(req);
            ret = !(res != null && res.Results != null && res.Results.Count >= 1) ? new List<int>() :
                   (res.Results.Values.ToList()[0] as int[]).ToList();

            return ret;
        }

        /// <summary>
        /// Same extraction, applied to the languages available for provisioning.
        /// </summary>
        public List<int> RetrieveAvailableLanguagePacks()
        {
            List<int> ret = new List<int>();

            var req = new RetrieveAvailableLanguagesRequest();
            var res = Execute(req);
            ret = !(res != null && res.Results != null && res.Results.Count >= 1) ? new List<int>() :
                   (res.Results.Values.ToList()[0] as int[]).ToList();

            return ret;
        }

        /// <summary>
        /// Returns true when any response comes back; server faults propagate because the catch
        /// only rethrows.
        /// </summary>
        public bool ProvisionLanguage(int langId)
        {
            bool ret = false;
            try
            {
                var req = new ProvisionLanguageRequest();
                req.Language = langId;
                var res = Execute(req);

                ret = res != null;
            }
            catch (Exception)
            {
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Mirror of ProvisionLanguage, sending a DeprovisionLanguageRequest for the given id.
        /// </summary>
        public bool DeprovisionLanguage(int langId)
        {
            bool ret = false;
            try
            {
                var req = new DeprovisionLanguageRequest();
                req.Language = langId;
                var res = Execute(req);

                ret = res != null;
            }
            catch (Exception)
            {
                throw;
            }

            return ret;


        }

        /// <summary>
        /// Executes the specified request and returns a response.
        /// </summary>
        /// <param name="request">
        /// A <see cref="Microsoft.Xrm.Sdk.OrganizationRequest" /> that contains the parameters needed to execute the request.
        /// </param>
        /// <returns>
        /// A <see cref="Microsoft.Xrm.Sdk.OrganizationResponse" /> that contains the results from the request
        /// and any parameters that were set by a plug-in.
        /// </returns>
        public OrganizationResponse Execute(OrganizationRequest request)
        {

            // Rebuilds the organization proxy for every request. A failed connect therefore
            // surfaces here as a NullReferenceException, not as the logged connect error.
            return TryGetService(true, true).Execute(request);
        }

        /// <summary>
        /// Publish All Costumizations
        /// </summary>
        /// <returns></returns>
        public bool PublishAllCostumization()
        {
            // Any failure, including a connect failure, is swallowed and reported as false.
            try
            {
                var publishAllXmlRequest = new PublishAllXmlRequest();
                return Execute(publishAllXmlRequest) != null;
            }

            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Reads every incident record with all columns; the collection is not used afterwards.
        /// </summary>
        public void Test1()
        {
            var service = TryGetService(true, true);

            var query = new QueryExpression();
            query.ColumnSet = new ColumnSet(true);
            query.EntityName = "incident";

            var coll = service.RetrieveMultiple(query);
        }

        /// <summary>
        /// Saves the CRM entity wrapped by the web resource. It returns true on success and logs
        /// then rethrows on failure, so false is never returned.
        /// </summary>
        public bool Update(Translation.XrmWebResource entity)
        {
            bool ret = false;
            try
            {
                // An empty Id means the record is new. Create is called and the returned id is
                // stored on the entity, so a second call updates instead of creating a duplicate.
                if (entity.CrmEntity.Id == System.Guid.Empty) entity.CrmEntity.Id = TryGetService(true, true).Create(entity.CrmEntity); else
                    TryGetService(true, true).Update(entity.CrmEntity);

                ret = true;

            }
            catch (Exception ex)
            {
                log.Error("", "An error occured while trying to update WebResource. Err:{0}", ex.Message);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Represents a helper type for Organization Service Urls.
        /// </summary>
        public class XrmUri : Uri
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="XrmUri" /> class.
            /// </summary>
            /// <param name="path">The path.</param>
            /// <param name="organizationName">Name of the organization.</param>
            public XrmUri(string path, string organizationName)
                : base(path)
            {
                // An explicit non-blank name wins; otherwise the name is parsed from the first
                // path segment.
                OrganizationName = !string.IsNullOrWhiteSpace(organizationName) ? organizationName : GetOrganizationNameFromUri(this);
            }

            public string OrganizationName { get; private set; }
            /// <summary>
            /// An empty name, such as one parsed from a bare "//" segment, counts as missing as
            /// well as null.
            /// </summary>
            public bool HasOrganizationName { get { return !string.IsNullOrEmpty(OrganizationName); } }

            /// <summary>
            /// Get Organization(CRM Application) Name from Url(https://server/organization_name/xrmservices/....)
            /// </summary>
            public static string GetOrganizationNameFromUri(Uri uri)
            {
                return (uri == null ? null :
                                        (uri.Segments.Length < 2 ? null :
                                                (String.IsNullOrEmpty(uri.Segments[1]) ? null :
                                                        (uri.Segments[1].ToLowerInvariant().StartsWith("xrmservices") ? null :
                                                                (uri.Segments[1].ToLowerInvariant().EndsWith("/") ? uri.Segments[1].Substring(0, uri.Segments[1].Length - 1) : uri.Segments[1])))));
            }

            /// <summary>
            /// Gets the organization service URI.
            /// </summary>

            public XrmUri GetOrganizationServiceUri()
            {

                var url = (Port == 0) ? string.Format("{0}://{1}/{2}/XRMServices/2011/Organization.svc", Scheme, Host, OrganizationName) :
                                        string.Format("{0}://{1}:{2}/{3}/XRMServices/2011/Organization.svc", Scheme, Host, Port, OrganizationName);

                // No name is passed, so the constructor re-parses it from segment 1 of the new
                // path, which is the organization name inserted above.
                return new XrmUri(url, null);
            }

            /// <summary>
            /// Gets the discovery service URI.
            /// </summary>

            public XrmUri GetDiscoveryServiceUri()
            {
                // The discovery path has no organization segment.
                var url = (Port == 0) ? string.Format("{0}://{1}/XRMServices/2011/Discovery.svc", Scheme, Host) :
                                        string.Format("{0}://{1}:{2}/XRMServices/2011/Discovery.svc", Scheme, Host, Port);

                // The name is passed explicitly because parsing this path would hit "XRMServices/"
                // and yield null.
                return new XrmUri(url, OrganizationName);
            }

            /// <summary>
            /// Tries the create.
            /// </summary>
            /// <param name="path">The path.</param>
            /// <param name="organizationName">Name of the organization.</param>
            public static XrmUri TryCreate(string path, string organizationName)
            {
                // Any exception from Uri parsing becomes null, which init reports as an invalid
                // URL.
                try { return new XrmUri(path, organizationName); }
                catch { } return null;
            }
        }

        /// <summary>
        /// Represents helper type for calss client crecentilas for orgsanization services.
        /// </summary>
        internal class XrmCredentialHelper
        {
            public string UserName { get; private set; }
            public string Password { get; private set; }
            /// <summary>
            /// Only this property has a public setter.
            /// </summary>
            public string DomainName { get; set; }



            /// <summary>
            /// Initializes a new instance of the <see cref="XrmCredentialHelper"/> class.
            /// </summary>
            /// <param name="userName">Name of the user; "in domain\\user" format.</param>
            /// <param name="password">The password.</param>
            public XrmCredentialHelper(string userName, string password)
            {
                // A blank user name leaves all three properties null, and GetClientCredentials
                // then falls back to the process's default network credentials.
                if (!string.IsNullOrWhiteSpace(userName))
                {
                    var strs = userName.Split('\\');
                    if (strs.Length < 2)
                    {
                        throw new InvalidOperationException(string.Format("Inalid UserName:'{0}'. User names should be in 'domain\\user' format. ", userName));
                    }

                    UserName = strs[1];
                    DomainName = strs[0];
                    Password = password;
                }
            }

            /// <summary>
            /// Gets the client credentials.
            /// </summary>
            public ClientCredentials GetClientCredentials()
            {

                // Creates a new ClientCredentials on each call and fills only its Windows
                // credential, which the proxies above use for both custom and WCF connections.
                return new ClientCredentials
                {
                    Windows = { ClientCredential = string.IsNullOrWhiteSpace(UserName) ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(UserName, Password,DomainName) }
                };

            }
        }
    }
}
