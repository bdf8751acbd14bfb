/*
 * A context exposes a resolver and can push a new context; the generic form hides Push so it
 * returns the concrete type.
 */
using DRANOZA.Alvirex.DI;

namespace DRANOZA.Alvirex.ServiceContext
{
    public interface IContext
    {
        IDependencyResolver Resolver { get; }
        IContext Push();
    }

    public interface IContext<TI> : IContext where TI : IContext
    {
        new TI Push();
    }
}
