/*
 * Declares registering IBrowserController classes under a name and fetching one by name.
 */
namespace DRANOZA.Alvirex.Library.Controls
{
    public interface IControllerFactory
    {
        void Register<T>(string name) where T : class, IBrowserController;
        IBrowserController GetController(string name);
    }
}
