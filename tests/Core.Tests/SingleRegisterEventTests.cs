/*
 * Tests SingleRegisterEvent at arities zero to four. It holds at most one listener, matches
 * listeners by delegate equality, and lets a listener's exception reach the caller unwrapped.
 */
using System;
using System.Collections.Generic;
using Core.Events;
using Xunit;

namespace Core.Tests
{
    public class SingleRegisterEventTests
    {
        [Fact]
        public void Invoke_PassesTheArgumentsToTheListener()
        {
            var calls = new List<string>();
            var e0 = new SingleRegisterEvent();
            var e1 = new SingleRegisterEvent<int>();
            var e2 = new SingleRegisterEvent<int, string>();
            var e3 = new SingleRegisterEvent<int, string, char>();
            var e4 = new SingleRegisterEvent<int, string, char, bool>();
            e0.Register(() => calls.Add("0"));
            e1.Register(a => calls.Add($"1 {a}"));
            e2.Register((a, b) => calls.Add($"2 {a}{b}"));
            e3.Register((a, b, c) => calls.Add($"3 {a}{b}{c}"));
            e4.Register((a, b, c, d) => calls.Add($"4 {a}{b}{c}{d}"));

            e0.Invoke();
            e1.Invoke(1);
            e2.Invoke(1, "x");
            e3.Invoke(1, "x", 'y');
            e4.Invoke(1, "x", 'y', true);

            Assert.Equal(new[] { "0", "1 1", "2 1x", "3 1xy", "4 1xyTrue" }, calls);
        }

        private int count;
        private void Handler() => count++;

        [Fact]
        public void Register_HoldsOneListener()
        {
            var e = new SingleRegisterEvent();
            Assert.False(e.HasRegistration);
            // Invoke with no listener registered does nothing and does not throw.
            e.Invoke();

            e.Register(Handler);

            Assert.True(e.HasRegistration);
            // While a listener is held, a second registration is refused: TryRegister returns
            // false and Register throws.
            Assert.False(e.TryRegister(() => { }));
            Assert.Throws<InvalidOperationException>(() => e.Register(() => { }));
            e.Invoke();
            Assert.Equal(1, count);
        }

        [Fact]
        public void IsRegistered_AnswersTrueForAnEqualDelegate()
        {
            var e = new SingleRegisterEvent();
            e.Register(Handler);

            // Handler yields a new delegate each time, but one equal to the registered one, so
            // IsRegistered returns true. A different lambda gives false.
            Assert.True(e.IsRegistered(Handler));
            Assert.False(e.IsRegistered(() => { }));
        }

        [Fact]
        public void Unregister_RemovesOnlyTheRegisteredListener()
        {
            var e = new SingleRegisterEvent<int>();
            Action<int> other = _ => { };
            e.Register(_ => count++);

            // Unregistering some other delegate fails and leaves the held listener in place.
            Assert.False(e.TryUnregister(other));
            Assert.Throws<InvalidOperationException>(() => e.Unregister(other));
            Assert.Throws<ArgumentNullException>(() => e.TryUnregister(null));
            Assert.True(e.HasRegistration);

            // Dispose empties the slot, so a new listener can then register and be removed.
            e.Dispose();
            Assert.False(e.HasRegistration);
            Assert.True(e.TryRegister(other));
            e.Unregister(other);
            Assert.False(e.HasRegistration);
        }

        [Fact]
        public void Invoke_ListenerExceptionReachesTheCaller()
        {
            var e = new SingleRegisterEvent<int, string>();
            e.Register((a, b) => throw new FormatException(b));

            // The listener's FormatException comes back as it was thrown, not wrapped in an
            // AggregateException.
            var exception = Assert.Throws<FormatException>(() => e.Invoke(1, "boom"));

            Assert.Equal("boom", exception.Message);
        }
    }
}
