/*
 * Game component describing one ImGui window. Subclasses supply a title and a Layout body, with
 * optional hooks that run before the first layout, before and after each layout, and after the
 * last one. ShowDialog hands the window to the game's GUI, and the internal id, title hash,
 * working title and first-layout flag are state kept on the window for that side.
 */
using Hexa.NET.ImGui;
using Microsoft.Xna.Framework;

namespace GeckoEngine.Gui.Components;

public abstract class WindowComponent : GameComponent
{
    private bool _isOpen = true;
    
    protected WindowComponent(GeckoGame game) : base(game)
    {
        Game = game;
    }
    
    public virtual ImGuiWindowFlags Flags => ImGuiWindowFlags.None;
    
    protected readonly GeckoGame Game;
    
    public abstract string Title { get; }
    
    public virtual bool AllowUserToClose => true;
    
    protected internal int Id;
    
    internal int LastTitleHash;
    
    internal string WorkingWindowTitle;
    
    public abstract void Layout();
    
    public virtual void BeforeFirstLayout() {}
    
    public virtual void BeforeLayout() {}
    
    public virtual void AfterLayout(bool wasShown) {}
    
    public virtual void AfterLastLayout() {}
    
    public event EventHandler? OnClose;
    
    /// <summary>
    /// Setting true does nothing and setting false calls Close, so this setter can never reopen a
    /// closed window.
    /// </summary>
    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            if (!value) Close();
        }
    }
    
    public virtual void Close()
    {
        _isOpen = false;
        OnClose?.Invoke(this, EventArgs.Empty);
    }
    
    public void ShowDialog()
    {
        Game.Gui.AddWindow(this);
    }
    
    protected internal bool PerformedFirstLayout { get; internal set; }
    /// <summary>
    /// Gives direct access to the open flag, so writes through the reference change it without
    /// calling Close or raising OnClose.
    /// </summary>
    internal ref bool IsOpenRef => ref _isOpen;
}
