/*
 * List borrowed from a pool, with one static pool for each element type. Get retrieves an
 * instance, optionally appending items from a sequence, and Dispose returns the list to the pool.
 */
using System;
using System.Collections.Generic;
using Core.Pooling;
using JetBrains.Annotations;

namespace Core.Collections.Scoped
{
    public class ScopedList<T> : List<T>, IDisposable, IPoolable
    {
        private static Pool<ScopedList<T>> _pool = new Pool<ScopedList<T>>();

        public static ScopedList<T> Get()
        {
            return _pool.Retrieve();
        }

        public static ScopedList<T> Get(IEnumerable<T> collection)
        {
            var instance = _pool.Retrieve();
            
            // Appends to whatever the retrieved list holds; a null collection makes AddRange
            // throw.
            instance.AddRange(collection);

            return instance;
        }

        public void Dispose()
        {
            _pool.Return(this);
        }
    }
}
