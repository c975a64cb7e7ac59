/*
 * Top of the drawable tree. On each update it resizes itself to the graphics back buffer before
 * updating its children. It reports the game's dependency container and parent instead of its own,
 * so drawables below resolve dependencies through the game.
 */
using GeckoEngine.Dependencies;
using GeckoEngine.Dependencies.Containers;
using Microsoft.Xna.Framework.Graphics;

namespace GeckoEngine.Drawables;

public class RootDrawable(GeckoGame game) : CompositeDrawable
{
    private readonly GeckoGame _game = game;
    
    public override void Update()
    {
        PresentationParameters backBuffer = _game.GraphicsDevice.PresentationParameters;
        Width = backBuffer.BackBufferWidth;
        Height = backBuffer.BackBufferHeight;
        
        base.Update();
    }

    // Redirect certain Drawable properties to the GeckoGame

    public override IDependencyContainer Dependencies => _game.Dependencies;
    public override IStoresDependencyContainer ParentDependencyContainer => _game.ParentDependencyContainer;
}
