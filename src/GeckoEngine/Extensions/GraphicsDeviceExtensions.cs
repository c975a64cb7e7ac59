/*
 * Returns the first bound render target as a 2D target, or null when no render target is bound.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GeckoEngine.Extensions;

public static class GraphicsDeviceExtensions
{
    public static RenderTarget2D? GetRenderTarget(this GraphicsDevice device)
    {
        RenderTarget2D? rt = null;
        RenderTargetBinding[] targets = device.GetRenderTargets();
        if (targets.Length != 0)
        {
            rt = (RenderTarget2D)targets[0].RenderTarget;
        }
        return rt;
    }
}
