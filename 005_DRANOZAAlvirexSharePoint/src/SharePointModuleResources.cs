using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint
{
    /// <summary>
    /// Texts the module's sagas and pages show.
    /// </summary>
    public class SharePointModuleResources : ContextResources<SharePointModuleResources, ISharePointModuleContext>
    {
        public string EnableParnianModuleSagaDisplayName { get { return "فعال سازی ماژول پارنیان"; } }
        public string EnableParnianModuleSagaDescription { get { return "Installs the BeldeTo assembly in the GAC and enables the SharePoint module."; } }
        public string DeployJsFilesSagaDisplayName { get { return "نصب فایل های جاوا اسکریپت"; } }
        public string DeployJsFilesSagaDescription { get { return "Deploys the Persian JavaScript resource files into the SharePoint hive."; } }
        public string LicenseSucessMessage { get { return "License verified."; } }
        public string LicenseFailedEMessage { get { return "License verification failed."; } }
    }

    /// <summary>
    /// Result of one health check: whether it passed and what it found.
    /// </summary>
    public class SharePointHealthCheckContext
    {
        public bool Ok { get; set; }
        public string Memo { get; set; }

        public SharePointHealthCheckContext Clear()
        {
            Ok = false;
            Memo = "";
            return this;
        }
    }
}
