/*
 * Checks the ImGuiP wrappers over cimgui's internal functions: the case-insensitive search in its
 * pointer and string forms, and clipped text drawing.
 */
using System.Numerics;
using Hexa.NET.ImGui;
using Xunit;

namespace GeckoEngine.Tests;

[Collection("Game")]
public unsafe class ImGuiPTests
{
    [Fact]
    public void ImStristrFindsCaseInsensitivelyThroughEachKindOfNeedle()
    {
        byte[] haystack = "Hello World\0"u8.ToArray();
        byte[] needle = "WORLD\0"u8.ToArray();
        // A default span stands for no end; the haystack is zero-terminated.
        ReadOnlySpan<byte> none = default;

        fixed (byte* start = haystack)
        {
            // The needle ends at its terminator, index 5; the match starts at 6, where "World"
            // begins.
            Assert.True(ImGuiP.ImStristr(ref haystack[0], none, ref needle[0], ref needle[5]) == start + 6);
        }
        // The S form decodes from the match to the terminator, returning the rest of the haystack.
        Assert.Equal("World", ImGuiP.ImStristrS(ref haystack[0], none, "wOrLd\0"u8, none));
        Assert.Equal("World", ImGuiP.ImStristrS(ref haystack[0], none, "world", (string?)null));
        // No match gives null.
        Assert.Null(ImGuiP.ImStristrS(ref haystack[0], none, "planet", (string?)null));
    }

    [Fact]
    public void RenderTextClippedExDrawsOnlyWhereTheClipRectangleAllows()
    {
        using TestGame game = new();
        game.RunOneFrame();
        int inside = 0, outside = 0;
        game.Gui.AddWindow(new ProbeWindow(game, () =>
        {
            ImDrawListPtr list = ImGui.GetWindowDrawList();
            Vector2 min = ImGui.GetCursorScreenPos(), max = min + new Vector2(200, 20);
            ImRect visible = new() { Min = min, Max = max };
            // A clip rectangle lying 500 to 600 beyond the text's box, so it overlaps none of it.
            ImRect elsewhere = new() { Min = max + new Vector2(500), Max = max + new Vector2(600) };

            int before = list.VtxBuffer.Size;
            ImGuiP.RenderTextClippedEx(list, min, max, "clipped", ReadOnlySpan<byte>.Empty, null, ref visible);
            inside = list.VtxBuffer.Size - before;
            ImGuiP.RenderTextClippedEx(list, min, max, "clipped", ReadOnlySpan<byte>.Empty, null, ref elsewhere);
            // Counts only the vertices the second call added.
            outside = list.VtxBuffer.Size - before - inside;
        }));

        game.RunOneFrame();

        Assert.True(inside > 0);
        Assert.Equal(0, outside);
    }
}
