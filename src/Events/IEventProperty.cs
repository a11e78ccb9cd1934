using System;

namespace Core.Events
{
    /// <summary>
    /// Value must be IEquatable so changes can be compared by value.
    /// </summary>
    public interface IEventProperty<out TValue> : IEventProperty, IMultiRegisterEvent<TValue> 
        where TValue : IEquatable<TValue>
    {
        TValue Value { get; }
    }
}
