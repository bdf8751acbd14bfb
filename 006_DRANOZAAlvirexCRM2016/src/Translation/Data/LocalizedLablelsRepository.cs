/*
 * Declares an internal class with no fields, properties or methods.
 */
namespace DRANOZA.Alvirex.CRM2016.Translation.Data
{
    class LocalizedLablelsRepository
    {
    }
}
