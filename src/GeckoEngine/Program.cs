/*
 * Program entry point. It creates the game, queues the scene setup on its scheduler and starts the
 * loop. The setup is queued rather than run at once because Root, Gui and the TextureLoader
 * registration exist only after Initialize, and Update runs the scheduler.
 */
using GeckoEngine;
using GeckoEngine.Drawables;
using GeckoEngine.Drawables.Shapes;
using GeckoEngine.Extensions;
using GeckoEngine.Graphics;
using GeckoEngine.Graphics.Textures;
using GeckoEngine.Gui.Windows;
using System.Drawing;

using GeckoGame game = new();
game.Scheduler.Add(() =>
{
    MovingCompositeDrawable moving = new() { Y = 40, Width = 120, Height = 120 };
    moving.Add(new SpinningBox { Width = 80, Height = 80, Anchor = Anchor.Centre, Origin = Anchor.Centre, Color = Color.Orange });
    game.Root.Add(moving);
    game.Root.Add(new Box { X = 40, Y = 300, Width = 160, Height = 90, Color = Color.SeaGreen });

    var loader = game.Dependencies.MustGet<TextureLoader>();
    // Each command-line argument is a picture path. Failed loads are logged and skipped. Sprite i
    // is offset 30 pixels per step, so i = 2 sits at (320, 260).
    for (int i = 0; i < args.Length; i++)
    {
        var texture = loader.LoadFromFile(args[i]);
        if (texture == null)
        {
            game.Logger.LogInfo(GeckoCategory.TextureManager, "No picture at {0}; skipped.", args[i]);
            continue;
        }
        game.Root.Add(new Sprite(texture) { X = 260 + 30 * i, Y = 200 + 30 * i });
    }

    game.Gui.AddWindow(new SceneHierarchyWindow(game, game.Root));
    game.Gui.AddWindow(new TestWindow(game));
    game.Gui.ShowDemoWindow();
}, true);
game.Run();
