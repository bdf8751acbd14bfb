/*
 * Translation service context that exposes its application services.
 */
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public interface ITranslationContext : IServiceContext<ITranslationContext>
    {
        ITranslationApplicationServices ApplicationServices { get; } 
    }
}
