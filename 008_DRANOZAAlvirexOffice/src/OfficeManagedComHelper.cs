using System;
using System.Runtime.InteropServices;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Modules;
using DRANOZA.Alvirex.Net20;

namespace DRANOZA.Alvirex.Office
{
    /// <summary>
    /// The managed call-back the native add-in (Parnian.Connect) creates by its ProgId to show the
    /// module help and to run library command lines from inside an Office application.
    /// </summary>
    [ComVisible(true)]
    [Guid("6B1F0C2E-3D55-4C0B-9E67-0F1D2A7B5C41")]
    [ProgId(ProgID)]
    [ClassInterface(ClassInterfaceType.None)]
    public class OfficeManagedComHelper : IOfficeManagedComHelper
    {
        public const string ProgID = "Parnian.OfficeManagedComHelper";

        private static readonly ILogger log = GNExtensions.GetLogger(typeof(OfficeManagedComHelper));

        public void ShowHelp()
        {
            ParnianModule.Instance.NavigateTo("Help.htm", true, 0);
        }

        /// <summary>
        /// Runs one command line through the library; 0 when it ran, -1 when it failed.
        /// </summary>
        public int Execute(string args)
        {
            try
            {
                // Inside an Office application nothing else has started the library: its module context
                // (the command handlers) starts here, once per process, as the module's own start does.
                GNLibInstance<GNLib20, IGNLibInstance>.Extensions.GetParnianLibrary();
                GNLibInstance<GNLib20, IGNLibInstance>.Context.Resolve<ILib20Application>().ExecuteCommandLine(args);
                return 0;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to execute '{0}'. Error: {1}", args, ex.Message);
                return -1;
            }
        }
    }
}
