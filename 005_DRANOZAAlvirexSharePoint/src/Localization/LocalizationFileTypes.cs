/*
 * Lists the kinds of localization file; the health check parses only JsStringResource files.
 * Unknown, being first, is the default value.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    public enum LocalizationFileTypes
    {
        Unknown,
        JsStringResource,
        JsDebugStrinResource,
        ResourceAssembly,
        Content,
        ResXResource,
        XmlTemplate,
        JsNextSPClient,
        JSNextResx
    }
}
