/*
 * Keeps a list of callbacks for one event with no duplicates: the non-generic base exposes only a
 * count and disposal, and the generic base stores callbacks in listeners for subclasses to invoke.
 * Register and Unregister wrap TryRegister and TryUnregister, turning a false result into
 * InvalidOperationException, and every entry point rejects null with ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace Core.Events
{
    public abstract class BaseMultiRegisterEvent : IDisposable
    {
        public abstract int RegisterCount { get; }

        public abstract void Dispose();
    }

    public abstract class BaseMultiRegisterEvent<TCallback> : BaseMultiRegisterEvent
        where TCallback : class
    {
        /// <summary>
        /// Keeps registration order, and subclasses read this list directly when invoking.
        /// </summary>
        protected readonly List<TCallback> listeners = new List<TCallback>();

        public override int RegisterCount => listeners.Count;

        public sealed override void Dispose()
        {
            listeners.Clear();
        }

        public bool IsRegistered(TCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            return listeners.Contains(callback);
        }

        public void Register(TCallback callback)
        {
            if (!TryRegister(callback))
            {
                throw new InvalidOperationException($@"{callback} already registered.");
            }
        }

        public bool TryRegister(TCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            
            // Duplicates are found with the list's default equality, so for delegates a separately
            // created delegate to the same method and target counts as already registered and
            // returns false.
            if (IsRegistered(callback))
            {
                return false;
            }

            listeners.Add(callback);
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
            
            // Removes the first equal entry only, and since TryRegister blocks duplicates there is
            // at most one.
            return listeners.Remove(callback);
        }
    }
}
