/*
 * Three-argument event that calls every registered listener even when some throw. It collects the
 * exceptions and rethrows them together, flattened, after the last call.
 */
namespace Core.Events
{
    public class MultiRegisterEvent<TArg0, TArg1, TArg2> :
        BaseMultiRegisterEvent<System.Action<TArg0, TArg1, TArg2>>,
        IMultiRegisterEvent<TArg0, TArg1, TArg2>
    {
        /// <inheritdoc cref="IEvent.Invoke"/>
        /// <exception cref="AggregateException">
        /// Exceptions in listeners are caught and thrown after all listeners are invoked.
        /// </exception>
        public void Invoke(TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            System.AggregateException aggregateException = null;

            int i = listeners.Count;
            // Walks from the last index down to 0; if a listener removes its own entry during the
            // call, the indices still to visit are lower and do not shift.
            while (i-- > 0)
            {
                try
                {
                    System.Action<TArg0, TArg1, TArg2> listener = listeners[i];
                    listener(arg0, arg1, arg2);
                }
                catch (System.Exception e)
                {
                    aggregateException = aggregateException == null
                        ? new System.AggregateException(e)
                        : new System.AggregateException(aggregateException, e);
                }
            }

            // Throws only when at least one listener failed; with no listeners the loop never
            // runs.
            if (aggregateException != null)
                throw aggregateException.Flatten();
        }
    }
}
