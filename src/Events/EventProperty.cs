/*
 * Wraps a value and notifies two sets of listeners when it changes: callbacks taking the new value
 * and parameterless callbacks, each kept in its own MultiRegisterEvent. Assigning Value stores the
 * new value and then invokes the value listeners followed by the parameterless ones, while
 * assigning an equal value does nothing. The abstract base carries only the parameterless-callback
 * surface, and the generic class adds the value-taking overloads and forwards each call to the
 * matching event.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Core.Events
{
	public abstract class EventProperty : IEventProperty
	{
		/// <inheritdoc />
		public abstract int RegisterCount { get; }

		/// <inheritdoc />
		public abstract void Dispose();

		/// <inheritdoc />
		public abstract bool IsRegistered(Action callback);

		/// <inheritdoc />
		public abstract void Register(Action callback);

		/// <inheritdoc />
		public abstract bool TryRegister(Action callback);

		/// <inheritdoc />
		public abstract void Unregister(Action callback);

		/// <inheritdoc />
		public abstract bool TryUnregister(Action callback);
	}

	public class EventProperty<TValue> : EventProperty, IEventProperty<TValue>
		where TValue : IEquatable<TValue>
	{
		public TValue Value
		{
			get => propertyValue;
			set
			{
				// Equality comes from EqualityComparer default, which uses IEquatable under the
				// type constraint; for example, setting 5 when the value is already 5 fires no
				// callbacks.
				if (EqualityComparer<TValue>.Default.Equals(propertyValue, value))
				{
					return;
				}

				// Stored before invoking so that listeners reading Value see the new value.
				propertyValue = value;
				Invoke(propertyValue);
			}
		}

		/// <inheritdoc />
		public override int RegisterCount => valueEvent.RegisterCount + nonValueEvent.RegisterCount;

		private readonly MultiRegisterEvent nonValueEvent = new MultiRegisterEvent();
		private readonly MultiRegisterEvent<TValue> valueEvent = new MultiRegisterEvent<TValue>();

		private TValue propertyValue;

		/// <inheritdoc />
		public EventProperty()
		{
		}

		/// <inheritdoc />
		public EventProperty(TValue value)
		{
			// Goes through the setter, but no listeners can exist yet, so nothing is notified; a
			// value equal to default(TValue) leaves the field as it is.
			Value = value;
		}

		/// <inheritdoc />
		public override void Dispose()
		{
			valueEvent.Dispose();
			nonValueEvent.Dispose();
		}

		public static implicit operator TValue(EventProperty<TValue> rhs)
		{
			return rhs.Value;
		}

		private void Invoke(TValue value)
		{
			// Value listeners run first, and if any of them throws, the aggregated exception
			// leaves this method before the parameterless listeners run.
			valueEvent.Invoke(value);
			nonValueEvent.Invoke();
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return Value.ToString();
		}

		#region Value Methods

		/// <inheritdoc />
		public bool IsRegistered(Action<TValue> callback)
		{
			return valueEvent.IsRegistered(callback);
		}

		/// <inheritdoc />
		public void Register(Action<TValue> callback)
		{
			valueEvent.Register(callback);
		}

		/// <inheritdoc />
		public bool TryRegister(Action<TValue> callback)
		{
			return valueEvent.TryRegister(callback);
		}

		/// <inheritdoc />
		public void Unregister(Action<TValue> callback)
		{
			valueEvent.Unregister(callback);
		}

		/// <inheritdoc />
		public bool TryUnregister(Action<TValue> callback)
		{
			return valueEvent.TryUnregister(callback);
		}

		#endregion

		#region Action Methods

		/// <inheritdoc />
		public override bool IsRegistered(Action callback)
		{
			return nonValueEvent.IsRegistered(callback);
		}

		/// <inheritdoc />
		public override void Register(Action callback)
		{
			nonValueEvent.Register(callback);
		}

		/// <inheritdoc />
		public override bool TryRegister(Action callback)
		{
			return nonValueEvent.TryRegister(callback);
		}

		/// <inheritdoc />
		public override void Unregister(Action callback)
		{
			nonValueEvent.Unregister(callback);
		}

		/// <inheritdoc />
		public override bool TryUnregister(Action callback)
		{
			return nonValueEvent.TryUnregister(callback);
		}

		#endregion
	}
}
