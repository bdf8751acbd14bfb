using System;
using System.Reflection;
using System.Threading;

namespace DRANOZA.Alvirex.Asynch
{
    /// <summary>
    /// Provides a synchronization context that runs delegates through an ActionDispatcher.
    /// This class is similar to the WindowsFormsSynchronizationContext class in .NET 2.0.
    /// </summary>
    public sealed class ActionDispatcherSynchronizationContext : SynchronizationContext
    {
        static ActionDispatcherSynchronizationContext()
        {
            // Runs once before this type is first used, registering it with standard properties.
            SynchronizationContextRegister.Register(typeof(ActionDispatcherSynchronizationContext),
                SynchronizationContextProperties.Standard);
        }
        /// <summary>
        /// Constructs an instance of the ActionDispatcherSynchronizationContext class.
        /// </summary>
        /// <param name="actionDispatcher"></param>
        public ActionDispatcherSynchronizationContext(ActionDispatcher actionDispatcher)
        {
            ActionDispatcher = actionDispatcher;
        }
        /// <summary>
        /// Gets or sets the ActionDispatcher.
        ///</summary>
        internal ActionDispatcher ActionDispatcher { get; set; }
        /// <summary>
        /// Returns a copy of the current synchronization context object.
        ///</summary>
        public override SynchronizationContext CreateCopy()
        {
            // The copy shares the same dispatcher, so work posted through either one reaches a
            // single queue.
            return new ActionDispatcherSynchronizationContext(ActionDispatcher);
        }
        /// <summary>
        /// Calls the delegate on the synchronization context.
        ///</summary>
        ///<param name="d"></param>
        ///<param name="state"></param>
        public override void Post(SendOrPostCallback d, object state)
        {
            // Returns at once; the delegate runs later, wherever the dispatcher runs its queue.
            ActionDispatcher.QueueAction(() => d(state));
        }
        /// <summary>
        /// Calls the delegate on the synchronization context and waits for it to finish.
        ///</summary>
        ///<param name="d"></param>
        ///<param name="state"></param>
        public override void Send(SendOrPostCallback d, object state)
        {
            ActionDispatcherSynchronizationContext current = SynchronizationContext.Current as ActionDispatcherSynchronizationContext;
            if (current != null && current.ActionDispatcher == ActionDispatcher)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (ManualResetEvent evt = new ManualResetEvent(false))
            {
                ActionDispatcher.QueueAction(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        // Set only after d finishes, so Send waits for the work to finish, not just to
                        // be queued.
                        evt.Set();
                    }
                });
                // Blocks with no timeout; the event is disposed only after this wait ends.
                evt.WaitOne();
            }
            if (error != null)
                throw new TargetInvocationException(error);
        }
    }
}
