/*
 * Tri-state check value in a signed byte; default zero is Unchecked.
 */
namespace GeckoEngine.Gui.Compatibility.Forms;

public enum CheckState : sbyte {
    Indeterminate = -1,
    Unchecked = 0,
    Checked = 1,
}
