/*
 * Tablet driver settings: an input area (null for the whole digitizer) and the pressure threshold
 * for a tip press.
 */
using OpenTabletDriver.Plugin;

namespace GeckoEngine.Input.Drivers.Tablet;

public class TabletConfiguration
{
    public required Area InputArea;
    public required float TipPressure;
}
