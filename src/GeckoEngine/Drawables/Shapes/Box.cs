/*
 * Draws a solid rectangle of its size, tinted by its colour.
 */
using GeckoEngine.Graphics.Rendering;

namespace GeckoEngine.Drawables.Shapes;

public class Box : Drawable
{
    public override void Draw(IRenderer renderer)
    {
        renderer.DrawUntextured(DrawInfo, Color, Size, Depth);
    }
}
