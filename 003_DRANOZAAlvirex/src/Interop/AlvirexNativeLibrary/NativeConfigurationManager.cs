namespace Interop.AlvirexNativeLibrary
{
    /// <summary>
    /// The coclass interface of the native configuration manager (parnian32/64.dll type library).
    /// </summary>
    public interface NativeConfigurationManager : INativeConfigurationManager
    {
    }
}
