/*
 * Composite that moves five units per update toward the parent's width, then back toward zero. It
 * reverses only after X has passed a bound, so X can overshoot either bound by up to five.
 */
using GeckoEngine.Drawables;
using GeckoEngine.Graphics.Rendering;
using Microsoft.Xna.Framework.Graphics;

namespace GeckoEngine.Drawables.Shapes;

public class MovingCompositeDrawable : CompositeDrawable
{
    public bool towardsScreenEdge = true;
    public override void Update()
    {
        if (towardsScreenEdge)
        {
            X += 5f;
            // A parent is required here; without one, dereferencing it throws.
            if (X > Parent!.Width)
                towardsScreenEdge = false;
        }
        else
        {
            X -= 5f;
            if (X < 0f)
                towardsScreenEdge = true;
        }
        base.Update();
    }
}
