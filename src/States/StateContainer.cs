/*
 * Provides the entry step of a state container for activators taking zero to four arguments, and
 * the variants differ only in how many arguments they pass on. Each EnterState requires the
 * container to be empty, calls the activator and stores its result in StateInstance, so one
 * container holds at most one live state at a time. The TState : TBaseState constraint lets the
 * activator's result be stored as the base state type.
 */
using System;

namespace Core.States
{
    internal sealed class StateContainer<TState, TBaseState> :
        BaseStateContainer<TBaseState, Func<TState>>
        , IStateContainer<TBaseState>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        /// <summary>
        /// The base constructor rejects a null activator with ArgumentNullException.
        /// </summary>
        public StateContainer(Func<TState> activator)
            : base(activator)
        {
        }

        public void EnterState()
        {
            // Entering twice without ExitState throws, so an existing instance is never replaced
            // without being disposed.
            if (StateInstance != null)
            {
                throw new InvalidOperationException(StateInstanceIsNotNullExceptionMessage);
            }

            // If the activator throws, StateInstance stays null and the exception propagates to
            // the caller.
            StateInstance = activator();
            // A null result leaves the container empty, since the null was just stored, so a later
            // EnterState can try again.
            if (StateInstance == null)
            {
                throw new InvalidOperationException(ActivatorCreatedNullStateInstance);
            }
        }
    }

    internal sealed class StateContainer<TState, TBaseState, TArg0> :
        BaseStateContainer<TBaseState, Func<TArg0, TState>>
        , IStateContainer<TBaseState, TArg0>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateContainer(Func<TArg0, TState> activator)
            : base(activator)
        {
        }

        public void EnterState(TArg0 arg0)
        {
            if (StateInstance != null)
            {
                throw new InvalidOperationException(StateInstanceIsNotNullExceptionMessage);
            }

            // The argument goes to the activator unchanged; for example, EnterState(3) on a
            // container built from x => new S(x) stores new S(3).
            StateInstance = activator(arg0);
            if (StateInstance == null)
            {
                throw new InvalidOperationException(ActivatorCreatedNullStateInstance);
            }
        }
    }

    internal sealed class StateContainer<TState, TBaseState, TArg0, TArg1> :
        BaseStateContainer<TBaseState, Func<TArg0, TArg1, TState>>
        , IStateContainer<TBaseState, TArg0, TArg1>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateContainer(Func<TArg0, TArg1, TState> activator)
            : base(activator)
        {
        }

        public void EnterState(TArg0 arg0, TArg1 arg1)
        {
            if (StateInstance != null)
            {
                throw new InvalidOperationException(StateInstanceIsNotNullExceptionMessage);
            }

            // Evaluated only after the emptiness check, so a rejected entry never calls the
            // activator.
            StateInstance = activator(arg0, arg1);
            if (StateInstance == null)
            {
                throw new InvalidOperationException(ActivatorCreatedNullStateInstance);
            }
        }
    }

    internal sealed class StateContainer<TState, TBaseState, TArg0, TArg1, TArg2> :
        BaseStateContainer<TBaseState, Func<TArg0, TArg1, TArg2, TState>>
        , IStateContainer<TBaseState, TArg0, TArg1, TArg2>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateContainer(Func<TArg0, TArg1, TArg2, TState> activator)
            : base(activator)
        {
        }

        public void EnterState(TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            if (StateInstance != null)
            {
                throw new InvalidOperationException(StateInstanceIsNotNullExceptionMessage);
            }

            StateInstance = activator(arg0, arg1, arg2);
            if (StateInstance == null)
            {
                throw new InvalidOperationException(ActivatorCreatedNullStateInstance);
            }
        }
    }

    internal sealed class StateContainer<TState, TBaseState, TArg0, TArg1, TArg2, TArg3> :
        BaseStateContainer<TBaseState, Func<TArg0, TArg1, TArg2, TArg3, TState>>
        , IStateContainer<TBaseState, TArg0, TArg1, TArg2, TArg3>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateContainer(Func<TArg0, TArg1, TArg2, TArg3, TState> activator)
            : base(activator)
        {
        }

        public void EnterState(TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (StateInstance != null)
            {
                throw new InvalidOperationException(StateInstanceIsNotNullExceptionMessage);
            }

            // Same rules as the other variants: four arguments go in, a non-null result is stored,
            // and a null result is reported as InvalidOperationException.
            StateInstance = activator(arg0, arg1, arg2, arg3);
            if (StateInstance == null)
            {
                throw new InvalidOperationException(ActivatorCreatedNullStateInstance);
            }
        }
    }
}
