using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GeckoEngine.Tests;

/// <summary>
/// Only one Game may exist at a time, so the tests that make one never run in parallel.
/// </summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection;

/// <summary>
/// GeckoGame that keeps the back buffer of each frame before it is presented.
/// </summary>
public class TestGame : GeckoGame
{
    public Color[] Pixels = [];

    public Color PixelAt(int x, int y) => Pixels[y * GraphicsDevice.PresentationParameters.BackBufferWidth + x];

    protected override void EndDraw()
    {
        PresentationParameters backBuffer = GraphicsDevice.PresentationParameters;
        Pixels = new Color[backBuffer.BackBufferWidth * backBuffer.BackBufferHeight];
        GraphicsDevice.GetBackBufferData(Pixels);
        base.EndDraw();
    }
}
