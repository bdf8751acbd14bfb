/*
 * Describes one resource by file name, extension and relative path, and writes it to a target
 * path, with the overwrite choice passed explicitly.
 */
namespace DRANOZA.Alvirex.Misc
{
    public interface IResourceManager
    {
        bool IsFile { get; }
        string FileName { get; }
        string FileExtension { get; }
        string RelativePath { get; }

        void SaveAs(string filePath, bool overwrite);
    }
}
