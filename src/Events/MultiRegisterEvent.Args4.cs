/*
 * Four-argument event that calls every listener despite failures. It wraps each caught exception
 * and throws the flattened aggregate once the loop ends.
 */
namespace Core.Events
{
    public class MultiRegisterEvent<TArg0, TArg1, TArg2, TArg3> :
        BaseMultiRegisterEvent<System.Action<TArg0, TArg1, TArg2, TArg3>>,
        IMultiRegisterEvent<TArg0, TArg1, TArg2, TArg3>
    {
        /// <inheritdoc cref="IEvent.Invoke"/>
        /// <exception cref="AggregateException">
        /// Exceptions in listeners are caught and thrown after all listeners are invoked.
        /// </exception>
        public void Invoke(TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            System.AggregateException aggregateException = null;

            int i = listeners.Count;
            // Visits listeners from the highest index down to 0, so the entry at the highest index
            // is called first.
            while (i-- > 0)
            {
                try
                {
                    System.Action<TArg0, TArg1, TArg2, TArg3> listener = listeners[i];
                    listener(arg0, arg1, arg2, arg3);
                }
                catch (System.Exception e)
                {
                    // For example, if the listeners at indices 2 and 0 throw,
                    // Aggregate(Aggregate(e2), e0) flattens to e2, e0.
                    aggregateException = aggregateException == null
                        ? new System.AggregateException(e)
                        : new System.AggregateException(aggregateException, e);
                }
            }

            if (aggregateException != null)
                throw aggregateException.Flatten();
        }
    }
}
