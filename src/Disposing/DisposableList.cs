/*
 * List that owns disposable items and disposes them when the list itself is disposed.
 */
using System;
using System.Collections.Generic;

namespace Core.Disposing
{
    public class DisposableList<T> : List<T>, IDisposable where T : IDisposable
    {
        public void Dispose()
        {
            AggregateException lastException = null;
            
            var index = Count;
            // Walks from last to first, disposing in reverse order of addition.
            while(index-- > 0)
            {
                try
                {
                    var disposable = this[index];
                    // Null entries are skipped.
                    disposable?.Dispose();
                }
                catch (Exception exception)
                {
                    // Collects every failure so later items are still disposed.
                    lastException = lastException == null
                        ? new AggregateException(exception)
                        : new AggregateException(lastException, exception);
                }
            }
            
            // Clears only after all items were tried, then throws the flattened failures.
            Clear();
            
            if (lastException != null)
            {
                throw lastException.Flatten();
            }
        }
    }
}
