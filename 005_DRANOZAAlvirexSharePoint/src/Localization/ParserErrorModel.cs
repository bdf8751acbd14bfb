/*
 * Plain data holder pairing an integer Code with a Message string; it has no behavior.
 */
using DRANOZA.Alvirex.ServiceContext;
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    internal class ParserErrorModel
    {
        public int Code
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }
    }
}
