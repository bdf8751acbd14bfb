/*
 * File system helpers as a context service: a path check, a directory check that can create the
 * directory, and a delete with a recursive flag.
 */
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Services
{
    public interface IFileSystemServices: IContextService
    {
        bool ContainsPath(string fileName);
        bool DirectoryExists(string path, bool create = false);
        bool DeleteDirectory(string path, bool recursive);
    }
}
