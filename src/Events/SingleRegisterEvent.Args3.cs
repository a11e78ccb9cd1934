namespace Core.Events
{
    /// <summary>
    /// Event that holds at most one listener, which receives three arguments each time the event is
    /// invoked.
    /// </summary>
    public class SingleRegisterEvent<TArg0, TArg1, TArg2> :
        BaseSingleRegisterEvent<System.Action<TArg0, TArg1, TArg2>>,
        ISingleRegisterEvent<TArg0, TArg1, TArg2>
    {
        /// <inheritdoc cref="IEvent.Invoke"/>
        /// <remarks>
        /// Invoke() may do nothing if there is no listener registered.
        /// </remarks>
        /// <exception cref="Exception">Any exception in the listener is thrown by Invoke.</exception>
        public void Invoke(TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            // Does nothing when no listener is set; any exception from the listener is passed
            // straight to the caller.
            Listener?.Invoke(arg0, arg1, arg2);
        }
    }
}
