/*
 * Runs a real TestGame for a frame to check what lands on screen and how GetRenderTarget reports
 * the bound target.
 */
using GeckoEngine.Drawables.Shapes;
using GeckoEngine.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GeckoEngine.Tests;

[Collection("Game")]
public class GeckoGameTests
{
    [Fact]
    public void OneFrameDrawsTheTreeOverTheClearColour()
    {
        using TestGame game = new();
        game.Scheduler.Add(() => game.Root.Add(new Box { X = 10, Y = 20, Width = 30, Height = 40, Color = System.Drawing.Color.Red }), true);

        game.RunOneFrame();

        var backBuffer = game.GraphicsDevice.PresentationParameters;
        Assert.Equal(new System.Numerics.Vector2(backBuffer.BackBufferWidth, backBuffer.BackBufferHeight), game.Root.Size);
        // The box covers x 10 to 40 and y 20 to 60; (25, 70) is below it and (50, 40) right of it,
        // both left at the clear colour.
        Assert.Equal(Color.Red, game.PixelAt(25, 40));
        Assert.Equal(Color.CornflowerBlue, game.PixelAt(25, 70));
        Assert.Equal(Color.CornflowerBlue, game.PixelAt(50, 40));
    }

    [Fact]
    public void GetRenderTargetIsNullOnTheBackBufferAndTheBoundTargetOtherwise()
    {
        using TestGame game = new();
        game.RunOneFrame();
        using RenderTarget2D target = new(game.GraphicsDevice, 4, 4);

        Assert.Null(game.GraphicsDevice.GetRenderTarget());
        game.GraphicsDevice.SetRenderTarget(target);
        Assert.Same(target, game.GraphicsDevice.GetRenderTarget());
        // Puts the back buffer back before the target is disposed.
        game.GraphicsDevice.SetRenderTarget(null);
    }
}
