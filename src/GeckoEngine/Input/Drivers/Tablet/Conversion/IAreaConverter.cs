/*
 * Contract for converting four edge values into an OpenTabletDriver Area using digitizer
 * specifications, with string names for the drivers and each edge.
 */
using OpenTabletDriver.Plugin;
using OpenTabletDriver.Plugin.Tablet;

namespace GeckoEngine.Input.Drivers.Tablet.Conversion;

public interface IAreaConverter {
    string DriversUsedIn { get; }
    string TopName { get; }
    string LeftName { get; }
    string BottomName { get; }
    string RightName { get; }
    /// <summary>
    /// Arguments come in top, left, bottom, right order.
    /// </summary>
    Area Convert(DigitizerSpecifications digitizer, float top, float left, float bottom, float right);
}
