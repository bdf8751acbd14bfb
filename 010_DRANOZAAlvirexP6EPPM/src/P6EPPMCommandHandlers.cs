using DRANOZA.Alvirex.Messaging;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.StatusReporting;

namespace DRANOZA.Alvirex.P6EPPM {
    /// <summary>
    /// Handles the module's console commands (InstallModule.cs) and prints their results.
    /// </summary>
    internal class P6EPPMCommandHandlers :
        IMessageHandler<InstallModuleCommand>,
        IMessageHandler<StartCommand>,
        IMessageHandler<WindowsServiceCommand>,
        IMessageHandler<DeactivateCommand>,
        IMessageHandler<ActivateCommand>,
        IMessageHandler<StatusCommand> {

        IP6EPPMContext Context { get { return P6EPPMContext.Instance as IP6EPPMContext; } }

        public void Handle(IMessageContext<InstallModuleCommand> context) {
            var status = this.Context.GetInstallModuleSaga().ExecuteEx();
            System.Console.WriteLine("InstallModule: {0}", status);
        }

        public void Handle(IMessageContext<StartCommand> context) {
            this.Context.Start();
            System.Console.WriteLine("P6EPPM services started.");
        }

        public void Handle(IMessageContext<WindowsServiceCommand> context) {
            switch (context.GetMessage().Action) {
                case WindowsServiceCommand.ActionTypes.Install:
                    P6EPPMWindowsService.InstallAndStartWindowsServic();
                    break;
                case WindowsServiceCommand.ActionTypes.UnInstall:
                    P6EPPMWindowsService.UnInstallStartWindowsService();
                    break;
                case WindowsServiceCommand.ActionTypes.Start:
                    P6EPPMWindowsService.StartWindowsService();
                    break;
                case WindowsServiceCommand.ActionTypes.Stop:
                    P6EPPMWindowsService.StopWindowsService();
                    break;
            }
            System.Console.WriteLine("{0}: {1}", P6EPPMWindowsService.SERVICE_NAME, P6EPPMWindowsService.GetSetviceState());
        }

        public void Handle(IMessageContext<DeactivateCommand> context) {
            this.Context.AlvirexModule.Deactivate();
            System.Console.WriteLine("P6EPPM module enabled: {0}, active: {1}", this.Context.AlvirexModule.IsEnabled, this.Context.AlvirexModule.IsActive);
        }

        public void Handle(IMessageContext<ActivateCommand> context) {
            this.Context.AlvirexModule.Activate();
            System.Console.WriteLine("P6EPPM module enabled: {0}, active: {1}", this.Context.AlvirexModule.IsEnabled, this.Context.AlvirexModule.IsActive);
        }

        public void Handle(IMessageContext<StatusCommand> context) {
            var report = new StatusReport();
            ((IStatusReporter)this.Context).ReportStatus(report);
            System.Console.WriteLine(report.GetString());
        }
    }
}
