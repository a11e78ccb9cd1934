namespace Core.Events
{
    /// <summary>
    /// Both sides of an event channel: registration by event type and sending of typed events.
    /// </summary>
    public interface IEventBus : IEventReceiver, IEventSender
    {
    }
}
