/*
 * Reads the four edges as fractions of the digitizer size. Up 0.1 and down 0.6 on a Height of 100
 * give a height of 50 whose centre is 25 + 10 = 35.
 */
using System.Numerics;
using OpenTabletDriver.Plugin;
using OpenTabletDriver.Plugin.Tablet;

namespace GeckoEngine.Input.Drivers.Tablet.Conversion;

public class PercentageAreaConverter : IAreaConverter
{
    public string DriversUsedIn => "Huion, Gaomon v1";
    
    public string TopName => "Up";
    public string LeftName => "Left";
    public string BottomName => "Down";
    public string RightName => "Right";

    public Area Convert(DigitizerSpecifications digitizer, float up, float left, float down, float right)
    {
        float width = (right - left) * digitizer.Width;
        float height = (down - up) * digitizer.Height;
        float x = (width / 2) + (left * digitizer.Width);
        float y = (height / 2) + (up * digitizer.Height);
            
        return new Area(width, height, new Vector2(x, y));
    }
}
