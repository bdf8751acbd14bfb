/*
 * Declares one shared instance per closed context type for each extension kind. Only the service
 * extension has behaviour: it forwards to the current service context.
 */
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Runtime;
using DRANOZA.Alvirex.Collections.Implementations.Net20;
using DRANOZA.Alvirex.Types.Reflection;
using DRANOZA.Alvirex.Types.Reflection.Implementatioos;
namespace DRANOZA.Alvirex.ServiceContext
{
    class ContextExtension<TContext> : IContextExtension<TContext>
         where TContext :  IServiceContext
    {

        /// <summary>
        /// A public static field set up no later than its first access, so each TContext gets its
        /// own instance.
        /// </summary>
        public static ContextExtension<TContext> Instance = new ContextExtension<TContext>();
    }

    class ContextServiceExtension<TContext> : IContextServiceExtension_Deprecated<TContext>
         where TContext :  IServiceContext
    {
        public static ContextServiceExtension<TContext> Instance = new ContextServiceExtension<TContext>();

        #region IContextServiceExtension<TContext> Members

        public TContext Context
        {
            // Looks up the context from ServiceContextBase.Current on every read, so it follows
            // whichever context is current at that moment.
            get { return ServiceContextBase.Current.GetContext<TContext>(); }
        }

        #endregion
    }

    class ContextApplicationServiceExtension<TContext> : IContextApplicationServiceExtension<TContext>
         where TContext :  IServiceContext
    {
        public static ContextApplicationServiceExtension<TContext> Instance = new ContextApplicationServiceExtension<TContext>();
    }


}
