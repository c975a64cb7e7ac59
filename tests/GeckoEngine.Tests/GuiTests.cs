/*
 * Drives the GUI through real frames of a TestGame: window lifetime, the scene hierarchy and
 * inspector windows, and ImGuiEXT widgets. Input goes in through ImGui's IO one frame at a time.
 * Results are read back from counters, drawable state, ImGui's text log or the vertex counts of
 * the window draw lists.
 */
using System.Numerics;
using GeckoEngine.Drawables;
using GeckoEngine.Drawables.Shapes;
using GeckoEngine.Gui;
using GeckoEngine.Gui.Compatibility.Forms;
using GeckoEngine.Gui.Windows;
using Xunit;

namespace GeckoEngine.Tests;

[Collection("Game")]
public class GuiTests
{
    [Fact]
    public void WindowsAreLaidOutAfterTheNextUpdateWithDistinctIdsAndRemovedOnceClosed()
    {
        using TestGame game = new();
        game.RunOneFrame();
        // An empty body: these probes only count their layout hooks.
        ProbeWindow first = new(game, () => { });
        ProbeWindow second = new(game, () => { });
        game.Gui.AddWindow(first);
        game.Gui.AddWindow(second);
        // Adding a window lays nothing out; that waits for the game's frames.
        Assert.Equal(0, first.Layouts);

        game.Frames(2);
        // Over two frames the first-layout hook runs once and layout runs twice.
        Assert.Equal((1, 2), (first.FirstLayouts, first.Layouts));
        Assert.NotEqual(first.WindowId, second.WindowId);

        // A closed window is laid out once more, gets its last-layout hook, and is then removed.
        first.Close();
        game.Frames(2);
        Assert.Equal((1, 3), (first.LastLayouts, first.Layouts));
        // The open window keeps going, two layouts per two frames, and never gets the last-layout
        // hook.
        Assert.Equal((0, 4), (second.LastLayouts, second.Layouts));
        // Also checks the window background alpha that the GUI's style has after these frames.
        Assert.Equal(0.70f, ImGui.GetStyle().Colors[(int)ImGuiCol.WindowBg].W);
    }

    [Fact]
    public void SceneHierarchyLogsTheTreeAndKeepsItsHighlightUnderRootWhileOpen()
    {
        using TestGame game = new();
        game.RunOneFrame();
        MovingCompositeDrawable moving = new();
        moving.Add(new SpinningBox());
        game.Root.Add(moving);
        // The returned path is a file that ImGui's log of the following windows is written to.
        string log = game.LogFollowingWindows();
        SceneHierarchyWindow window = new(game, game.Root);
        game.Gui.AddWindow(window);

        game.RunOneFrame();
        // An open hierarchy adds a HighlightDrawable under Root, which then shows up in the logged
        // tree as well.
        Assert.Contains(game.Root.Children, c => c is HighlightDrawable);
        string text = File.ReadAllText(log);
        Assert.All(["RootDrawable", "MovingCompositeDrawable", "SpinningBox", "HighlightDrawable"], name => Assert.Contains(name, text));

        window.Close();
        game.RunOneFrame();
        Assert.DoesNotContain(game.Root.Children, c => c is HighlightDrawable);
    }

    [Fact]
    public void AClosedCompositeNodeIsHighlightedOnHoverAndFocusedOnRightClick()
    {
        using TestGame game = new();
        game.RunOneFrame();
        CompositeDrawable closed = new() { Width = 123, Height = 45 };
        Box inner = new() { Width = 7, Height = 9 };
        closed.Add(inner);
        game.Root.Add(closed);
        game.Gui.AddWindow(new SceneHierarchyWindow(game, game.Root));
        game.RunOneFrame();
        HighlightDrawable highlight = game.Root.Children.OfType<HighlightDrawable>().Single();
        ImGuiIOPtr io = ImGui.GetIO();

        // The mouse goes down the tree until the drawable's row is under it. ImGui's log is not
        // used here, since it opens closed nodes.
        void HoverRowOf(Drawable d)
        {
            // The highlight takes the size of the hovered drawable, so a size match marks the row.
            // The sizes 123 by 45 and 7 by 9 are distinct, and y stops at 400 so that a missing
            // row fails the assert instead of looping.
            for (int y = 60; highlight.Size != d.Size && y < 400; y += 4)
            {
                io.AddMousePosEvent(120, y);
                game.RunOneFrame();
            }
            Assert.Equal(d.Size, highlight.Size);
        }

        HoverRowOf(closed);
        // Button 1 is the right button; press and release go in separate frames.
        io.AddMouseButtonEvent(1, true);
        game.RunOneFrame();
        io.AddMouseButtonEvent(1, false);
        game.RunOneFrame();
        // Focused, the node is the open root of the tree, so its child has a row.
        HoverRowOf(inner);
    }

