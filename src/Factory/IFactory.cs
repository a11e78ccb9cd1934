/*
 * Creates instances from a generic type or a runtime Type. Overloads accept up to three extra
 * arguments, each a reference type. In the generic forms the instance type comes first, followed
 * by the argument types. Every result is annotated as non-null.
 */
using JetBrains.Annotations;

namespace Core.Factory
{
    public interface IFactory
    {
        [NotNull] T Create<T>();
        
        [NotNull] object Create([NotNull] System.Type instanceType);
        
        [NotNull] object Create<TArg0>([NotNull] System.Type instanceType, TArg0 arg0) where TArg0 : class;
        [NotNull] object Create<TArg0, TArg1>([NotNull] System.Type instanceType, TArg0 arg0, TArg1 arg1) where TArg0 : class where TArg1 : class;
        [NotNull] object Create<TArg0, TArg1, TArg2>([NotNull] System.Type instanceType, TArg0 arg0, TArg1 arg1, TArg2 arg2) where TArg0 : class where TArg1 : class where TArg2 : class;
        
        [NotNull] T Create<T, TArg0>(TArg0 arg0) where TArg0 : class;
        [NotNull] T Create<T, TArg0, TArg1>(TArg0 arg0, TArg1 arg1) where TArg0 : class where TArg1 : class;
        [NotNull] T Create<T, TArg0, TArg1, TArg2>(TArg0 arg0, TArg1 arg1, TArg2 arg2) where TArg0 : class where TArg1 : class where TArg2 : class;
    }
}
