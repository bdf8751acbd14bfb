/*
 * Holds settings for a deployment run. SplitSize defaults to 500, and web resources are filtered
 * through an optional selector.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public class DeployOptions
    {
        #region Public Properties

        public bool DoNotImportTranslation { get; set; }

        public bool DoNotProvision { get; set; }



        public Func<Translation.XrmWebResource, bool> WebResourceSelector { get; set; }

        #endregion Public Properties

        #region public Methods
        public DeployOptions()
        {
            SplitSize = 500;
        }
        public bool IsWebResourceSelected(Translation.XrmWebResource webResource)
        {
            // With no selector set, every web resource counts as selected.
            return WebResourceSelector == null || WebResourceSelector(webResource);
        }

        public int SkipRibbonCustomization { get; set; }
        public int SplitSize { get; set; }
        #endregion public Methods
    }
}
