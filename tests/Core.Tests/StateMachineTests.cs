/*
 * Tests a generic state machine by logging each construction and disposal of a small disposable
 * test state in one shared list, then checking that log and the machine's current state. AddState
 * returns handles, and the tests switch states through a handle or through the machine, passing up
 * to four arguments to the state's activator. The cases are normal switching, rejected handles,
 * switching from inside an activator or a Dispose, an activator that returns null, and disposing
 * the machine.
 */
using System;
using System.Collections.Generic;
using Core.States;
using Xunit;

namespace Core.Tests
{
    public class StateMachineTests
    {
        /// <summary>
        /// xUnit makes a new instance of the test class for each test, so every test starts with an
        /// empty log.
        /// </summary>
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// Logs "enter" in its constructor and "dispose" in Dispose, so the log order shows when
        /// the machine builds and tears down each state.
        /// </summary>
        private class State : IDisposable
        {
            private readonly string name;
            private readonly List<string> log;
            public Action OnDispose;

            public State(string name, List<string> log)
            {
                this.name = name;
                this.log = log;
                log.Add("enter " + name);
            }

            public void Dispose()
            {
                log.Add("dispose " + name);
                // Runs after the dispose entry is logged, so a test can request a switch while the
                // machine is still leaving this state.
                OnDispose?.Invoke();
            }
        }

        [Fact]
        public void ChangeToState_EntersTheNewStateWithItsArguments_AndDisposesTheOneBefore()
        {
            var machine = new StateMachine<State>();
            var idle = machine.AddState(() => new State("idle", log));
            var one = machine.AddState<int, State>(a => new State($"one {a}", log));
            var two = machine.AddState<int, string, State>((a, b) => new State($"two {a}{b}", log));
            var three = machine.AddState<int, string, char, State>((a, b, c) => new State($"three {a}{b}{c}", log));
            var four = machine.AddState<int, string, char, bool, State>((a, b, c, d) => new State($"four {a}{b}{c}{d}", log));

            Assert.Null(machine.CurrentState);
            idle.ChangeToState();
            var idleState = machine.CurrentState;
            one.ChangeToState(1);
            machine.ChangeToState(two, 1, "x");
            three.ChangeToState(1, "x", 'y');
            machine.ChangeToState(four, 1, "x", 'y', true);
            machine.ChangeToState(idle);

            // Each switch disposes the previous state before the next constructor logs its enter
            // line. Returning to idle builds a new instance instead of reusing the first one,
            // which the NotSame check confirms.
            Assert.Equal(new[]
            {
                "enter idle", "dispose idle", "enter one 1", "dispose one 1", "enter two 1x", "dispose two 1x",
                "enter three 1xy", "dispose three 1xy", "enter four 1xyTrue", "dispose four 1xyTrue", "enter idle",
            }, log);
            Assert.NotSame(idleState, machine.CurrentState);
        }

        [Fact]
        public void ChangeToState_RejectsNullAndForeignHandles()
        {
            var machine = new StateMachine<State>();
            var other = new StateMachine<State>();
            var foreign = other.AddState(() => new State("foreign", log));

            Assert.Throws<ArgumentNullException>(() => machine.ChangeToState(null));
            Assert.Throws<ArgumentException>(() => machine.ChangeToState(foreign));
            // Both calls are rejected before any activator runs, so nothing is logged.
            Assert.Empty(log);
        }

        [Fact]
        public void ChangeToState_DuringEntryOrExit_Throws_AndTheMachineStaysUsable()
        {
            var machine = new StateMachine<State>();
            var plain = machine.AddState(() => new State("plain", log));
            // This activator calls back into the machine while it is still building a state. The
            // outer call then throws, and no state becomes current.
            var reentering = machine.AddState(() =>
            {
                machine.ChangeToState(plain);
                return new State("never", log);
            });
            // Using plain.ChangeToState as the dispose hook makes the leaving state request a
            // switch while it is being disposed.
            var leaving = machine.AddState(() => new State("leaving", log) { OnDispose = plain.ChangeToState });

            Assert.Throws<InvalidOperationException>(() => reentering.ChangeToState());
            Assert.Null(machine.CurrentState);

            leaving.ChangeToState();
            // The switch requested from the dispose hook is refused, and the exception reaches
            // this caller. The log still shows plain entered and a state is current, so the outer
            // switch finishes anyway.
            Assert.Throws<InvalidOperationException>(() => plain.ChangeToState());

            Assert.Equal(new[] { "enter leaving", "dispose leaving", "enter plain" }, log);
            Assert.NotNull(machine.CurrentState);
            // The machine still accepts switches after the earlier failure.
            leaving.ChangeToState();
            Assert.Equal("enter leaving", log[^1]);
        }

        [Fact]
        public void ActivatorReturningNull_Throws_AndLeavesNoCurrentState()
        {
            var machine = new StateMachine<State>();
            var plain = machine.AddState(() => new State("plain", log));
            var empty = machine.AddState<int, State>(_ => null);
            plain.ChangeToState();

            // Plain was current before this call. After the throw no state is current, yet a later
            // switch to plain still works.
            Assert.Throws<InvalidOperationException>(() => empty.ChangeToState(1));

            Assert.Null(machine.CurrentState);
            plain.ChangeToState();
            Assert.NotNull(machine.CurrentState);
        }

        [Fact]
        public void Dispose_DisposesTheCurrentState()
        {
            var machine = new StateMachine<State>();
            machine.AddState(() => new State("plain", log)).ChangeToState();

            // Disposing the machine disposes the current state and clears CurrentState.
            machine.Dispose();

            Assert.Equal(new[] { "enter plain", "dispose plain" }, log);
            Assert.Null(machine.CurrentState);
        }
    }
}
