/*
 * Per-type callback registration; the generic form limits events to subtypes of TEvent.
 */
using System;

namespace Core.Events
{
    public interface IEventReceiver
    {
        void Register<TEvent>(Action<TEvent> callback);
        void Unregister<TEvent>(Action<TEvent> callback);
    }
    
    public interface IEventReceiver<in TEvent>
    {
        void Register<TTypedEvent>(Action<TTypedEvent> callback) where TTypedEvent : TEvent;
        void Unregister<TTypedEvent>(Action<TTypedEvent> callback) where TTypedEvent : TEvent;
    }
}
