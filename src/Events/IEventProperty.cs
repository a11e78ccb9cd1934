using System;

namespace Core.Events
{
    /// <summary>
    /// Untyped form: parameterless listeners and disposal, without knowing the value type.
    /// </summary>
    public interface IEventProperty : IMultiRegisterEvent, IDisposable
    {
    }

    /// <summary>
    /// Value must be IEquatable so changes can be compared by value.
    /// </summary>
    public interface IEventProperty<out TValue> : IEventProperty, IMultiRegisterEvent<TValue> 
        where TValue : IEquatable<TValue>
    {
        TValue Value { get; }
    }
}
