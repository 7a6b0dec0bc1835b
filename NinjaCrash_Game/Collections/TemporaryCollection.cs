namespace NinjaCrash.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines a collection that temporarily stores items until an instance of
    /// this object is disposed.
    /// </summary>
    public struct TemporaryCollection<T> : IDisposable
    {
        /// <summary>
        /// Holds the caller's collection by reference. Every copy of this struct clears the same
        /// collection.
        /// </summary>
        private readonly ICollection<T> _collection;

        /// <summary>
        /// Initializes an instance of this type.
        /// </summary>
        public TemporaryCollection(ICollection<T> collection)
        {
            _collection = collection;
        }

        /// <summary>
        /// Clears the underlying <see cref="ICollection&lt;T>"/> that backs
        /// this object.
        /// </summary>
        public void Dispose()
        {
            // A default instance has no collection, so disposing it throws NullReferenceException.
            _collection.Clear();
        }
    }
}
