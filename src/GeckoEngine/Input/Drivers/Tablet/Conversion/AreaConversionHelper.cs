/*
 * On first use, finds every type in this assembly that implements IAreaConverter, other than the
 * interface itself, and creates one instance of each through its parameterless constructor.
 */
using System;
using System.Linq;
using OpenTabletDriver.Plugin.Tablet;

namespace GeckoEngine.Input.Drivers.Tablet.Conversion;

public static class AreaConversionHelper
{
    public static readonly IAreaConverter[] Converters;

    static AreaConversionHelper()
    {
        Converters = [..
            System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t != typeof(IAreaConverter) && t.IsAssignableTo(typeof(IAreaConverter)))
                .Select(type => (IAreaConverter) Activator.CreateInstance(type))
        ];
    }
}
