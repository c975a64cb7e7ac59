/*
 * Uploads a NetVips image into an XNA texture after converting it to sRGB with an alpha band.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NetVips;

namespace GeckoEngine.Graphics.Textures;

public static class Texture2DExtensions
{
    public static void SetData(this Texture2D tex, Image image)
    {
        // Converting to sRGB and adding alpha makes the written pixels carry colour plus alpha
        // bands.
        if (image.Interpretation != Enums.Interpretation.Srgb) image = image.Colourspace(Enums.Interpretation.Srgb);
        if (!image.HasAlpha()) image = image.AddAlpha();
        
        Rectangle bounds = new(0, 0, image.Width, image.Height);
        IntPtr ptr = image.WriteToMemory(out ulong size);
        try
        {
            tex.SetDataPointerEXT(0, bounds, ptr, (int)size);
        }
        finally
        {
            // The buffer from WriteToMemory is freed even if the upload throws.
            NetVips.NetVips.Free(ptr);
        }
    }
}
