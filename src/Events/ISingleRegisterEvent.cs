/*
 * Events that report via HasRegistration whether a callback is registered, for zero to four
 * arguments. Unlike IEvent, their type parameters are invariant.
 */
namespace Core.Events
{
    public interface ISingleRegisterEvent : IEvent
    {
        bool HasRegistration { get; }
    }

    public interface ISingleRegisterEvent<TArg0> : IEvent<TArg0>
    {
        bool HasRegistration { get; }
    }

    public interface ISingleRegisterEvent<TArg0, TArg1> : IEvent<TArg0, TArg1>
    {
        bool HasRegistration { get; }
    }

    public interface ISingleRegisterEvent<TArg0, TArg1, TArg2> : IEvent<TArg0, TArg1, TArg2>
    {
        bool HasRegistration { get; }
    }

    public interface ISingleRegisterEvent<TArg0, TArg1, TArg2, TArg3> : IEvent<TArg0, TArg1, TArg2, TArg3>
    {
        bool HasRegistration { get; }
    }
}
