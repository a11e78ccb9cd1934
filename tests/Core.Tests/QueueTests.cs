/*
 * Checks that Core.Collections.Queue<string>, used through IInputQueue and IOutputQueue, gives
 * items back first in, first out, and that Peek and Contains remove nothing.
 */
using Core.Collections;
using Xunit;

namespace Core.Tests
{
    public class QueueTests
    {
        [Fact]
        public void QueueSides_GiveItemsBackFirstInFirstOut()
        {
            var queue = new Queue<string>();
            IInputQueue<string> input = queue;
            IOutputQueue<string> output = queue;

            input.Enqueue("a");
            input.Enqueue("b");

            Assert.Equal("a", output.Peek());
            Assert.True(output.Contains("b"));
            Assert.False(output.Contains("c"));
            Assert.Equal("a", output.Dequeue());
            Assert.Equal("b", output.Dequeue());
            Assert.Empty(queue);
        }
    }
}
