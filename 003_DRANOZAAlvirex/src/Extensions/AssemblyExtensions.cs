using System;
using System.Linq;
using System.Reflection;

namespace DRANOZA.Alvirex.Extensions
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// True for the product's own assemblies (named DRANOZA.*) and those built on them.
        /// </summary>
        public static bool IsGNAssembly(this Assembly This)
        {
            if (This == null || This.IsDynamic) return false;
            var name = This.GetName().Name;
            if (name.StartsWith("DRANOZA", StringComparison.OrdinalIgnoreCase)) return true;
            try
            {
                return This.GetReferencedAssemblies().Any(x => x.Name.StartsWith("DRANOZA", StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                return false;
            }
        }
    }
}
