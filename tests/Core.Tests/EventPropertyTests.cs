/*
 * Tests EventProperty<int>. The facts cover typed and parameterless listeners, no notification
 * when the same value is set again, implicit conversion to int, and Unregister and Dispose
 * stopping notifications.
 */
using System.Collections.Generic;
using Core.Events;
using Xunit;

namespace Core.Tests
{
    public class EventPropertyTests
    {
        [Fact]
        public void SettingANewValue_CallsTypedAndParameterlessListeners()
        {
            var property = new EventProperty<int>(1);
            var calls = new List<string>();
            property.Register(value => calls.Add($"value {value}"));
            property.Register(() => calls.Add("changed"));

            property.Value = 5;
            // This assignment repeats the current value 5, so no listener runs and calls holds two
            // entries, not four.
            property.Value = 5;

            Assert.Equal(new[] { "value 5", "changed" }, calls);
            Assert.Equal(2, property.RegisterCount);
            int value = property;
            Assert.Equal(5, value);
        }

        [Fact]
        public void Unregister_And_Dispose_StopNotifications()
        {
            var property = new EventProperty<int>();
            var calls = 0;
            void OnChanged() => calls++;
            property.Register(OnChanged);
            property.Register(_ => calls++);

            property.Unregister(OnChanged);
            property.Value = 1;
            Assert.Equal(1, calls);
            Assert.Equal(1, property.RegisterCount);

            // Dispose drops the one remaining listener, so RegisterCount becomes 0 and the next
            // assignment notifies no one.
            property.Dispose();
            property.Value = 2;
            Assert.Equal(1, calls);
            Assert.Equal(0, property.RegisterCount);
        }
    }
}
