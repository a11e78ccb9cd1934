/*
 * Second step of Bind<TResolve1, TResolve2>(). It binds one object, or one lazily built object,
 * under both resolve types at once. Lazy bindings go to the static Binding helpers with the
 * two-type array.
 */
using System;

namespace Core.Dependency
{
    public readonly struct Binding<TResolve1, TResolve2>
        where TResolve1 : class
        where TResolve2 : class
    {
        private static readonly Type[] _resolveTypes = new[] { typeof(TResolve1), typeof(TResolve2) };

        private readonly DependencyContainer container;

        public Binding(DependencyContainer container)
        {
            this.container = container;
        }

        public void To<TInstance>(TInstance instance) where TInstance : class, TResolve1, TResolve2
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            container.ThrowIfDisposed();
            // Each cast picks a different generic key, so both types resolve to the same object.
            container.BindInstance_Internal((TResolve1)instance);
            container.BindInstance_Internal((TResolve2)instance);
        }

        /// <summary>
        /// Resolving either type later builds one TInstance that serves both.
        /// </summary>
        public void To<TInstance>() where TInstance : class, TResolve1, TResolve2 => Binding
            .To<TInstance>(container, _resolveTypes);

        public void To<TInstance>(Func<TInstance> createFunc) where TInstance : class, TResolve1, TResolve2 => Binding
            .To(container, createFunc, _resolveTypes);
    }
}
