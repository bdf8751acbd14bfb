/*
 * Adds extension helpers on service contexts.
 */
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.DI;

namespace DRANOZA.Alvirex.ServiceContext
{
    public static class IServiceContextExtensions
    {
        #region Method


        /// <summary>
        /// Passes the optional user, which defaults to null, through to This.Push&lt;T&gt; and
        /// returns its result.
        /// </summary>
        public static T Push<T>(this T This, IContextUser user = null) where T : IServiceContext
        {
            return This.Push<T>(user);
        }



        public static IContextConfiguration<T> GetConfig<T>(this ServiceContextBase<T> This) where T : IServiceContext
        {
            // Returns null for every input.
            return null;
        }
        #endregion
    }
}
