/*
 * Checks the disposable collections from Core.Disposing using Item, which records its own name
 * when disposed and can be told to throw afterwards. For the list, the facts check reverse
 * disposal order and skipping of nulls. For the list, hash set and dictionary alike, they check
 * that a throwing item does not stop the rest and that the collection ends empty.
 */
using System;
using System.Collections.Generic;
using Core.Disposing;
using Xunit;

namespace Core.Tests
{
    public class DisposingTests
    {
        private class Item : IDisposable
        {
            private readonly string name;
            private readonly List<string> disposed;
            private readonly bool fails;

            public Item(string name, List<string> disposed, bool fails = false)
            {
                this.name = name;
                this.disposed = disposed;
                this.fails = fails;
            }

            public void Dispose()
            {
                // The name is recorded before the throw, so failing items still appear in the
                // disposed log.
                disposed.Add(name);
                if (fails)
                    throw new InvalidOperationException(name);
            }
        }

        [Fact]
        public void DisposableList_DisposesLastToFirst_SkipsNulls_AndEndsEmpty()
        {
            var disposed = new List<string>();
            var list = new DisposableList<Item> { new Item("a", disposed), null, new Item("b", disposed) };

            list.Dispose();

            // "b" is disposed before "a", and the null entry between them is passed over without
            // error.
            Assert.Equal(new[] { "b", "a" }, disposed);
            Assert.Empty(list);
        }

        [Fact]
        public void DisposableCollections_DisposeEveryItem_ThenThrowAllFailures()
        {
            var disposed = new List<string>();
            var list = new DisposableList<Item> { new Item("l1", disposed, true), new Item("l2", disposed), new Item("l3", disposed, true) };
            var set = new DisposableHashSet<Item> { new Item("s1", disposed, true), new Item("s2", disposed), new Item("s3", disposed, true) };
            var dictionary = new DisposableDictionary<int, Item>
            {
                [1] = new Item("d1", disposed, true), [2] = new Item("d2", disposed), [3] = new Item("d3", disposed, true),
            };

            foreach (IDisposable collection in new IDisposable[] { list, set, dictionary })
            {
                var exception = Assert.Throws<AggregateException>(collection.Dispose);
                // Two of the three items in each collection throw, so each AggregateException
                // holds two inner exceptions.
                Assert.Equal(2, exception.InnerExceptions.Count);
            }

            // Nine is three items in each of three collections: every item is disposed despite the
            // failures.
            Assert.Equal(9, disposed.Count);
            Assert.Empty(list);
            Assert.Empty(set);
            Assert.Empty(dictionary);
        }
    }
}
