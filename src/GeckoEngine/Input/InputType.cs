/*
 * Combinable input-kind flags in one byte; All sets the four low bits, value 15.
 */
using System.Diagnostics.CodeAnalysis;

namespace GeckoEngine.Input;

[Flags, SuppressMessage("Design", "CA1008:Default enum value should be zero")]
public enum InputType : byte {
    None = 0,
    Cursor = 1 << 0,
    Click = 1 << 1,
    Scroll = 1 << 2,
    Keyboard = 1 << 3,
    All = Cursor | Click | Scroll | Keyboard
}
