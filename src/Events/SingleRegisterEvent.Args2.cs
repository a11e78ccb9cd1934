namespace Core.Events
{
    /// <summary>
    /// Event that holds at most one listener, which receives two arguments each time the event is
    /// invoked.
    /// </summary>
    public class SingleRegisterEvent<TArg0, TArg1> :
        BaseSingleRegisterEvent<System.Action<TArg0, TArg1>>,
        ISingleRegisterEvent<TArg0, TArg1>
    {
        /// <inheritdoc cref="IEvent.Invoke"/>
        /// <remarks>
        /// Invoke() may do nothing if there is no listener registered.
        /// </remarks>
        /// <exception cref="Exception">Any exception in the listener is thrown by Invoke.</exception>
        public void Invoke(TArg0 arg0, TArg1 arg1)
        {
            // Does nothing when no listener is set; a listener exception is passed straight to the
            // caller.
            Listener?.Invoke(arg0, arg1);
        }
    }
}
