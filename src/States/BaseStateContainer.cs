/*
 * Owns the live instance of one state for the state machine, along with the activator that creates
 * it; subclasses fill StateInstance on entry, and ExitState or Dispose disposes the instance and
 * clears it.
 */
using System;

namespace Core.States
{
    internal abstract class BaseStateContainer<TBaseState, TActivator> : IBaseStateContainer<TBaseState>
        where TBaseState : class, IDisposable
    {
        protected static string StateInstanceIsNullExceptionMessage = @"StateInstance is null!";

        protected static string StateInstanceIsNotNullExceptionMessage = @"StateInstance is not null!";

        protected static string ActivatorCreatedNullStateInstance = @"State activator returned null StateInstance!";

        /// <summary>
        /// Null while the state is not entered; EnterState in subclasses requires it to be null,
        /// and ExitState requires it to be set.
        /// </summary>
        public TBaseState StateInstance { get; protected set; }

        protected readonly TActivator activator;

        protected BaseStateContainer(TActivator activator)
        {
            if (activator == null)
            {
                throw new ArgumentNullException(nameof(activator));
            }

            this.activator = activator;
        }

        public void Dispose()
        {
            StateInstance?.Dispose();
            StateInstance = default(TBaseState);
        }

        public void ExitState()
        {
            if (StateInstance == null)
            {
                throw new InvalidOperationException(StateInstanceIsNullExceptionMessage);
            }

            try
            {
                StateInstance.Dispose();
            }
            finally
            {
                // Cleared in finally so that even when the state's Dispose throws, the container
                // is empty and can be entered again.
                StateInstance = default(TBaseState);
            }
        }
    }
}
