/*
 * Marker extension of IContextService, plus a generic variant that exposes its context as the
 * concrete type.
 */
namespace DRANOZA.Alvirex.ServiceContext
{
    public interface IContextServiceExtension_Deprecated : IContextService
    {
    }

    public interface IContextServiceExtension_Deprecated<TContext> : IContextServiceExtension_Deprecated where TContext : IServiceContext
    {
        TContext Context { get; }
    }
}
