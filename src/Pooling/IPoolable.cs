/*
 * Poolable object; List and HashSet subclasses satisfy Clear by inheritance.
 */
namespace Core.Pooling
{
    public interface IPoolable
    {
        void Clear();
    }
}
