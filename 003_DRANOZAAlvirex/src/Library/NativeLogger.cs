/*
 * Declares an internal class in the library namespace with no members.
 */
namespace DRANOZA.Alvirex.Library
{
    class NativeLogger
    {
    }
}
