/*
 * Categories of language-pack DLL: strings, metadata, object model, reporting and import/export.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public enum KnownDllType
    {
        Strings,
        MetaData,
        ObjectModel,
        Reporting,
        ImportExport
    }
}
