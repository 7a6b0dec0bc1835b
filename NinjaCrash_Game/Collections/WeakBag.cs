using System;
using System.Collections.Generic;
using System.Linq;

namespace NinjaCrash.Collections
{
    /// <summary>
    /// Represents a set that does not enforce strong references to its elements.
    /// It thus allows its elements to be garbage-collected if they are not
    /// used from anywhere else. The ``WeakBag`` does not remove garbage-collected
    /// elements from its memory immediately; their slots are reused by later
    /// calls to ``Add()``.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public sealed class WeakBag<T> : ICollection<T> where T : class
    {
        #region Fields
        /// <summary>
        /// One weak reference per slot. Slots whose target was collected, cleared or removed stay
        /// in the list and are refilled by Add, so the list never shrinks.
        /// </summary>
        private readonly List<WeakReference> _references;
        /// <summary>
        /// Raised by every Add, Clear and successful Remove, and enumerators compare against it.
        /// Garbage collection does not change it.
        /// </summary>
        private int _version;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.WeakBag`1"/> class that is empty.
        /// </summary>
        public WeakBag()
        {
            _references = new List<WeakReference>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.WeakBag`1"/> class that is empty and has
        /// a specified initial capacity.
        /// </summary>
        /// <param name="capacity">The number of elements that the new bag can initially store.</param>
        public WeakBag(int capacity)
        {
            _references = new List<WeakReference>(capacity);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.Collections.WeakBag`1"/> class that contains
        /// elements copied from a specified collection and that has sufficient capacity
        /// to accommodate the number of elements copied.
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new bag.</param>
        /// <exception cref="System.ArgumentNullException">The specified collection is null.</exception>
        public WeakBag(IEnumerable<T> collection)
        {
            // A null element here yields a slot that is dead from the start, which Add can later
            // reuse.
            _references = new List<WeakReference>(from item in collection select new WeakReference(item));
        }
        #endregion Constructors

        #region ICollection<T> Members
        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item">The object to add to the collection.</param>
        /// <exception cref="System.ArgumentNullException">``item`` is ``null``.</exception>
        public void Add(T item)
        {
            if (item == null) throw new ArgumentNullException("item");

            // Try to insert the reference into a released slot
            foreach (var reference in _references)
            {
                // The first dead slot is reused, whatever emptied it. Setting Target does not
                // modify the list, so this foreach stays valid, and the method returns right away.
                if (!reference.IsAlive)
                {
                    reference.Target = item;
                    _version++;
                    return;
                }
            }
            
            // No released slot found, append a new reference to the slot list.
            _references.Add(new WeakReference(item));
            _version++;
        }

        /// <summary>
        /// Removes all elements from the bag.
        /// </summary>
        public void Clear()
        {
            // Slots are emptied, not removed, so the list keeps its length and later Add calls
            // refill them.
            foreach (var reference in _references)
            {
                reference.Target = null;
            }

            _version++;
        }

        /// <summary>
        /// Copies the elements that are still alive to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The index in the array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies only the items alive during this enumeration. The array needs room for them
            // from arrayIndex on, and a size read earlier from Count may differ because collection
            // can run at any time.
            foreach (T item in this)
            {
                array[arrayIndex] = item;
                arrayIndex++;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the bag.
        /// </summary>
        /// <param name="item">The object to remove from the bag.</param>
        /// <returns>``true`` if item was found and removed from the bag; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">``item`` is ``null``.</exception>
        public bool Remove(T item)
        {
            if (item == null) throw new ArgumentNullException("item");
            foreach (var reference in _references)
            {
                // Dead slots give null here, which the cast accepts. Matching uses item.Equals,
                // not reference identity, and only the first matching slot is cleared.
                T targetAsT = (T)reference.Target;
                if (item.Equals(targetAsT))
                {
                    reference.Target = null;
                    _version++;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the number of elements actually contained in the bag.
        /// </summary>
        public int Count
        {
            // Scans every slot on each call. The result can be stale at once, because an element
            // may be collected right after it was counted.
            get
            {
                int count = 0;
                foreach (var reference in _references)
                {
                    if (reference.IsAlive)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        bool ICollection<T>.Contains(T item)
        {
            throw new NotSupportedException();
        }
        #endregion ICollection<T> Members

        #region IEnumerable<T> Members
        /// <summary>
        /// Returns an enumerator that iterates through the bag.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The collection has been modified while the bag is being enumerated.</exception>
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        private int Version
        {
            get { return _version; }
        }

        private List<WeakReference>.Enumerator GetReferenceEnumerator()
        {
            return _references.GetEnumerator();
        }

        #region Nested type: Enumerator
        /// <summary>
        /// Enumerates the elements of a ``WeakBag{T}``.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            #region Fields
            /// <summary>
            /// Being a struct, each copy carries its own position and advances independently over
            /// the same list.
            /// </summary>
            private readonly WeakBag<T> _weakBag;
            private readonly int _version;

            private List<WeakReference>.Enumerator _en;
            private T _current;
            #endregion Fields

            internal Enumerator(WeakBag<T> weakBag)
            {
                _weakBag = weakBag;
                // Snapshot of the bag's version. Any later Add, Clear or successful Remove makes
                // MoveNext throw.
                _version = weakBag.Version;
                _en = weakBag.GetReferenceEnumerator();
                _current = null;
            }

            /// <summary>
            /// Gets the element at the current position of the enumerator.
            /// </summary>
            public T Current
            {
                get { return _current; }
            }

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// 
            /// </summary>
            /// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
            /// <exception cref="System.InvalidOperationException">The collection has been modified while the bag is being enumerated.</exception>
            public bool MoveNext()
            {
                // Checked once per call, before advancing. Elements collected in the meantime do
                // not trigger this and are simply skipped.
                if (_version != _weakBag.Version)
                {
                    throw new InvalidOperationException("The collection has been modified.");
                }
                while (_en.MoveNext())
                {
                    // Storing the target in a field holds a strong reference, so the current
                    // element cannot be collected while it is Current.
                    _current = (T)_en.Current.Target;
                    // Null means a dead slot, so scanning continues instead of yielding it.
                    if (_current != null)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Releases all resources used by this ``Enumerator``.
            /// </summary>
            public void Dispose()
            {
                _en.Dispose();
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            void System.Collections.IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }
            #endregion Nested type: Enumerator
        }
        #endregion IEnumerable<T> Members

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
