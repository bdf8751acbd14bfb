/*
 * Lookup kinds for translated labels on entities, attributes, option sets, options, import labels
 * and forms. No member has an explicit value, so EnityDisplayName is the default and Unknown is
 * last.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public enum LookupTypes
    {
        EnityDisplayName,
        EnityDescription,
        EntityLocalizedName,
        EntityLocalizedCollectionName,
        AttributDisplayName,
        AttibuteDectiption,
        OptionSetDisplayName,
        OptionSetDescription,
        OptionLabel,
        ImportLabel,
        ImportLabelDescription,
        ImportForm,
        Unknown
    }
}
