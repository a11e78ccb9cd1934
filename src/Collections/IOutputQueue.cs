/*
 * Read side of a queue: remove, inspect or search items.
 */
namespace Core.Collections
{
    public interface IOutputQueue<T>
    {
        T Dequeue();
        T Peek();
        bool Contains(T item);
    }
}
