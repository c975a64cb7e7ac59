/*
 * Contract for a renderer that draws textured or untextured quads at a depth and turns NetVips
 * images into textures.
 */
using System.Drawing;
using System.Numerics;
using GeckoEngine.Graphics.Textures;
using NetVips;

namespace GeckoEngine.Graphics.Rendering;

public interface IRenderer {
    void DrawTexture(Texture texture, DrawInfo info, Color color, Vector2 size, float depth);

    void DrawUntextured(DrawInfo info, Color color, Vector2 size, float depth);

    Texture LoadTexture(Image image);
}
