/*
 * Translucent box that copies a target drawable's size, position, origin and anchor so that it
 * overlays the target within the same parent. It starts transparent at depth zero and returns to
 * transparent when the highlight is removed.
 */
using System.Drawing;
using GeckoEngine.Drawables.Shapes;

namespace GeckoEngine.Drawables;

public class HighlightDrawable : Box
{
    private Drawable? _target;
    
    public HighlightDrawable()
    {
        Color = Color.Transparent;
        Depth = 0;
    }

    public void Highlight(Drawable d)
    {
        _target = d;
        
        // Sharing the target's parent makes the anchor and draw transform resolve against the same
        // parent as the target.
        Parent = d.Parent;
        Color = Color.FromArgb(72, 255, 20, 147);
        Size = d.Size;
        Position = d.Position;
        Origin = d.Origin;
        Anchor = d.Anchor;
    }

    public void RemoveHighlight()
    {
        _target = null;
        Color = Color.Transparent;
    }

    public override string ToString()
    {
        if (_target == this) return $"{nameof(HighlightDrawable)} (targeting itself)";
        return $"{nameof(HighlightDrawable)} (targeting {_target})";
    }
}
