/*
 * Tests MultiRegisterEvent at every arity from zero to four arguments. The facts cover argument
 * passing, the registration rules, delivery when listeners throw or unregister themselves, and
 * Dispose.
 */
using System;
using System.Collections.Generic;
using Core.Events;
using Xunit;

namespace Core.Tests
{
    public class MultiRegisterEventTests
    {
        [Fact]
        public void Invoke_CallsEveryRegisteredListenerWithTheArguments()
        {
            var calls = new List<string>();
            var e0 = new MultiRegisterEvent();
            var e1 = new MultiRegisterEvent<int>();
            var e2 = new MultiRegisterEvent<int, string>();
            var e3 = new MultiRegisterEvent<int, string, char>();
            var e4 = new MultiRegisterEvent<int, string, char, bool>();
            e0.Register(() => calls.Add("0"));
            e0.Register(() => calls.Add("0b"));
            e1.Register(a => calls.Add($"1 {a}"));
            e2.Register((a, b) => calls.Add($"2 {a}{b}"));
            e3.Register((a, b, c) => calls.Add($"3 {a}{b}{c}"));
            e4.Register((a, b, c, d) => calls.Add($"4 {a}{b}{c}{d}"));

            e0.Invoke();
            e1.Invoke(1);
            e2.Invoke(1, "x");
            e3.Invoke(1, "x", 'y');
            e4.Invoke(1, "x", 'y', true);

            // "0b" comes before "0", so listeners run with the most recently registered first.
            Assert.Equal(new[] { "0b", "0", "1 1", "2 1x", "3 1xy", "4 1xyTrue" }, calls);
            Assert.Equal(2, e0.RegisterCount);
        }

        /// <summary>
        /// Handler is a method group: each use makes a delegate equal to the others, so the same
        /// listener can be registered, checked and removed. The count field lives on the test class
        /// instance.
        /// </summary>
        private int count;
        private void Handler(int value) => count += value;

        [Fact]
        public void RegisterAndUnregister_FollowTheirRules()
        {
            var e = new MultiRegisterEvent<int>();

            Assert.True(e.TryRegister(Handler));
            Assert.True(e.IsRegistered(Handler));
            // A duplicate registration is refused: TryRegister returns false and Register throws
            // InvalidOperationException.
            Assert.False(e.TryRegister(Handler));
            Assert.Throws<InvalidOperationException>(() => e.Register(Handler));
            e.Invoke(2);
            Assert.Equal(2, count);

            e.Unregister(Handler);
            Assert.False(e.IsRegistered(Handler));
            Assert.False(e.TryUnregister(Handler));
            // Removing a listener that is already gone throws InvalidOperationException. The
            // Invoke that follows leaves count at 2.
            Assert.Throws<InvalidOperationException>(() => e.Unregister(Handler));
            e.Invoke(2);
            Assert.Equal(2, count);

            // A null listener throws ArgumentNullException in every registration method.
            Assert.Throws<ArgumentNullException>(() => e.Register(null));
            Assert.Throws<ArgumentNullException>(() => e.TryRegister(null));
            Assert.Throws<ArgumentNullException>(() => e.IsRegistered(null));
            Assert.Throws<ArgumentNullException>(() => e.TryUnregister(null));
        }

        [Fact]
        public void Invoke_RunsEveryListenerWhenSomeThrow_ThenThrowsAllTogether()
        {
            var ran = 0;
            var e = new MultiRegisterEvent<int, string, char>();
            e.Register((a, b, c) => throw new InvalidOperationException("first"));
            e.Register((a, b, c) => ran++);
            e.Register((a, b, c) => throw new ArgumentException("second"));

            // The throwing listeners do not stop the one in between, which runs once. Both
            // failures come back in one AggregateException.
            var exception = Assert.Throws<AggregateException>(() => e.Invoke(1, "x", 'y'));

            Assert.Equal(1, ran);
            Assert.Equal(2, exception.InnerExceptions.Count);
            Assert.Contains(exception.InnerExceptions, inner => inner is InvalidOperationException);
            Assert.Contains(exception.InnerExceptions, inner => inner is ArgumentException);
        }

        [Fact]
        public void Invoke_ListenerMayUnregisterItselfWhileRunning()
        {
            var calls = new List<string>();
            var e = new MultiRegisterEvent();
            Action self = null;
            e.Register(() => calls.Add("first"));
            self = () => { calls.Add("self"); e.Unregister(self); };
            e.Register(self);
            e.Register(() => calls.Add("last"));

            e.Invoke();
            e.Invoke();

            // On the first Invoke, "last" runs, then self, which removes itself, then "first". The
            // second Invoke runs only "last" and "first", so removal during Invoke skips no
            // remaining listener.
            Assert.Equal(new[] { "last", "self", "first", "last", "first" }, calls);
        }

        [Fact]
        public void Dispose_DropsEveryListener()
        {
            var e = new MultiRegisterEvent<int, string>();
            e.Register((a, b) => throw new InvalidOperationException());

            // After Dispose, Invoke runs nothing, so the throwing listener never fires.
            e.Dispose();
            e.Invoke(1, "x");

            Assert.Equal(0, e.RegisterCount);
        }
    }
}
