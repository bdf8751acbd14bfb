namespace LinqBridge
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A comparer that internally uses a given closure function
    /// to perform the comparision.
    /// </summary>

    sealed class DelegatingComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Null is rejected in the constructor, so Compare can call the delegate without checking
        /// it.
        /// </summary>
        private readonly Func<T, T, int> _comparer;

        public DelegatingComparer(Func<T, T, int> comparer)
        {
            if (comparer == null)
                throw new ArgumentNullException("comparer");

            _comparer = comparer;
        }
        
        /// <summary>Performs the comparison using the internal function.</summary>
        
        public int Compare(T x, T y)
        {
            // The delegate's result is returned unchanged, so it alone decides the order, and zero
            // means a tie.
            return _comparer(x, y);
        }
    }
} 
