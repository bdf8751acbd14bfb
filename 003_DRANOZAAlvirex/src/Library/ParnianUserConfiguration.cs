namespace DRANOZA.Alvirex.Library
{
    public class ParnianUserConfiguration
    {
        /// <summary>
        /// Determines whether we should show splash at first parnian load or not.
        /// </summary>
        public bool ShowSplash
        {
            // The getter always returns true and the setter discards assigned values.
            get
            {
                return true;
            }
            set
            {
            }
        }
    }
}
