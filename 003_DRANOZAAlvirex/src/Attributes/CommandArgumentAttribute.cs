using System;

namespace DRANOZA.Alvirex.Attributes
{
    /// <summary>
    /// Applies only to properties; IsDefault is fixed when the attribute is constructed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CommandArgumentAttribute : Attribute
    {
        public bool IsDefault { get; private set; }

        public CommandArgumentAttribute(bool IsDefault = false)
        {
            this.IsDefault = IsDefault;
        }
    }
}
