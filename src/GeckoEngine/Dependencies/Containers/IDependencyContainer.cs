/*
 * Lookup and mutation contract shared by the real container and its read-only proxy.
 */
namespace GeckoEngine.Dependencies.Containers;

public interface IDependencyContainer
{
    T? Get<T>() where T : class;
    bool Contains<T>() where T : class;
    bool TryGetImpl<T>(out T? impl);
    bool ContainsImpl<T>();
    void Add(object obj);
    void Remove<T>() where T : class;
    void RemoveImpl<T>();
}
