/*
 * Declares an empty Scope class with no members or behaviour.
 */
using DRANOZA.Alvirex.Extensions;

using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using DRANOZA.Alvirex.Extensions.Net20;

namespace DRANOZA.Alvirex.DI
{
    public class Scope
    {
    }
}
