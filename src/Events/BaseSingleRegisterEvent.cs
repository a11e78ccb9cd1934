/*
 * Holds at most one callback for an event: the non-generic base exposes whether a callback is
 * present, and the generic base stores it in Listener for subclasses to invoke. Register and
 * Unregister wrap the Try methods and throw InvalidOperationException on a false result, and null
 * callbacks throw ArgumentNullException everywhere.
 */
using System;

namespace Core.Events
{
    public abstract class BaseSingleRegisterEvent : IDisposable
    {
        public abstract bool HasRegistration { get; }

        public abstract void Dispose();
    }

    public abstract class BaseSingleRegisterEvent<TCallback> : BaseSingleRegisterEvent
        where TCallback : class
    {
        /// <summary>
        /// Null means no registration, and the private setter leaves TryRegister, TryUnregister and
        /// Dispose as the only ways to change it.
        /// </summary>
        protected TCallback Listener { get; private set; }

        public override bool HasRegistration => Listener != null;

        public override void Dispose()
        {
            Listener = default(TCallback);
        }

        public bool IsRegistered(TCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // Uses Equals like TryUnregister, so an equal but separately created delegate counts as
            // registered.
            return callback.Equals(Listener);
        }

        public void Register(TCallback callback)
        {
            if (!TryRegister(callback))
            {
                throw new InvalidOperationException(@"Maximum number of callbacks (1) already registered.");
            }
        }

        public bool TryRegister(TCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            // Any present listener blocks registration, including the same callback registered
            // again, so re-registering an already registered callback returns false rather than
            // succeeding.
            if (Listener != null)
            {
                return false;
            }

            Listener = callback;
            return true;
        }

        public void Unregister(TCallback callback)
        {
            if (!TryUnregister(callback))
            {
                throw new InvalidOperationException($@"{callback} not registered.");
            }
        }

        public bool TryUnregister(TCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            // When no listener is set, a delegate's Equals(null) is false, so unregistering
            // anything returns false.
            if (!callback.Equals(Listener))
            {
                return false;
            }

            Listener = default(TCallback);
            return true;
        }
    }
}
