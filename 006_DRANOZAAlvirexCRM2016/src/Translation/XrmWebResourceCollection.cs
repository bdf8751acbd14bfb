/*
 * Names a plain list of XrmWebResource items with nothing added to it.
 */
using System.Collections.Generic;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class XrmWebResourceCollection : List<XrmWebResource>
    {
        public XrmWebResourceCollection()
        {
        }
    }
}
