/*
 * Throwing versions of the container lookups: each one turns a null or false result into a
 * MissingDependencyException, so the caller gets either a value or an error.
 */
using GeckoEngine.Dependencies;
using GeckoEngine.Dependencies.Containers;

namespace GeckoEngine.Extensions;

public static class DependencyContainerExtensions
{
    public static T MustGet<T>(this IDependencyContainer container) where T : class
    {
        T? obj = container.Get<T>();
        if (obj == null) throw new MissingDependencyException(typeof(T));
        return obj;
    }
    
    public static T MustGetImpl<T>(this IDependencyContainer container)
    {
        // The found flag decides the outcome rather than a null test, because T has no class
        // constraint here.
        var exists = container.TryGetImpl(out T? obj);
        if (!exists) throw new MissingDependencyException(typeof(T));
        return obj!;
    }
    
    public static void MustContain<T>(this IDependencyContainer container) where T : class
    {
        if (!container.Contains<T>()) throw new MissingDependencyException(typeof(T));
    }
    
    public static void MustContainImpl<T>(this IDependencyContainer container)
    {
        if (!container.ContainsImpl<T>()) throw new MissingDependencyException(typeof(T));
    }
}
