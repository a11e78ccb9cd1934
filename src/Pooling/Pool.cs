/*
 * Reuses instances: Retrieve pops a previously returned instance or creates one with new T(), and
 * Return calls Clear on an instance and pushes it back, so the most recently returned one is
 * handed out next. After Dispose both methods throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

namespace Core.Pooling
{
	public class Pool<T> : IDisposable where T : class, IPoolable, new()
	{
		private Stack<T> PooledInstances = new Stack<T>();
		private int NumPendingInstances;
		
		private bool IsDisposed;

		public void Dispose()
		{
			PooledInstances.Clear();

			IsDisposed = true;
		}
		
		public T Retrieve()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}

			++NumPendingInstances;
			return PooledInstances.TryPop(out var instance) ? instance : new T();
		}

		public void Return(T instance)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}

			if (instance == null)
			{
				throw new ArgumentNullException(nameof(instance));
			}

			instance.Clear();
			PooledInstances.Push(instance);
			--NumPendingInstances;
		}
	}
}
