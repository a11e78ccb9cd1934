/*
 * HashSet borrowed from a pool: Get retrieves an instance, and Dispose returns it rather than
 * releasing anything, so a using block bounds the borrow.
 */
using System;
using System.Collections.Generic;
using Core.Pooling;

namespace Core.Collections.Scoped
{
    public class ScopedHashSet<T> : HashSet<T>, IDisposable, IPoolable
    {
        /// <summary>
        /// One pool for each closed generic type.
        /// </summary>
        private static Pool<ScopedHashSet<T>> _pool = new Pool<ScopedHashSet<T>>();

        public static ScopedHashSet<T> Get()
        {
            return _pool.Retrieve();
        }

        public void Dispose()
        {
            _pool.Return(this);
        }
    }
}
