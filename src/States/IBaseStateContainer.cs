/*
 * Holds a disposable state instance and leaves it on ExitState.
 */
using System;

namespace Core.States
{
    interface IBaseStateContainer<out TBaseState> : IDisposable where TBaseState : class, IDisposable
    {
        TBaseState StateInstance { get; }

        void ExitState();
    }
}
