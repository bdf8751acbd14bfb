namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Marker base of the module's application services.
    /// </summary>
    public interface ICrmServives
    {
    }
}
