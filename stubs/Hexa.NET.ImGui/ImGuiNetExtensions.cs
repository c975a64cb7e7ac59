// Stand-in for Hexa.NET.ImGui: the members the code calls that ImGui.NET lacks or spells otherwise,
// handed on to ImGui.NET.
using System.Runtime.InteropServices;

namespace Hexa.NET.ImGui;

/// <summary>
/// Hexa.NET.ImGui's spellings of ImGui.NET calls.
/// </summary>
public static unsafe class ImGuiNetExtensions
{
    extension(ImGuiNET.ImGui)
    {
        /// <summary>
        /// Pushes the font scaled to the given pixel size.
        /// </summary>
        public static void PushFont(ImFontPtr font, float size)
        {
            font.Scale = size / font.FontSize;
            ImGuiNET.ImGui.PushFont(font);
        }
    }

    extension(ImGuiItemFlags)
    {
        /// <summary>
        /// Draws a checkbox with the mixed mark.
        /// </summary>
        public static ImGuiItemFlags MixedValue => (ImGuiItemFlags)(1 << 12);
    }

    extension(ImFontAtlasPtr atlas)
    {
        public ImFontPtr AddFontFromMemoryTTF(void* fontData, int fontDataSize, ref ImFontConfig config)
        {
            ImFontConfig filled = WithDefaults(config);
            return atlas.AddFontFromMemoryTTF((nint)fontData, fontDataSize, filled.SizePixels, new ImFontConfigPtr(&filled));
        }

        public ImFontPtr AddFontDefault(ref ImFontConfig config)
        {
            ImFontConfig filled = WithDefaults(config);
            return atlas.AddFontDefault(new ImFontConfigPtr(&filled));
        }
    }

    /// <summary>
    /// Zero in size or oversampling means automatic; this Dear ImGui needs the values themselves.
    /// </summary>
    private static ImFontConfig WithDefaults(ImFontConfig config)
    {
        if (config.SizePixels == 0) config.SizePixels = 13;
        if (config.OversampleH == 0) config.OversampleH = 2;
        if (config.OversampleV == 0) config.OversampleV = 1;
        return config;
    }
}

/// <summary>
/// Dear ImGui's internal rectangle.
/// </summary>
public struct ImRect
{
    public System.Numerics.Vector2 Min;
    public System.Numerics.Vector2 Max;
}

/// <summary>
/// The internal Dear ImGui functions ImGuiP hands on to, exported by cimgui.
/// </summary>
public static unsafe partial class ImGuiP
{
    [DllImport("cimgui", EntryPoint = "igImStristr")]
    internal static extern byte* ImStristrNative(byte* haystack, byte* haystackEnd, byte* needle, byte* needleEnd);

    [DllImport("cimgui", EntryPoint = "igRenderTextClippedEx")]
    internal static extern void RenderTextClippedExNative(ImDrawList* drawList, System.Numerics.Vector2 posMin, System.Numerics.Vector2 posMax, byte* text, byte* textEnd, System.Numerics.Vector2* textSizeIfKnown, System.Numerics.Vector2 align, ImRect* clipRect);
}
