using DRANOZA.Alvirex.Collections;

namespace DRANOZA.Alvirex.ServiceContext
{
    /// <summary>
    /// Configuration is layered: machine and user stores feed the in-memory Properties through
    /// Recalculate.
    /// </summary>
    public interface IContextConfiguration
    {
        // Name of application or configuration part
        string Name { get; }

        // A set of configuration under machine level registry
        IPropertyBag MachineConfig { get; }

        // A set of configuration under user level registry or configuration
        IPropertyBag UserConfig { get; }

        // A set of configuration on the memory
        IPropertyBag Properties { get; }

        // Resets every configuration group to its defaults
        void ResetToDefaults();

        // Updates the Properties from machine and user configuration databases based on selected configuration persistancy option
        void Recalculate();

        // Creates a whole copy of this configuraiton block to another empty configuraiton block
        IContextConfiguration Clone();

        // Saves selected settings on the configuration persistancy database (registry)
        void Save();
    }

    /// <summary>
    /// Ties a configuration to its context type so Clone keeps the typed interface.
    /// </summary>
    public interface IContextConfiguration<TC> : IContextConfiguration where TC : IServiceContext
    {
        new IContextConfiguration<TC> Clone();
    }
}
