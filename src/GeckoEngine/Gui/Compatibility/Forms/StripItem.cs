/*
 * Base for menu entries with form-style fields; each subclass emits its ImGui widgets in Layout.
 */
using Hexa.NET.ImGui;
using System.Drawing;

namespace GeckoEngine.Gui.Compatibility.Forms;

public abstract class StripItem
{
    public Point Location;
    public bool Enabled = true;
    public string Name;
    public Size Size;
    public int TabIndex;
    public string Text;

    public abstract void Layout();
}
