/*
 * Drawable that holds an ordered list of children and forwards Update and Draw to each of them in
 * insertion order, so later children draw over earlier ones. Add and Remove keep each child's
 * Parent in step with the list.
 */
using GeckoEngine.Dependencies;
using GeckoEngine.Dependencies.Containers;
using GeckoEngine.Graphics.Rendering;

namespace GeckoEngine.Drawables;

public class CompositeDrawable : Drawable
{
    public IReadOnlyList<Drawable> Children => _children.AsReadOnly();
    private readonly List<Drawable> _children = [];

    public void Add(Drawable child)
    {
        // A child belongs to one list at a time, so it leaves its previous parent first.
        child.Parent?.Remove(child);
        _children.Add(child);
        child.Parent = this;
    }
    
    public void Remove(Drawable child)
    {
        _children.Remove(child);
        // Parent is cleared even when the child was not in this list.
        child.Parent = null;
    }

    public override void Update()
    {
        foreach (Drawable child in _children)
        {
            child.Update();
        }
    }

    public override void Draw(IRenderer renderer)
    {
        foreach (Drawable child in _children)
        {
            child.Draw(renderer);
        }
    }
}
