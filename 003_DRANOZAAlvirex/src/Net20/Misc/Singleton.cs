/*
 * Gives one lazily created instance of T per closed type, built with its parameterless constructor
 * on first access.
 */
using System;

namespace DRANOZA.Alvirex.Net20.Misc
{
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;
        private static Object _threadLock = new Object();

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_threadLock)
                    {
                        // Rechecked inside the lock so that concurrent first callers create only
                        // one instance.
                        if (_instance == null)
                        {
                            _instance = new T();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
