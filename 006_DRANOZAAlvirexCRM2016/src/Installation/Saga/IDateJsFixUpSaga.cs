/*
 * Installer saga with a FixDateJs call that takes an optional remove flag, which defaults to
 * false.
 */
using DRANOZA.Alvirex.CRM2016.Installation;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.CRM2016.Installation.Saga
{
    public interface IDateJsFixUpSaga : IInstallerSaga, ISagaAction
    {
        bool FixDateJs(bool remove = false);
    }
}
