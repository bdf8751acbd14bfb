using System.Threading;

namespace DRANOZA.Alvirex.Services.Platform
{
    /// <summary>
    /// Named mutexes let separate processes detect or share a single instance.
    /// </summary>
    public interface IPlatformThreadingServices
    {
        /// <summary>
        /// Only if mutex exists, one another mutex opened with the same name. Otherwise the mutex is unmanaged and the resource should be disposed manually
        /// </summary>
        bool MutexExists(string mutexName);

        /// <summary>
        /// Creates an unowned mutex with the given <paramref name="mutexName"/> so that later another process can attach to that one with <see cref="OpenExisting"/>
        /// </summary>
        Mutex TryCreateGlobalMutex(string mutexName);
    }
}
