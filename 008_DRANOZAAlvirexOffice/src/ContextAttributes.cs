using System;
using DRANOZA.Alvirex.Library.Controls;

namespace DRANOZA.Alvirex.Office
{
    /// <summary>Marks the class that configures a module context.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ContextConfigurationAttribute : Attribute
    {
        public ContextConfigurationAttribute(string future = null)
        {
            Future = future;
        }

        public string Future { get; private set; }
    }

    /// <summary>Marks the resources class of a module context.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ContextResourcesAttribute : Attribute
    {
    }

    /// <summary>Marks the utility class of a module context.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ContextUtilityAttribute : Attribute
    {
    }

    /// <summary>The licence page controller, as the settings page asks for it.</summary>
    public interface ILicenseManagementController : IBrowserController
    {
    }

    internal class LicenseManagementController : LicenseManagementControler, ILicenseManagementController
    {
    }
}
