/*
 * Disposes an object and routes any exception from its Dispose to a log channel. The ILogger
 * overload passes the logger's Exception channel, and when the channel is null the exception is
 * dropped.
 */
using System;
using System.Runtime.CompilerServices;
using Core.Logging;
using JetBrains.Annotations;

namespace Core.Collections.Disposables
{
    public static class DisposableExtensions
    {
        public static void Dispose<TDisposable>(this TDisposable disposable, [CanBeNull] ILogger logger) where TDisposable : IDisposable
        {
            // A null logger gives a null channel, so nothing is logged.
            Dispose(disposable, logger?.Exception);
        }
        
        public static void Dispose<TDisposable>(this TDisposable disposable, [CanBeNull] ILogChannel logChannel) where TDisposable : IDisposable
        {
            try
            {
                // A null reference-type disposable throws NullReferenceException here, which is
                // caught and logged like any other failure.
                disposable.Dispose();
            }
            catch (Exception exception)
            {
                logChannel?.LogException(exception);
            }
        }
    }
}
