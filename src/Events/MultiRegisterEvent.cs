/*
 * Invokes registered callbacks with zero, one or two arguments. Each Invoke walks the listener
 * list from the last registered to the first and calls every callback even when earlier ones
 * throw. It collects the exceptions into one AggregateException, which is flattened and thrown
 * after all callbacks have run.
 */
using System;

namespace Core.Events
{
    public class MultiRegisterEvent : BaseMultiRegisterEvent<Action>
        , IMultiRegisterEvent
    {
        public void Invoke()
        {
            AggregateException exceptions = null;

            // Walking downward means a callback that unregisters itself only shifts entries
            // already called, and callbacks registered during the walk are appended above the
            // index and wait for the next Invoke.
            var i = listeners.Count;
            while (i-- > 0)
            {
                try
                {
                    var callback = listeners[i];
                    callback();
                }
                catch (Exception e)
                {
                    // Each failure wraps the previous aggregate; for example, failures X then Y
                    // give AggregateException(AggregateException(X), Y), and Flatten below turns
                    // this into one level holding X and Y.
                    exceptions = exceptions == null ? new AggregateException(e) : new AggregateException(exceptions, e);
                }
            }

            if (exceptions != null)
            {
                throw exceptions.Flatten();
            }
        }
    }

    public class MultiRegisterEvent<TArg0> : BaseMultiRegisterEvent<Action<TArg0>>
        , IMultiRegisterEvent<TArg0>
    {
        public void Invoke(TArg0 arg0)
        {
            AggregateException exceptions = null;

            var i = listeners.Count;
            while (i-- > 0)
            {
                try
                {
                    var callback = listeners[i];
                    callback(arg0);
                }
                catch (Exception e)
                {
                    exceptions = exceptions == null ? new AggregateException(e) : new AggregateException(exceptions, e);
                }
            }

            if (exceptions != null)
            {
                throw exceptions.Flatten();
            }
        }
    }

    public class MultiRegisterEvent<TArg0, TArg1> : BaseMultiRegisterEvent<Action<TArg0, TArg1>>
        , IMultiRegisterEvent<TArg0, TArg1>
    {
        public void Invoke(TArg0 arg0, TArg1 arg1)
        {
            AggregateException exceptions = null;

            var i = listeners.Count;
            while (i-- > 0)
            {
                try
                {
                    var callback = listeners[i];
                    callback(arg0, arg1);
                }
                catch (Exception e)
                {
                    exceptions = exceptions == null ? new AggregateException(e) : new AggregateException(exceptions, e);
                }
            }

            if (exceptions != null)
            {
                throw exceptions.Flatten();
            }
        }
    }
}
