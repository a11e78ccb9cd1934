using Core.Logging;

namespace Core.Events.Logging
{
    public static class SingleRegisterEventDisposeExtensions
    {
        /// <summary>
        /// Disposes the event, but first logs a warning when its single listener is still
        /// registered.
        /// </summary>
        public static void DisposeVerbosely(this BaseSingleRegisterEvent disposableEvent, string eventName, ILogger logger)
        {
            // The event name is passed as a format argument, so braces inside it are not read as
            // format items.
            if (disposableEvent.HasRegistration)
                logger.Warning?.LogFormat("{0} still has a registration.", eventName);

            disposableEvent.Dispose();
        }
    }
}
