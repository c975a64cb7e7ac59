/*
 * Turns four edges given in device counts into an area using factor = MaxX / Width. For example,
 * MaxX 15200 and Width 152 give 100, and left 1000, right 9000 give a width of 80 centred at 50.
 * The vertical edges use the same factor.
 */
using System.Numerics;
using OpenTabletDriver.Plugin;
using OpenTabletDriver.Plugin.Output;
using OpenTabletDriver.Plugin.Tablet;

namespace GeckoEngine.Input.Drivers.Tablet.Conversion;

public class ConversionFactorAreaConverter : IAreaConverter
{
    public string DriversUsedIn => "Wacom, VEIKK";
    
    public string TopName => "Top";
    public string LeftName => "Left";
    public string BottomName => "Bottom";
    public string RightName => "Right";

    public Area Convert(DigitizerSpecifications digitizer, float top, float left, float bottom, float right)
    {
        float factor = digitizer.MaxX / digitizer.Width;
        
        float width = (right - left) / factor;
        float height = (bottom - top) / factor;
        float x = width / 2 + left / factor;
        float y = height / 2 + top / factor;
        
        return new(width, height, new Vector2(x, y));
    }
}
