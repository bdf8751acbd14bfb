namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// The property is spelled Desciption; callers bind to that exact name.
    /// </summary>
    public class AlvirexServiceControlEvent
    {
        /// <summary>
        /// Gets or sets the desciption.
        /// </summary>
        /// <value>The desciption.</value>
        public string Desciption { get; set; }
    }
}
