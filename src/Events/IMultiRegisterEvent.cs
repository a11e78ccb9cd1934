namespace Core.Events
{
    /// <summary>
    /// Event contract that also reports through RegisterCount how many callbacks are currently
    /// registered.
    /// </summary>
    public interface IMultiRegisterEvent : IEvent
    {
        int RegisterCount { get; }
    }

    /// <summary>
    /// Same RegisterCount on the one-argument event.
    /// </summary>
    public interface IMultiRegisterEvent<out TArg0> : IEvent<TArg0>
    {
        int RegisterCount { get; }
    }

    /// <summary>
    /// Same RegisterCount on the two-argument event.
    /// </summary>
    public interface IMultiRegisterEvent<out TArg0, out TArg1> : IEvent<TArg0, TArg1>
    {
        int RegisterCount { get; }
    }

    /// <summary>
    /// Same RegisterCount on the three-argument event.
    /// </summary>
    public interface IMultiRegisterEvent<out TArg0, out TArg1, out TArg2> : IEvent<TArg0, TArg1, TArg2>
    {
        int RegisterCount { get; }
    }

    /// <summary>
    /// Same RegisterCount on the four-argument event, the largest arity offered.
    /// </summary>
    public interface IMultiRegisterEvent<out TArg0, out TArg1, out TArg2, out TArg3> : IEvent<TArg0, TArg1, TArg2, TArg3>
    {
        int RegisterCount { get; }
    }
}
