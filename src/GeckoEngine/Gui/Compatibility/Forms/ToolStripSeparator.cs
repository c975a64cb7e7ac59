/*
 * Menu entry that draws an ImGui separator line.
 */
using Hexa.NET.ImGui;

namespace GeckoEngine.Gui.Compatibility.Forms;

public class ToolStripSeparator : StripItem
{
    public override void Layout()
    {
        ImGui.Separator();
    }
}
