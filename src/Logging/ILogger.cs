/*
 * Logger exposing one channel per level; any may be null, so callers use ?. as
 * DisposableExtensions does.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Core.Logging
{
    public interface ILogger
    {
        [CanBeNull] ILogChannel Debug     { [return: MaybeNull] get; }
        [CanBeNull] ILogChannel Info      { [return: MaybeNull] get; }
        [CanBeNull] ILogChannel Warning   { [return: MaybeNull] get; }
        [CanBeNull] ILogChannel Error     { [return: MaybeNull] get; }
        [CanBeNull] ILogChannel Exception { [return: MaybeNull] get; }
    }
}
