/*
 * Keeps dependency objects for one owner in a flat list and resolves lookups by walking up the
 * owner's chain of parents. Get and Contains match the exact runtime type. The Impl variants take
 * the first stored object whose type is assignable to the requested type, so asking for an
 * interface or base class finds a subclass instance. Every lookup checks the local list first and
 * asks the parent's container only on a miss, so an entry here shadows one of the same type higher
 * up.
 */
using GeckoEngine.Drawables;

namespace GeckoEngine.Dependencies.Containers;

public class DependencyContainer : IDependencyContainer
{
    private readonly IStoresDependencyContainer _owner;
    
    private readonly List<object> _objects = [];

    public DependencyContainer(IStoresDependencyContainer owner)
    {
        // Owner must not expose a container yet. A drawable reads its parent's container until it
        // has its own and keeps a second call from getting here, so it is not asked.
        if (owner is not Drawable && owner.Dependencies != null) 
            throw new InvalidOperationException("The owner already has a container defined.");
        _owner = owner;
    }
    
    /// <summary>
    /// Exact-type match only, so a subclass instance does not satisfy T; the first match in
    /// insertion order is returned.
    /// </summary>
    private static bool ListContainsObject<T>(List<object> list, out T? obj) where T : class
    {
        var match = list.FirstOrDefault(o => o.GetType() == typeof(T));
        if (match == null)
        {
            obj = null;
            return false;
        }

        obj = (T)match;
        return true;
    }
    
    private static bool ListContainsObject(List<object> list, Type type)
    {
        return list.Any(o => o.GetType() == type);
    }
    
    /// <summary>
    /// With two stored objects that both implement T, the one added earlier wins.
    /// </summary>
    private static bool ListContainsImpl<T>(List<object> list, out T? obj)
    {
        var match = list.FirstOrDefault(o => o.GetType().IsAssignableTo(typeof(T)));
        if (match == null)
        {
            obj = default;
            return false;
        }

        obj = (T)match;
        return true;
    }
    
    private static bool ListContainsImpl(List<object> list, Type type)
    {
        return list.Any(o => o.GetType().IsAssignableTo(type));
    }
    
    /// <summary>
    /// Returns null when neither this container nor any ancestor holds an object of exactly type T.
    /// </summary>
    public T? Get<T>() where T : class
    {
        if (ListContainsObject(_objects, out T? t)) return t;
        return _owner?.ParentDependencyContainer?.Dependencies.Get<T>();
    }
    
    public bool Contains<T>() where T : class
    {
        if (ListContainsObject(_objects, typeof(T))) return true;
        return _owner?.ParentDependencyContainer?.Dependencies.Contains<T>() ?? false;
    }

    /// <summary>
    /// A root owner with no parent ends the recursion and reports false with impl set to default.
    /// </summary>
    public bool TryGetImpl<T>(out T? impl)
    {
        if (ListContainsImpl(_objects, out impl)) return true;
        IDependencyContainer? dependencies = _owner?.ParentDependencyContainer?.Dependencies;
        if (dependencies == null)
        {
            impl = default;
            return false;
        }

        return dependencies.TryGetImpl(out impl);
    }

    public bool ContainsImpl<T>()
    {
        if (ListContainsImpl(_objects, typeof(T))) return true;
        return _owner?.ParentDependencyContainer?.Dependencies.ContainsImpl<T>() ?? false;
    }
    
    public virtual void Add(object obj)
    {
        // A boxed struct is refused because its type is not a class.
        if (!obj.GetType().IsClass) throw new ArgumentException("The object must be a class.");
        // A second object of the same exact runtime type is rejected, but a subclass of an already
        // stored type is still accepted.
        if (ListContainsObject(_objects, obj.GetType()))
            throw new ArgumentException(
                $"Dependency of type {obj.GetType().Name} is already satisfied by this container.");
        _objects.Add(obj);
    }
    
    /// <summary>
    /// Removal touches only this container, so an object held only by an ancestor counts as missing
    /// here and throws.
    /// </summary>
    public void Remove<T>() where T : class
    {
        var obj = _objects.FirstOrDefault(o => o.GetType() == typeof(T));
        if (obj == null) throw new MissingDependencyException(typeof(T));
        _objects.Remove(obj);
    }
    
    public void RemoveImpl<T>()
    {
        var obj = _objects.FirstOrDefault(o => o.GetType().IsAssignableTo(typeof(T)));
        if (obj == null) throw new MissingDependencyException(typeof(T));
        _objects.Remove(obj);
    }
}
