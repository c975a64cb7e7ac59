/*
 * Wraps an XNA Texture2D as an engine texture. It converts back implicitly, so it can be passed
 * wherever a Texture2D is expected, as the renderer does when setting its effect's texture.
 */
using System.Drawing;
using Microsoft.Xna.Framework.Graphics;
using NetVips;

namespace GeckoEngine.Graphics.Textures;

public class XnaTexture(Texture2D textureXna) : Texture
{
    public Texture2D TextureXna = textureXna;
    
    public override int Width => TextureXna.Width;
    
    public override int Height => TextureXna.Height;

    #region Conversion

    public static implicit operator Texture2D(XnaTexture tex) => tex.TextureXna;

    #endregion
    
    /// <summary>
    /// Pins the span and uploads the whole bitmap in one call; for a 4-by-2 texture in the default
    /// four-byte colour format, the bitmap must be 32 bytes.
    /// </summary>
    public static XnaTexture FromRawBytes(GraphicsDevice device, ReadOnlySpan<byte> bitmap, int width, int height)
    {
        Texture2D tex = new(device, width, height);
        unsafe
        {
            fixed (byte* ptr = &bitmap.GetPinnableReference())
            {
                tex.SetDataPointerEXT(0, null, (IntPtr)ptr, bitmap.Length);
            }
        }
        return new XnaTexture(tex);
    }
}
