/*
 * Holds the on/off switches for an installation run, plus a Configure callback that receives
 * InstallationOptions, all kept in a SimpleConfiguration-derived object. ResetToDefaults turns
 * every switch on, so a fresh default configuration runs the full build, deploy and post-deploy
 * sequence unless the caller clears individual flags afterwards.
 */
using System;
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.ServiceContext;
namespace DRANOZA.Alvirex.CRM2016
{
    public class GetInstallationSagaOptions : SimpleConfiguration<GetInstallationSagaOptions>
    {
        public Action<InstallationOptions> Configure;
        public bool Build { get; set; }
        public bool BuildXmlFiles { get; set; }
        public bool BuildAssemblies { get; set; }
        public bool Deploy { get; set; }
        public bool DeployFiles { get; set; }
        public bool DeployAssemblies { get; set; }

        public bool PostDeployProvision { get; set; }
        public bool PostDeployUploadTranslation { get; set; }
        public bool PostDeployWebResources { get; set; }
        public bool PostDeploySql { get; set; }

        public bool DeployWebStatics { get; set; }
        public bool PersianDate { get; set; }
        public bool CheckLicense { get; set; }
        public bool IISReset { get; set; }

        public bool PostDeploy { get; set; }
        /// <summary>
        /// The base reset runs first so that these assignments are not overwritten by it. The
        /// Configure delegate is not reset here, so a callback assigned earlier survives a reset.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            BuildXmlFiles = true;
            BuildAssemblies = true;
            DeployFiles = true;
            Build = true;
            Deploy = true;
            DeployAssemblies = true;
            DeployWebStatics = true;
            PersianDate = true;
            PostDeployProvision = true;
            PostDeploy = true;
            PostDeployWebResources = true;
            PostDeploySql = true;
            PostDeployUploadTranslation = true;
            CheckLicense = true;
            IISReset = true;
        }

    }
}
