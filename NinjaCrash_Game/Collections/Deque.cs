#region Using Statements
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace NinjaCrash.Collections
{
    /// <summary>
    /// An implementation of a double-ended collection. This collection
    /// mimics the behavior of List&lt;T> but can also be used as a Stack,
    /// Queue, or Deque. Like List&lt;T>, it can act as an unordered collection
    /// if the items are always added to the end and removed via RemoveAt().
    /// </summary>
    /// <typeparam name="T">The type of items contained in this deque.</typeparam>
    public sealed class Deque<T> : IList<T>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Deque&lt;T>"/> class that is empty, has the specified initial capacity, and uses the specified equality comparer for the type of item.
        /// </summary>
        public Deque(int capacity, IEqualityComparer<T> comparer)
        {
            // Capacity may be zero. ArrayIndex divides by the length, so every adding path grows
            // the array before calling it.
            _data = new T[capacity];
            _comparer = comparer;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Deque&lt;T>"/> class that contains items copied from the specified collection and uses the specified equality comparer for the type of item.
        /// </summary>
        public Deque(ICollection<T> collection, IEqualityComparer<T> comparer)
        {
            // The array is sized exactly to the collection with _start at 0. The first Add doubles
            // it, or allocates DefaultInitialCapacity if the collection was empty. Count must
            // match what the collection enumerates.
            int collectionCount = collection.Count;
            _data = new T[collectionCount];
            _comparer = comparer;

            foreach (T item in collection)
            {
                _data[_count] = item;
                ++_count;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Deque&lt;T>"/> class that is empty, has the default initial capacity, and uses the specified equality comparer for the type of item.
        /// </summary>
        public Deque(IEqualityComparer<T> comparer)
            : this(DefaultInitialCapacity, comparer)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Deque&lt;T>"/> class that contains items copied from the specified collection and uses the default equality comparer for the type of item.
        /// </summary>
        public Deque(ICollection<T> collection)
            : this(collection, EqualityComparer<T>.Default)
        {
        }
        #endregion


        #region IList<T> Members

        /// <summary>
        /// Gets a value indicating if the collection is a read-only collection. This is always
        /// false for a Deque.
        /// </summary>
        /// <value>false</value>
        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }


        /// <summary>
        /// Copies the elements of the <see cref="Deque&lt;T>"/> to an array, starting at the specified array index.
        /// </summary>
        /// <param name="array">The array that receives the elements.</param>
        /// <param name="arrayIndex">The index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies in logical order, unwrapping the ring. The target needs room for Count items
            // from arrayIndex.
            for (int i = 0; i < _count; ++i)
            {
                int index = ArrayIndex(i);
                array[arrayIndex + i] = _data[index];
            }
        }

        #endregion
        

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator&lt;T>"/> that can be used to iterate 
        /// through the collection.
        /// </returns>
        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return GetEnumerator(); }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="System.Collections.IEnumerator"/> object that can be used to iterate 
        /// through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            Enumerator result = GetEnumerator();
            return result;
        }


        #endregion


        #region Public Properties


        /// <summary>
        /// Gets the number of elements contained in the <see cref="Deque&lt;T>"/>.
        /// </summary>
        /// <value>Gets the number of elements contained in the <see cref="Deque&lt;T>"/>.</value>
        public int Count
        {
            get { return _count; }
        }


        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        public T this[int index]
        {
            get
            {
                // Precondition 0 <= index < Count, not checked here. ArrayIndex wraps any
                // non-negative index modulo capacity, so an index at or past Count maps onto some
                // slot instead of throwing.
                int arrayIndex = ArrayIndex(index);
                return _data[arrayIndex];
            }
            set
            {
                int arrayIndex = ArrayIndex(index);
                _data[arrayIndex] = value;
            }
        }
        #endregion


        #region Public Methods


        /// <summary>
        /// Adds a object to the end of the <see cref="Deque&lt;T>"/>.
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            int capacity = _data.Length;

            // Allocate a new array if necessary. We could just use Array.Resize(...), but we can
            // avoid a couple copies by rolling our own.
            if (capacity == _count)
            {
                // Doubles capacity, e.g. 4 to 8. ReallocateAndCopy also unwraps the items, so
                // _start becomes 0.
                int newCapacity = (capacity == 0) ? DefaultInitialCapacity : capacity * CapacityMultiplier;
                ReallocateAndCopy(newCapacity);
            }

            // The first free slot sits just past the last item and wraps to the array front, e.g.
            // capacity 8, _start 6, count 3 gives slot 1.
            int index = ArrayIndex(_count);
            _data[index] = item;
            ++_count;
        }


        /// <summary>
        /// Add all of the items contained in the specified collection.
        /// </summary>
        /// <param name="collection">The collection whose items are added to this collection.</param>
        public void AddAll(ICollection<T> collection)
        {
            // Allocate what we need.
            int requestedCapacity = _count + collection.Count;
            // Reserve sets capacity to exactly this total, so a larger array shrinks to it, e.g.
            // capacity 16, count 2, adding 3 reallocates to 5.
            Reserve(requestedCapacity);

            // Copy the items into the underlying array. All memory allocation is done
            // before we do any copying, which provides the strong exception guarantee.
            foreach (T item in collection)
            {
                int index = ArrayIndex(_count);
                _data[index] = item;
                ++_count;
            }
        }


        /// <summary>
        /// Removes all items from the <see cref="Deque&lt;T>"/>.
        /// </summary>
        public void Clear()
        {
            // Keeps the capacity and _start. Only the used slots are reset to default(T).
            Resize(0);
        }


        /// <summary>
        /// Determines whether the <see cref="Deque&lt;T>"/> contains a specific value.
        /// </summary>
        /// <param name="item"></param>
        public bool Contains(T item)
        {
            int index = IndexOf(item);
            bool result = index != -1;
            return result;
        }


        /// <summary>
        /// Determines the index of a specific item in the <see cref="Deque&lt;T>"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="Deque&lt;T>"/>.</param>
        /// <returns>The index of the item.</returns>
        public int IndexOf(T item)
        {
            // Returns the first match in logical order using _comparer, or -1 when absent or
            // empty.
            for (int i = 0; i < _count; ++i)
            {
                int arrayIndex = ArrayIndex(i);

                if (_comparer.Equals(_data[arrayIndex], item))
                {
                    return i;
                }
            }

            return -1;
        }


        /// <summary>
        /// Inserts an item to the <see cref="Deque&lt;T>"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> 
        /// should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="Deque&lt;T>"/>.</param>
        /// <remarks>This is O(n) unless index is Count. For other values of index, this shifts parts of the array.</remarks>
        public void Insert(int index, T item)
        {
            // Requires 0 <= index <= Count. When full, one pass builds the new array with a gap at
            // index instead of reallocating and then shifting.
            int capacity = _data.Length;

            // Allocate a new array if necessary. We could just use Array.Resize(...), but we can
            // avoid a couple copies by rolling our own.
            int fillIndex;
            if (capacity == _count)
            {
                int newCapacity = (capacity == 0) ? DefaultInitialCapacity : capacity * CapacityMultiplier;
                T[] newData = new T[newCapacity];

                // E.g. capacity 4, index 1: item 0 goes to slot 0 and items 1..3 to slots 2..4,
                // leaving slot 1 free in the new 8-slot array.
                for (int i = 0; i < index; ++i)
                {
                    fillIndex = ArrayIndex(i);
                    newData[i] = _data[fillIndex];
                }

                for (int i = index; i < _count; ++i)
                {
                    fillIndex = ArrayIndex(i);
                    newData[i + 1] = _data[fillIndex];
                }

                _data = newData;
                // Items were written unwrapped, so the ring starts at slot 0.
                _start = 0;
            }
            // Items after the insertion must be shifted down
            else
            {
                // Starts at the free slot after the last item and walks back to index, moving each
                // predecessor up one. ArrayIndex handles the wrap.
                fillIndex = ArrayIndex(_count);

                for (int i = _count; i > index; --i)
                {
                    int copyIndex = ArrayIndex(i - 1);
                    _data[fillIndex] = _data[copyIndex];
                    fillIndex = copyIndex;
                }
            }

            // Insert the item
            fillIndex = ArrayIndex(index);
            // The slot at index is now free, or holds a copy that was shifted up, so it is
            // overwritten.
            _data[fillIndex] = item;
            ++_count;
        }


        /// <summary>
        /// Removes the first occurrence of a specific object from the 
        /// <see cref="Deque&lt;T>"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="Deque&lt;T>"/>.</param>
        /// <returns>true if the item was found and removed; otherwise, false. This
        /// method also returns false if <paramref name="item"/> was not found in the
        /// <see cref="Deque&lt;T>"/>.</returns>
        public bool Remove(T item)
        {
            // Only the first match is removed.
            int index = IndexOf(item);

            if (index != -1)
            {
                RemoveAt(index);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Removes the object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        /// <remarks>This is O(n) unless index is (Count - 1).</remarks>
        public void RemoveAt(int index)
        {
            // Starting from the item to remove, all subsequent items must be shifted down to
            // to fill the hole left by the removed item. For example:
            //
            // Before:
            // [**start**] item2, item3, item4, ... , itemN, ********, ... ********, empty
            //
            // After:
            // [*******start*******] item3, item4, ... , itemN, ********, ... ********, empty

            int copyTo = ArrayIndex(index);
            // Requires 0 <= index < Count. The tail always shifts, even at index 0. RemoveFirst
            // removes the front without shifting.
            int copyFrom;
            for (int i = index, lastIndex = _count - 1; i < lastIndex; ++i, copyTo = copyFrom)
            {
                copyFrom = ArrayIndex(i + 1);
                _data[copyTo] = _data[copyFrom];
            }

            --_count;

            // After the decrement this is the old last slot, which now duplicates its neighbour.
            // Clearing it keeps vacated slots at default(T).
            copyTo = ArrayIndex(_count);
            _data[copyTo] = default(T);
        }

        #endregion


        #region Capacity and Length Operations

        /// <summary>
        /// Gets the number of elements for which space is available.
        /// </summary>
        /// <value>Gets the number of elements for which space is available.</value>
        public int Capacity
        {
            get 
            {
                int result = _data.Length;
                return result; 
            }
        }


        /// <summary>
        /// Sets the capacity of the <see cref="Deque&lt;T>"/> to the larger of
        /// <paramref name="minCapacity"/> and the current item count.
        /// </summary>
        /// <param name="minCapacity">The requested minimum capacity.</param>
        /// <remarks>
        /// If this method returns successfully, the <see cref="Deque&lt;T>"/> has
        /// a capacity >= <paramref name="minCapacity"/>. The capacity may shrink,
        /// but never below the current item count.
        /// </remarks>
        public void Reserve(int minCapacity)
        {
            // Never below _count, so no items are lost, e.g. count 3 with Reserve(1) gives
            // capacity 3. Any size other than the current length reallocates, even downward.
            int requestedCapacity = Math.Max(minCapacity, _count);

            if (requestedCapacity != _data.Length)
            {
                ReallocateAndCopy(requestedCapacity);
            }
        }


        /// <summary>
        /// Resize the <see cref="Deque&lt;T>"/> so that it has the specified item count.
        /// </summary>
        /// <param name="newCount">The requested number of items in the Deque.</param>
        /// <remarks>
        /// If <paramref name="newCount"/> is less than the Deque.Count (count shrink),
        /// the data at the end of the Deque will be &quot;forgotten&quot; and assigned the default
        /// item; the count will shrink, but the capacity will remain the same, because
        /// it is more efficient to grow back.
        /// 
        /// If <paramref name="newCount"/> is more than the Deque.Count (count grow),
        /// the count is increased. If the new count is more than the existing Deque.Capacity,
        /// then additional space is allocated.
        /// </remarks>
        public void Resize(int newCount)
        {
            if (newCount > _data.Length)
            {
                // Grows to exactly newCount, not by CapacityMultiplier.
                ReallocateAndCopy(newCount);
            }
            else
            {
                // Runs only when shrinking. When growing within capacity, the slots taken in
                // already hold default(T), because every removal clears its slot.
                for (int i = newCount; i < _count; ++i)
                {
                    int index = ArrayIndex(i);
                    _data[index] = default(T);
                }
            }

            _count = newCount;
        } // Resize(int)

        #endregion


        #region Accessors


        /// <summary>
        /// Returns an enumerator that can iterate through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator&lt;T>"/> that can iterate through a collection.</returns>
        public Enumerator GetEnumerator()
        {
            // Returning the struct type lets foreach over a Deque run without boxing the
            // enumerator.
            Enumerator result = new Enumerator(this);
            return result;
        }


        /// <summary>
        /// Gets a value indicating whether the <see cref="Deque&lt;T>"/> is empty.
        /// </summary>
        /// <value>true if the <see cref="Deque&lt;T>"/> contains no items; otherwise, false.</value>
        public bool IsEmpty
        {
            get { return _count == 0; }
        }

        #endregion

        // For internal use only; no bounds checking is implemented.
        private int ArrayIndex(int listIndex)
        {
            int capacity = _data.Length;
            // Maps a logical index to a ring slot, e.g. capacity 8, _start 6, index 3 gives 1. A
            // zero-length array throws DivideByZeroException. A negative result from a negative
            // index is not wrapped.
            int result = (_start + listIndex) % capacity;
            return result;
        } // ArrayIndex(int)


        // Increases capacity and copies the items to the new array.
        private void ReallocateAndCopy(int newCapacity)
        {
            // Create the new array
            T[] newData = new T[newCapacity];

            // Copy the individual segments
            for (int i = 0; i < _count; ++i)
            {
                // newCapacity must be at least _count. Items are written in logical order, which
                // is why _start can reset to 0.
                int index = ArrayIndex(i);
                newData[i] = _data[index];
            }

            // Adjust the list
            _data = newData;
            _start = 0;
        } // ReallocateAndCopy(int)


        #region Implicit Stack and Queue Operations


        #region Stack Operations and Terminology

        /// <summary>
        /// Gets the last object in the <see cref="Deque&lt;T>"/>. This
        /// object can be thought of as the top of the stack.
        /// </summary>
        /// <value>The object at the end of the <see cref="Deque&lt;T>"/>.</value>
        public T Last
        {
            get 
            {
                // Requires Count > 0.
                int index = ArrayIndex(_count - 1);
                return _data[index];
            }
        }


        /// <summary>
        /// Removes the item at the end of the collection.
        /// This method can facilitate stack-like behavior.
        /// </summary>
        public void RemoveLast()
        {
            // Requires Count > 0. Clearing the slot drops the reference to the removed item.
            --_count;
            int index = ArrayIndex(_count);
            _data[index] = default(T);
        }

        #endregion


        #region Queue and Deque Operations and Terminology

        /// <summary>
        /// Gets the first object in the <see cref="Deque&lt;T>"/>. 
        /// This object can be thought of as the end of the queue or front of the deque.
        /// </summary>
        /// <value>The object at the front of the <see cref="Deque&lt;T>"/>.</value>
        public T First
        {
            // _start holds logical index 0. Requires Count > 0.
            get { return _data[_start]; }
        }


        /// <summary>
        /// Removes the first item in the collection.
        /// This method can facilitate queue-like behavior or destructive deque-like behavior.
        /// </summary>
        public void RemoveFirst()
        {
            --_count;
            _data[_start] = default(T);
            // O(1): the front advances instead of shifting, e.g. capacity 8, _start 7 wraps to 0.
            _start = (_start + 1) % _data.Length;
        }


        /// <summary>
        /// Adds an item to the front of the collection.
        /// This method can facilitate deque-like behavior.
        /// </summary>
        /// <param name="item">The item to push onto the front of the deque.</param>
        public void PushFront(T item)
        {
            int capacity = _data.Length;
            // Growth runs first and resets _start to 0, so the decrement below wraps to the last
            // slot. E.g. full at 4, the array grows to 8 and the item lands at slot 7.
            if (capacity == _count)
            {
                int newCapacity = (capacity == 0) ? DefaultInitialCapacity : capacity * CapacityMultiplier;
                ReallocateAndCopy(newCapacity);
            }

            ++_count;
            --_start;
            // C# % keeps the dividend's sign, so -1 is wrapped by hand rather than with modulo.
            if (_start < 0)
            {
                _start += _data.Length;
            }

            _data[_start] = item;
        }

        #endregion

        #endregion


        #region Implementation: Structs
        /// <summary>
        /// An implementation of the <see cref="IEnumerator&lt;T>"/> interface that 
        /// enumerates the contents of the <see cref="Deque&lt;T>"/>. This struct cannot
        /// be inherited.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            #region Constructors


            internal Enumerator(Deque<T> owner)
            {
                _owner = owner;
                // -1 puts the enumerator before the first item, so the first MoveNext lands on
                // index 0.
                _listIndex = -1;
                _removed = false;
            } // Enumerator(Deque<T>)

            #endregion


            #region Accessors

            /// <summary>
            /// Gets the element at the current position of the <see cref="IEnumerator&lt;T>"/>.
            /// </summary>
            /// <value>The element in the <see cref="Deque&lt;T>"/> at the current position of the <see cref="IEnumerator&lt;T>"/>.</value>
            public T Current
            {
                get
                {
                    // Valid only after MoveNext returned true. Reads and writes go straight to the
                    // owner's array, so setting Current changes the deque.
                    int index = _owner.ArrayIndex(_listIndex);
                    return _owner._data[index];
                }

                set
                {
                    int index = _owner.ArrayIndex(_listIndex);
                    _owner._data[index] = value;
                }
            } // Current(T)


            #endregion


            #region Move Methods


            /// <summary>
            /// Advances the enumerator to the next element of the <see cref="Deque&lt;T>"/>.
            /// </summary>
            /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
            public bool MoveNext()
            {
                ++_listIndex;
                _removed = false;
                // Count is read on every step, so the enumerator follows items added or removed
                // during enumeration instead of throwing.
                bool result = _listIndex < _owner._count;
                return result;
            } // MoveNext()


            /// <summary>
            /// Removes the item from the owning <see cref="Deque&lt;T>"/>
            /// that the enumerator is currently enumerating.
            /// </summary>
            public void Remove()
            {
                // Stepping back one makes the next MoveNext land on the item that shifted into the
                // removed slot. E.g. removing at 2 resumes at the former item 3.
                _owner.RemoveAt(_listIndex);
                --_listIndex;
                _removed = true;
            } // Remove()

            #endregion


            #region IEnumerator Members

            /// <summary>
            /// Releases all resources used by this instance.
            /// </summary>
            public void Dispose()
            {
                // We store no state that needs to be cleaned up.
            }


            /// <summary>
            /// Boxes value-type items.
            /// </summary>
            object IEnumerator.Current { get { T result = Current; return result; } }


            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            void IEnumerator.Reset()
            {
                _listIndex = -1;
                _removed = false;
            }


            #endregion


            #region Data

            /// <summary>
            /// Copying this struct copies the position but shares the owner.
            /// </summary>
            Deque<T> _owner;
            int _listIndex;
            bool _removed;

            #endregion
        } // Enumerator struct
        #endregion


        #region Data

        /// <summary>
        /// Also the capacity used when growing from zero.
        /// </summary>
        const int DefaultInitialCapacity = 4;
        const int CapacityMultiplier = 2;

        /// <summary>
        /// Invariant: logical item i lives at _data[(_start + i) % _data.Length], _count never
        /// exceeds _data.Length, and removals reset vacated slots to default(T).
        /// </summary>
        private T[] _data; // Underlying data. Differs from List<T> - in this implementation, the elements do not start at zero
        private int _start; // The start of the queue, deque, or stack
        private int _count; // The number of elements in the collection
        private readonly IEqualityComparer<T> _comparer;

        #endregion
    } // Deque<T>
}
