// Stand-in for FNA's Texture2D.SetDataPointerEXT: hands the bytes on to MonoGame's SetData.
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics;

/// <summary>
/// FNA's upload from native memory, for MonoGame.
/// </summary>
public static class Texture2DPointerExtensions
{
    public static void SetDataPointerEXT(this Texture2D texture, int level, Rectangle? rect, IntPtr data, int dataLength)
    {
        byte[] bytes = new byte[dataLength];
        Marshal.Copy(data, bytes, 0, dataLength);
        texture.SetData(level, rect, bytes, 0, dataLength);
    }
}
