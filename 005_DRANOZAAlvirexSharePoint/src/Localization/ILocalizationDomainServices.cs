/*
 * Adds domain-level access to a localization helper and a locale helper on top of the localization
 * application contract.
 */
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    public interface ILocalizationDomainServices:ILocalizationApplication, IContextDomainServices<ILocalzationServiceContext>
    {
        ILocalizationServices LocalizationHelper { get; }
        ILocaleHelper LocaleHelper { get; }

 
    }
}
