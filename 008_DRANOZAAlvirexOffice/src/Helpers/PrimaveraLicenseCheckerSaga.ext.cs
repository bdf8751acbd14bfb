using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Services;
using DRANOZA.Alvirex.Library.Services;
using DRANOZA.Alvirex.Saga;

namespace DRANOZA.Alvirex.Office.Helpers
{
	internal interface IPrimaveraLicenseCheckerSaga : ISagaAction
	{
        IPrimaveraLicenseCheckerSaga _Init(INativeLibraryService _nativeLbraray = null);
	}
}
