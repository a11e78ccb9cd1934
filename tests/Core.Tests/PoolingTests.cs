/*
 * Tests Pool<T>, which reuses IPoolable instances, and the scoped collections, which go back to a
 * shared pool when disposed.
 */
using System;
using Core.Collections.Scoped;
using Core.Pooling;
using Xunit;

namespace Core.Tests
{
    public class PoolingTests
    {
        private class Poolable : IPoolable
        {
            public int Value;
            /// <summary>
            /// Clear resets Value, so a reused instance can be seen to have been cleared.
            /// </summary>
            public void Clear() => Value = 0;
        }

        [Fact]
        public void Retrieve_GivesBackAReturnedInstanceClearedBeforeMakingANewOne()
        {
            var pool = new Pool<Poolable>();
            var first = pool.Retrieve();
            first.Value = 5;

            pool.Return(first);
            var again = pool.Retrieve();
            // The one returned instance was taken by again, so the pool builds a new one for
            // fresh.
            var fresh = pool.Retrieve();

            Assert.Same(first, again);
            Assert.Equal(0, again.Value);
            Assert.NotSame(first, fresh);
        }

        [Fact]
        public void Pool_RejectsNullAndUseAfterDispose()
        {
            var pool = new Pool<Poolable>();
            var instance = pool.Retrieve();

            // Return(null) throws ArgumentNullException. After Dispose, both Retrieve and Return
            // throw ObjectDisposedException.
            Assert.Throws<ArgumentNullException>(() => pool.Return(null));
            pool.Dispose();
            Assert.Throws<ObjectDisposedException>(() => pool.Retrieve());
            Assert.Throws<ObjectDisposedException>(() => pool.Return(instance));
        }

        [Fact]
        public void ScopedCollections_DisposeReturnsThemEmptyToTheirPool()
        {
            var list = ScopedList<int>.Get(new[] { 1, 2, 3 });
            Assert.Equal(new[] { 1, 2, 3 }, list);
            list.Dispose();

            using (var again = ScopedList<int>.Get(new[] { 4 }))
            {
                // Get hands back the same list instance after Dispose, holding only the newly
                // given items.
                Assert.Same(list, again);
                Assert.Equal(new[] { 4 }, again);
            }

            var set = ScopedHashSet<string>.Get();
            set.Add("a");
            set.Dispose();
            var nextSet = ScopedHashSet<string>.Get();

            Assert.Same(set, nextSet);
            Assert.Empty(nextSet);
            // Disposing nextSet returns it to the pool, as the earlier Dispose did.
            nextSet.Dispose();
        }
    }
}
