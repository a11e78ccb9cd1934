/*
 * Logging sink for messages, formatted messages and exceptions.
 */
using System;
using JetBrains.Annotations;

namespace Core.Logging
{
    public interface ILogChannel
    {
        void Log([NotNull]   string message);
        void LogFormat([NotNull] string format, params object[] args);
        
        void LogException([NotNull] Exception exception);
    }
}
