using System;
using System.Linq;
using System.Diagnostics;

using DRANOZA;
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.Library;
using DRANOZA.Alvirex.Library.Services;

namespace DRANOZA.Alvirex.Office.Helpers
{
    internal class PrimaveraRunningInstanceDiagnostics : SagaAction,IPrimaveraRunningInstanceDiagnostiocs
    {
        #region class events
        protected static ILogger log = GNExtensions.GetLogger(typeof(PrimaveraRunningInstanceDiagnostics));
        #endregion class events

        #region class Constants

        public static string SagaName = Guid.NewGuid().ToString();

        #endregion class Constants

        #region class properties
        IPrimaveraHelper _Helper;
        INativeLibraryService _NativeService;
        IParnianProcessMonitor _ProcessMonitor;
        #endregion class properties

        #region class constructor

        public PrimaveraRunningInstanceDiagnostics(IPrimaveraHelper helper, INativeLibraryService nativeServices, IParnianProcessMonitor processMinitor)
        {
            Name = SagaName;
            DisplayName = "Primavera Run Time Diagnostics.";
            Description = "Performs diagnostics tasks on Primavera Running instance";

            _Helper = helper;
            _NativeService = nativeServices;
            _ProcessMonitor = processMinitor;
            Action = _Execute;
        }
        #endregion class constructor

        #region routines

        SagaStatus _Execute(SagaExecutionContext ctx)
        {
            SagaStatus stat = SagaStatus.unknown;
            try
            {
                var thisOperation = ctx.GetOperation(this);
                if (thisOperation == SagaOperations.Rollback)
                {
                    stat = SagaStatus.Successful;
                }
                else
                {
                    var primavera = _Helper.GetPrimaveraRunningInstance();
                    if (primavera == null)
                    {
                        log.InfoFormat("Primavera is not running. We didnot found a valid primavera running process. This task will be inconvlusive.");
                        return (SagaStatus.NotRequired);
                    }

                    log.DebugFormat("We found a running Primavera instance. We will procees to diagnose this process by getting remote info. Process Name: '{0}' , Id: '{1}'", primavera.ProcessName, primavera.Id);

                    var pprocess = _ProcessMonitor.AddProcessById(primavera.Id).GetRemoteInfo2(-1,false);
                        
                    if (pprocess != null && pprocess.ProcessId == primavera.Id && (!string.IsNullOrEmpty(pprocess.InfoText)))
                    {
                        log.InfoFormat("Primavera Running Proceess was successfuly contacted. RemoteInfo: {0}", pprocess.InfoText);
                        stat = SagaStatus.Successful;
                    }
                    else
                    {
                        log.ErrorFormat("We failed to get remote info from Primavera running instance. Parnina is NOT correctly injected in this instance.");
                        stat = SagaStatus.Unsuccessful;
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to diognize Primavera Running Instance. Error : '{0}'", ex.Message);
            }

            return (stat);
        }

        #endregion routines

    }
}
