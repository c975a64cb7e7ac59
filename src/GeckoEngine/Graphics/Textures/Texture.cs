/*
 * Base texture type that exposes only pixel width and height.
 */
using System.Drawing;
using System.Numerics;

namespace GeckoEngine.Graphics.Textures;

public abstract class Texture
{
    public abstract int Width { get; }

    public abstract int Height { get; }
}
