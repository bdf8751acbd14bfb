/*
 * Exposes a single shared application services object through a public static field that is
 * created when the type initializes.
 */
namespace DRANOZA.Alvirex.Library
{
    internal class ParnianApplicationServices : IParnianApplicationServices
    {
        public static ParnianApplicationServices Instance = new ParnianApplicationServices();

    }
}
