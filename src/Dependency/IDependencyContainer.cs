/*
 * Resolver and factory that also registers bindings, keyed by one to three class types or a
 * runtime Type.
 */
using System;
using Core.Factory;

namespace Core.Dependency
{
    public interface IDependencyContainer : IDependencyResolver, IFactory
    {
        Binding<TResolve> Bind<TResolve>() where TResolve : class;
        Binding<TResolve1, TResolve2> Bind<TResolve1, TResolve2>() where TResolve1 : class where TResolve2 : class;
        Binding<TResolve1, TResolve2, TResolve3> Bind<TResolve1, TResolve2, TResolve3>() where TResolve1 : class where TResolve2 : class where TResolve3 : class;
        Binding Bind(Type resolveType);
    }
}
