/*
 * Drives Dear ImGui as a MonoGame drawable component: Update builds each frame's layout for the
 * demo window and every registered WindowComponent, and Draw renders the draw data that the last
 * Update produced. Each window is given the title Title##Id, so windows that share a title stay
 * distinct. Each window passes through BeforeFirstLayout, BeforeLayout, Layout, AfterLayout and,
 * once it is closed, AfterLastLayout. Adding and removing windows go through the game scheduler,
 * and this class owns the unmanaged font bytes until Dispose.
 */
using System.Runtime.InteropServices;
using Hexa.NET.ImGui;
using Microsoft.Xna.Framework;

using GeckoEngine.Gui.Components;

namespace GeckoEngine.Gui;

public partial class ImGuiManager : DrawableGameComponent
{
    private ImGuiRenderer _renderer = null!;
    private readonly GeckoGame _game;

    private readonly List<WindowComponent> _windows = new(0);
    private bool _demoWindowActive;
    private ImDrawDataPtr? _latestDrawData;
    private ImGuiStylePtr _style;

    /// <summary>
    /// Holds the unmanaged copy of the font data. The atlas is told it does not own this memory, so
    /// Dispose frees it.
    /// </summary>
    private nint _fontMemory;
    private ImFontPtr _font;

    public bool UsingMouse { get; private set; }
    public bool UsingKeyboard { get; private set; }
    public bool ShouldDraw { private get; set; } = true;
    public bool ShouldUpdate { private get; set; } = true;

    public ImGuiManager(GeckoGame game) : base(game)
    {
        _game = game;
    }

    public override void Initialize()
    {
        _renderer = new(Game);
        var io = ImGui.GetIO();
        io.ConfigFlags |= ImGuiConfigFlags.NavEnableKeyboard | ImGuiConfigFlags.NoMouseCursorChange;
        LoadFonts(io);
        LoadStyle();
        base.Initialize();
    }

    private unsafe void LoadFonts(ImGuiIOPtr io)
    {
        var fontConfig = new ImFontConfig
        {
            FontDataOwnedByAtlas = 0,
            GlyphMaxAdvanceX = float.MaxValue,
            RasterizerMultiply = 1f,
            RasterizerDensity = 1f,
            MergeMode = 0
        };

        var fontData = Fonts.Tahoma;
        var fontHandle = Marshal.AllocHGlobal(fontData.Length);
        
        fontData.AsSpan().CopyTo(new Span<byte>((void*)fontHandle, fontData.Length));
        _fontMemory = fontHandle;
        var font = io.Fonts.AddFontFromMemoryTTF((void*)fontHandle, fontData.Length, ref fontConfig);
        
        fontConfig.MergeMode = 1;
        // MergeMode 1 merges ImGui's default font into the font just added, so _font also carries
        // glyphs from the default font.
        io.Fonts.AddFontDefault(ref fontConfig);

        _font = font;
    }

    public override void Draw(GameTime gameTime)
    {
        // There is no draw data until Update has run once. If ShouldUpdate is false but ShouldDraw
        // is true, the previous frame's data is drawn again.
        if(_latestDrawData is null) return;   // first frame
        
        if(ShouldDraw)
            _renderer.Draw(_latestDrawData.Value);
    }
    
    public override void Update(GameTime gameTime)
    {
        if(!ShouldUpdate || !ShouldDraw)
            return;
        
        if (_windows.Count > 0 || _demoWindowActive)
        {
            var io = ImGui.GetIO();
            // These flags are read before this frame's layout, so they reflect what ImGui wanted
            // after the previous frame.
            UsingMouse = io.WantCaptureMouse;   // windows have handled the mouse event
            UsingKeyboard = io.WantCaptureKeyboard || io.WantTextInput;   // windows have handled the keyboard event
        }
        else
        {
            UsingMouse = false;
            UsingKeyboard = false;
        }

        //Begin layout
        _renderer.BeforeLayout(gameTime);
        
        ImGui.PushFont(_font, 16);
        
        if (_demoWindowActive)
            ImGui.ShowDemoWindow(ref _demoWindowActive);
        
        foreach (var window in _windows)
        {
            if (!window.PerformedFirstLayout)
            {
                window.BeforeFirstLayout();
                window.PerformedFirstLayout = true;
            }
            
            // The id is recomputed only when the title's hash changes, so a renamed window may
            // receive a new id.
            var windowTitleHash = window.Title.GetHashCode();
            if (window.LastTitleHash != windowTitleHash)
            {
                window.LastTitleHash = windowTitleHash;
                
                // Find the lowest unique ID for this window's title
                AllocateUniqueIdForWindow(window, windowTitleHash);
                window.WorkingWindowTitle = $"{window.Title}##{window.Id}";
            }

            // End is called whatever Begin returns, as ImGui requires. Only Layout is skipped when
            // the window is collapsed or clipped.
            bool opened = window.AllowUserToClose
                ? ImGui.Begin(window.WorkingWindowTitle, ref window.IsOpenRef, window.Flags)
                : ImGui.Begin(window.WorkingWindowTitle, window.Flags);

            window.BeforeLayout();
            if (opened)
                window.Layout();
            ImGui.End();
            window.AfterLayout(opened);
            
            // closed
            if (!window.IsOpen)
            {
                window.AfterLastLayout();
                // The removal is queued through the scheduler instead of editing _windows here,
                // because removing from a List inside its own foreach makes the enumerator throw.
                RemoveWindow(window);
            }
        }
        
        ImGui.PopFont();
        
        // end layout
        _latestDrawData = _renderer.AfterLayout();
    }

    private void AllocateUniqueIdForWindow(WindowComponent window, int titleHash)
    {
        // Starts at the count of windows with this hash, which includes this window, then steps
        // past ids that are already held. For example, if two other windows hold 0 and 1, the
        // count is 3, so the id is 3 unless a window with that hash already holds 3.
        int id = _windows.Count(w => w.LastTitleHash == titleHash);

        while (_windows.Any(w => w.LastTitleHash == titleHash && w.Id == id))
            id++;
        
        window.Id = id;
    }

    public void AddWindow(WindowComponent window)
        => _game.Scheduler.Add(() => _windows.Add(window), true);
    
    public void RemoveWindow(WindowComponent window)
        => _game.Scheduler.Add(() => _windows.Remove(window), true);
    
    /// <summary>
    /// Changes _windows immediately, unlike AddWindow and RemoveWindow.
    /// </summary>
    public void RemoveAll(Predicate<WindowComponent> predicate)
        => _windows.RemoveAll(predicate);

    public void ShowDemoWindow()
        => _demoWindowActive = true;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _renderer.Dispose();
            Marshal.FreeHGlobal(_fontMemory);
        }
        base.Dispose(disposing);
    }
}
