namespace DRANOZA.Alvirex.CRM2016.Installation
{
    /// <summary>
    /// Specifies the type of action to take when default translation should be overriden 
    /// </summary>
    public enum ReplaceOptions
    {
        /// <summary>
        /// always replaces translation entries
        /// </summary>
        Always,
        /// <summary>
        /// never replace translation entries, keeping existing ones
        /// </summary>
        Never,
        /// <summary>
        /// allows CLR resource processing code to decide how to handle entry contention 
        /// </summary>
        Auto
    }

}
