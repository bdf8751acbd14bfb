/*
 * Constructors for a modules folder, which stores the given file utility and root path, and for a
 * module file, which does nothing with its folder path.
 */
namespace DRANOZA.Alvirex.Library.Services
{
    public partial class ParnianModulesFolder : IParnianModulesFolder
    {

        IParnianModuleFileUtility m_Utility;
        string m_ModulesRootPath;
        public ParnianModulesFolder(IParnianModuleFileUtility utility, string Path)
        {
            m_Utility = utility;
            m_ModulesRootPath = Path;

        }
    }

    public partial class ParnianModuleFile : IParnianModuleFile
    {
        public ParnianModuleFile(string FolderPath)
        {
            
        }
    }
}
