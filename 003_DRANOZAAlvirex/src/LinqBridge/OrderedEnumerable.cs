/*
 * Sorts a source lazily by one or more keys, using a chain of comparers over element positions.
 * Each instance holds a composer that takes the materialized items and the comparer for
 * lower-priority keys. It computes its own keys once, wraps them around that comparer and hands
 * the result to its parent's composer. CreateOrderedEnumerable builds a child with this composer
 * as parent, so earlier keys decide first and later keys only break ties. GetEnumerator snapshots
 * the source, seeds the chain with an index comparer and sorts.
 */
namespace LinqBridge
{
    #region Imports

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    
    #endregion

    sealed class OrderedEnumerable<T, K> : IOrderedEnumerable<T>
    {
        private readonly IEnumerable<T> _source;
        /// <summary>
        /// Given the items and the comparer for later keys, returns the comparer for this key and
        /// every earlier key in the chain.
        /// </summary>
        private readonly Func<T[], IComparer<int>, IComparer<int>> _comparerComposer;

        /// <summary>
        /// Initializes a new instance of the OrderedEnumerable class.
        /// </summary>

        private OrderedEnumerable(IEnumerable<T> source, 
            Func<T[], IComparer<int>, IComparer<int>> parent, 
            Func<T, K> keySelector, IComparer<K> comparer, bool descending)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (keySelector == null)
                throw new ArgumentNullException("keySelector");

            Debug.Assert(parent != null);

            _source = source;
            comparer = comparer ?? Comparer<K>.Default;
            // Multiplying by -1 flips the order for descending; a key comparison of 3 becomes -3.
            int direction = descending ? -1 : +1;

            _comparerComposer = 
                (items, next) =>
                {
                    Debug.Assert(items != null);
                    Debug.Assert(next != null);
                    
                    //
                    // Retrieve keys beforehand where the downstream chain
                    // of comparers can use instead of invoking the keySelector
                    // comparision-time.
                    //

                    var keys = new K[items.Length]; 
                    // Keys are stored by position because the chained comparers receive element
                    // indexes, not elements, so each key is selected once per item rather than
                    // once per comparison.
                    for (var i = 0; i < items.Length; i++)
                        keys[i] = keySelector(items[i]);

                    return parent(items, new DelegatingComparer<int>(
                        (i, j) =>
                        {
                            var temp = direction * comparer.Compare(keys[i], keys[j]);
                            // A tie on this key falls through to the next key. The last fallback
                            // compares the indexes themselves, so fully equal items keep their
                            // source order.
                            return temp != 0 ? temp : next.Compare(i, j);
                        }));
                };
        }

        /// <summary>
        /// Returns an <see cref="IOrderedEnumerable{T}"/> whose elements are sorted 
        /// according to a key.
        /// </summary>

        public IOrderedEnumerable<T> CreateOrderedEnumerable<KK>(Func<T, KK> keySelector, 
            IComparer<KK> comparer, bool descending)
        {
            return new OrderedEnumerable<T, KK>(_source, _comparerComposer,
                keySelector, comparer, descending);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>

        public IEnumerator<T> GetEnumerator()
        {
            var items = _source.ToArray();

            // Array.Sort is not stable, and seeding the chain with index order makes the result
            // stable.
            var comparer = _comparerComposer(items, new DelegatingComparer<int>((i, j) => i.CompareTo(j)));

            var indexes = new int[items.Length];
            for (var i = 0; i < indexes.Length; i++)
                indexes[i] = i;

            // Sorts indexes and moves items in step with them. The comparer looks up keys by the
            // original positions carried in indexes.
            Array.Sort(indexes, items, comparer);
            
            // Enumerates the sorted copy, so later changes to the source don't show in this
            // enumeration.
            return ((IEnumerable<T>) items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
