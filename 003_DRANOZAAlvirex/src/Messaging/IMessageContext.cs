/*
 * Typed message context; out T lets a context of a derived message type stand in for one of its
 * base type.
 */
namespace DRANOZA.Alvirex.Messaging
{
    public interface IMessageContext<out T> : IMessageContext
    {
        T GetMessage();
    }
}
