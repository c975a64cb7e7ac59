using System.Numerics;

namespace GeckoEngine.Gui;

public partial class ImGuiManager
{
    /// <summary>
    /// Keeps the style and writes the engine's theme into its colour table.
    /// </summary>
    private unsafe void LoadStyle()
    {
        _style = ImGui.GetStyle();
        ImGuiColorManager.ApplyColors(new Span<Vector4>(_style.Colors.Data, _style.Colors.Count));
    }
}
