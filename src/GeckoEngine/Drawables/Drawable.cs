using GeckoEngine.Dependencies;
using GeckoEngine.Dependencies.Containers;
using GeckoEngine.Graphics;
using GeckoEngine.Graphics.Rendering;
using System.Drawing;
using System.Numerics;

namespace GeckoEngine.Drawables;

/// <summary>
/// Base node of the scene tree: position, size, transform and scoped service lookup.
/// </summary>
public abstract class Drawable : IStoresDependencyContainer
{
    public float X;
    public float Y;
    public float Width;
    public float Height;
    
    public Vector2 Position
    {
        get => new(X, Y);
        set
        {
            X = value.X;
            Y = value.Y;
        }
    }
    public Vector2 Size
    {
        get => new(Width, Height);
        set
        {
            Width = value.X;
            Height = value.Y;
        }
    }

    /// <summary>
    /// Default depth is passed to the renderer with every draw.
    /// </summary>
    public float Depth = 0.99f;
    public float Rotation;
    public Vector2 Scale = Vector2.One;
    public Color Color = Color.White;

    public Anchor Origin = Anchor.TopLeft;
    /// <summary>
    /// Gets the <b>absolute</b> position of the origin on the drawable.<br />
    /// The origin is the drawable's local center of rotation, so by offsetting vertex positions by the negative drawable origin,
    /// we can draw the drawable correctly anchored and with the correct local rotation in mind.
    /// </summary>
    public Vector2 OriginPosition
    {
        // Absolute offset within the drawable's own size; for a 100 by 40 drawable centred, 50,20.
        get
        {
            if (Origin == Anchor.TopLeft) // micro optimisation
                return Vector2.Zero;
            return ComputeAnchorPosition(Size, Origin);
        }
    }
    /// <summary>
    /// Gets the **relative position** of the origin on the drawable.
    /// <br />
    /// The origin is the drawable's local center of rotation, so by offsetting vertex positions by the negative drawable origin,
    /// we can draw the drawable correctly anchored and with the correct local rotation in mind.
    /// </summary>
    public Vector2 RelativeOriginPosition
    {
        // Same computation as OriginPosition, so this also returns pixels, not a fraction.
        get
        {
            if (Origin == Anchor.TopLeft) // micro optimisation
                return Vector2.Zero;
            return ComputeAnchorPosition(Size, Origin);
        }
    }
    
    public Anchor Anchor = Anchor.TopLeft;
    /// <summary>
    /// Fraction of the parent size; with no parent it is zero.
    /// </summary>
    public Vector2 AnchorPosition => RelativeAnchorPosition * (Parent?.Size ?? Vector2.Zero);
    public Vector2 RelativeAnchorPosition
    {
        get
        {
            Vector2 pos = Vector2.Zero;
            // Centre is checked before the far edge, so a value carrying both flags counts as
            // centre.
            if (Anchor.HasFlag(Anchor.XCentre)) pos.X = 0.5f;
            else if (Anchor.HasFlag(Anchor.XRight)) pos.X = 1.0f;
            if (Anchor.HasFlag(Anchor.YCentre)) pos.Y = 0.5f;
            else if (Anchor.HasFlag(Anchor.YBottom)) pos.Y = 1.0f;
            return pos;
        }  
    }
    
    private static Vector2 ComputeAnchorPosition(Vector2 size, Anchor anchor)
    {
        Vector2 v = Vector2.Zero;
        if (anchor.HasFlag(Anchor.XCentre)) v.X = size.X / 2;
        else if (anchor.HasFlag(Anchor.XRight)) v.X = size.X;
        if (anchor.HasFlag(Anchor.YCentre)) v.Y = size.Y / 2;
        else if (anchor.HasFlag(Anchor.YBottom)) v.Y = size.Y;
        return v;
    }
    
    #region DrawInfo
    
    /// <summary>
    /// Uses this drawable's own size, unlike AnchorPosition, which uses the parent's.
    /// </summary>
    public Vector2 DrawPosition => Size * RelativeAnchorPosition + Position;
    
    public DrawInfo DrawInfo
    {
        get
        {
            // Rebuilt recursively from the root on every access; deep trees pay the full chain
            // each draw.
            var v = Parent?.DrawInfo ?? new DrawInfo();
            // Anchored inside the parent: a right-anchored child at X 0 in a 200-wide parent sits
            // at 200.
            Vector2 absPos = Position + AnchorPosition;
            v.ApplyTransforms(absPos, OriginPosition, Rotation, Scale);
            return v;
        }
    }
    
    #endregion
    
    #region Drawable Hierarchy
    
    public CompositeDrawable Parent;
    
    /// <summary>
    /// Null until CreateDependencyContainer is called; until then lookups go to the parent.
    /// </summary>
    private DependencyContainer? _dependencies = null;

    protected void CreateDependencyContainer()
    {
        // Calling twice keeps the first container and its registrations.
        if (_dependencies != null) return;
        _dependencies = new DependencyContainer(this);
    }
    
    public virtual IDependencyContainer Dependencies
    {
        get
        {
            if (_dependencies != null) return _dependencies;
            // A node without its own container needs a parent to read from.
            if (Parent == null) throw new InvalidOperationException("Broken DependencyContainer chain");
            IDependencyContainer parentContainer = Parent.Dependencies;
            // Avoids stacking proxies, since a proxy refuses to wrap another proxy.
            if (parentContainer is ProxyDependencyContainer) return parentContainer;
            // A new read-only proxy is created on each access, so children cannot register into a
            // parent's container.
            return new ProxyDependencyContainer(parentContainer);
        }
    }

    public virtual IStoresDependencyContainer? ParentDependencyContainer => Parent;
    #endregion
    
    public virtual void Update() { }

    public virtual void Draw(IRenderer renderer) { }
}
