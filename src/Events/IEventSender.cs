/*
 * Emits events of any type, or only of subtypes of TEvent.
 */
namespace Core.Events
{
    public interface IEventSender
    {
        void Emit<TEvent>(TEvent typedEvent);
    }
    
    public interface IEventSender<in TEvent>
    {
        void Emit<TTypedEvent>(TTypedEvent typedEvent) where TTypedEvent : TEvent;
    }
}
