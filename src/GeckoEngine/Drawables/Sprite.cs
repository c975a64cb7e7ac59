/*
 * Drawable that shows a texture and resizes itself to the texture's dimensions whenever one is
 * assigned.
 */
using GeckoEngine.Graphics;
using GeckoEngine.Graphics.Rendering;
using GeckoEngine.Graphics.Textures;
using System.Numerics;

namespace GeckoEngine.Drawables;

public class Sprite : Drawable
{
    private Texture? _texture;

    public Sprite(Texture texture)
    {
        Texture = texture;
    }

    public Texture? Texture
    {
        get => _texture;
        set
        {
            _texture = value;
            // Assigning null keeps the previous Width and Height, and Draw then skips the sprite.
            if (_texture == null) return;
            Width = _texture.Width;
            Height = _texture.Height;
        }
    }
    
    public override void Draw(IRenderer renderer)
    {
        if (Texture == null) return;
        renderer.DrawTexture(Texture, DrawInfo, Color, Size, Depth);
    }
}
