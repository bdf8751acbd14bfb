namespace DRANOZA.Alvirex.Resources
{
    /// <summary>
    /// The texts that pages take through their Resource="key" attributes (HTMLStrings.resx);
    /// WebBrowserControl reads them with a ResourceManager on this class's namespace.
    /// </summary>
    public class HTMLStrings
    {
    }
}
