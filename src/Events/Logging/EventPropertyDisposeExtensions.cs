/*
 * Disposes an event property. It first logs a warning with the event name and the remaining
 * registration count if any listener is still registered; a null Warning skips only the log.
 */
using Core.Logging;

namespace Core.Events.Logging
{
    public static class EventPropertyDisposeExtensions
    {
        public static void DisposeVerbosely(this EventProperty disposableEventProperty, string eventName, ILogger logger)
        {
            if (disposableEventProperty.RegisterCount > 0)
                logger.Warning?.LogFormat("{0} still has {1} registration(s).",
                    eventName, disposableEventProperty.RegisterCount);

            disposableEventProperty.Dispose();
        }
    }
}
