using System;

namespace DRANOZA.Alvirex.Attributes
{
    /// <summary>
    /// Marks a message class as a console command. Type is the word typed (the class name without
    /// "Command" when not given), ShortText the line shown by help (Description when not given) and
    /// Help the usage text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CommandAttribute : Attribute
    {
        public string Type { get; set; }
        public string ShortText { get; set; }
        public string Help { get; set; }
        public string Description { get; set; }

        public CommandAttribute(string type = null, string shortText = null, string help = null)
        {
            Type = type;
            ShortText = shortText;
            Help = help;
        }
    }
}
