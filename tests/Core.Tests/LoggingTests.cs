/*
 * Tests the logging helpers: DisposeVerbosely on the three event kinds, the Dispose overloads that
 * take a logger or a channel, and LogChannel's delegates. RecordingLogger backs Warning and
 * Exception with one LogChannel, while Debug, Info and Error return null. Failing throws from
 * Dispose, so the facts can check where the exception is routed.
 */
using System;
using System.Collections.Generic;
using Core.Collections.Disposables;
using Core.Events;
using Core.Events.Logging;
using Core.Logging;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// Logger of the kind the library's callers hand in: each channel records what it is given.
    /// </summary>
    public class RecordingLogger : ILogger
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Exception> Exceptions = new List<Exception>();

        public RecordingLogger()
        {
            // Warning and Exception share this one channel. Plain and formatted messages go into
            // Lines, with formatted ones expanded through string.Format; exceptions go into
            // Exceptions.
            Warning = new LogChannel(Lines.Add, (format, args) => Lines.Add(string.Format(format, args)), Exceptions.Add);
            Exception = Warning;
        }

        public ILogChannel Debug => null;
        public ILogChannel Info => null;
        public ILogChannel Warning { get; }
        public ILogChannel Error => null;
        public ILogChannel Exception { get; }
    }

    public class LoggingTests
    {
        private class Failing : IDisposable
        {
            public void Dispose() => throw new InvalidOperationException("dispose failed");
        }

        [Fact]
        public void DisposeVerbosely_WarnsNamingTheEventWhenRegistrationsRemain_AndDisposes()
        {
            var logger = new RecordingLogger();
            var property = new EventProperty<int>();
            property.Register(() => { });
            var multi = new MultiRegisterEvent<int>();
            multi.Register(_ => { });
            multi.Register(_ => { });
            var single = new SingleRegisterEvent();
            single.Register(() => { });

            // A multi-register event reports its registration count, while a single-register event
            // reports "a registration". Every event is still disposed afterwards, as the zero
            // counts and the false HasRegistration show.
            property.DisposeVerbosely("Score", logger);
            multi.DisposeVerbosely("OnHit", logger);
            single.DisposeVerbosely("OnClick", logger);

            Assert.Equal(new[]
            {
                "Score still has 1 registration(s).",
                "OnHit still has 2 registration(s).",
                "OnClick still has a registration.",
            }, logger.Lines);
            Assert.Equal(0, property.RegisterCount);
            Assert.Equal(0, multi.RegisterCount);
            Assert.False(single.HasRegistration);
        }

        [Fact]
        public void DisposeVerbosely_WithoutRegistrations_LogsNothing()
        {
            var logger = new RecordingLogger();

            // An event with no registrations is disposed silently, and Lines stays empty.
            new EventProperty<int>().DisposeVerbosely("Score", logger);
            new MultiRegisterEvent().DisposeVerbosely("OnHit", logger);
            new SingleRegisterEvent().DisposeVerbosely("OnClick", logger);

            Assert.Empty(logger.Lines);
        }

        [Fact]
        public void DisposeVerbosely_EventNameWithBraces_IsLoggedAsIs()
        {
            var logger = new RecordingLogger();
            var single = new SingleRegisterEvent<int>();
            single.Register(_ => { });

            // The braces appear verbatim in the output. RecordingLogger formats through
            // string.Format, which would reject "{x}", so the name must not reach the channel as a
            // format string.
            single.DisposeVerbosely("OnClick{x}", logger);

            Assert.Equal(new[] { "OnClick{x} still has a registration." }, logger.Lines);
            Assert.False(single.HasRegistration);
        }

        [Fact]
        public void Dispose_WithLogger_RoutesTheExceptionAndNeverThrows()
        {
            var logger = new RecordingLogger();

            // The logger and channel overloads each record the exception, giving two entries. With
            // a null logger or a null channel, the exception is not thrown to the caller.
            new Failing().Dispose(logger);
            new Failing().Dispose(logger.Exception);
            new Failing().Dispose((ILogger)null);
            new Failing().Dispose((ILogChannel)null);

            Assert.Equal(2, logger.Exceptions.Count);
            Assert.All(logger.Exceptions, e => Assert.Equal("dispose failed", e.Message));
        }

        [Fact]
        public void LogChannel_HandsEachCallToItsDelegate()
        {
            var calls = new List<string>();
            var channel = new LogChannel(
                message => calls.Add("log " + message),
                (format, args) => calls.Add("format " + format + " " + args.Length),
                exception => calls.Add("exception " + exception.Message));

            // Each LogChannel method forwards to its own delegate; LogFormat passes the format and
            // its two arguments unchanged.
            channel.Log("a");
            channel.LogFormat("{0}{1}", 1, 2);
            channel.LogException(new Exception("b"));

            Assert.Equal(new[] { "log a", "format {0}{1} 2", "exception b" }, calls);
        }
    }
}
