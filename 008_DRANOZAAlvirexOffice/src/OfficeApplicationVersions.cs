namespace DRANOZA.Alvirex.Office
{
    public enum OfficeApplicationVersions
    {
        Unknown = 0,
        Office2007 = 12,
        Office2010 = 14,
        Office2013 = 15,
        Office2016 = 16,
    }
}
