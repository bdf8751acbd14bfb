using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Office
{
    public static class ParnianOfficeExtensions
    {
        /// <summary>
        /// The library context (native services, library module, application services) the Office
        /// module works through.
        /// </summary>
        public static IParnianModuleContext GetParnianContext(this IParnianOfficeContext context)
            => ServiceContextBase<ParnianModuleContext, IParnianModuleContext>.Instance;

        public static IParnianOfficeContext GetOfficeContext(this IContextExtension extension)
            => ParnianOfficeContext.Instance;
    }

    /// <summary>
    /// Key handed to the native licence check; the stand-in refuses every key.
    /// </summary>
    internal static class AlvirexRuntimeConstants
    {
        public const string pk_key = "";
    }
}
