namespace Core.Events
{
    /// <summary>
    /// Event that holds at most one listener, which receives one argument each time the event is
    /// invoked.
    /// </summary>
    public class SingleRegisterEvent<TArg0> : BaseSingleRegisterEvent<System.Action<TArg0>>, ISingleRegisterEvent<TArg0>
    {
        /// <inheritdoc cref="IEvent.Invoke"/>
        /// <remarks>
        /// Invoke() may do nothing if there is no listener registered.
        /// </remarks>
        /// <exception cref="Exception">Any exception in the listener is thrown by Invoke.</exception>
        public void Invoke(TArg0 arg0)
        {
            // Does nothing when no listener is set; a listener exception is not caught here.
            Listener?.Invoke(arg0);
        }
    }
}
