using System;
using System.IO;
using System.Linq;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.Office.Helpers
{
    /// <summary>
    /// Puts the desktop application (Parnian32.exe beside this assembly) on, or takes it off, the
    /// current user's Windows start-up list.
    /// </summary>
    public class ParnianStartUpHelper : IParnianStartUpHelper
    {
        public const string EntryName = "Parnian";
        private IWindowsStartupHelper _startup;
        private string _parnianPath;

        public ParnianStartUpHelper()
        {
            init();
        }

        public IParnianStartUpHelper init(IWindowsStartupHelper startUpHelper = null, string parnianPath = null)
        {
            _startup = startUpHelper ?? new WindowsStartupHelper().init();
            _parnianPath = parnianPath ?? Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ParnianOfficeResources.Constants.PanianExe);
            return this;
        }

        private bool IsParnianEntry(WindowsStartupEntry entry)
            => string.Compare(Path.GetFileName(_startup.GetFileNameFromEntry(entry.Command) ?? ""), Path.GetFileName(_parnianPath), true) == 0;

        public bool IsParnianOnStartup()
            => _startup.GetEntries().Any(IsParnianEntry);

        public bool AddParnianToStartUp(string path = null, string args = "")
            => _startup.AddEntry(EntryName, path ?? _parnianPath, args);

        public bool RemoveParnianFromStartUp()
        {
            foreach (var entry in _startup.GetEntries().Where(IsParnianEntry).ToList())
                _startup.RemoveEntry(entry);
            return !IsParnianOnStartup();
        }

        /// <summary>
        /// A step that adds the start-up entry (or removes it when removeFromStartUp is set); run in
        /// reverse it does the opposite, and IsValid only checks.
        /// </summary>
        public ISagaAction GetSagaAction(bool removeFromStartUp)
        {
            var res = ParnianOfficeResources.Instance;
            var saga = new SagaAction();
            saga.Name = "PARNIAN_STARTUP";
            saga.DisplayName = res.SAGA_PARNIAN_STARTUP;
            saga.Description = res.SAGA_PARNIAN_STARTUP_DESCRIPTION;
            saga.Action = ctx =>
            {
                var operation = saga.GetOperation(ctx);
                var remove = operation == SagaOperations.Reverse ? !removeFromStartUp : removeFromStartUp;
                bool ok;
                if (operation == SagaOperations.IsValid)
                    ok = IsParnianOnStartup() != remove;
                else
                    ok = remove ? RemoveParnianFromStartUp() : AddParnianToStartUp();
                return ok ? SagaStatus.ExecutedSuccessfuly : SagaStatus.ExecutedUnsuccessfuly;
            };
            return saga;
        }
    }
}
