/*
 * Texture backed by a NetVips image, taking its size from that image.
 */
using NetVips;

namespace GeckoEngine.Graphics.Textures;

public class RawTexture(Image image) : Texture
{
    public readonly Image Image = image;
    
    public override int Width => Image.Width;
    
    public override int Height => Image.Height;
}
