/*
 * Registration contract for argumentless callbacks, with plain and Try forms.
 */
using System;

namespace Core.Events
{
    public interface IEvent
    {
        bool IsRegistered(Action callback);
        
        void Register(Action callback);
        bool TryRegister(Action callback);
        
        void Unregister(Action callback);
        bool TryUnregister(Action callback);
    }
}
