/*
 * Opens a window that only shows the text "test".
 */
using GeckoEngine.Gui.Components;
using Hexa.NET.ImGui;

namespace GeckoEngine.Gui.Windows;

public class TestWindow(GeckoGame game) : WindowComponent(game)
{
    public override string Title => "Testing Window";

    public override void Layout()
    {
        ImGui.Text("test");
    }
}
