/*
 * Disposes a multi-register event, first warning with its name and registration count if listeners
 * remain; a null Warning skips only the log.
 */
using Core.Logging;

namespace Core.Events.Logging
{
    public static class MultiRegisterEventDisposeExtensions
    {
        public static void DisposeVerbosely(this BaseMultiRegisterEvent disposableEvent, string eventName, ILogger logger)
        {
            if (disposableEvent.RegisterCount > 0)
                logger.Warning?.LogFormat("{0} still has {1} registration(s).", eventName, disposableEvent.RegisterCount);

            disposableEvent.Dispose();
        }
    }
}
