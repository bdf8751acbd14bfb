namespace LinqBridge
{
    #region Imports

    using System.Collections.Generic;
    
    #endregion

    /// <summary>
    /// A key object that supports structural equality tests.
    /// </summary>

    struct Key<T>
    {
        /// <summary>
        /// Wrapping the value lets a null key be stored in a Dictionary, which rejects a null key
        /// directly.
        /// </summary>
        public Key(T value) : this()
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
    
    /// <summary>
    /// Provides inner equality and comparison logic for a given
    /// <see cref="Key{T}"/> type.
    /// </summary>

    sealed class KeyComparer<T> : IEqualityComparer<Key<T>>
    {
        private readonly IEqualityComparer<T> _innerComparer;

        public KeyComparer(IEqualityComparer<T> innerComparer)
        {
            _innerComparer = innerComparer ?? EqualityComparer<T>.Default;
        }
        
        public bool Equals(Key<T> x, Key<T> y)
        {
            return _innerComparer.Equals(x.Value, y.Value);
        }

        public int GetHashCode(Key<T> obj)
        {
            // Null hashes to zero without calling the inner comparer, so that comparer never gets
            // null here.
            return obj.Value == null ? 0 : _innerComparer.GetHashCode(obj.Value);
        }
    }
}
