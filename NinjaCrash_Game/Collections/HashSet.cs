using System;
using System.Collections.Generic;

using M = System.Math;

namespace NinjaCrash.Collections
{
    /// <summary>
    /// Represents a set of values backed by a hash table. Implements a bunch of
    /// collection interfaces not because it was desired to fit into a generic
    /// collections framework, but only to expose a consistent interface for BCL
    /// code that we use that accept those interfaces.
    /// </summary>
    /// <typeparam name="T">Type of items stored by the collection.</typeparam>
    public sealed class HashSet<T> : ICollection<T>
    {
        #region Node
        /// <summary>
        /// One slot of the dense item array; IndexOfNext chains slots that share a bucket, and -1
        /// ends the chain.
        /// </summary>
        private struct Node
        {
            public T Item;
            public int IndexOfNext;
        }
        #endregion Node

        #region Fields
        /// <summary>
        /// Items fill _data[0.._count) with no gaps, and every slot at or past _count keeps
        /// IndexOfNext = -1. Add relies on this when it appends.
        /// </summary>
        private Node[] _data;
        /// <summary>
        /// Holds the first slot index of each bucket's chain, or -1 for an empty bucket.
        /// </summary>
        private int[] _bucketStartIndices;
        private int _count;
        private readonly IEqualityComparer<T> _comparer;

        private int GetBucket(ref T item, int bucketCount)
        {
            int hash = _comparer.GetHashCode(item);
            // Casting to uint first keeps negative hashes in range: hash -1 becomes 4294967295,
            // which lands in bucket 3 of 6. bucketCount must be above zero.
            int bucket = (int)((uint)hash % bucketCount);
            return bucket;
        }
        #endregion Fields

        #region Construction
        private const int DefaultInitialCapacity = 4;
        private const int CapacityMultiplier = 2;
        private const float HashContainerBucketsToCapacityRatio = 4.0f / 3.0f;

        private static void Allocate(int capacity, out Node[] data, out int[] bucketStartIndices)
        {
            int numBuckets = 0;
            if (capacity != 0)
            {
                // Capacity 4 gives ceil(5.33) = 6 buckets; capacity 0 gives no buckets at all.
                numBuckets = (int)M.Ceiling(capacity * HashContainerBucketsToCapacityRatio);
            }
            data = new Node[capacity];
            bucketStartIndices = new int[numBuckets];

            // -1 marks an empty link. A new array is all zeros, which would point every bucket and
            // node at slot 0.
            for (int i = 0; i < capacity; i++)
            {
                data[i].IndexOfNext = -1;
                // This index is in range because there are never fewer buckets than slots.
                bucketStartIndices[i] = -1;
            }

            for (int i = capacity; i < numBuckets; i++)
            {
                bucketStartIndices[i] = -1;
            }
        }

