/*
 * Contract for registering callbacks that pair a type predicate with an action, and for
 * classifying types.
 */
using System;

namespace DRANOZA.Alvirex.Misc
{
    public interface IAssemblyWatcher
    {
        WatcherCallBack RegisterTypeCallBack(FuncNet20<Type, bool> selector, Action<Type> action);

        bool IsInteractiveConfigurationType(Type type);
    }
}
