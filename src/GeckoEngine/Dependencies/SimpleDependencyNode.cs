/*
 * Minimal container owner with an optional parent and an id that appears only in its string form.
 * The container is created last, while Dependencies is still null, which the container's
 * constructor requires of owners that are not drawables.
 */
using GeckoEngine.Dependencies.Containers;

namespace GeckoEngine.Dependencies;

public class SimpleDependencyNode : IStoresDependencyContainer
{
    private readonly int _id;
    
    public SimpleDependencyNode(IStoresDependencyContainer? parent = null, int id = 0)
    {
        _id = id;
        ParentDependencyContainer = parent;
        Dependencies = new DependencyContainer(this);
    }

    public IDependencyContainer Dependencies { get; }
    public IStoresDependencyContainer? ParentDependencyContainer { get; }
    
    public override string ToString()
    {
        return $"Node {_id}";
    }
}