        /// <summary>
        /// Appends item at data[count] and links it to the tail of its bucket chain. The caller
        /// must ensure that count is below data.Length and that there is at least one bucket. When
        /// an equal item is already present, returns false and changes nothing.
        /// </summary>
        private bool Add(Node[] data, int[] bucketStartIndices, ref int count, ref T item)
        {
            int bucket = GetBucket(ref item, bucketStartIndices.Length);
            int bucketStart;
            int indexOfNext;
            bool bucketHasExistingItems = bucketStartIndices[bucket] != -1;

            bucketStart = bucketStartIndices[bucket];
            if (!bucketHasExistingItems)
            {
                bucketStartIndices[bucket] = count;
            }
            else
            {
                int indexOfPrevious = -1;
                for (indexOfNext = bucketStart; indexOfNext != -1; indexOfNext = data[indexOfNext].IndexOfNext)
                {
                    if (!_comparer.Equals(data[indexOfNext].Item, item))
                    {
                        indexOfPrevious = indexOfNext;
                    }
                    else
                    {
                        return false;
                    }
                }
                data[indexOfPrevious].IndexOfNext = count;
            }

            // This free slot's IndexOfNext is already -1, so the new node ends its chain without
            // being set here.
            data[count].Item = item;
            count++;
            return true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.HashSet{T}"/> class that is empty
        /// and uses a specified comparer for the set type.
        /// </summary>
        /// <param name="comparer">The comparer used to compare the elements.</param>
        public HashSet(IEqualityComparer<T> comparer) : this(DefaultInitialCapacity, comparer) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.HashSet{T}"/> class that is empty,
        /// has a specified initial capacity, and uses a specified comparer for the set type.
        /// </summary>
        /// <param name="capacity">The number of elements that the new set can initially store.</param>
        /// <param name="comparer">The comparer used to compare the elements.</param>
        public HashSet(int capacity, IEqualityComparer<T> comparer)
        {
            Allocate(capacity, out _data, out _bucketStartIndices);
            _comparer = comparer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.HashSet{T}"/> class that
        /// contains elements copied from a specified collection and that has sufficient capacity to accommodate the number
        /// of elements copied, and uses a specified comparer for the set type.
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new set.</param>
        /// <param name="comparer">The comparer used to compare the elements.</param>
        public HashSet(ICollection<T> collection, IEqualityComparer<T> comparer)
        {
            int capacity = collection.Count;
            Allocate(capacity, out _data, out _bucketStartIndices);
            _comparer = comparer;
            foreach (var item in collection)
            {
                T element = item;
                // Duplicates in the source are skipped, so Count can end below the capacity
                // reserved here.
                Add(_data, _bucketStartIndices, ref _count, ref element);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.HashSet{T}"/> class that contains
        /// elements copied from a specified collection and that has sufficient capacity to accommodate the number
        /// of elements copied.
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new set.</param>
        public HashSet(ICollection<T> collection) : this(collection, EqualityComparer<T>.Default) { }
        #endregion Construction

        #region ICollection<T> Members
        /// <summary>
        /// Adds the specified element to a set.
        /// </summary>
        /// <param name="item">The element to add to the set.</param>
        /// <returns>``true`` if the element is added to the set; ``false`` if the element is already present.</returns>
        public bool Add(T item)
        {
            int capacity = _data.Length;
            // The check runs before the duplicate test, so adding an item that is already present
            // to a full set still grows it.
            if (capacity == _count)
            {
                // Growth goes 0 to 4, then doubles: 4, 8, 16.
                int newCapacity = capacity == 0 ? DefaultInitialCapacity : capacity * CapacityMultiplier;
                ReallocateAndCopy(newCapacity);
            }
            bool added = Add(_data, _bucketStartIndices, ref _count, ref item);
            return added;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        private const int EmptyNode = -1;

        /// <summary>
        /// Removes all elements from a set.
        /// </summary>
        public void Clear()
        {
            // Resetting whole nodes also drops item references; capacity and bucket count are
            // kept.
            Node emptyNode = new Node()
            {
                IndexOfNext = EmptyNode,
            };

            int dataIdx;
            int dataLength = _data.Length;
            for (dataIdx = 0; dataIdx < dataLength; dataIdx++)
            {
                _data[dataIdx] = emptyNode;
                // This index is in range because there are at least as many buckets as slots.
                _bucketStartIndices[dataIdx] = -1;
            }

            int bucketIdx;
            int bucketLength = _bucketStartIndices.Length;
            for (bucketIdx = _data.Length; bucketIdx < bucketLength; bucketIdx++)
            {
                _bucketStartIndices[bucketIdx] = -1;
            }

            _count = 0;
        }

        /// <summary>
        /// Determines whether a set contains the specified element.
        /// </summary>
        /// <param name="item">The element to locate in the set.</param>
        /// <returns>``true`` if the set contains the specified element; otherwise, ``false``.</returns>
        public bool Contains(T item)
        {
            int lastIndex;
            int index = IndexOf(ref item, out lastIndex);
            bool found = index != -1;
            return found;
        }

        /// <summary>
        /// Removes the specified element from a set.
        /// </summary>
        /// <param name="item">The element to remove.</param>
        /// <returns>true if the element is successfully found and removed; otherwise, false. This method returns false if item is not found in the set.</returns>
        public bool Remove(T item)
        {
            int lastIndex;
            int index = IndexOf(ref item, out lastIndex);
            if (index != -1)
            {
                RemoveAt(index, lastIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the number of elements that are contained in a set.
        /// </summary>
        public int Count
        {
            get { return _count; }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets a value that indicates whether the set is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool isEmpty = _count == 0;
                return isEmpty;
            }
        }

        /// <summary>
        /// Returns the slot holding item, or -1. indexOfPrevious is the slot before it in the
        /// chain, or -1 when the item heads its bucket.
        /// </summary>
        private int IndexOf(ref T item, out int indexOfPrevious)
        {
            indexOfPrevious = -1;
            // Avoids the modulo by zero in GetBucket for a set with zero capacity.
            if (_bucketStartIndices.Length == 0)
            {
                return -1;
            }
            int bucket = GetBucket(ref item, _bucketStartIndices.Length);
            int index = _bucketStartIndices[bucket];

            while (index != -1)
            {
                if (_comparer.Equals(_data[index].Item, item))
                {
                    return index;
                }
                indexOfPrevious = index;
                index = _data[index].IndexOfNext;
            }

            return -1;
        }

        /// <summary>
        /// Unlinks the node, then moves the last node into the hole so storage stays dense. This
        /// changes item order: the former last item now sits at index.
        /// </summary>
        private void RemoveAt(int index, int indexOfPrevious)
        {
            int indexOfNext = _data[index].IndexOfNext;
            if (indexOfPrevious == -1)
            {
                int bucket = GetBucket(ref _data[index].Item, _bucketStartIndices.Length);
                _bucketStartIndices[bucket] = indexOfNext;
            }
            else
            {
                _data[indexOfPrevious].IndexOfNext = indexOfNext;
            }

            // After the decrement, _count is the index of the last node, the one to move.
            _count--;
            if (index != _count)
            {
                int lastBucket = GetBucket(ref _data[_count].Item, _bucketStartIndices.Length);
                indexOfPrevious = -1;
                // Finds the node that links to the last slot. The removed node was already
                // unlinked, so this walk no longer passes through it.
                for (int i = _bucketStartIndices[lastBucket]; i != _count; i = _data[i].IndexOfNext)
                {
                    indexOfPrevious = i;
                }

                indexOfNext = _data[_count].IndexOfNext;
                _data[index] = new Node()
                {
                    Item = _data[_count].Item,
                    IndexOfNext = indexOfNext,
                };

                if (indexOfPrevious == -1)
                {
                    _bucketStartIndices[lastBucket] = index;
                }
                else
                {
                    _data[indexOfPrevious].IndexOfNext = index;
                }
            }
            // Restores the free-slot invariant so a later Add can append here without setting
            // IndexOfNext.
            _data[_count] = new Node()
            {
                IndexOfNext = -1,
            };
        }

        /// <summary>
        /// Ensures that the hash set can hold up to ``newCapacity``
        /// entries without any further expansion of its backing storage
        /// </summary>
        private void ReallocateAndCopy(int newCapacity)
        {
            // Reinserting in storage order keeps every item at the same index. The loop advances
            // only when Add stores an item, so it relies on the current items being distinct under
            // the comparer. newCapacity must be at least _count.
            Node[] newData;
            int[] newBucketStartIndices;
            Allocate(newCapacity, out newData, out newBucketStartIndices);

            int count = 0;
            while (count < _count)
            {
                Add(newData, newBucketStartIndices, ref count, ref _data[count].Item);
            }
            _data = newData;
            _bucketStartIndices = newBucketStartIndices;
        }

        /// <summary>
        /// Gets the number of elements that the ``HashSet{T}`` can contain without
        /// resizing.
        /// </summary>
        public int Capacity
        {
            // Counts item slots; the bucket array is about 4/3 this size.
            get { return _data.Length; }
        }

        /// <summary>
        /// Ensures that the hash set can hold up to ``minCapacity`` entries
        /// without any further expansion of its backing storage.
        /// </summary>
        /// <param name="minCapacity">The minimum capacity desired.</param>
        public void Reserve(int minCapacity)
        {
            // This can also shrink: a set with Count 2 and Capacity 8 asked for 0 reallocates to
            // 2. An unchanged capacity skips the copy.
            int newCapacity = M.Max(minCapacity, _count);
            if (newCapacity != _data.Length)
            {
                ReallocateAndCopy(newCapacity);
            }
        }

        /// <summary>
        /// Adds the elements of the specified collection to the ``HashSet{T}``.
        /// </summary>
        /// <param name="collection">The collection whose elements should be added to the ``HashSet{T}``.</param>
        public void AddAll(ICollection<T> collection)
        {
            // Counts every incoming item, duplicates included. When the current capacity is larger
            // than this total, Reserve shrinks to it.
            int requiredCapacity = _count + collection.Count;
            Reserve(requiredCapacity);

            foreach (var item in collection)
            {
                T element = item;
                // Room was already reserved, so the private overload is called directly and the
                // capacity check in the public Add is skipped.
                Add(_data, _bucketStartIndices, ref _count, ref element);
            }
        }

        #region IEnumerable<T> Members
        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Enumerates the elements of a ``HashSet{T}``.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            private HashSet<T> _owner;
            private int _index;
            private bool _removed;

            internal Enumerator(HashSet<T> owner)
            {
                _owner = owner;
                _index = -1;
                _removed = false;
            }

            /// <summary>
            /// Gets the element at the current position of the enumerator.
            /// </summary>
            public T Current
            {
                // Valid only after MoveNext returned true; items come in storage order, not bucket
                // order.
                get { return _owner._data[_index].Item; }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// 
            /// </summary>
            /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
            public bool MoveNext()
            {
                _index++;
                _removed = false;
                bool moved = _index < _owner._count;
                return moved;
            }

            public void Remove()
            {
                // RemoveAt moves the last item into this slot, so stepping back lets the next
                // MoveNext visit it instead of skipping it.
                _owner.Remove(_owner._data[_index].Item);
                _index--;
                _removed = true;
            }

            public void Dispose() { }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    T cur = Current;
                    return cur;
                }
            }

            void System.Collections.IEnumerator.Reset()
            {
                _index = -1;
                _removed = false;
            }
        }
        #endregion IEnumerable<T> Members
        private int Collisions
        {
            get
            {
                int notEmptyBuckets = 0;
                for (int i = 0; i < _bucketStartIndices.Length; i++)
                {
                    if (_bucketStartIndices[i] != -1)
                    {
                        notEmptyBuckets++;
                    }
                }
                // Every item after the first in a bucket counts as one collision: 5 items in 3
                // non-empty buckets give 2.
                int collisions = _count - notEmptyBuckets;
                return collisions;
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < _count; i++)
            {
                // Copies Count items in storage order, starting at arrayIndex.
                array[arrayIndex + i] = _data[i].Item;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            Enumerator enumerator = GetEnumerator();
            return enumerator;
        }
        #endregion ICollection<T> Members
    }
}
