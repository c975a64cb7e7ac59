/*
 * Draws textured quads through a single BasicEffect on the game's graphics device and turns
 * NetVips images into XNA textures. Every draw reuses one four-vertex unit square, scaling it to
 * the drawable's size and then applying its transform. A pixel-space orthographic projection
 * follows window resizes. Untextured draws reuse the game's white pixel texture tinted by the
 * requested colour.
 */
using GeckoEngine.Graphics.Textures;
using GeckoEngine.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using NetVips;
using Texture = GeckoEngine.Graphics.Textures.Texture;

namespace GeckoEngine.Graphics.Rendering;

public class XnaRenderer : IRenderer, IDisposable
{
    private readonly BasicEffect _effect;
    private readonly GeckoGame _game;
    private readonly GraphicsDeviceManager _graphics;
    
    private readonly short[] _quadIndices = [0, 1, 2, 2, 1, 3];
    /// <summary>
    /// Unit square corners with matching texture coordinates; indices 0,1,2 and 2,1,3 form its two
    /// triangles. The vertex colours are overwritten on each draw.
    /// </summary>
    private readonly VertexPositionColorTexture[] _quadVert =
    [
        new(Vector3.Zero, Color.White, Vector2.Zero),
        new(Vector3.UnitX, Color.White, Vector2.UnitX),
        new(Vector3.UnitY, Color.White, Vector2.UnitY),
        new(new Vector3(1, 1, 0), Color.White, Vector2.One),
    ];
    
    public XnaRenderer(GeckoGame game, GraphicsDeviceManager manager)
    {
        _game = game;
        _graphics = manager;
        
        _effect = new BasicEffect(manager.GraphicsDevice);
        _effect.TextureEnabled = true;
        _effect.VertexColorEnabled = true;
        _effect.View = Matrix.Identity;

        _game.Window.ClientSizeChanged += OnResize;
        // Calling the handler once directly sets the projection before any resize event has fired.
        OnResize(null, EventArgs.Empty);
    }

    private void OnResize(object? sender, EventArgs e)
    {
        int width = _graphics.PreferredBackBufferWidth;
        int height = _graphics.PreferredBackBufferHeight;
        // Top and bottom are swapped so that Y grows downward, mapping (0,0) to the top-left
        // pixel.
        _effect.Projection = Matrix.CreateOrthographicOffCenter(0, width, height, 0, -1, 1);
    }

    public void DrawTexture(Texture texture, DrawInfo info, System.Drawing.Color color, System.Numerics.Vector2 size, float depth)
    {
        if (texture is not XnaTexture tex) throw new InvalidOperationException("Must use XNA texture with XNA renderer");
        
        // Scaling comes first, stretching the unit quad to, for example, 64 by 32 pixels before
        // the drawable's matrix moves and rotates it.
        Matrix world = Matrix.CreateScale(size.X, size.Y, 1) * ConvertMatrix(info.Matrix);

        var xnaCol = ColourHelper.Convert(color);
        for (int i = 0; i < _quadVert.Length; i++)
        {
            _quadVert[i].Color = xnaCol;
        }
        
        _effect.Texture = tex;
        _effect.World = world;
        _effect.CurrentTechnique.Passes[0].Apply();
        _effect.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, _quadVert, 0, 4, _quadIndices, 0, 2);
    }
    
    public void DrawUntextured(DrawInfo info, System.Drawing.Color color, System.Numerics.Vector2 size, float depth)
    {
        DrawTexture(_game.WhitePixel, info, color, size, depth);
    }

    public Texture LoadTexture(Image image)
    {
        int width = Math.Min(16384, image.Width);
        int height = Math.Min(16384, image.Height);
        
        Texture2D tex = new Texture2D(_graphics.GraphicsDevice, width, height);
        tex.SetData(image);
        return new XnaTexture(tex);
    }

    /// <summary>
    /// Embeds the 3x2 affine matrix in a 4x4 matrix: the linear part fills the top-left block, the
    /// translation goes in the fourth row, and Z passes through unchanged.
    /// </summary>
    private static Matrix ConvertMatrix(System.Numerics.Matrix3x2 m)
    {
        return new Matrix(
            m.M11, m.M12, 0f, 0f,
            m.M21, m.M22, 0f, 0f,
            0f, 0f, 1f, 0f,
            m.M31, m.M32, 0f, 1f 
        );
    }
    
    /// <summary>
    /// Unhooks the resize handler so that the window no longer calls into this renderer.
    /// </summary>
    public void Dispose()
    {
        _effect.Dispose();
        _game.Window.ClientSizeChanged -= OnResize;
        GC.SuppressFinalize(this);
    }
}
