using System;
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.Logging;

namespace DRANOZA.Alvirex.Net20
{
    /// <summary>
    /// GNLib instance to be create or a singleton from
    /// </summary>
    public interface IGNLibInstance : IDisposable
    {
        /// <summary>
        /// Prepares with the configuration before the full initialization.
        /// </summary>
        bool PreInitialize(ILib20Configuration config);
        bool Initailize(ILib20Configuration config);
        ILogger GetLogger(Type type);
        ILogManager GetLogManager();
        IDependencyRegistrar Registrar { get; }
        IDependencyResolver Resolver { get; }
        ILib20Configuration Configuration { get; }
    }
}
