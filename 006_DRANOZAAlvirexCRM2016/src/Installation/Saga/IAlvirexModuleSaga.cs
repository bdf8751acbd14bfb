/*
 * Installer saga for the module that also reports whether it is active, with an optional refersh
 * flag for the W3P check.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    public interface IAlvirexModuleSaga : IInstallerSaga
    {
        bool IsAlvirexActiveInW3P(bool refersh = false);
        bool IsActive();
    }
}
