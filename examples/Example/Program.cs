/*
 * Runs three library features in turn from one Main. A dependency container builds Welcome by
 * supplying the Greeter bound to IGreeter. An EventProperty prints each new score through its
 * listener. A state machine switches between State objects that print a line when they are created
 * and when they are disposed.
 */
using System;
using Core.Dependency;
using Core.Events;
using Core.States;

namespace Example
{
    public interface IGreeter { string Greet(string name); }

    public class Greeter : IGreeter
    {
        public string Greet(string name) => $"Hello, {name}!";
    }

    public class Welcome
    {
        private readonly IGreeter greeter;
        public Welcome(IGreeter greeter) => this.greeter = greeter;
        public void Show(string name) => Console.WriteLine(greeter.Greet(name));
    }

    /// <summary>
    /// State writes to the console in its constructor and in Dispose, so the output shows each
    /// state's creation and disposal.
    /// </summary>
    public class State : IDisposable
    {
        private readonly string name;

        public State(string name)
        {
            this.name = name;
            Console.WriteLine($"entered {name}");
        }

        public void Dispose() => Console.WriteLine($"disposed {name}");
    }

    public static class Program
    {
        public static void Main()
        {
            // Dependency injection: bind an interface, then build a class that needs it.
            using var container = new DependencyContainer();
            container.Bind<IGreeter>().To<Greeter>();
            // Create fills Welcome's IGreeter constructor parameter from the binding above, so
            // Show prints "Hello, world!".
            container.Create<Welcome>().Show("world");

            // An observable value: the listener hears each change.
            var score = new EventProperty<int>();
            score.Register(value => Console.WriteLine($"score is now {value}"));
            score.Value = 10;
            // Each assignment is a new value, so the listener prints twice: first 10, then 25.
            score.Value = 25;

            // A state machine with two states, one entered with an argument.
            using var machine = new StateMachine<State>();
            var idle = machine.AddState(() => new State("idle"));
            // The factory receives the argument given to ChangeToState, so ChangeToState("level
            // 1") builds a State named "playing level 1".
            var playing = machine.AddState<string, State>(level => new State($"playing {level}"));
            idle.ChangeToState();
            playing.ChangeToState("level 1");
            idle.ChangeToState();
        }
    }
}
