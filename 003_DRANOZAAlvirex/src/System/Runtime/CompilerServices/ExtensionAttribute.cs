namespace System.Runtime.CompilerServices
{
    // This class is missing in the .NET Framework before 3.5
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
	public class ExtensionAttribute : Attribute
    {
    }
}
