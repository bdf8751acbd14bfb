/*
 * Choices of base translation to start from, including Custom and None.
 */
namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public enum BaseTranslationOptions
    {
        Original,
        Latest,
        Custom,
        None 
    }
}
