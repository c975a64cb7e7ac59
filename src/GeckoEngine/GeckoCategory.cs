/*
 * Named categories whose members take sequential values starting at zero with Startup.
 */
namespace GeckoEngine;

public enum GeckoCategory
{
    Startup,
    Drawable,
    Input,
    Draw,
    Update,
    Audio,
    Window,
    Network,
    Chat,
    Status,
    Notification,
    MassiveNotification,
    Config,
    BeatmapManager,
    TextureManager,
    Hardware,
    Interop,
    Updater,
    Job,
    OpenXR,
}
