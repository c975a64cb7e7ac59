/*
 * Flag enums for choosing axes and for anchoring a point, where each Anchor name ORs one vertical
 * bit with one horizontal bit.
 */
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace GeckoEngine.Graphics;

[SuppressMessage("Design", "CA1008:Default enum value should be zero")]
[Flags, SuppressMessage("Design", "CA1069:Enums values should not be duplicated")]
public enum Axes {
    None = 0,
    X = 1,
    Y = 2,
    /// <summary>
    /// Both is 3, so it tests true for either axis flag.
    /// </summary>
    Both = X | Y,
}

[Flags]
public enum Anchor {
    /// <summary>
    /// Combined values are plain ORs, e.g. TopLeft = 1 | 8 = 9 and BottomRight = 4 | 32 = 36.
    /// </summary>
    TopLeft = YTop | XLeft,
    TopCentre = YTop | XCentre,
    TopRight = YTop | XRight,
    CentreLeft = YCentre | XLeft,
    Centre = YCentre | XCentre,
    CentreRight = YCentre | XRight,
    BottomLeft = YBottom | XLeft,
    BottomCentre = YBottom | XCentre,
    BottomRight = YBottom | XRight,

    YTop = 1 << 0,
    YCentre = 1 << 1,
    YBottom = 1 << 2,

    /// <summary>
    /// Horizontal bits start at bit 3, so they never overlap the three vertical bits.
    /// </summary>
    XLeft = 1 << 3,
    XCentre = 1 << 4,
    XRight = 1 << 5,
}
