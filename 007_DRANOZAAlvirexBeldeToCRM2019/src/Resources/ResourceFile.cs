namespace DRANOZA.Alvirex.BeldeTo.CRM2019.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to ResourceFile.resx: the client scripts the web-resource hooks inject.
    /// </summary>
    internal class ResourceFile
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("DRANOZA.Alvirex.BeldeTo.CRM2019.Resources.ResourceFile", typeof(ResourceFile).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Alvirex
        {
            get { return ResourceManager.GetString("Alvirex", Culture); }
        }

        internal static string PersianDate
        {
            get { return ResourceManager.GetString("PersianDate", Culture); }
        }

        internal static string DateRangeControl_FixUp
        {
            get { return ResourceManager.GetString("DateRangeControl_FixUp", Culture); }
        }

        internal static string DateTimeControl_FixUp
        {
            get { return ResourceManager.GetString("DateTimeControl_FixUp", Culture); }
        }
    }
}
