/*
 * A service is bound to a context through Initialize; the generic form re-declares Context with
 * the concrete type.
 */
namespace DRANOZA.Alvirex.ServiceContext
{
    public interface IService : IContextService
    {
        IServiceContext Context { get; }

        void Initialize(IServiceContext context);
    }

    public interface IService<T> : IService where T : IServiceContext
    {
        new T Context { get; }
    }
}
