/*
 * Writes a small solid-colour PNG with NetVips, loads it through the game's TextureLoader, and
 * checks its size, its pixel colours and that a missing file yields null.
 */
using GeckoEngine.Drawables;
using GeckoEngine.Extensions;
using GeckoEngine.Graphics.Textures;
using Microsoft.Xna.Framework;
using Xunit;

namespace GeckoEngine.Tests;

[Collection("Game")]
public class TextureTests
{
    [Fact]
    public void APngLoadsIntoATextureOfItsSizeAndAMissingPathGivesNull()
    {
        using TestGame game = new();
        game.RunOneFrame();
        string path = Path.ChangeExtension(Path.GetTempFileName(), ".png");
        // A 5x3 image set to the constant bands 200, 10 and 20 and cast to 8-bit; with no alpha
        // band, the loaded pixels are opaque.
        using (NetVips.Image red = NetVips.Image.Black(5, 3).NewFromImage(200, 10, 20).Cast(NetVips.Enums.BandFormat.Uchar))
            red.WriteToFile(path);
        TextureLoader loader = game.Dependencies.MustGet<TextureLoader>();

        var texture = Assert.IsType<XnaTexture>(loader.LoadFromFile(path));
        Color[] pixels = new Color[15];
        texture.TextureXna.GetData(pixels);

        Assert.Equal(new System.Numerics.Vector2(5, 3), new Sprite(texture).Size);
        Assert.All(pixels, p => Assert.Equal(new Color(200, 10, 20, 255), p));
        Assert.Null(loader.LoadFromFile(path + ".missing"));
    }
}
