/*
 * Defines WatcherCallBack, which pairs a type filter with an action that the assembly watcher
 * applies to types, plus an AssemblyHelpers class with a private type check.
 */
using System;

namespace DRANOZA.Alvirex.Misc
{
    public class WatcherCallBack
    {
        FuncNet20<Type, bool> _selector;
        public FuncNet20<Type, bool> Selector
        {
            get { return _selector; }
            set { _selector = value; }
        }
        Action<Type> _action;
        public Action<Type> Action
        {
            get { return _action; }
            set { _action = value; }
        }
    }
    public static class AssemblyHelpers
    {
        static bool IsCommand(Type type)
        {
            return false;
        }
    }
}
