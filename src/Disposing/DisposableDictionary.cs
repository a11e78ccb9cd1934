/*
 * Dictionary that owns disposable values and disposes every one of them when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Core.Disposing
{
    public class DisposableDictionary<TKey, TDisposableValue> : Dictionary<TKey, TDisposableValue>, IDisposable
        where TDisposableValue : IDisposable
    {
        public void Dispose()
        {
            AggregateException lastException = null;
            
            // A fresh enumerator each pass takes the first remaining entry, since removing during
            // one enumeration would invalidate it.
            while (Count > 0)
            {
                using (var enumerator = GetEnumerator())
                {
                    enumerator.MoveNext();

                    try
                    {
                        enumerator.Current.Value.Dispose();
                    }
                    catch (Exception exception)
                    {
                        // Failures nest: two failures give
                        // AggregateException(AggregateException(e1), e2), which Flatten below
                        // turns into one exception listing e1 and e2.
                        lastException = lastException == null
                            ? new AggregateException(exception)
                            : new AggregateException(lastException, exception);
                    }

                    // Removed even when Dispose threw, so the loop always advances.
                    Remove(enumerator.Current.Key);
                }
            }
            
            Debug.Assert(Count == 0);
            
            if (lastException != null)
            {
                // Thrown only after every value has been processed.
                throw lastException.Flatten();
            }
        }
    }
}
