namespace Core.States
{
    /// <summary>
    /// Common base of every state handle, whatever its argument count; the state machine keys its
    /// containers by it.
    /// </summary>
    public interface IBaseStateHandle
    {
    }
}
