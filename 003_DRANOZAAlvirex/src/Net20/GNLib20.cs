/*
 * Declares GNLib20 as a GNLibInstance closed over itself and IGNLibInstance.
 */
namespace DRANOZA.Alvirex.Net20
{
    public class GNLib20 : GNLibInstance<GNLib20, IGNLibInstance>
    {

    }
}
