namespace Core.Events
{
    /// <summary>
    /// Event that holds at most one listener and passes no arguments when it is invoked.
    /// </summary>
    public class SingleRegisterEvent :
        BaseSingleRegisterEvent<System.Action>,
        ISingleRegisterEvent
    {
        /// <inheritdoc cref="IEvent.Invoke"/>
        /// <remarks>
        /// Invoke() may do nothing if there is no listener registered.
        /// </remarks>
        /// <exception cref="Exception">Any exception in the listener is thrown by Invoke.</exception>
        public void Invoke()
        {
            // With no listener the call does nothing, and an exception from the listener reaches
            // the caller unchanged.
            Listener?.Invoke();
        }
    }
}
