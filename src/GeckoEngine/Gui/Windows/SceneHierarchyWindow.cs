/*
 * Draws the drawable tree as an ImGui tree, highlights the hovered node in the scene, opens an
 * inspector on double click and narrows the view to a subtree on right click. The shared highlight
 * drawable is added to the game root before the first layout and removed after the last. Each
 * layout resets a hovered flag, walks the tree recursively through Node and clears the highlight
 * if no node set the flag.
 */
using GeckoEngine.Drawables;
using GeckoEngine.Gui.Components;
using Hexa.NET.ImGui;

namespace GeckoEngine.Gui.Windows;

public class SceneHierarchyWindow : WindowComponent
{
    private readonly GeckoGame _game;
    private readonly HighlightDrawable _highlight;
    private readonly Drawable _originalRoot;

    private Drawable _root;
    private bool _highlighted;

    public SceneHierarchyWindow(GeckoGame game, Drawable root) : base(game)
    {
        _game = game;
        _originalRoot = root;
        _root = root;
        _highlight = new HighlightDrawable();
    }

    public override string Title => "Scene Hierarchy";

    public override void BeforeFirstLayout()
    {
        _game.Root.Add(_highlight);
    }

    public override void Layout()
    {
        ImGui.Text("Double click to inspect a drawable");
        ImGui.Text("Right click to focus a drawable");
        ImGui.Separator();

        // The return button only appears while a subtree is focused.
        if (!ReferenceEquals(_originalRoot, _root))
        {
            if (ImGui.Button("Return to Root"))
            {
                _root = _originalRoot;
            }
            else
            {
                ImGui.Separator();
            }
        }

        // The walk sets this again when any node is hovered, so the highlight is kept only while
        // the mouse is over a tree row.
        _highlighted = false;
        Node(_root, true);
        if (!_highlighted)
        {
            _highlight.RemoveHighlight();
        }
    }

    private void Node(Drawable d, bool root = false)
    {
        var flags = ImGuiTreeNodeFlags.OpenOnArrow;
        if (root) flags |= ImGuiTreeNodeFlags.DefaultOpen;
        var composite = d as CompositeDrawable;
        if (composite is null)
        {
            flags |= ImGuiTreeNodeFlags.Leaf;
        }

        // The hash code keeps IDs apart for nodes of the same type name. Every path pops it
        // exactly once. A closed node is hovered, inspected and focused like an open one.
        ImGui.PushID(d.GetHashCode());
        bool open = ImGui.TreeNodeEx(d.GetType().Name, flags);
        if (ImGui.IsItemHovered())
        {
            _highlighted = true;
            _highlight.Highlight(d);
            if (ImGui.IsMouseDoubleClicked(ImGuiMouseButton.Left))
            {
                var window = new DrawableInspectorWindow(_game, d);
                _game.Gui.AddWindow(window);
            }
            else if (ImGui.IsMouseClicked(ImGuiMouseButton.Right))
            {
                // Before drawing again from the new root, this node's tree entry and ID are popped
                // so the ImGui stacks stay balanced. The recursive call then draws d and its
                // subtree in place of this node.
                _root = d;
                if (open) ImGui.TreePop();
                ImGui.PopID();
                Node(_root, true);
                return;
            }
        }

        if (open)
        {
            if (composite is not null)
            {
                foreach (var child in composite.Children)
                {
                    Node(child);
                }
            }

            ImGui.TreePop();
        }
        ImGui.PopID();
    }

    public override void AfterLastLayout()
    {
        // Takes the highlight out of the scene once the window is closed.
        _game.Root.Remove(_highlight);
        base.AfterLastLayout();
    }
}
