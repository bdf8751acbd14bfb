using DRANOZA.Alvirex.Net20;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA
{
    /// <summary>
    /// Receiver of the GNExtensions context helpers.
    /// </summary>
    public interface IObject { }

    /// <summary>
    /// The process's root context (the library context made by GNLibInstance.Initialize; made
    /// with default settings on first use when nothing initialized it).
    /// </summary>
    public static class GlobalContextNet20
    {
        public static IServiceContext Current
        {
            get { return GNLibInstance.Context; }
        }

        public static T GetContext<T>(bool push = false) where T : IServiceContext
        {
            return Current.GetContext<T>(push);
        }
    }

    /// <summary>
    /// The same root context under its shorter name.
    /// </summary>
    public static class GlobalContext
    {
        public static IServiceContext Current
        {
            get { return GlobalContextNet20.Current; }
        }

        public static T GetService<T>(string key = null)
        {
            return Current.GetService<T>(key);
        }

        public static T GetContext<T>(bool push = false) where T : IServiceContext
        {
            return Current.GetContext<T>(push);
        }
    }
}
