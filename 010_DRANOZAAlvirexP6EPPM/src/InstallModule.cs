/*
 * Declares console commands as classes marked with the Command attribute, each carrying only a
 * description text. None of them holds behaviour of its own. Only WindowsServiceCommand takes
 * input: a required Action argument naming what to do with the Windows service.
 */
using System;

using DRANOZA.Alvirex.Attributes;

using DRANOZA.Alvirex.LicenseGenerating;
using DRANOZA.Alvirex.P6EPPM.Internals;

namespace DRANOZA.Alvirex.P6EPPM {
    [Command(Description = "Installs Primavera EPPM Module.")]
    public class InstallModuleCommand {
    }

    [Command(Description = "Stars Persian Services for Primavera P6 EPPM.")]
    public class StartCommand {
    }

    [Command(Description = "Stars Persian Services for Primavera P6 EPPM.")]
    public class WindowsServiceCommand {
        public enum ActionTypes { Install, UnInstall, Start, Stop }

        /// <summary>
        /// Marked required, so the command expects an Action value, one of Install, UnInstall,
        /// Start or Stop.
        /// </summary>
        [CommandArgument(Required = true)]
        public ActionTypes Action { get; set; }
    }

    [Command(Description = "Deactivates Persian Services for Primavera P6 EPPM.")]
    public class DeactivateCommand {
    }

    [Command(Description = "Activates Persian Services for Primavera P6 EPPM.")]
    public class ActivateCommand {
    }

    [Command(Description = "Prepare and prints a status report.")]
    public class StatusCommand {
    }
}
