/*
 * Checks ToConfigString under a comma-decimal culture and the insert positions AddInPlace reports.
 */
using System.Globalization;
using System.Numerics;
using GeckoEngine.Extensions;
using GeckoEngine.Helpers;
using Xunit;

namespace GeckoEngine.Tests;

public class ExtensionTests
{
    [Fact]
    public void ToConfigStringIgnoresACommaDecimalCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("1.5,2", new Vector2(1.5f, 2).ToConfigString());
        }
        finally
        {
            // Restored in finally so that a failing assert does not leave German formatting for
            // other tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AddInPlaceKeepsAListSorted()
    {
        List<int> list = [1, 4, 9];

        Assert.Equal(2, list.AddInPlace(5));
        Assert.Equal(0, list.AddInPlace(0));
        // The list holds five items by now, so 10 goes last, at index 5.
        Assert.Equal(5, list.AddInPlace(10));
        Assert.Equal([0, 1, 4, 5, 9, 10], list);
    }
}
