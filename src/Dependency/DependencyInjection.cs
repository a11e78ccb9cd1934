/*
 * Builds and caches, for each type, IL-emitted delegates that either construct an instance by
 * resolving each constructor parameter from an IDependencyResolver or call the methods marked with
 * ConstructAttribute on an existing object. ConstructInstance and InjectDependencies look the
 * delegate up in a static dictionary, emitting it through DynamicMethod on first use, then invoke
 * it with the resolver. Injection delegates also bind out-parameter values into a child container
 * and afterwards inject any objects the marked methods return. The caches are plain dictionaries
 * shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using JetBrains.Annotations;

namespace Core.Dependency
{
    internal static class DependencyInjection
    {
        public static TInstance ConstructInstance<TInstance>([NotNull] IDependencyResolver dependencyResolver)
        {
            var constructMethod = GetConstructionMethod(typeof(TInstance));
            // Both overloads share one cached delegate per type; this one only casts its object
            // result.
            return (TInstance) constructMethod.Invoke(dependencyResolver);
        }

        public static object ConstructInstance([NotNull] Type instanceType, [NotNull] IDependencyResolver dependencyResolver)
        {
            var constructMethod = GetConstructionMethod(instanceType);
            return constructMethod.Invoke(dependencyResolver);
        }

        public static void InjectDependencies([NotNull] object target, [NotNull] IDependencyResolver dependencyResolver)
        {
            // Keys on the runtime type, so marked methods declared on a derived class are included
            // even when the caller holds a base reference.
            var injectionMethod = GetInjectionMethod(target.GetType());
            injectionMethod.Invoke(target, dependencyResolver);
        }

        [NotNull]
        private static ConstructionMethod GetConstructionMethod([NotNull] Type targetType)
        {
            // Emitted on the first request for a type and reused afterwards; the IL depends only
            // on the type.
            if (!_constructionMethodByType.TryGetValue(targetType, out var constructionMethod))
            {
                constructionMethod = CreateConstructionMethod(targetType);
                Debug.Assert(constructionMethod != null);

                _constructionMethodByType[targetType] = constructionMethod;
            }

            return constructionMethod;
        }

        [NotNull]
        private static InjectionMethod GetInjectionMethod([NotNull] Type targetType)
        {
            if (!_injectionMethodByType.TryGetValue(targetType, out var injectionMethod))
            {
                injectionMethod = CreateInjectionMethod(targetType);
                Debug.Assert(injectionMethod != null);

                _injectionMethodByType[targetType] = injectionMethod;
            }

            return injectionMethod;
        }

        /// <summary>
        /// Emits a method taking the resolver and returning a new targetType; restrictedSkipVisibility
        /// lets it call non-public members of that type.
        /// </summary>
        [NotNull]
        private static ConstructionMethod CreateConstructionMethod([NotNull] Type targetType)
        {
            var instantiationMethod = new DynamicMethod($"{targetType.Name}.ConstructionMethod", targetType, new[] {typeof(IDependencyResolver)}, restrictedSkipVisibility: true);

            var il = instantiationMethod.GetILGenerator();

            CreateConstructionMethodBody(il, targetType);

            return (ConstructionMethod) instantiationMethod.CreateDelegate(typeof(ConstructionMethod));
        }

        [NotNull]
        private static InjectionMethod CreateInjectionMethod([NotNull] Type targetType)
        {
            // Returns nothing and takes the target as object plus the resolver;
            // restrictedSkipVisibility lets it call the non-public marked methods that
            // GetMethodInfos includes.
            var injectionMethod = new DynamicMethod($"{targetType.Name}.InjectionMethod", null, new[] {typeof(object), typeof(IDependencyResolver)}, restrictedSkipVisibility: true);

            var il = injectionMethod.GetILGenerator();

            CreateInjectionMethodBody(il, targetType);

            return (InjectionMethod) injectionMethod.CreateDelegate(typeof(InjectionMethod));
        }

        private static void CreateConstructionMethodBody([NotNull] ILGenerator il, [NotNull] Type targetType)
        {
            var constructorInfo = GetConstructorInfo(targetType);
            // Parameters must be reference types: Resolve<T> is constrained to class, so
            // MakeGenericMethod throws ArgumentException for a value-type parameter while the
            // delegate is built.
            var parameters = constructorInfo.GetParameters().Select(parameterInfo => parameterInfo.ParameterType).ToArray();

            // Each pass pushes Resolve<T>() on the resolver argument, leaving values on the stack
            // in parameter order for newobj; a constructor (ILogger, IFactory) becomes
            // Resolve<ILogger>(), Resolve<IFactory>(), newobj.
            foreach (var parameter in parameters)
            {
                il.Emit(OpCodes.Ldarg_0);

                var resolveMethodByParameter = _resolveMethod.MakeGenericMethod(parameter);

                il.Emit(OpCodes.Callvirt, resolveMethodByParameter);
            }

            il.Emit(OpCodes.Newobj, constructorInfo);
            il.Emit(OpCodes.Ret);
        }

        private static void CreateInjectionMethodBody([NotNull] ILGenerator il, [NotNull] Type targetType)
        {
            var injectMethods = GetInjectMethodInfos(targetType);

            var localBuilders = new List<LocalVariableInfo>();
            // One local for the whole call: out values are bound into it and returned objects are
            // injected through it.
            var childContainerBuilder = il.DeclareLocal(typeof(DependencyContainer));

            var hasOutParameters = injectMethods.SelectMany(constructMethod => constructMethod.GetParameters()).Any(parameter => parameter.IsOut);

            il.Emit(OpCodes.Ldarg_1);

            // With any out parameter the local holds a fresh child of the resolver argument;
            // otherwise no child is created and the local holds the resolver argument itself.
            if (hasOutParameters)
            {
                il.Emit(OpCodes.Callvirt, _createChildContainerMethod);
            }

            il.Emit(OpCodes.Stloc, childContainerBuilder.LocalIndex);

            foreach (var injectMethod in injectMethods)
            {
                Debug.Assert(injectMethod.ReturnParameter != null);

                var parameters = injectMethod.GetParameters();

                // The target is the call's instance, followed by arguments in declaration order.
                il.Emit(OpCodes.Ldarg_0);

                // Out locals are stacked so the loop after the call pops them in reverse: for
                // Setup(out A a, out B b), B is bound before A.
                var localsToBind = new Stack<LocalVariableInfo>();
                foreach (var parameter in parameters)
                {
                    if (parameter.IsOut)
                    {
                        var parameterType = parameter.ParameterType;
                        Debug.Assert(parameterType != null);

                        var localType = parameterType.GetElementType();
                        Debug.Assert(localType != null);

                        var localBuilder = il.DeclareLocal(localType);
                        localsToBind.Push(localBuilder);

                        // Passes the local's address so the callee writes the out value into it.
                        il.Emit(OpCodes.Ldloca, localBuilder);
                    }
                    else
                    {
                        // Non-out parameters are resolved from the resolver argument, not from the
                        // child, even after earlier methods bound values there.
                        il.Emit(OpCodes.Ldarg_1);

                        var parameterType = parameter.ParameterType;
                        var resolveMethodGenericByParameterType = _resolveMethod.MakeGenericMethod(parameterType);
                        il.Emit(OpCodes.Callvirt, resolveMethodGenericByParameterType);
                    }
                }

                // Callvirt, so an override of a marked virtual method runs in place of the base
                // MethodInfo found.
                il.Emit(OpCodes.Callvirt, injectMethod);

                Debug.Assert(hasOutParameters || localsToBind.Count == 0);
                // A non-void call result stays on the evaluation stack beneath these bind calls
                // and is stored only after them.
                while (localsToBind.Count > 0)
                {
                    var localToBind = localsToBind.Pop();

                    var bindMethodByLocalType = _bindMethod.MakeGenericMethod(localToBind.LocalType);

                    il.Emit(OpCodes.Ldloc, childContainerBuilder.LocalIndex);
                    il.Emit(OpCodes.Ldloc, localToBind.LocalIndex);
                    // Plain call, since BindInstance_Internal is a non-public instance method of
                    // DependencyContainer invoked on the child local.
                    il.Emit(OpCodes.Call, bindMethodByLocalType);
                }

                var injectedInstanceType = injectMethod.ReturnParameter.ParameterType;
                // Returned objects are held in locals and injected only after every marked method
                // has run, so they can resolve out values bound by any of them.
                if (injectedInstanceType != typeof(void))
                {
                    var injectedInstance = il.DeclareLocal(injectedInstanceType);
                    localBuilders.Add(injectedInstance);

                    il.Emit(OpCodes.Stloc, injectedInstance.LocalIndex);
                }
            }

            // Follows call order, base-class methods first.
            foreach (var localBuilder in localBuilders)
            {
                var localType = localBuilder.LocalType;
                Debug.Assert(localType != null);

                il.Emit(OpCodes.Ldloc, childContainerBuilder.LocalIndex);
                il.Emit(OpCodes.Ldloc, localBuilder.LocalIndex);

                // Generic enumerables go to InjectAll<T> with their first generic argument as T,
                // so a returned List<Foo> becomes InjectAll<Foo>(list); anything else goes to
                // Inject(object).
                if (localType.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(localType))
                {
                    var enumeratedType = localType.GetGenericArguments()[0];
                    var injectAllMethodByLocalType = _injectAllMethod.MakeGenericMethod(enumeratedType);

                    il.Emit(OpCodes.Callvirt, injectAllMethodByLocalType);
                }
                else
                {
                    il.Emit(OpCodes.Callvirt, _injectMethod);
                }
            }

            il.Emit(OpCodes.Ret);
        }

        [NotNull]
        private static ConstructorInfo GetConstructorInfo([NotNull] Type type)
        {
            var injectableConstructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);

            // Throws IndexOutOfRangeException when the type has no public instance constructor;
            // GetConstructors does not guarantee an order, so with several constructors the chosen
            // one is not fixed.
            return injectableConstructors[0];
        }

        [ItemNotNull]
        private static MethodInfo[] GetInjectMethodInfos([NotNull] Type type)
        {
            return GetMethodInfos<ConstructAttribute>(type, _injectMethodInfosByType);
        }

        [ItemNotNull]
        private static MethodInfo[] GetMethodInfos<TAttribute>([NotNull] Type type, [NotNull] IDictionary<Type, MethodInfo[]> cache) where TAttribute : Attribute
        {
            // Recursion up BaseType ends here with no methods.
            if (type == typeof(object))
            {
                return Array.Empty<MethodInfo>();
            }

            var hasCachedArray = cache.TryGetValue(type, out var methodInfos);

            if (hasCachedArray)
            {
                return methodInfos;
            }

            // DeclaredOnly limits this level to methods the type itself declares, and the
            // attribute lookup ignores inheritance, so the mark must sit on the method at this
            // level.
            methodInfos = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.GetCustomAttributes(typeof(TAttribute), false).Length > 0).ToArray();

            var baseClassMethodInfos = GetMethodInfos<TAttribute>(type.BaseType, cache);

            if (baseClassMethodInfos.Length == 0)
            {
                // This return skips the cache, so such a type is scanned again whenever it or a
                // subclass is looked up.
                return methodInfos;
            }

            // Drops overrides of already listed base methods: if Base marks virtual Init and
            // Derived overrides it with the mark, both share one base definition, the list stays
            // [Base.Init], and callvirt runs Derived.Init once.
            var baseClassConstructMethodBaseDefinitions = baseClassMethodInfos.Select(m => m.GetBaseDefinition()).ToArray();

            var methodInfosNotInBaseClass = methodInfos.Where(c => !baseClassConstructMethodBaseDefinitions.Contains(c.GetBaseDefinition())).ToArray();

            // Base-class methods come first, so a base is set up before its subclass's marked
            // methods run.
            methodInfos = baseClassMethodInfos.Concat(methodInfosNotInBaseClass).ToArray();

            cache[type] = methodInfos;

            return methodInfos;
        }

        [NotNull]
        private static readonly Dictionary<Type, ConstructionMethod>                  _constructionMethodByType     = new Dictionary<Type, ConstructionMethod>();
        [NotNull]
        private static readonly Dictionary<Type, InjectionMethod>                     _injectionMethodByType        = new Dictionary<Type, InjectionMethod>();
        [NotNull] private static readonly Dictionary<Type, MethodInfo[]> _injectMethodInfosByType = new Dictionary<Type, MethodInfo[]>();
        /// <summary>
        /// Generic definition closed per parameter type. Resolve and InjectAll are found by name
        /// alone, so another overload of either makes GetMethod throw AmbiguousMatchException.
        /// </summary>
        [NotNull] private static readonly MethodInfo _resolveMethod               = typeof(IDependencyResolver).GetMethod(nameof(IDependencyResolver.Resolve));
        /// <summary>
        /// The parameter-type array selects the non-generic Inject(object) among the overloads.
        /// </summary>
        [NotNull] private static readonly MethodInfo _injectMethod                = typeof(IDependencyResolver).GetMethod(nameof(IDependencyResolver.Inject), new[] {typeof(object)});
        [NotNull] private static readonly MethodInfo _injectAllMethod             = typeof(IDependencyResolver).GetMethod(nameof(IDependencyResolver.InjectAll));
        /// <summary>
        /// Found by string and binding flags, so renaming the method or making it public leaves
        /// this null, and the first MakeGenericMethod on it throws.
        /// </summary>
        [NotNull] private static readonly MethodInfo _bindMethod                  = typeof(DependencyContainer).GetMethod("BindInstance_Internal", BindingFlags.NonPublic | BindingFlags.Instance);
        [NotNull] private static readonly MethodInfo _createChildContainerMethod  = typeof(IDependencyResolver).GetMethod(nameof(IDependencyResolver.CreateChildContainer));
    }
}
