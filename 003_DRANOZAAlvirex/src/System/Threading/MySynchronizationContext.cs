/*
 * A synchronization context whose Post and Send return without calling the callback, and whose
 * CreateCopy returns a new instance of the same kind.
 */
namespace System.Threading
{
    public sealed class MySynchronizationContext : SynchronizationContext
    {
        public MySynchronizationContext()
        {
        }

        public override SynchronizationContext CreateCopy()
        {
            return new MySynchronizationContext();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
        }

        public override void Send(SendOrPostCallback d, object state)
        {
        }
    }
}
