/*
 * Marks methods; MeansImplicitUse stops unused-member warnings for them.
 */
using System;
using JetBrains.Annotations;

namespace Core.Dependency
{
    [AttributeUsage(AttributeTargets.Method)]
    [MeansImplicitUse(ImplicitUseTargetFlags.Itself)]
    public class ConstructAttribute : Attribute { }    
}
