/*
 * Groups elements by key and keeps the order in which keys were added. Keys are wrapped in
 * Key<TKey> and compared through KeyComparer, which hashes a null value to 0, so a null key can
 * still be stored. Add stores one whole grouping per key, and enumeration replays the groups in
 * insertion order.
 */
namespace System.Linq
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LinqBridge;

    #endregion

    sealed class Lookup<TKey, TElement> : ILookup<TKey, TElement>
    {
        readonly Dictionary<Key<TKey>, IGrouping<TKey, TElement>> _map;
        /// <summary>
        /// Dictionary enumeration order is not guaranteed, so this list records the order in which
        /// groups were added.
        /// </summary>
        readonly List<Key<TKey>> _orderedKeys;

        internal Lookup(IEqualityComparer<TKey> comparer)
        {
            _map = new Dictionary<Key<TKey>, IGrouping<TKey, TElement>>(new KeyComparer<TKey>(comparer));
            _orderedKeys = new List<Key<TKey>>();
        }

        internal void Add(IGrouping<TKey, TElement> item)
        {
            var key = new Key<TKey>(item.Key);
            // Dictionary.Add throws ArgumentException on a duplicate key, so each added grouping
            // needs a distinct key under the comparer.
            _map.Add(key, item);
            _orderedKeys.Add(key);
        }

        internal IEnumerable<TElement> Find(TKey key)
        {
            IGrouping<TKey, TElement> rv;
            // Returns null for a missing key, whereas the indexer returns an empty sequence.
            return _map.TryGetValue(new Key<TKey>(key), out rv) ? rv : 
                   null;
        }

        public int Count
        {
            get { return _map.Count; }
        }

        public IEnumerable<TElement> this[TKey key] 
        {
            get
            {
                IGrouping<TKey, TElement> grouping;
                return _map.TryGetValue(new Key<TKey>(key), out grouping) ? grouping : 
                       Enumerable.Empty<TElement>();
            }
        }

        public bool Contains(TKey key)
        {
            return _map.ContainsKey(new Key<TKey>(key));
        }

        public IEnumerable<TResult> ApplyResultSelector<TResult>(Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
        {
            if (resultSelector == null)
                throw new ArgumentNullException("resultSelector");

            // Walks the dictionary rather than _orderedKeys, so results follow dictionary order,
            // not guaranteed insertion order.
            foreach (var pair in _map)
                yield return resultSelector(pair.Key.Value, pair.Value);
        }

        public IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
        {
            foreach (var key in _orderedKeys)
                yield return _map[key];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
