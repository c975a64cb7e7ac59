/*
 * Checks ColourHelper's conversions between System.Drawing, XNA and vector colours, and its
 * per-channel arithmetic, against expected values worked out by hand.
 */
using GeckoEngine.Helpers;
using System.Numerics;
using Xunit;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace GeckoEngine.Tests;

public class ColourHelperTests
{
    [Fact]
    public void ColoursConvertBothWaysWithAlpha()
    {
        System.Drawing.Color drawing = System.Drawing.Color.FromArgb(40, 200, 100, 50);

        Assert.Equal(new XnaColor(200, 100, 50, 40), ColourHelper.Convert(drawing));
        Assert.Equal(drawing, ColourHelper.Convert(new XnaColor(200, 100, 50, 40)));
        // 51 of 255 is 0.2, and a full channel maps to 1.
        Assert.Equal(new Vector4(1, 0, 0.2f, 1), System.Drawing.Color.FromArgb(255, 255, 0, 51).ToVec4());
        Assert.Equal(drawing.ToArgb(), drawing.ToVec4().ToColour().ToArgb());
        // ToVec3 carries no alpha, so the colour comes back opaque, with alpha 255 instead of 40.
        Assert.Equal(System.Drawing.Color.FromArgb(255, 200, 100, 50).ToArgb(), drawing.ToVec3().ToColour().ToArgb());
    }

    [Fact]
    public void LightenDarkenAndLerpChangeChannelsAndKeepAlpha()
    {
        XnaColor colour = new(200, 100, 0, 77);

        // Fits scaling each channel by 1.5: 200 gives 300, held at 255, and 100 gives 150, while
        // alpha 77 is untouched.
        Assert.Equal(new XnaColor(255, 150, 0, 77), ColourHelper.Lighten(colour, 0.5f));
        Assert.Equal(252, ColourHelper.LightenStrong(new XnaColor(100, 0, 0), 1).R);
        Assert.Equal(new XnaColor(50, 25, 0, 77), ColourHelper.Darken(colour, 0.75f));
        XnaColor other = new(0, 200, 100, 255);
        Assert.Equal(colour, ColourHelper.ColourLerp(colour, other, 0));
        Assert.Equal(other, ColourHelper.ColourLerp(colour, other, 1));
        // Halfway between (200, 100, 0, 77) and (0, 200, 100, 255): for example alpha is (77 +
        // 255) / 2 = 166.
        Assert.Equal(new XnaColor(100, 150, 50, 166), ColourHelper.ColourLerp(colour, other, 0.5f));
        Assert.Equal(System.Drawing.Color.FromArgb(166, 100, 150, 50),
            ColourHelper.ColourLerp(ColourHelper.Convert(colour), ColourHelper.Convert(other), 0.5f));
    }
}
