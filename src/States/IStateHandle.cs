/*
 * Handles that change to a state with zero to four arguments, each contravariant, so a handle
 * taking a base type accepts derived values.
 */
namespace Core.States
{
    public interface IStateHandle : IBaseStateHandle
    {
        void ChangeToState();
    }

    public interface IStateHandle<in TArg0> : IBaseStateHandle
    {
        void ChangeToState(TArg0 arg0);
    }

    public interface IStateHandle<in TArg0, in TArg1> : IBaseStateHandle
    {
        void ChangeToState(TArg0 arg0, TArg1 arg1);
    }

    public interface IStateHandle<in TArg0, in TArg1, in TArg2> : IBaseStateHandle
    {
        void ChangeToState(TArg0 arg0, TArg1 arg1, TArg2 arg2);
    }
    
    public interface IStateHandle<in TArg0, in TArg1, in TArg2, in TArg3> : IBaseStateHandle  
    {
        void ChangeToState(TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3);
    }
}
