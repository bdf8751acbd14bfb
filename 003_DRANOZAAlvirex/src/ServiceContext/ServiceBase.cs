/*
 * Gives a service typed access to the ambient service context. Every context property reads
 * through GetContext, which asks ServiceContextBase.Current for a context of the requested type
 * with false as the argument. The service stores no context of its own, so each read sees whatever
 * context is current at that moment.
 */
namespace DRANOZA.Alvirex.ServiceContext
{
    public class ServiceBase<T> : IService<T> where T : class, IServiceContext
    {
        protected T _context { get { return GetContext(); } }
        protected ServiceBase() { }

        public virtual void Initialize(T context)
        {
            
        }

        T IService<T>.Context
        {
            get
            {
                return GetContext();
            }
        }

        protected T GetContext()
        {
            return ServiceContextBase.Current.GetContext<T>(false);
        }

        /// <summary>
        /// Lets a service reach a different context type through the same current holder, under the
        /// same class and IServiceContext constraints as T.
        /// </summary>
        protected TX GetContext<TX>() where TX: class, IServiceContext
        {
            return ServiceContextBase.Current.GetContext<TX>(false);
        }

        protected T SetContext(IServiceContext context,bool Throw=true)
        {
            return ServiceContextBase.Current.GetContext<T>(false);
        }

        public IServiceContext Context
        {
            get
            {
                return GetContext();
            }
        }

        public virtual void Initialize(IServiceContext context)
        {
            
        }
    }
    
}
