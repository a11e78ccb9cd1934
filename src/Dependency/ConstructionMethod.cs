/*
 * Delegate shape of emitted constructors: resolver in, new object out.
 */
namespace Core.Dependency
{
    internal delegate object ConstructionMethod(IDependencyResolver resolver);
}
