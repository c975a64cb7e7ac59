/*
 * Fills a caller-supplied span of RGBA colours with one fixed palette, writing each slot at the
 * integer value of a member of the nested enum. The enum is the index map, so its member order has
 * to match the slot order that the span's owner expects, because ApplyColors has no other way to
 * know which slot is which. The method only overwrites values and keeps no state, so calling it
 * again gives the same result.
 */
using System.Numerics;

namespace GeckoEngine.Gui;

public static class ImGuiColorManager
{
    /// <summary>
    /// Writes one Vector4 for each of the 57 enum members, so it uses indices 0 to 56. A span
    /// shorter than 57 elements throws IndexOutOfRangeException partway through, and the slots
    /// already written stay written. Slots past index 56 are left as the caller had them.
    /// </summary>
    public static void ApplyColors(Span<Vector4> colors)
    {
        // Components are red, green, blue and alpha in the 0 to 1 range, so 1, 1, 1, 1 here is
        // opaque white.
        colors[(int)ImGuiColors.ImGuiCol_Text] = ImVec4(1.00f, 1.00f, 1.00f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TextDisabled] = ImVec4(0.50f, 0.50f, 0.50f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_WindowBg] = ImVec4(0.03f, 0.03f, 0.03f, 0.70f);
        // An alpha of 0 leaves child backgrounds fully transparent, and BorderShadow below uses
        // the same all-zero value.
        colors[(int)ImGuiColors.ImGuiCol_ChildBg] = ImVec4(0.00f, 0.00f, 0.00f, 0.00f);
        colors[(int)ImGuiColors.ImGuiCol_PopupBg] = ImVec4(0.08f, 0.08f, 0.08f, 0.94f);
        colors[(int)ImGuiColors.ImGuiCol_Border] = ImVec4(0.43f, 0.43f, 0.50f, 0.50f);
        colors[(int)ImGuiColors.ImGuiCol_BorderShadow] = ImVec4(0.00f, 0.00f, 0.00f, 0.00f);
        // The frame, button, header and resize-grip groups share one RGB triple (0.26, 0.59, 0.98)
        // for their hovered and active states and differ mostly in alpha; for example,
        // FrameBgHovered is 0.58 and FrameBgActive is 0.67.
        colors[(int)ImGuiColors.ImGuiCol_FrameBg] = ImVec4(0.16f, 0.29f, 0.48f, 0.85f);
        colors[(int)ImGuiColors.ImGuiCol_FrameBgHovered] = ImVec4(0.26f, 0.59f, 0.98f, 0.58f);
        colors[(int)ImGuiColors.ImGuiCol_FrameBgActive] = ImVec4(0.26f, 0.59f, 0.98f, 0.67f);
        colors[(int)ImGuiColors.ImGuiCol_TitleBg] = ImVec4(0.04f, 0.04f, 0.04f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TitleBgActive] = ImVec4(0.16f, 0.29f, 0.48f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TitleBgCollapsed] = ImVec4(0.00f, 0.00f, 0.00f, 0.51f);
        colors[(int)ImGuiColors.ImGuiCol_MenuBarBg] = ImVec4(0.14f, 0.14f, 0.14f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_ScrollbarBg] = ImVec4(0.02f, 0.02f, 0.02f, 0.53f);
        colors[(int)ImGuiColors.ImGuiCol_ScrollbarGrab] = ImVec4(0.31f, 0.31f, 0.31f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_ScrollbarGrabHovered] = ImVec4(0.41f, 0.41f, 0.41f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_ScrollbarGrabActive] = ImVec4(0.51f, 0.51f, 0.51f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_CheckMark] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_SliderGrab] = ImVec4(0.24f, 0.52f, 0.88f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_SliderGrabActive] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        // Button alpha rises from 0.40 when idle to 1.00 when hovered, and the active state also
        // shifts the RGB to 0.06, 0.53, 0.98.
        colors[(int)ImGuiColors.ImGuiCol_Button] = ImVec4(0.26f, 0.59f, 0.98f, 0.40f);
        colors[(int)ImGuiColors.ImGuiCol_ButtonHovered] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_ButtonActive] = ImVec4(0.06f, 0.53f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_Header] = ImVec4(0.26f, 0.59f, 0.98f, 0.31f);
        colors[(int)ImGuiColors.ImGuiCol_HeaderHovered] = ImVec4(0.26f, 0.59f, 0.98f, 0.80f);
        colors[(int)ImGuiColors.ImGuiCol_HeaderActive] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_Separator] = ImVec4(0.43f, 0.43f, 0.50f, 0.50f);
        colors[(int)ImGuiColors.ImGuiCol_SeparatorHovered] = ImVec4(0.10f, 0.40f, 0.75f, 0.78f);
        colors[(int)ImGuiColors.ImGuiCol_SeparatorActive] = ImVec4(0.10f, 0.40f, 0.75f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_ResizeGrip] = ImVec4(0.26f, 0.59f, 0.98f, 0.20f);
        colors[(int)ImGuiColors.ImGuiCol_ResizeGripHovered] = ImVec4(0.26f, 0.59f, 0.98f, 0.67f);
        colors[(int)ImGuiColors.ImGuiCol_ResizeGripActive] = ImVec4(0.26f, 0.59f, 0.98f, 0.95f);
        // TabHovered is written before Tab because the enum lists it first. The index comes from
        // the enum, so the order of these statements has no effect on where the values land.
        colors[(int)ImGuiColors.ImGuiCol_TabHovered] = ImVec4(0.26f, 0.59f, 0.98f, 0.80f);
        colors[(int)ImGuiColors.ImGuiCol_Tab] = ImVec4(0.18f, 0.35f, 0.58f, 0.86f);
        colors[(int)ImGuiColors.ImGuiCol_TabSelected] = ImVec4(0.20f, 0.41f, 0.68f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TabSelectedOverline] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TabDimmed] = ImVec4(0.07f, 0.10f, 0.15f, 0.97f);
        colors[(int)ImGuiColors.ImGuiCol_TabDimmedSelected] = ImVec4(0.14f, 0.26f, 0.42f, 1.00f);
        // An alpha of 0 makes this overline invisible, so its RGB has no visible effect.
        colors[(int)ImGuiColors.ImGuiCol_TabDimmedSelectedOverline] = ImVec4(0.50f, 0.50f, 0.50f, 0.00f);
        colors[(int)ImGuiColors.ImGuiCol_DockingPreview] = ImVec4(0.26f, 0.59f, 0.98f, 0.70f);
        colors[(int)ImGuiColors.ImGuiCol_DockingEmptyBg] = ImVec4(0.20f, 0.20f, 0.20f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_PlotLines] = ImVec4(0.61f, 0.61f, 0.61f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_PlotLinesHovered] = ImVec4(1.00f, 0.43f, 0.35f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_PlotHistogram] = ImVec4(0.90f, 0.70f, 0.00f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_PlotHistogramHovered] = ImVec4(1.00f, 0.60f, 0.00f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TableHeaderBg] = ImVec4(0.19f, 0.19f, 0.20f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TableBorderStrong] = ImVec4(0.31f, 0.31f, 0.35f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TableBorderLight] = ImVec4(0.23f, 0.23f, 0.25f, 1.00f);
        // Rows alternate between fully transparent and white at 0.06 alpha.
        colors[(int)ImGuiColors.ImGuiCol_TableRowBg] = ImVec4(0.00f, 0.00f, 0.00f, 0.00f);
        colors[(int)ImGuiColors.ImGuiCol_TableRowBgAlt] = ImVec4(1.00f, 1.00f, 1.00f, 0.06f);
        colors[(int)ImGuiColors.ImGuiCol_TextLink] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_TextSelectedBg] = ImVec4(0.26f, 0.59f, 0.98f, 0.35f);
        colors[(int)ImGuiColors.ImGuiCol_DragDropTarget] = ImVec4(1.00f, 1.00f, 0.00f, 0.90f);
        colors[(int)ImGuiColors.ImGuiCol_NavCursor] = ImVec4(0.26f, 0.59f, 0.98f, 1.00f);
        colors[(int)ImGuiColors.ImGuiCol_NavWindowingHighlight] = ImVec4(1.00f, 1.00f, 1.00f, 0.70f);
        // The two dimming backgrounds share the same grey and differ only in alpha, 0.20 against
        // 0.35.
        colors[(int)ImGuiColors.ImGuiCol_NavWindowingDimBg] = ImVec4(0.80f, 0.80f, 0.80f, 0.20f);
        colors[(int)ImGuiColors.ImGuiCol_ModalWindowDimBg] = ImVec4(0.80f, 0.80f, 0.80f, 0.35f);
    }
    
    /// <summary>
    /// Wraps the Vector4 constructor so that the palette lines keep the ImVec4 call form. Arguments
    /// go in the order r, g, b, a, and nothing is clamped.
    /// </summary>
    private static Vector4 ImVec4(float r, float g, float b, float a)
        => new(r, g, b, a);

    /// <summary>
    /// Serves as the index map for the span. Members take implicit values from 0 upward in
    /// declaration order, so inserting, removing or reordering a member shifts every later slot and
    /// sends its colour elsewhere.
    /// </summary>
    internal enum ImGuiColors
    {
        ImGuiCol_Text,
        ImGuiCol_TextDisabled,
        ImGuiCol_WindowBg,
        ImGuiCol_ChildBg,
        ImGuiCol_PopupBg,
        ImGuiCol_Border,
        ImGuiCol_BorderShadow,
        ImGuiCol_FrameBg,
        ImGuiCol_FrameBgHovered,
        ImGuiCol_FrameBgActive,
        ImGuiCol_TitleBg,
        ImGuiCol_TitleBgActive,
        ImGuiCol_TitleBgCollapsed,
        ImGuiCol_MenuBarBg,
        ImGuiCol_ScrollbarBg,
        ImGuiCol_ScrollbarGrab,
        ImGuiCol_ScrollbarGrabHovered,
        ImGuiCol_ScrollbarGrabActive,
        ImGuiCol_CheckMark,
        ImGuiCol_SliderGrab,
        ImGuiCol_SliderGrabActive,
        ImGuiCol_Button,
        ImGuiCol_ButtonHovered,
        ImGuiCol_ButtonActive,
        ImGuiCol_Header,
        ImGuiCol_HeaderHovered,
        ImGuiCol_HeaderActive,
        ImGuiCol_Separator,
        ImGuiCol_SeparatorHovered,
        ImGuiCol_SeparatorActive,
        ImGuiCol_ResizeGrip,
        ImGuiCol_ResizeGripHovered,
        ImGuiCol_ResizeGripActive,
        ImGuiCol_TabHovered,
        /// <summary>
        /// Tab comes after TabHovered, which makes Tab index 34 and TabHovered index 33. Swapping
        /// the two lines would swap which slot gets which colour.
        /// </summary>
        ImGuiCol_Tab,
        ImGuiCol_TabSelected,
        ImGuiCol_TabSelectedOverline,
        ImGuiCol_TabDimmed,
        ImGuiCol_TabDimmedSelected,
        ImGuiCol_TabDimmedSelectedOverline,
        ImGuiCol_DockingPreview,
        ImGuiCol_DockingEmptyBg,
        ImGuiCol_PlotLines,
        ImGuiCol_PlotLinesHovered,
        ImGuiCol_PlotHistogram,
        ImGuiCol_PlotHistogramHovered,
        ImGuiCol_TableHeaderBg,
        ImGuiCol_TableBorderStrong,
        ImGuiCol_TableBorderLight,
        ImGuiCol_TableRowBg,
        ImGuiCol_TableRowBgAlt,
        ImGuiCol_TextLink,
        ImGuiCol_TextSelectedBg,
        ImGuiCol_DragDropTarget,
        ImGuiCol_NavCursor,
        ImGuiCol_NavWindowingHighlight,
        /// <summary>
        /// This is the last member, at index 56, so the span must reach at least this index for
        /// ApplyColors to finish.
        /// </summary>
        ImGuiCol_NavWindowingDimBg,
        ImGuiCol_ModalWindowDimBg,
    }
}
