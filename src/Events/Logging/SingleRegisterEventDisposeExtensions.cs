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
            // The event name is joined into the format text itself, so braces inside the name
            // would be read as format items.
            if (disposableEvent.HasRegistration)
                logger.Warning?.LogFormat(eventName + " still has a registration.");

            disposableEvent.Dispose();
        }
    }
}
