/*
 * Per-context data: an object collection and a settable current user.
 */
using DRANOZA.Alvirex.Collections;

namespace DRANOZA.Alvirex.ServiceContext
{
    public interface IContextData
    {
        IObjectCollection Objects { get; }
        IContextUser User { get; set; }
    }
}
