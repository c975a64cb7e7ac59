using GeckoEngine.Dependencies.Containers;

namespace GeckoEngine.Dependencies;

/// <summary>
/// Implementors must define a <see cref="DependencyContainer"/> during constructor execution to prevent
/// the layering order from being broken.
/// </summary>
public interface IStoresDependencyContainer
{
    /// <summary>
    /// Must stay null until the constructor assigns it, since DependencyContainer checks that.
    /// </summary>
    IDependencyContainer Dependencies { get; }
    IStoresDependencyContainer? ParentDependencyContainer { get; }
}
