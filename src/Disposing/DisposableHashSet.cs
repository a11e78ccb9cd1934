/*
 * Set that owns disposable items, disposing and removing each one when the set itself is disposed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Core.Disposing
{
    public class DisposableHashSet<T> : HashSet<T>, IDisposable where T : IDisposable
    {
        [UsedImplicitly]
        public void Dispose()
        {
            AggregateException lastException = null;
            
            while (Count > 0)
            {
                // Restarts enumeration each pass because Remove would invalidate a running
                // enumerator.
                using (var enumerator = GetEnumerator())
                {
                    enumerator.MoveNext();
                    
                    try
                    {
                        enumerator.Current.Dispose();
                    }
                    catch (Exception exception)
                    {
                        // Nests failures so that none is lost; Flatten later yields them as one
                        // flat list.
                        lastException = lastException == null
                            ? new AggregateException(exception)
                            : new AggregateException(lastException, exception);
                    }

                    // Removed whether or not Dispose threw, so a failing item does not stop the
                    // loop.
                    Remove(enumerator.Current);
                }
            }

            if (lastException != null)
            {
                throw lastException.Flatten();
            }
        }
    }
}
