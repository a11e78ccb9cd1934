/*
 * Shared core of the binding structs, plus an untyped binding for a runtime Type. The static To
 * methods check that no resolve type is already bound or lazily bound in this container. They then
 * write the lazy maps that TryResolveLazy later consumes. The instance members bind a ready object
 * under one resolve type.
 */
using System;

namespace Core.Dependency
{
    public readonly struct Binding
    {
        internal static void To<TInstance>(DependencyContainer container, params Type[] resolveTypes)
            where TInstance : class
        {
            container.ThrowIfDisposed();

            // Only this container is checked, so a child may bind a type its parent already binds
            // and shadow it.
            foreach (Type resolveType in resolveTypes)
            {
                if (container.boundInstancesByResolveType.ContainsKey(resolveType) ||
                    container.lazyBindingInstanceTypeByResolveType.ContainsKey(resolveType))
                    throw new ArgumentException($"{nameof(Type)} {resolveType} already bound.");
            }

            // Throws when TInstance already has a lazy binding; it runs before the resolve types
            // are added, so none are left behind.
            container.lazyResolveTypesByBindingInstanceType.Add(typeof(TInstance), resolveTypes);

            // For example, binding IA and IB to C adds IA→C and IB→C to
            // lazyBindingInstanceTypeByResolveType.
            foreach (Type resolveType in resolveTypes)
                container.lazyBindingInstanceTypeByResolveType.Add(resolveType, typeof(TInstance));
        }

        internal static void To<TInstance>(DependencyContainer container, Func<TInstance> createFunc, params Type[] resolveTypes)
            where TInstance : class
        {
            container.ThrowIfDisposed();
            To<TInstance>(container, resolveTypes);
            // Func<TInstance> converts to Func<object> by delegate covariance because TInstance is
            // a class; the lazy binding is recorded before the factory.
            container.createFunctionsByInstanceType.Add(typeof(TInstance), createFunc);
        }

        private readonly Type resolveType;
        private readonly DependencyContainer container;

        public Binding(Type resolveType, DependencyContainer container)
        {
            this.resolveType = resolveType;
            this.container = container;
        }

        public void To<TInstance>(TInstance instance) where TInstance : class
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            container.ThrowIfDisposed();
            container.BindInstanceToResolveType_Internal(resolveType, instance);
        }

        public void To<TInstance>() where TInstance : class => To<TInstance>(container, resolveType);
    }
}
