/*
 * Treats the four inputs as a size and a top-left offset in device counts. Each is scaled by
 * digitizer size over its maximum, and half the size is added to get the centre. For example, MaxX
 * 1000, Width 100, width 500 and x 200 give an area 50 wide centred at 45.
 */
using System.Numerics;
using OpenTabletDriver.Plugin;
using OpenTabletDriver.Plugin.Tablet;

namespace GeckoEngine.Input.Drivers.Tablet.Conversion;

public class GaomonV2AreaConverter : IAreaConverter
{
    public string DriversUsedIn => "Gaomon v2 (2024 or newer)";

    public string TopName => "Width";
    public string LeftName => "Height";
    public string BottomName => "X";
    public string RightName => "Y";

    public Area Convert(DigitizerSpecifications digitizer, float iWidth, float iHeight, float x, float y)
    {
        float wcalc = iWidth / digitizer.MaxX * digitizer.Width;
        float hcalc = iHeight / digitizer.MaxY * digitizer.Height;
        float xcalc = x / digitizer.MaxX * digitizer.Width + wcalc / 2;
        float ycalc = y / digitizer.MaxY * digitizer.Height + hcalc / 2;
        
        return new Area(wcalc, hcalc, new Vector2(xcalc, ycalc));
    }
}
