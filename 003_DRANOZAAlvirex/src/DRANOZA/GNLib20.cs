namespace DRANOZA
{
    /// <summary>
    /// Exposes the same type under the shorter DRANOZA namespace.
    /// </summary>
    public class GNLib20 : DRANOZA.Alvirex.Net20.GNLib20
    {

    }
}
