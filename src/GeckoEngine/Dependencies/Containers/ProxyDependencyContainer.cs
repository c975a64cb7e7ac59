/*
 * Read-only view over another container that forwards every lookup unchanged to its target. Each
 * mutator throws, so changes must go through a container the caller owns. Drawables without a
 * container of their own receive one of these wrapping their parent's container.
 */
namespace GeckoEngine.Dependencies.Containers;

public sealed class ProxyDependencyContainer : IDependencyContainer
{
    private const string no_control_err =
        "You do not have control over this dependency container. To modify dependencies you must call CreateDependencyContainer.";
    
    private readonly IDependencyContainer _target;
    
    internal ProxyDependencyContainer(IDependencyContainer target)
    {
        // Refusing to wrap a proxy keeps each proxy pointing directly at a real container, so no
        // chain of proxies forms.
        if (target is ProxyDependencyContainer) throw new InvalidOperationException("Cannot proxy to a proxy.");
        _target = target;
    }
    
    public T? Get<T>() where T : class => _target.Get<T>();
    public bool Contains<T>() where T : class => _target.Contains<T>();
    public bool TryGetImpl<T>(out T? impl) => _target.TryGetImpl(out impl);
    public bool ContainsImpl<T>() => _target.ContainsImpl<T>();
    
    // Disallow modification of proxied objects
    public void Add(object obj) => throw new InvalidOperationException(no_control_err);
    public void Remove<T>() where T : class => throw new InvalidOperationException(no_control_err);
    public void RemoveImpl<T>() => throw new InvalidOperationException(no_control_err);
}
