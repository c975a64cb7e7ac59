/*
 * Runs the engine's window and frame loop on MonoGame. The constructor creates the graphics
 * manager and a dependency container for the game. Initialize then creates the renderer and
 * texture loader and registers both, builds the white pixel, and creates the root drawable and the
 * GUI component, in that order. Each Update runs queued scheduler work before updating the
 * drawable tree. Each Draw resets device state and then draws the tree before base.Draw.
 */
using GeckoEngine.Dependencies;
using GeckoEngine.Dependencies.Containers;
using GeckoEngine.Drawables;
using GeckoEngine.Graphics.Rendering;
using GeckoEngine.Graphics.Textures;
using GeckoEngine.Gui;
using GeckoEngine.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NotEnoughLogs;

namespace GeckoEngine;

/// <summary>
/// Window and frame loop: runs the scheduler, the drawable tree and the GUI, and holds the
/// services every drawable under Root can look up.
/// </summary>
public class GeckoGame : Game, IStoresDependencyContainer
{
    private readonly GraphicsDeviceManager _graphics;
    private XnaRenderer _renderer = null!;

    public GeckoGame()
    {
        // Created in the constructor because MonoGame builds GraphicsDevice from this manager
        // before Initialize, and Initialize already uses GraphicsDevice.
        _graphics = new GraphicsDeviceManager(this);
        IsMouseVisible = true;
        Dependencies = new DependencyContainer(this);
    }

    public Logger Logger { get; } = new();
    public Scheduler Scheduler { get; } = new();
    public ImGuiManager Gui { get; private set; } = null!;
    public RootDrawable Root { get; private set; } = null!;

    /// <summary>
    /// 1x1 white texture that untextured shapes are tinted from.
    /// </summary>
    public XnaTexture WhitePixel { get; private set; } = null!;

    public IDependencyContainer Dependencies { get; }

    /// <summary>
    /// The game is the top of the chain.
    /// </summary>
    public IStoresDependencyContainer? ParentDependencyContainer => null;

    protected override void Initialize()
    {
        using StartupManager startup = new(Logger);
        startup.Step("Creating renderer");
        _renderer = new XnaRenderer(this, _graphics);
        // Both services are registered before Root and Gui are constructed, so anything those
        // constructors look up is already present.
        Dependencies.Add(_renderer);
        Dependencies.Add(new TextureLoader(_renderer));
        // The four bytes are one RGBA pixel with every channel at 255, which gives an opaque white
        // 1x1 texture.
        WhitePixel = XnaTexture.FromRawBytes(GraphicsDevice, [255, 255, 255, 255], 1, 1);
        startup.Step("Creating root drawable");
        Root = new RootDrawable(this);
        startup.Step("Creating GUI");
        Gui = new ImGuiManager(this);
        // Added before base.Initialize, which initializes the components already in Components.
        Components.Add(Gui);
        base.Initialize();
    }

    protected override void Update(GameTime gameTime)
    {
        // Scheduler work runs first, so drawables it adds are updated in the same frame.
        Scheduler.Update();
        Root.Update();
        base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
        GraphicsDevice.Clear(Color.CornflowerBlue);
        // Textures are blended as straight alpha, triangles draw whatever their winding, and depth
        // is not tested.
        GraphicsDevice.BlendState = BlendState.NonPremultiplied;
        GraphicsDevice.RasterizerState = RasterizerState.CullNone;
        GraphicsDevice.DepthStencilState = DepthStencilState.None;
        Root.Draw(_renderer);
        base.Draw(gameTime);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Null-conditional because Dispose can run before Initialize has assigned these.
            _renderer?.Dispose();
            WhitePixel?.TextureXna.Dispose();
        }
        base.Dispose(disposing);
    }
}
