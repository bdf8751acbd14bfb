/*
 * Contract for putting one character at an index, returning the string.
 */
namespace DRANOZA.Alvirex.Misc
{
    public interface IStringHelper
    {
        string Replace(int index, char value);
    }
}
