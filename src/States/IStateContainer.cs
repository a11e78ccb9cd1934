/*
 * Containers that enter their state with zero to four arguments. The state type is covariant and
 * the argument types are contravariant. This lets a container of a derived state serve where a
 * base state is expected, and lets it accept more specific arguments.
 */
using System;

namespace Core.States
{
    interface IStateContainer<out TBaseState> : IBaseStateContainer<TBaseState>
        where TBaseState : class, IDisposable
    {
        void EnterState();
    }
    
    interface IStateContainer<out TBaseState, in TArg0> : IBaseStateContainer<TBaseState>
        where TBaseState : class, IDisposable
    {
        void EnterState(TArg0 arg0);
    }

    interface IStateContainer<out TBaseState, in TArg0, in TArg1> : IBaseStateContainer<TBaseState>
        where TBaseState : class, IDisposable
    {
        void EnterState(TArg0 arg0, TArg1 arg1);
    }

    interface IStateContainer<out TBaseState, in TArg0, in TArg1, in TArg2> : IBaseStateContainer<TBaseState>
        where TBaseState : class, IDisposable
    {
        void EnterState(TArg0 arg0, TArg1 arg1, TArg2 arg2);
    }

    interface IStateContainer<out TBaseState, in TArg0, in TArg1, in TArg2, in TArg3> : IBaseStateContainer<TBaseState>
        where TBaseState : class, IDisposable
    {
        void EnterState(TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3);
    }
}
