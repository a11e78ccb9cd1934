/*
 * Three-type form of the binding step. A ready object is keyed under each of the three resolve
 * types. A lazy binding records all three against TInstance, so the first resolve of any of them
 * builds one shared instance.
 */
using System;

namespace Core.Dependency
{
    public readonly struct Binding<TResolve1, TResolve2, TResolve3>
        where TResolve1 : class
        where TResolve2 : class
        where TResolve3 : class
    {
        private static readonly Type[] _resolveTypes = new[] { typeof(TResolve1), typeof(TResolve2), typeof(TResolve3) };

        private readonly DependencyContainer container;

        public Binding(DependencyContainer container)
        {
            this.container = container;
        }

        public void To<TInstance>(TInstance instance) where TInstance : class, TResolve1, TResolve2, TResolve3
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            container.ThrowIfDisposed();
            // Each cast selects the generic key, so the one instance is stored under TResolve1,
            // TResolve2 and TResolve3.
            container.BindInstance_Internal((TResolve1)instance);
            container.BindInstance_Internal((TResolve2)instance);
            container.BindInstance_Internal((TResolve3)instance);
        }

        public void To<TInstance>() where TInstance : class, TResolve1, TResolve2, TResolve3 => Binding
            .To<TInstance>(container, _resolveTypes);

        public void To<TInstance>(Func<TInstance> createFunc) where TInstance : class, TResolve1, TResolve2, TResolve3 =>
            Binding.To(container, createFunc, _resolveTypes);
    }
}
