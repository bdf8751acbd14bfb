// Stand-in for the SharePoint-side BeldeTo assembly (DRANOZA.Parnian.SharePoint.BeldeTo.dll), which is
// loaded by SharePoint and turns on the Persian calendar there. Here it only carries the assembly
// identity the module installs in the GAC and whether SharePoint has loaded it.
using System;

namespace DRANOZA.Parnian.SharePoint.BeldeTo
{
    public class SharePointBeldeTo
    {
        /// <summary>True once the host (SharePoint) has called Attach in this process.</summary>
        public static bool IsAttached { get; private set; }

        public static void Attach() { IsAttached = true; }
    }
}
