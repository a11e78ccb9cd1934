/*
 * Gives callers a typed token for one state registered in a StateMachine. Each handle records the
 * machine that created it, and its ChangeToState passes itself and any arguments to that machine,
 * which uses the handle as a key to find the state's container. The handle's argument types fix
 * which ChangeToState overload is chosen, and so which container type is looked up.
 */
using System;

namespace Core.States
{
    public abstract class StateHandle<TBaseState>
        where TBaseState : class, IDisposable
    {
        /// <summary>
        /// Protected internal so that StateMachine can compare it with itself and reject handles
        /// from another machine.
        /// </summary>
        protected internal readonly StateMachine<TBaseState> stateMachine;

        protected StateHandle(StateMachine<TBaseState> stateMachine)
        {
            this.stateMachine = stateMachine;
        }
    }

    public sealed class StateHandle<TState, TBaseState> :
        StateHandle<TBaseState>
        , IStateHandle
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateHandle(StateMachine<TBaseState> stateMachine)
            : base(stateMachine)
        {
        }

        public void ChangeToState()
        {
            // Goes through the full machine transition: the current state is exited and this
            // handle's state is entered, or the call throws if a change is already in progress.
            stateMachine.ChangeToState(this);
        }
    }

    public sealed class StateHandle<TState, TBaseState, TArg0> :
        StateHandle<TBaseState>
        , IStateHandle<TArg0>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateHandle(StateMachine<TBaseState> stateMachine)
            : base(stateMachine)
        {
        }

        public void ChangeToState(TArg0 arg0)
        {
            // The argument is forwarded as given, typed by this handle's TArg0, to the activator
            // registered with AddState.
            stateMachine.ChangeToState(this, arg0);
        }
    }

    public sealed class StateHandle<TState, TBaseState, TArg0, TArg1> :
        StateHandle<TBaseState>
        , IStateHandle<TArg0, TArg1>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateHandle(StateMachine<TBaseState> stateMachine)
            : base(stateMachine)
        {
        }

        public void ChangeToState(TArg0 arg0, TArg1 arg1)
        {
            stateMachine.ChangeToState(this, arg0, arg1);
        }
    }

    public sealed class StateHandle<TState, TBaseState, TArg0, TArg1, TArg2> :
        StateHandle<TBaseState>
        , IStateHandle<TArg0, TArg1, TArg2>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateHandle(StateMachine<TBaseState> stateMachine)
            : base(stateMachine)
        {
        }

        public void ChangeToState(TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            stateMachine.ChangeToState(this, arg0, arg1, arg2);
        }
    }

    public sealed class StateHandle<TState, TBaseState, TArg0, TArg1, TArg2, TArg3> :
        StateHandle<TBaseState>
        , IStateHandle<TArg0, TArg1, TArg2, TArg3>
        where TState : TBaseState
        where TBaseState : class, IDisposable
    {
        public StateHandle(StateMachine<TBaseState> stateMachine)
            : base(stateMachine)
        {
        }

        public void ChangeToState(TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            stateMachine.ChangeToState(this, arg0, arg1, arg2, arg3);
        }
    }
}
