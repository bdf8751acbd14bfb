/*
 * Language-pack file kinds, XML or DLL; Xml is the default.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public enum LangPackFileTypes
    {
        Xml,
        Dll
    }
}
