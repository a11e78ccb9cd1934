/*
 * Defers typed events: Emit and Enqueue store the payload in a per-type queue and record its type
 * in queuedEventTypes. Nothing is delivered until Dequeue or TryDequeue takes the next recorded
 * type and lets that type's queue pop one payload and invoke its listeners. The per-type queues
 * also serve as the listener lists and are created on first use by AccessQueue.
 */
using System;
using Core.Collections;
using Core.Disposing;

namespace Core.Events
{
	public class EventQueue : IEventQueue
	{
		private readonly Queue<Type> queuedEventTypes = new Queue<Type>();
		private readonly DisposableDictionary<Type, ITypedEventQueue> typedEventQueues = new DisposableDictionary<Type, ITypedEventQueue>();

		public int Count => queuedEventTypes.Count;

		public void Dispose()
		{
			queuedEventTypes.Clear();
			typedEventQueues.Dispose();
		}

		public void Register<TEvent>(Action<TEvent> callback)
		{
			AccessQueue<TEvent>().Register(callback);
		}

		public void Unregister<TEvent>(Action<TEvent> callback)
		{
			AccessQueue<TEvent>().Unregister(callback);
		}

		public void Emit<TEvent>(TEvent typedEvent)
		{
			// Same as Enqueue: listeners are not called here but on a later dequeue.
			Enqueue(typedEvent);
		}

		public void Enqueue<TEvent>(TEvent typedEvent)
		{
			var typedQueue = AccessQueue<TEvent>();
			typedQueue.Enqueue(typedEvent);
			queuedEventTypes.Enqueue(typeof(TEvent));
		}

		public void Dequeue()
		{
			if (!TryDequeue())
			{
				throw new InvalidOperationException("Queue is empty.");
			}
		}

		public bool TryDequeue()
		{
			if (queuedEventTypes.Count == 0)
			{
				return false;
			}

			var eventType = queuedEventTypes.Dequeue();
			// The entry exists because Enqueue created it through AccessQueue before recording the
			// type.
			var typedQueue = typedEventQueues[eventType];
			// Both queues have already given up the event, so if a listener throws, the event is
			// consumed and not retried.
			typedQueue.DequeueAndEmit();
			return true;
		}

		/// <summary>
		/// Drops pending events but keeps every registered listener, unlike Dispose.
		/// </summary>
		public void Clear()
		{
			queuedEventTypes.Clear();
			foreach (var typedEventQueue in typedEventQueues.Values)
			{
				typedEventQueue.Clear();
			}
		}

		private TypedEventQueue<TEvent> AccessQueue<TEvent>()
		{
			TypedEventQueue<TEvent> typedQueue;
			if (typedEventQueues.TryGetValue(typeof(TEvent), out var value))
			{
				// The cast holds because the entry under typeof(TEvent) is only ever created below
				// as a TypedEventQueue<TEvent>.
				typedQueue = (TypedEventQueue<TEvent>) value;
			}
			else
			{
				typedQueue = new TypedEventQueue<TEvent>();
				typedEventQueues[typeof(TEvent)] = typedQueue;
			}

			return typedQueue;
		}

		private class TypedEventQueue<TEvent> : MultiRegisterEvent<TEvent>, ITypedEventQueue
		{
			private readonly Queue<TEvent> queue = new Queue<TEvent>();

			public void Dispose()
			{
				queue.Clear();
				base.Dispose();
			}

			public void Enqueue(TEvent typedEvent)
			{
				queue.Enqueue(typedEvent);
			}

			public void DequeueAndEmit()
			{
				var typedEvent = queue.Dequeue();
				Invoke(typedEvent);
			}

			public void Clear()
			{
				queue.Clear();
			}
		}

		private interface ITypedEventQueue : IDisposable
		{
			void DequeueAndEmit();
			void Clear();
		}
	}
}
