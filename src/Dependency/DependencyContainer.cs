/*
 * Resolves objects by type in a fixed order: the container itself for its two reserved interfaces,
 * then ready instances, then lazy bindings built on first request, then the parent chain. Bind
 * methods only validate and return Binding structs, which write into the internal dictionaries.
 * TryResolveLazy turns a lazy entry into a ready instance. The Create and Inject overloads with
 * arguments bind those arguments in a short-lived child container, so they take precedence over
 * the parent, and dispose that child before returning. Dispose handles the children first and then
 * this container's own instances.
 */
using Core.Factory;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Core.Dependency
{
    /// <summary>
    /// A class that holds instances and their bindings (Resolve Type to Instance Type).
    /// Allows binding types before their instances are ready via lazy bindings,
    /// in which case the instance is constructed when resolved
    /// by the custom or standard DependencyInjection.ConstructInstance.
    /// It also creates instances by injecting dependencies.
    /// </summary>
    public sealed class DependencyContainer : IDependencyContainer, IDisposable
    {
        /// <summary>
        /// Null for a root container. A child falls back to its parent in TryResolve and unlinks
        /// from it in Dispose.
        /// </summary>
        private readonly DependencyContainer parent;

        /// <summary>
        /// Set by Dispose. Once it is true, the public members throw ObjectDisposedException,
        /// except CreateChildContainer, which does not check it.
        /// </summary>
        internal bool disposed;

        /// <summary>
        /// Holds one ready instance per resolve type; Dictionary.Add makes a second binding of the
        /// same type in one container throw.
        /// </summary>
        internal readonly Dictionary<Type, object> boundInstancesByResolveType = new();
        /// <summary>
        /// Holds instances created by lazy bindings that implement IDisposable; Dispose disposes
        /// them and clears the set.
        /// </summary>
        internal readonly HashSet<IDisposable> disposableInstances = new();

        /// <summary>
        /// Maps a resolve type to the instance type that will be built for it on first resolve.
        /// </summary>
        internal readonly Dictionary<Type, Type> lazyBindingInstanceTypeByResolveType = new();
        /// <summary>
        /// Reverse index from an instance type to every resolve type bound in the same call, so one
        /// build serves all of them; for Bind&lt;IA, IB&gt;().To&lt;C&gt;() it holds C → {IA, IB}.
        /// </summary>
        internal readonly Dictionary<Type, Type[]> lazyResolveTypesByBindingInstanceType = new();

        /// <summary>
        /// Optional factory per lazily bound instance type; it is used instead of ConstructInstance
        /// and removed after its one call.
        /// </summary>
        internal readonly Dictionary<Type, Func<object>> createFunctionsByInstanceType = new();

        /// <summary>
        /// Children not yet disposed; each child removes itself in its own Dispose.
        /// </summary>
        private readonly HashSet<DependencyContainer> children = new();

        public DependencyContainer() { }

        /// <summary>
        /// Used by CreateChildContainer, which also registers the child in children.
        /// </summary>
        DependencyContainer(DependencyContainer parent) : this()
        {
            this.parent = parent;
        }

        /// <summary>Assumes dependencies are not needed anymore. Releases all instance references and bindings.</summary>
        public void Dispose()
        {
            if (disposed)
                return;

            // Set first, so calls made during teardown see the container as disposed.
            disposed = true;


            // Each child's Dispose removes that child from children, so the set shrinks to empty.
            // A fresh enumerator is taken on every pass because changing a HashSet invalidates the
            // enumerator already in use.
            while (children.Count > 0)
            {
                using HashSet<DependencyContainer>.Enumerator enumerator = children.GetEnumerator();
                enumerator.MoveNext();
                enumerator.Current.Dispose();
            }

            Debug.Assert(children.Count == 0);

            // Runs after the children are disposed, so a child's instances are torn down before
            // the instances of this container that they could have resolved through the parent
            // chain.
            foreach (IDisposable disposableInstance in disposableInstances)
                disposableInstance.Dispose();

            boundInstancesByResolveType.Clear();
            disposableInstances.Clear();

            lazyBindingInstanceTypeByResolveType.Clear();
            lazyResolveTypesByBindingInstanceType.Clear();

            // Unlinks from the parent so the parent's children set no longer holds this container.
            parent?.children.Remove(this);
        }

        /// <summary>Start a binding.</summary>
        public Binding<TResolve> Bind<TResolve>() where TResolve : class
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            this.ThrowIfReservedType<TResolve>();

            return new Binding<TResolve>(this);
        }

        /// <summary>Start a binding.</summary>
        public Binding<TResolve1, TResolve2> Bind<TResolve1, TResolve2>()
            where TResolve1 : class
            where TResolve2 : class
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            this.ThrowIfReservedType<TResolve1>();
            this.ThrowIfReservedType<TResolve2>();

            return new Binding<TResolve1, TResolve2>(this);
        }

        /// <summary>Start a binding.</summary>
        public Binding<TResolve1, TResolve2, TResolve3> Bind<TResolve1, TResolve2, TResolve3>()
            where TResolve1 : class
            where TResolve2 : class
            where TResolve3 : class
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            this.ThrowIfReservedType<TResolve1>();
            this.ThrowIfReservedType<TResolve2>();
            this.ThrowIfReservedType<TResolve3>();

            return new Binding<TResolve1, TResolve2, TResolve3>(this);
        }

        /// <summary>Start an untyped binding.</summary>
        public Binding Bind(Type resolveType)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            ThrowIfReservedType(resolveType);

            return new Binding(resolveType, this);
        }

        /// <summary>
        /// The key is the static type argument TResolve, chosen by the caller's cast, not
        /// instance.GetType().
        /// </summary>
        internal void BindInstance_Internal<TResolve>(TResolve instance) where TResolve : class
        {
            BindInstanceToResolveType_Internal(typeof(TResolve), instance);
        }

        internal void BindInstanceToResolveType_Internal(Type resolveType, object instance)
        {
            // Dictionary.Add throws ArgumentException when resolveType already has a ready
            // instance in this container.
            boundInstancesByResolveType.Add(resolveType, instance);
        }

        /// <inheritdoc cref="TryResolve{T}"/>
        /// <exception cref="InvalidOperationException">No instance is bound to the T type.</exception>
        public T Resolve<T>() where T : class
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            // TryResolve does the lookup, and a miss becomes InvalidOperationException here.
            if (!this.TryResolve<T>(out T instance))
                throw new InvalidOperationException($"No instance bound to {typeof(T)}.");

            return instance;
        }

        /// <inheritdoc cref="IDependencyResolver.TryResolve{T}"/>
        public bool TryResolve<T>(out T instance) where T : class
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            // Both reserved types return this container, so inside a child they yield the child,
            // not the root.
            if (typeof(T) == typeof(IDependencyResolver))
            {
                instance = (T)(object)this;
                return true;
            }

            if (typeof(T) == typeof(IFactory))
            {
                instance = (T)(object)this;
                return true;
            }

            // Ready instances are checked before lazy bindings and before the parent.
            if (boundInstancesByResolveType.TryGetValue(typeof(T), out object boundInstance))
            {
                instance = (T)boundInstance;
                return true;
            }

            // Builds and binds the instance on first request; later calls find it in the
            // ready-instance lookup above.
            if (this.TryResolveLazy(out instance))
                return true;

            // Recurses up the chain, so the nearest container that binds T wins; for example, a
            // child's binding of TArg0 shadows the parent's.
            if (parent != null && parent.TryResolve(out instance))
                return true;

            instance = default;
            return false;
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T}"/>
        public T Create<T>()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            return DependencyInjection.ConstructInstance<T>(this);
        }

        public object Create(Type instanceType)
        {
            ThrowIfDisposed();
            return DependencyInjection.ConstructInstance(instanceType, this);
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T, TArg0}"/>
        public object Create<TArg0>(Type instanceType, TArg0 arg0) where TArg0 : class
        {
            ThrowIfDisposed();

            // Null arguments are rejected before any child container is created.
            ThrowIfNull(arg0, nameof(arg0));

            using DependencyContainer child = CreateChildContainer();
            // The argument is keyed by its static type TArg0. The child resolves everything else
            // through this container. The using statement disposes the child, which unlinks it,
            // once construction returns.
            child.Bind<TArg0>().To(arg0);

            return child.Create(instanceType);
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T, TArg0, TArg1}"/>
        public object Create<TArg0, TArg1>(Type instanceType, TArg0 arg0, TArg1 arg1)
            where TArg0 : class
            where TArg1 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(arg0, nameof(arg0));
            ThrowIfNull(arg1, nameof(arg1));

            using DependencyContainer child = CreateChildContainer();
            // If TArg0 and TArg1 are the same type, the second Bind collides in the child's
            // dictionary and throws ArgumentException.
            child.Bind<TArg0>().To(arg0);
            child.Bind<TArg1>().To(arg1);

            return child.Create(instanceType);
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T, TArg0, TArg1, TArg2}"/>
        public object Create<TArg0, TArg1, TArg2>(Type instanceType, TArg0 arg0, TArg1 arg1, TArg2 arg2)
            where TArg0 : class
            where TArg1 : class
            where TArg2 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(arg0, nameof(arg0));
            ThrowIfNull(arg1, nameof(arg1));
            ThrowIfNull(arg2, nameof(arg2));

            using DependencyContainer child = CreateChildContainer();
            child.Bind<TArg0>().To(arg0);
            child.Bind<TArg1>().To(arg1);
            child.Bind<TArg2>().To(arg2);

            return child.Create(instanceType);
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T, TArg0}"/>
        public T Create<T, TArg0>(TArg0 arg0) where TArg0 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(arg0, nameof(arg0));

            using DependencyContainer child = CreateChildContainer();
            child.Bind<TArg0>().To(arg0);

            return child.Create<T>();
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T, TArg0, TArg1}"/>
        public T Create<T, TArg0, TArg1>(TArg0 arg0, TArg1 arg1)
            where TArg0 : class
            where TArg1 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(arg0, nameof(arg0));
            ThrowIfNull(arg1, nameof(arg1));

            using DependencyContainer child = CreateChildContainer();
            child.Bind<TArg0>().To(arg0);
            child.Bind<TArg1>().To(arg1);

            return child.Create<T>();
        }

        /// <inheritdoc cref="DependencyInjection.ConstructInstance{T, TArg0, TArg1, TArg2}"/>
        public T Create<T, TArg0, TArg1, TArg2>(TArg0 arg0, TArg1 arg1, TArg2 arg2)
            where TArg0 : class
            where TArg1 : class
            where TArg2 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(arg0, nameof(arg0));
            ThrowIfNull(arg1, nameof(arg1));
            ThrowIfNull(arg2, nameof(arg2));

            using DependencyContainer child = CreateChildContainer();
            child.Bind<TArg0>().To(arg0);
            child.Bind<TArg1>().To(arg1);
            child.Bind<TArg2>().To(arg2);

            return child.Create<T>();
        }

        /// <inheritdoc cref="DependencyInjection.InjectDependencies"/>
        public void Inject(object target)
        {
            ThrowIfDisposed();

            ThrowIfNull(target, nameof(target));

            DependencyInjection.InjectDependencies(target, this);
        }

        /// <inheritdoc cref="DependencyInjection.InjectDependencies"/>
        public void Inject<TArg0>(object target, TArg0 arg0) where TArg0 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(target, nameof(target));
            ThrowIfNull(arg0, nameof(arg0));

            using DependencyContainer injector = CreateChildContainer();
            // The argument reaches injection only through this temporary child; all other
            // dependencies come from this container.
            injector.Bind<TArg0>().To(arg0);
            injector.Inject(target);
        }

        /// <inheritdoc cref="DependencyInjection.InjectDependencies"/>
        public void Inject<TArg0, TArg1>(object target, TArg0 arg0, TArg1 arg1)
            where TArg0 : class
            where TArg1 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(target, nameof(target));
            ThrowIfNull(arg0, nameof(arg0));
            ThrowIfNull(arg1, nameof(arg1));

            using DependencyContainer injector = CreateChildContainer();
            injector.Bind<TArg0>().To(arg0);
            injector.Bind<TArg1>().To(arg1);
            injector.Inject(target);
        }

        /// <inheritdoc cref="DependencyInjection.InjectDependencies"/>
        public void Inject<TArg0, TArg1, TArg2>(object target, TArg0 arg0, TArg1 arg1, TArg2 arg2)
            where TArg0 : class
            where TArg1 : class
            where TArg2 : class
        {
            ThrowIfDisposed();

            ThrowIfNull(target, nameof(target));
            ThrowIfNull(arg0, nameof(arg0));
            ThrowIfNull(arg1, nameof(arg1));
            ThrowIfNull(arg2, nameof(arg2));

            using DependencyContainer injector = CreateChildContainer();
            injector.Bind<TArg0>().To(arg0);
            injector.Bind<TArg1>().To(arg1);
            injector.Bind<TArg2>().To(arg2);
            injector.Inject(target);
        }

        /// <inheritdoc cref="DependencyInjection.InjectDependencies"/>
        public void InjectAll<T>(IEnumerable<T> targets) where T : class
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));

            // Stays null unless a target fails. Each failure is caught, so the remaining targets
            // are still injected.
            AggregateException aggregateException = null;

            foreach (T target in targets)
            {
                try
                {
                    Inject(target);
                }
                catch (Exception e)
                {
                    // Nests the previous aggregate with the new exception; failures e1 then e2
                    // give Aggregate(Aggregate(e1), e2), which Flatten turns into the single list
                    // e1, e2.
                    aggregateException = aggregateException == null
                        ? new AggregateException(e)
                        : new AggregateException(aggregateException, e);
                }
            }

            if (aggregateException != null)
                throw aggregateException.Flatten();
        }

        /// <summary>
        /// Registers the child so this container's Dispose disposes it too; the child resolves
        /// anything it lacks through this container.
        /// </summary>
        public DependencyContainer CreateChildContainer()
        {
            var childContainer = new DependencyContainer(this);
            children.Add(childContainer);
            return childContainer;
        }

        /// <summary>
        /// Turns a lazy binding into a ready instance. It removes the lazy entries for every
        /// resolve type bound with it, builds the instance once, then binds it under all those
        /// types.
        /// </summary>
        private bool TryResolveLazy<TResolve>(out TResolve instance) where TResolve : class
        {
            if (!lazyBindingInstanceTypeByResolveType.TryGetValue(typeof(TResolve), out Type instanceType))
            {
                instance = default;
                return false;
            }

            // This entry exists whenever the forward entry does, since Binding.To writes both maps
            // together.
            Type[] resolveTypes = this.lazyResolveTypesByBindingInstanceType[instanceType];
            // Removal comes before construction. If building the instance resolves one of these
            // types again, the lazy entry is gone and the lookup moves on to the parent instead of
            // starting a second build.
            this.lazyResolveTypesByBindingInstanceType.Remove(instanceType);

            foreach (Type resolveType in resolveTypes)
                this.lazyBindingInstanceTypeByResolveType.Remove(resolveType);

            // A factory from To(createFunc) takes precedence over ConstructInstance and is used
            // only once.
            if (this.createFunctionsByInstanceType.TryGetValue(instanceType, out Func<object> createFunction))
            {
                createFunctionsByInstanceType.Remove(instanceType);
                instance = (TResolve) createFunction();
            }
            else
            {
                // This container is passed as the resolver for the new instance.
                instance = (TResolve) DependencyInjection.ConstructInstance(instanceType, this);
            }

            // Bind repeats the reserved-type check, and To(instance) adds each key to
            // boundInstancesByResolveType. For Bind<IA, IB>().To<C>(), resolving IB builds one C
            // and binds it to both IA and IB, so a later Resolve<IA> returns that same C.
            foreach (Type resolveType in resolveTypes)
                this.Bind(resolveType).To(instance);

            // Tracked so Dispose disposes it. A lazy binding resolved through a child is built and
            // owned by the container that holds the binding.
            if (instance is IDisposable disposableInstance)
                disposableInstances.Add(disposableInstance);

            return true;
        }

        internal void ThrowIfDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(DependencyContainer));
        }

        private void ThrowIfNull(object parameter, string parameterName)
        {
            if (parameter == null)
                throw new ArgumentNullException(parameterName);
        }

        private void ThrowIfReservedType<TResolve>() => ThrowIfReservedType(typeof(TResolve));

        /// <summary>
        /// TryResolve answers IDependencyResolver and IFactory with the container itself before any
        /// dictionary lookup, so a binding for either could never be returned.
        /// </summary>
        private void ThrowIfReservedType(Type resolveType)
        {
            if (resolveType == typeof(IDependencyResolver))
                throw new ArgumentException($"Not allowed to bind " +
                                            $"{nameof(IDependencyResolver)}. Reserved for " +
                                            $"this {GetType().Name} instance itself.");

            if (resolveType == typeof(IFactory))
                throw new ArgumentException($"Not allowed to bind " +
                                            $"{nameof(IFactory)}. Reserved for " +
                                            $"this {GetType().Name} instance itself.");
        }
    }
}
