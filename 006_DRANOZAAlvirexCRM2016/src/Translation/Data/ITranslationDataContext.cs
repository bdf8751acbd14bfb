/*
 * Internal translation data context holding a localized label table, a Save call and an
 * IsRepository flag.
 */
using DRANOZA.Alvirex.CRM2016.Translation.Data;

namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    internal interface ITranslationDataContext
    {
        LocalizedLabelTable LocalizedLabels { get; }
        void Save();
        bool IsRepository { get; }
    }
}
