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

        /// <summary>
        /// A command whose required argument is not given is refused with its usage text.
        /// </summary>
        public bool Required { get; set; }

        public CommandArgumentAttribute(bool IsDefault = false)
        {
            this.IsDefault = IsDefault;
        }
    }
}
