/*
 * Small ImGui helpers: a grey-tinted hint line, a double-click test on the last item, and a
 * three-state checkbox built on ImGui's two-state one.
 */
using Microsoft.Xna.Framework;
using GeckoEngine.Gui.Compatibility.Forms;
using GeckoEngine.Helpers;
using Hexa.NET.ImGui;

namespace GeckoEngine.Gui;

public static class ImGuiEXT
{
    public static void HintText(string text)
    {
        ImGui.PushStyleColor(ImGuiCol.Text, ColourHelper.ToVec4(System.Drawing.Color.LightGray));
        ImGui.Text("Hint: ");
        // A zero offset and zero spacing join the prefix and the text on one line, and the pushed
        // colour is popped only after both are drawn.
        ImGui.SameLine(0, 0);
        ImGui.Text(text);
        ImGui.PopStyleColor();
    }
    
    public static bool IsItemDoubleClicked(ImGuiMouseButton button = ImGuiMouseButton.Left) =>
        ImGui.IsItemHovered() && ImGui.IsMouseDoubleClicked(button);
    
    public static bool CheckboxTri(string label, ref CheckState state)
    {
        bool clicked;
        if (state == CheckState.Indeterminate)
        {
            // The mixed-value flag draws the indeterminate mark. The bound bool is a throwaway,
            // and any click moves the state to Checked.
            ImGui.PushItemFlag(ImGuiItemFlags.MixedValue, true);
            var testValue = false;
            clicked = ImGui.Checkbox(label, ref testValue);
            if (clicked)
                state = CheckState.Checked;
            ImGui.PopItemFlag();
        }
        else
        {
            var value = state == CheckState.Checked;
            clicked = ImGui.Checkbox(label, ref value);
            if (clicked)
                state = value ? CheckState.Checked : CheckState.Unchecked;
        }

        return clicked;
    }
}
