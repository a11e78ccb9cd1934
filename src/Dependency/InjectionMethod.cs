/*
 * Delegate shape of emitted injectors: target and resolver, no result.
 */
using JetBrains.Annotations;

namespace Core.Dependency
{
    internal delegate void InjectionMethod([NotNull] object target, [NotNull] IDependencyResolver resolver);
}
