/*
 * Declares an empty internal class with no members in the DRANOZA namespace.
 */
using DRANOZA.Alvirex.ServiceHosting;
namespace DRANOZA
{
    class DefaultClassSnippet
    {
    }
}
