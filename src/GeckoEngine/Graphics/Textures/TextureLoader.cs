/*
 * Reads image files or streams with NetVips and hands the decoded image to the renderer to become
 * a texture.
 */
using System.Numerics;
using GeckoEngine.Graphics.Rendering;

namespace GeckoEngine.Graphics.Textures;

public class TextureLoader(IRenderer renderer)
{
    private readonly IRenderer _renderer = renderer;
    
    public Texture? LoadFromFile(string filename)
    {
        // A missing file yields null instead of an exception.
        if (!File.Exists(filename)) return null;
        
        using Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

        // Attempt to load a texture from the stream with NetVips
        return LoadFromStream(stream);
    }
    
    public Texture? LoadFromStream(Stream stream)
    {
        using NetVips.Image image = NetVips.Image.NewFromStream(stream);
        // The image is disposed once LoadTexture returns.
        return _renderer.LoadTexture(image);
    }
}
