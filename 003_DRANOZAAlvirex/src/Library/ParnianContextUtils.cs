/*
 * Declares the module's utility class by deriving from a generic context utility base,
 * parameterized with itself and the module context. It adds no members of its own.
 */
using DRANOZA.Alvirex.ServiceContext;
using Microsoft.Win32;
using DRANOZA.Alvirex.Services.Platform;
using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.Library.Extensions;
using DRANOZA.Alvirex.Logging;

namespace DRANOZA.Alvirex.Library
{
    public class ParnianContextUtils : ContextUtility<ParnianContextUtils, IParnianModuleContext>, IParnianUtils
    {


    }
}
