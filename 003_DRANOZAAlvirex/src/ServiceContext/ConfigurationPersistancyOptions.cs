/*
 * Where configuration is persisted: nowhere, machine level or user level, each with a fixed
 * number.
 */
namespace DRANOZA.Alvirex.ServiceContext
{
    public enum ConfigurationPersistancyOptions
    {
        None = 0,
        Machine = 1,
        User = 2
    }
}
