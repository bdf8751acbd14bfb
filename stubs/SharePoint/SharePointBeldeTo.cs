// Stand-in for the SharePoint-side BeldeTo assembly (DRANOZA.Parnian.SharePoint.BeldeTo.dll), which is
// loaded by SharePoint and turns on the Persian calendar there. Here it only carries the assembly
// identity the module installs in the GAC.
using System;

namespace DRANOZA.Parnian.SharePoint.BeldeTo
{
    public class SharePointBeldeTo
    {
    }
}
