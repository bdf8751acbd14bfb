/*
 * Empty subclass exposing ParnianResources.Constants under this library's namespace.
 */
namespace DRANOZA.Alvirex.Library
{
    public class Constants : ParnianResources.Constants
    {
    }
}
