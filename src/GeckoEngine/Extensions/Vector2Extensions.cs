/*
 * Formats a vector with invariant-culture numbers, so (1.5, 2) becomes "1.5,2" under any locale.
 */
using System.Globalization;
using System.Numerics;

namespace GeckoEngine.Extensions;

public static class Vector2Extensions
{
    public static string ToConfigString(this Vector2 v2)
    {
        return $"{v2.X.ToString(CultureInfo.InvariantCulture)},{v2.Y.ToString(CultureInfo.InvariantCulture)}";
    }
}
