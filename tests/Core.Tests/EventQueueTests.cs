/*
 * Tests EventQueue. It holds events of any type until they are dequeued, then hands each one to
 * the listeners registered for that event's type.
 */
using System;
using System.Collections.Generic;
using Core.Events;
using Xunit;

namespace Core.Tests
{
    public class EventQueueTests
    {
        [Fact]
        public void Dequeue_DeliversEventsOfSeveralTypesOneAtATimeInQueuedOrder()
        {
            var queue = new EventQueue();
            var received = new List<string>();
            queue.Register<int>(number => received.Add($"int {number}"));
            queue.Register<string>(text => received.Add($"string {text}"));

            queue.Enqueue(1);
            // Emit only queues the event here, like Enqueue: Count is 3 and nothing has been
            // received before the first Dequeue.
            queue.Emit("a");
            queue.Enqueue(2);
            Assert.Equal(3, queue.Count);
            Assert.Empty(received);

            // Each Dequeue delivers exactly one event, the oldest, whatever its type.
            queue.Dequeue();
            Assert.Equal(new[] { "int 1" }, received);
            Assert.True(queue.TryDequeue());
            Assert.True(queue.TryDequeue());

            Assert.Equal(new[] { "int 1", "string a", "int 2" }, received);
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void EmptyQueue_DequeueThrows_TryDequeueAnswersFalse()
        {
            var queue = new EventQueue();

            // Dequeue on an empty queue throws InvalidOperationException, while TryDequeue returns
            // false.
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
            Assert.False(queue.TryDequeue());
        }

        [Fact]
        public void Clear_DropsPendingEvents_AndKeepsListeners()
        {
            var queue = new EventQueue();
            var received = new List<int>();
            queue.Register<int>(received.Add);
            queue.Enqueue(1);
            queue.Enqueue(2);

            // Clear removes events 1 and 2 but keeps the listener, so only 3 is delivered.
            queue.Clear();
            queue.Enqueue(3);
            queue.Dequeue();

            Assert.Equal(new[] { 3 }, received);
            Assert.False(queue.TryDequeue());
        }

        [Fact]
        public void Unregister_StopsDelivery()
        {
            var queue = new EventQueue();
            var received = new List<int>();
            Action<int> listener = received.Add;
            queue.Register(listener);
            queue.Unregister(listener);

            queue.Enqueue(1);
            queue.Dequeue();

            Assert.Empty(received);
            // Unregistering a listener that is no longer registered throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => queue.Unregister(listener));
        }
    }
}
