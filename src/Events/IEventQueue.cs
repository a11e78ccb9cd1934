/*
 * Event bus whose events are enqueued and later dequeued one at a time.
 */
using Core.Collections;

namespace Core.Events
{
    public interface IEventQueue : IEventBus, IInputQueue
    {
        int Count { get; }
        
        void Dequeue();
        bool TryDequeue();
    }
}
