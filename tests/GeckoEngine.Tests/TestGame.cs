using GeckoEngine.Gui.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GeckoEngine.Tests;

/// <summary>
/// Only one Game may exist at a time, so the tests that make one never run in parallel.
/// </summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection;

/// <summary>
/// GeckoGame that runs one update a frame and keeps the back buffer of each frame before it is
/// presented.
/// </summary>
public class TestGame : GeckoGame
{
    public TestGame() => IsFixedTimeStep = false;

    public Color[] Pixels = [];

    public Color PixelAt(int x, int y) => Pixels[y * GraphicsDevice.PresentationParameters.BackBufferWidth + x];

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) RunOneFrame();
    }

    /// <summary>
    /// Adds a window that starts ImGui's log after it ends, so the text of the windows laid out
    /// after it in each frame is appended to the returned file.
    /// </summary>
    public string LogFollowingWindows()
    {
        string path = Path.GetTempFileName();
        Gui.AddWindow(new ProbeWindow(this, () => { }, title: "Log") { LogPath = path });
        return path;
    }

    /// <summary>
    /// Windows start from their defaults, not from what an earlier game saved.
    /// </summary>
    protected override unsafe void Initialize()
    {
        base.Initialize();
        ImGui.GetIO().NativePtr->IniFilename = null;
    }

    protected override void EndDraw()
    {
        PresentationParameters backBuffer = GraphicsDevice.PresentationParameters;
        Pixels = new Color[backBuffer.BackBufferWidth * backBuffer.BackBufferHeight];
        GraphicsDevice.GetBackBufferData(Pixels);
        base.EndDraw();
    }
}

/// <summary>
/// Window whose body is the given action; counts its hooks.
/// </summary>
public class ProbeWindow(GeckoGame game, Action layout, ImGuiWindowFlags flags = ImGuiWindowFlags.None, string title = "Probe")
    : WindowComponent(game)
{
    public int FirstLayouts;
    public int Layouts;
    public int LastLayouts;
    public string? LogPath;

    public int WindowId => Id;
    public override string Title => title;
    public override ImGuiWindowFlags Flags => flags;
    public override void BeforeFirstLayout() => FirstLayouts++;

    public override void Layout()
    {
        Layouts++;
        layout();
    }

    public override void AfterLayout(bool wasShown)
    {
        if (LogPath != null) ImGui.LogToFile(-1, LogPath);
    }

    public override void AfterLastLayout() => LastLayouts++;
}
