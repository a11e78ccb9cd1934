/*
 * Second step of Bind<TResolve>(). To(instance) stores a ready object under TResolve.
 * To<TInstance>() and To(createFunc) record a lazy binding through the shared static Binding
 * helpers, and the container builds that object on first resolve.
 */
using System;

namespace Core.Dependency
{
    public readonly struct Binding<TResolve> where TResolve : class
    {
        private static readonly Type[] _resolveTypes = new[] { typeof(TResolve) };

        private readonly DependencyContainer container;

        public Binding(DependencyContainer container)
        {
            this.container = container;
        }

        public void To<TInstance>(TInstance instance) where TInstance : class, TResolve
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            container.ThrowIfDisposed();
            // The cast makes TResolve, not the runtime type of instance, the dictionary key.
            container.BindInstance_Internal((TResolve)instance);
        }

        public void To<TInstance>() where TInstance : class, TResolve => Binding
            .To<TInstance>(container, _resolveTypes);

        public void To<TInstance>(Func<TInstance> createFunc) where TInstance : class, TResolve => Binding
            .To(container, createFunc, _resolveTypes);
    }
}
