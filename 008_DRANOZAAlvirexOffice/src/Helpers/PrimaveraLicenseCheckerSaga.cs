using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Saga;
using System;

namespace DRANOZA.Alvirex.Office.Helpers
{
    internal class PrimaveraLicenseCheckerSaga : SagaAction, IPrimaveraLicenseCheckerSaga
    {
        protected static DRANOZA.ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(PrimaveraLicenseCheckerSaga));

        public PrimaveraLicenseCheckerSaga():this((INativeLibraryService)null)
        {

        }


        public PrimaveraLicenseCheckerSaga(INativeLibraryService _nativeLbraray)
	    {
			this.Name = SagaName;
				this.Level = SagaImportanceLevel.Information;
			this.DisplayName = ContextResources<ParnianOfficeResources, IParnianOfficeContext>.Instance.PRIMAVERA_DIAG_SAGA_LICENSE;
			this.Description = ContextResources<ParnianOfficeResources, IParnianOfficeContext>.Instance.PRIMAVERA_DIAG_SAGA_LICENSE_DESCRIPTION;

            this._NativeLibrary = _nativeLbraray ?? this.GetContext().Resolve<INativeLibraryService>();
            
			this.Action = this.ExecuteSaga;
	    }

        public IPrimaveraLicenseCheckerSaga _Init(INativeLibraryService _nativeLbraray = null)
        {
			this.Name = SagaName;
			this.DisplayName = "Primavera Licesnse Check";
			this.Description = "Verfifies Primavera License.";

            this._NativeLibrary = _nativeLbraray ?? this.GetContext().Resolve<INativeLibraryService>();

			this.Action = this.ExecuteSaga;
            return this;
        }



        public static string SagaName = Guid.NewGuid().ToString();
        private INativeLibraryService _NativeLibrary;
        public SagaStatus ExecuteSaga(SagaExecutionContext ctx)
        {
			SagaStatus status = SagaStatus.Failed;
			var pctx = ctx.ContextObject as PrimaveraDiagnosticContext;

            switch (ctx.GetOperation(this))
            {
                case SagaOperations.ExecuteOperation:
                case SagaOperations.ExecuteRepeat:
					bool bNetwork = false;
					string DongleIP = "";
					bool result = this._NativeLibrary.Invoke<bool>(x => {
                        bNetwork = x.NetworkDongle;
                        DongleIP = x.DongleServerIP;
						return x.CheckLicense("PRIMAVERA17", String.Empty, false, true, bNetwork, DongleIP, true);
					});

					if(result)
						log.InfoFormat("Primavera License successfully verified. ModuleId: '{0}', Network: '{1}', IP: '{2}'", "PRIMAVERA17", bNetwork, DongleIP);
					else
						log.ErrorFormat("Primavera License Failed. ModuleId: '{0}', Network: '{1}', IP: '{2}'", "PRIMAVERA17", bNetwork, DongleIP);

					if (pctx != null)
					{
						pctx.LicenseChecked = result;
						pctx.LicenseRemarks = result 
							? String.Format("") 
							: String.Format("");
					}

					status = result ? SagaStatus.Completed : SagaStatus.CompletedWithWarning;
                    break;
                case SagaOperations.ExecuteHealthCheck:
                default:
                    status = SagaStatus.Successful;
                    break;
            }
            return status;

        }
    }
}
