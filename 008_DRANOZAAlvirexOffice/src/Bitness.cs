namespace DRANOZA.Alvirex.Office
{
    public enum Bitness
    {
        X64 = 0,
        X86 = 1,
    }
}