    [Fact]
    public void InspectorAndTestingWindowLogTheirText()
    {
        using TestGame game = new();
        game.RunOneFrame();
        string log = game.LogFollowingWindows();
        game.Gui.AddWindow(new DrawableInspectorWindow(game, new Box { X = 5 }));
        game.Gui.AddWindow(new TestWindow(game));

        game.RunOneFrame();

        string[] lines = File.ReadAllLines(log);
        // ImGui's log puts text from a higher row on the current line, so the last field may run
        // on into the next window's title.
        Assert.Contains(lines, line => line == "X: 5" || line.StartsWith("X: 5 "));
        Assert.Contains("test", lines);
    }

    [Fact]
    public void HintTextLogsItsPrefixAndText()
    {
        using TestGame game = new();
        game.RunOneFrame();
        string log = game.LogFollowingWindows();
        game.Gui.AddWindow(new ProbeWindow(game, () => ImGuiEXT.HintText("drag to move")));

        game.RunOneFrame();

        // ImGui's log puts a space between items on one line.
        Assert.Contains("Hint:  drag to move", File.ReadAllLines(log));
    }

    [Fact]
    public void CheckboxTriTurnsIndeterminateIntoCheckedThenUncheckedOnClicks()
    {
        using TestGame game = new();
        game.RunOneFrame();
        CheckState state = CheckState.Indeterminate;
        List<bool> results = [];
        Vector2 box = default;
        game.Gui.AddWindow(new ProbeWindow(game, () =>
        {
            // Taken before the checkbox is drawn, so 5 pixels in from it falls on the check
            // square.
            box = ImGui.GetCursorScreenPos();
            results.Add(ImGuiEXT.CheckboxTri("tri", ref state));
        }));
        game.RunOneFrame();
        ImGuiIOPtr io = ImGui.GetIO();
        // The mouse moves onto the box a frame before the first press.
        io.AddMousePosEvent(box.X + 5, box.Y + 5);
        game.RunOneFrame();

        List<CheckState> states = [];
        for (int click = 0; click < 2; click++)
        {
            io.AddMouseButtonEvent(0, true);
            game.RunOneFrame();
            io.AddMouseButtonEvent(0, false);
            game.RunOneFrame();
            states.Add(state);
        }

        Assert.Equal([CheckState.Checked, CheckState.Unchecked], states);
        // One entry per frame: the first draw, the hover frame, then each press returning false
        // and each release true.
        Assert.Equal([false, false, false, true, false, true], results);
    }

    [Fact]
    public void MenuStripLaysOutItsItemsInAMenuBarWindow()
    {
        using TestGame game = new();
        game.RunOneFrame();
        // Two separators give the strip something to draw.
        MenuStrip strip = new() { Items = { new ToolStripSeparator(), new ToolStripSeparator() } };
        int before = 0, after = 0;
        game.Gui.AddWindow(new ProbeWindow(game, () =>
        {
            before = ImGui.GetWindowDrawList().VtxBuffer.Size;
            strip.Layout();
            after = ImGui.GetWindowDrawList().VtxBuffer.Size;
        }, ImGuiWindowFlags.MenuBar));
        // Starts at -1 so the assert also fails if this body never runs.
        int withoutBar = -1;
        game.Gui.AddWindow(new ProbeWindow(game, () =>
        {
            withoutBar = ImGui.GetWindowDrawList().VtxBuffer.Size;
            strip.Layout();
            // Before minus after, so 0 means this Layout added no vertices.
            withoutBar -= ImGui.GetWindowDrawList().VtxBuffer.Size;
        }, title: "No bar"));

        game.RunOneFrame();

        Assert.True(after > before);
        // Without a menu bar nothing is laid out.
        Assert.Equal(0, withoutBar);
    }
}
