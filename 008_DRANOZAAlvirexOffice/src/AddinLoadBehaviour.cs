namespace DRANOZA.Alvirex.Office
{
    public enum AddinLoadBehaviour
    {
        DoNotLoadAutomatically = 0,
        LoadedDoNotLoadAutomatically = 1,
        LoadAtStartUpManually = 2,
        LoadAtStartUpAutomatically = 3,
    }
}
