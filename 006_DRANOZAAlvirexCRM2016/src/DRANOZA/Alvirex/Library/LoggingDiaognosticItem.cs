namespace DRANOZA.Alvirex.Library
{
    /// <summary>
    /// Base of the module's diagnostic items: a caption, a description and the logger the item
    /// reports its checks to. Install and Uninstall are the item's own check or fix.
    /// </summary>
    public abstract class LoggingDiaognosticItem : IDiagnosticsItem
    {
        protected DRANOZA.ILogger m_Logger;

        protected LoggingDiaognosticItem(string name, string description, DRANOZA.ILogger logger)
        {
            Caption = name;
            Description = description;
            m_Logger = logger;
        }

        protected DRANOZA.ILogger Logger { get { return m_Logger; } }

        public string Caption { get; private set; }
        public string Description { get; private set; }
        public DiagnosticsStatus Status { get; set; }
        public virtual bool IsMandatory { get { return true; } }
        public virtual bool IsMandatoryUninstall { get { return false; } }

        public abstract bool Install();
        /// <summary>An item with nothing to undo succeeds on uninstall.</summary>
        public virtual bool Uninstall() { return true; }
    }
}
