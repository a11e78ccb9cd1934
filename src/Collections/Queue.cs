/*
 * Framework queue that also exposes IInputQueue<T> and IOutputQueue<T> through explicit
 * implementations that forward to the base methods.
 */
using System.Collections.Generic;

namespace Core.Collections
{
    public class Queue<T> : System.Collections.Generic.Queue<T>, IInputQueue<T>, IOutputQueue<T>
    {
        public Queue() : base()                                       { }
        public Queue(int capacity) : base(capacity)                   { }
        public Queue(IEnumerable<T> collection) : base(collection) { }

        void IInputQueue<T>.Enqueue(T item) => Enqueue(item);

        /// <summary>
        /// An empty queue makes the base Dequeue and Peek throw InvalidOperationException.
        /// </summary>
        T IOutputQueue<T>.Dequeue() => Dequeue();
        T IOutputQueue<T>.Peek() => Peek();
        bool IOutputQueue<T>.Contains(T item) => Contains(item);
    }
}
