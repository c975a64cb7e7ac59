using Hexa.NET.ImGui;

namespace GeckoEngine.Gui.Compatibility.Forms;

/// <summary>
/// Lays out its items inside the current window's menu bar, in list order.
/// </summary>
public class MenuStrip : StripItem
{
    public readonly List<StripItem> Items = [];
        
    public event EventHandler? MenuActivate;
    public event EventHandler? MenuDeactivate;
        
    public override void Layout()
    {
        // Needs a window created with the menu-bar flag for ImGui to draw the bar; without an open
        // bar nothing is laid out.
        if (!ImGui.BeginMenuBar()) return;
        foreach (StripItem i in Items)
        {
            i.Layout();
        }
        ImGui.EndMenuBar();
    }
}
