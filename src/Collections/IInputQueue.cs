/*
 * Queue inputs, generic per call or fixed by a contravariant type parameter.
 */
namespace Core.Collections
{
    public interface IInputQueue
    {
        void Enqueue<T>(T item);
    }

    public interface IInputQueue<in T>
    {
        void Enqueue(T item);
    }
}
