/*
 * Extends the localization services with a context-bound application contract and a way to get a
 * build saga from build options.
 */
using DRANOZA.Alvirex.Saga;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    public interface ILocalizationApplication:ILocalizationServices, IContextApplication<ILocalzationServiceContext>
    {

        ISagaAction GetBuildSaga(LocalizationBuildOptions options);
    }
}
