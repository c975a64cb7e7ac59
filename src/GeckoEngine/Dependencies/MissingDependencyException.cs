/*
 * Raised when a requested dependency type cannot be found or removed.
 */
namespace GeckoEngine.Dependencies;

public class MissingDependencyException(Type depType)
    : Exception($"Could not find a dependency of type {depType.Name}.");
