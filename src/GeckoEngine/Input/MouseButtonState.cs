/*
 * Holds the XNA ButtonState of three mouse buttons; a default instance has each Released.
 */
using Microsoft.Xna.Framework.Input;

namespace GeckoEngine.Input;

public struct MouseButtonState {
    public ButtonState Left;
    public ButtonState Right;
    public ButtonState Middle;
}
