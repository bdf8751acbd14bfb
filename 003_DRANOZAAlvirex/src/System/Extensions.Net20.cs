/*
 * Converts delegates between types with the same signature, such as FuncNet20 to Func or Action2
 * to Action, by rebinding each target and method to the requested delegate type.
 */
using System;

namespace System
{
    public static class BridgeFunctionExtensions
    {
        internal static T Cast<T>(Delegate source) where T : class
        {
            return (Cast(source, typeof(T)) as T);
        }
        /// <summary>
        /// Null input returns null; each entry of a multicast delegate is rebound separately and
        /// the results are combined in the same order. CreateDelegate throws if a method cannot
        /// bind to the requested type.
        /// </summary>
        internal static Delegate Cast(Delegate source, Type type)
        {
            if (source == null)
                return null;
            Delegate[] delegates = source.GetInvocationList();
            if (delegates.Length == 1)
                return Delegate.CreateDelegate(type, delegates[0].Target, delegates[0].Method);
            Delegate[] delegatesDest = new Delegate[delegates.Length];
            for (int i = 0; i < delegates.Length; i++)
                delegatesDest[i] = Delegate.CreateDelegate(type, delegates[i].Target, delegates[i].Method);
            return Delegate.Combine(delegatesDest);
        }

        internal static Func<TResult, T> ToFunc<TResult, T>(this FuncNet20<TResult, T> This)
        {
            return Cast<Func<TResult, T>>(This);
        }
        internal static Action ToAction(this Action2 This)
        {
            return Cast<Action>(This);
        }
        internal static Action2 ToAction2(this Action This)
        {
            return Cast<Action2>(This);
        }
    }
}
