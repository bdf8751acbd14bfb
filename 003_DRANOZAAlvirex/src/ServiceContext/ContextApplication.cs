/*
 * Gives a static entry point that hands out the registered IContextApplication for a context type.
 */
using DRANOZA.Alvirex.DI;
using DRANOZA.Alvirex.DI.Implementations.Net20;
using DRANOZA.Alvirex.Serialization;
using DRANOZA.Alvirex.Types;
using DRANOZA.Alvirex.Helper;
using DRANOZA.Alvirex.Net20;
namespace DRANOZA.Alvirex.ServiceContext
{
#pragma warning disable 0693
    public class ContextApplication<TContext>:IContextApplication<TContext>
        where TContext: IServiceContext
    {
        protected static IDependencyResolver _Resolver
        {
            get
            {
                return GNLibDefaultManager.Resolver;
            }
        }


        /// <summary>
        /// Resolves from GNLibDefaultManager.Resolver on every call with no caching, so the answer
        /// follows whatever the resolver currently maps.
        /// </summary>
        public static IContextApplication<TContext> GetInstance()
        {
            return _Resolver.Resolve<IContextApplication<TContext>>();
        }
    }
#pragma warning restore 0693
}
