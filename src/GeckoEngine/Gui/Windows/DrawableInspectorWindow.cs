/*
 * Shows an ImGui window that lists every instance field of one drawable with its current value,
 * refreshed on each layout.
 */
using System.Collections.Frozen;
using System.Reflection;
using GeckoEngine.Drawables;
using GeckoEngine.Gui.Components;
using Hexa.NET.ImGui;

namespace GeckoEngine.Gui.Windows;

public class DrawableInspectorWindow : WindowComponent
{
    private readonly Drawable _drawable;
    private readonly FrozenSet<FieldInfo> _fields;

    public DrawableInspectorWindow(GeckoGame game, Drawable drawable) : base(game)
    {
        _drawable = drawable;
        // Public and non-public fields are collected by reflection once at construction, so each
        // layout only reads their values.
        _fields = drawable.GetType()
           .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
           .ToFrozenSet();
    }

    public override ImGuiWindowFlags Flags => ImGuiWindowFlags.NoSavedSettings;

    /// <summary>
    /// The hash code makes the title differ for two inspected drawables of the same type, since
    /// ImGui identifies windows by title.
    /// </summary>
    public override string Title => $"Drawable Inspector - {_drawable.GetType().Name} {_drawable.GetHashCode()}";

    public override void Layout()
    {
        foreach (var field in _fields)
        {
            // A null value shows as "<null>"; any other value uses its ToString.
            var fieldValue = field.GetValue(_drawable)?.ToString() ?? "<null>";
            ImGui.Text(field.Name + ": " + fieldValue);
        }
    }
}
