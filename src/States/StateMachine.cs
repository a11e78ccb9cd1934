/*
 * Runs one active state at a time, out of states registered as activator functions. AddState pairs
 * a new handle with a new container in stateContainersByHandle and returns the handle.
 * ChangeToState validates the handle, exits and disposes the current state, then looks up the
 * handle's container and has it build the next state, which becomes current. A flag blocks nested
 * transitions, and Dispose runs the OnDispose hook, disposes the current state and forgets every
 * registration.
 */
using System;
using System.Collections.Generic;

namespace Core.States
{
    public class StateMachine<TBaseState> : IDisposable
        where TBaseState : class, IDisposable
    {
        private const string StateHandleDoesNotBelongToThisStateMachineExceptionMessage = @"Given state handle does not belong to this state machine.";

        private const string TryToChangeStatesDuringStateChangeExceptionMessage = @"Not allowed to change states while a state change is in progress.";

        /// <summary>
        /// Null before the first transition, after Dispose, and after a transition whose entry step
        /// failed.
        /// </summary>
        public TBaseState CurrentState => currentStateContainer?.StateInstance;

        private IBaseStateContainer<TBaseState> currentStateContainer;

        /// <summary>
        /// Keys are the handles themselves, so a lookup finds only the exact handle object that
        /// AddState returned.
        /// </summary>
        private readonly IDictionary<IBaseStateHandle, IBaseStateContainer<TBaseState>> stateContainersByHandle;

        /// <summary>
        /// True only inside a ChangeToState body, so a state's Dispose or activator that starts
        /// another transition is rejected.
        /// </summary>
        private bool isChangingStates;

        public StateMachine()
        {
            stateContainersByHandle = new Dictionary<IBaseStateHandle, IBaseStateContainer<TBaseState>>();
        }

        public void Dispose()
        {
            // Runs before the current state is disposed, so an override still sees CurrentState.
            OnDispose();
            currentStateContainer?.Dispose();
            currentStateContainer = null;
            // Handles issued earlier still pass the ownership check afterwards but then fail the
            // lookup with ArgumentException.
            stateContainersByHandle.Clear();
        }

        protected virtual void OnDispose()
        {
        }

        public IStateHandle AddState<TState>(Func<TState> activator) where TState : TBaseState
        {
            // Each call creates a new handle object, so registering the same activator twice
            // yields two separate states, and Add never hits a duplicate key.
            var stateHandle = new StateHandle<TState, TBaseState>(this);
            // A null activator throws here, before anything is added to the dictionary.
            var stateContainer = new StateContainer<TState, TBaseState>(activator);
            stateContainersByHandle.Add(stateHandle, stateContainer);
            return stateHandle;
        }

        public IStateHandle<TArg0> AddState<TArg0, TState>(Func<TArg0, TState> activator) where TState : TBaseState
        {
            var stateHandle = new StateHandle<TState, TBaseState, TArg0>(this);
            var stateContainer = new StateContainer<TState, TBaseState, TArg0>(activator);
            stateContainersByHandle.Add(stateHandle, stateContainer);
            return stateHandle;
        }

        public IStateHandle<TArg0, TArg1> AddState<TArg0, TArg1, TState>(Func<TArg0, TArg1, TState> activator)
            where TState : TBaseState
        {
            var stateHandle = new StateHandle<TState, TBaseState, TArg0, TArg1>(this);
            var stateContainer = new StateContainer<TState, TBaseState, TArg0, TArg1>(activator);
            stateContainersByHandle.Add(stateHandle, stateContainer);
            return stateHandle;
        }

        public StateHandle<TState, TBaseState, TArg0, TArg1, TArg2> AddState<TArg0, TArg1, TArg2, TState>(
            Func<TArg0, TArg1, TArg2, TState> activator) where TState : TBaseState
        {
            var stateHandle = new StateHandle<TState, TBaseState, TArg0, TArg1, TArg2>(this);
            var stateContainer = new StateContainer<TState, TBaseState, TArg0, TArg1, TArg2>(activator);
            stateContainersByHandle.Add(stateHandle, stateContainer);
            return stateHandle;
        }

        public StateHandle<TState, TBaseState, TArg0, TArg1, TArg2, TArg3> AddState<TArg0, TArg1, TArg2, TArg3, TState>(
            Func<TArg0, TArg1, TArg2, TArg3, TState> activator) where TState : TBaseState
        {
            var stateHandle = new StateHandle<TState, TBaseState, TArg0, TArg1, TArg2, TArg3>(this);
            var stateContainer = new StateContainer<TState, TBaseState, TArg0, TArg1, TArg2, TArg3>(activator);
            stateContainersByHandle.Add(stateHandle, stateContainer);
            return stateHandle;
        }

        public void ChangeToState(IStateHandle stateHandle)
        {
            // Validation runs before the flag is set and outside the try, so a rejected nested
            // call throws without clearing the flag of the transition already in progress.
            ValidateStateChange(stateHandle);
            try
            {
                isChangingStates = true;
                try
                {
                    ExitCurrentState();
                }
                finally
                {
                    // Entry is in finally so the next state is still entered when the old state's
                    // Dispose throws; if entry throws too, its exception replaces the exit
                    // exception.
                    EnterState(stateHandle);
                }
            }
            finally
            {
                // Reset even on failure so that the machine accepts later transitions.
                isChangingStates = false;
            }
        }

        public void ChangeToState<TArg0>(IStateHandle<TArg0> stateHandle, TArg0 arg0)
        {
            ValidateStateChange(stateHandle);
            try
            {
                isChangingStates = true;
                try
                {
                    // Changing to the state that is already current also goes through here: its
                    // instance is disposed, and the activator builds a fresh one.
                    ExitCurrentState();
                }
                finally
                {
                    EnterState(stateHandle, arg0);
                }
            }
            finally
            {
                isChangingStates = false;
            }
        }

        public void ChangeToState<TArg0, TArg1>(IStateHandle<TArg0, TArg1> stateHandle, TArg0 arg0, TArg1 arg1)
        {
            ValidateStateChange(stateHandle);
            try
            {
                isChangingStates = true;
                try
                {
                    ExitCurrentState();
                }
                finally
                {
                    EnterState(stateHandle, arg0, arg1);
                }
            }
            finally
            {
                isChangingStates = false;
            }
        }

        public void ChangeToState<TArg0, TArg1, TArg2, TArg3>(IStateHandle<TArg0, TArg1, TArg2, TArg3> stateHandle,
            TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            ValidateStateChange(stateHandle);
            try
            {
                isChangingStates = true;
                try
                {
                    ExitCurrentState();
                }
                finally
                {
                    EnterState(stateHandle, arg0, arg1, arg2, arg3);
                }
            }
            finally
            {
                isChangingStates = false;
            }
        }

        public void ChangeToState<TArg0, TArg1, TArg2>(IStateHandle<TArg0, TArg1, TArg2> stateHandle,
            TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            ValidateStateChange(stateHandle);
            try
            {
                isChangingStates = true;
                try
                {
                    ExitCurrentState();
                }
                finally
                {
                    EnterState(stateHandle, arg0, arg1, arg2);
                }
            }
            finally
            {
                isChangingStates = false;
            }
        }

        private void EnterState(IStateHandle stateHandle)
        {
            var stateContainer = GetContainerInternal<IStateContainer<TBaseState>>(stateHandle);
            stateContainer.EnterState();
            // Set only after the container entered successfully, so if the activator throws or
            // returns null, the machine is left with no current state.
            currentStateContainer = stateContainer;
        }

        private void EnterState<TArg0>(IStateHandle<TArg0> stateHandle, TArg0 arg0)
        {
            var stateContainer = GetContainerInternal<IStateContainer<TBaseState, TArg0>>(stateHandle);
            stateContainer.EnterState(arg0);
            currentStateContainer = stateContainer;
        }

        private void EnterState<TArg0, TArg1>(IStateHandle<TArg0, TArg1> stateHandle, TArg0 arg0, TArg1 arg1)
        {
            var stateContainer = GetContainerInternal<IStateContainer<TBaseState, TArg0, TArg1>>(stateHandle);
            stateContainer.EnterState(arg0, arg1);
            currentStateContainer = stateContainer;
        }

        private void EnterState<TArg0, TArg1, TArg2>(IStateHandle<TArg0, TArg1, TArg2> stateHandle, TArg0 arg0,
            TArg1 arg1, TArg2 arg2)
        {
            var stateContainer = GetContainerInternal<IStateContainer<TBaseState, TArg0, TArg1, TArg2>>(stateHandle);
            stateContainer.EnterState(arg0, arg1, arg2);
            currentStateContainer = stateContainer;
        }

        private void EnterState<TArg0, TArg1, TArg2, TArg3>(IStateHandle<TArg0, TArg1, TArg2, TArg3> stateHandle,
            TArg0 arg0,
            TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            var stateContainer =
                GetContainerInternal<IStateContainer<TBaseState, TArg0, TArg1, TArg2, TArg3>>(stateHandle);
            stateContainer.EnterState(arg0, arg1, arg2, arg3);
            currentStateContainer = stateContainer;
        }

        private void ExitCurrentState()
        {
            try
            {
                // Does nothing when no state is current, such as on the first transition.
                currentStateContainer?.ExitState();
            }
            finally
            {
                // Cleared even when disposal throws, so a failed exit never leaves a disposed
                // instance as current.
                currentStateContainer = null;
            }
        }

        private void ValidateStateChange(IBaseStateHandle stateHandle)
        {
            if (stateHandle == null)
            {
                throw new ArgumentNullException(nameof(stateHandle));
            }

            // Accepts only handles created by this machine; for example, a handle from another
            // StateMachine<TBaseState> or any other IBaseStateHandle implementation throws
            // ArgumentException.
            if (!(stateHandle is StateHandle<TBaseState> internalStateHandle) || internalStateHandle.stateMachine != this)
            {
                throw new ArgumentException(StateHandleDoesNotBelongToThisStateMachineExceptionMessage,
                    nameof(stateHandle));
            }

            if (isChangingStates)
            {
                throw new InvalidOperationException(TryToChangeStatesDuringStateChangeExceptionMessage);
            }
        }

        private TContainer GetContainerInternal<TContainer>(IBaseStateHandle stateHandle)
            where TContainer : IBaseStateContainer<TBaseState>
        {
            if (!stateContainersByHandle.TryGetValue(stateHandle, out var containerInternal))
            {
                throw new ArgumentException(@"Unknown state handle.", nameof(stateHandle));
            }

            // The cast matches because AddState pairs each handle with a container of the same
            // arity and argument types. For example, AddState<int, S> stores a StateHandle<S,
            // TBaseState, int> with a StateContainer<S, TBaseState, int>, and the
            // IStateHandle<int> path asks for IStateContainer<TBaseState, int>.
            return (TContainer) containerInternal;
        }
    }
}
