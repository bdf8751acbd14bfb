namespace System
{
    /// <summary>
    /// .NET 2.0 era delegates kept by name; the type parameters follow Func and Action.
    /// </summary>
    public delegate TResult FuncNet20<TResult>();
    public delegate TResult FuncNet20<T, TResult>(T arg);
    public delegate TResult FuncNet20<T1, T2, TResult>(T1 arg1, T2 arg2);

    public delegate void Action2();
    public delegate void Action2<T>(T arg);
    public delegate void Action2<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
}
