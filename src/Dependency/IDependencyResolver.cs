/*
 * Resolves instances of a type, injects dependencies into existing objects with up to three extra
 * arguments, or into every item of a sequence, and creates child containers. TryResolve reports a
 * miss through its result rather than requiring a non-null return.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Core.Dependency
{
    public interface IDependencyResolver
    {
        [NotNull] T Resolve<T>() where T : class;
        bool TryResolve<T>([CanBeNull] out T instance) where T : class;
        
        void Inject([NotNull] object target);
        void Inject<TArg0>([NotNull] object target, TArg0 arg0) where TArg0 : class;
        void Inject<TArg0, TArg1>([NotNull] object target, TArg0 arg0, TArg1 arg1) where TArg0 : class where TArg1 : class;
        void Inject<TArg0, TArg1, TArg2>([NotNull] object target, TArg0 arg0, TArg1 arg1, TArg2 arg2) where TArg0 : class where TArg1 : class where TArg2 : class;

        void InjectAll<T>([NotNull] IEnumerable<T> targets) where T : class;
        
        DependencyContainer CreateChildContainer();
    }
}
