/*
 * Callback registration for events carrying one to four arguments.
 */
using System;

namespace Core.Events
{
    /// <summary>
    /// Covariant because callbacks are only accepted: an IEvent&lt;Derived&gt; can serve as an
    /// IEvent&lt;Base&gt;, since an Action&lt;Base&gt; can be passed where an Action&lt;Derived&gt;
    /// is expected.
    /// </summary>
    public interface IEvent<out TArg0>
    {
        bool IsRegistered(Action<TArg0> callback);
        
        void Register(Action<TArg0> callback);
        /// <summary>
        /// The Try forms report success as a bool.
        /// </summary>
        bool TryRegister(Action<TArg0> callback);

        void Unregister(Action<TArg0> callback);
        bool TryUnregister(Action<TArg0> callback);
    }
    
    /// <summary>
    /// Same contract, with two arguments.
    /// </summary>
    public interface IEvent<out TArg0, out TArg1>
    {
        bool IsRegistered(Action<TArg0, TArg1> callback);
        
        void Register(Action<TArg0, TArg1> callback);
        bool TryRegister(Action<TArg0, TArg1> callback);

        void Unregister(Action<TArg0, TArg1> callback);
        bool TryUnregister(Action<TArg0, TArg1> callback);
    }

    /// <summary>
    /// Same contract, with three arguments.
    /// </summary>
    public interface IEvent<out TArg0, out TArg1, out TArg2>
    {
        bool IsRegistered(Action<TArg0, TArg1, TArg2> callback);

        void Register(Action<TArg0, TArg1, TArg2> callback);
        bool TryRegister(Action<TArg0, TArg1, TArg2> callback);

        void Unregister(Action<TArg0, TArg1, TArg2> callback);
        bool TryUnregister(Action<TArg0, TArg1, TArg2> callback);
    }
    
    /// <summary>
    /// Same contract, with four arguments.
    /// </summary>
    public interface IEvent<out TArg0, out TArg1, out TArg2, out TArg3>
    {
        bool IsRegistered(Action<TArg0, TArg1, TArg2, TArg3> callback);

        void Register(Action<TArg0, TArg1, TArg2, TArg3> callback);
        bool TryRegister(Action<TArg0, TArg1, TArg2, TArg3> callback);

        void Unregister(Action<TArg0, TArg1, TArg2, TArg3> callback);
        bool TryUnregister(Action<TArg0, TArg1, TArg2, TArg3> callback);
    }
}
