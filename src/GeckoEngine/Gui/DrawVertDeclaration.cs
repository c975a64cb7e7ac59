/*
 * Builds the MonoGame vertex declaration that matches ImGui's ImDrawVert layout, so ImGui vertex
 * data can be drawn without repacking.
 */
using Hexa.NET.ImGui;
using Microsoft.Xna.Framework.Graphics;

namespace GeckoEngine.Gui;

public static unsafe class DrawVertDeclaration
{
    public static readonly VertexDeclaration Declaration;
    public static readonly int Size;

    static DrawVertDeclaration()
    {
        // The stride comes from the native struct size, and the offsets below assume two 8-byte
        // Vector2 fields followed by a packed 4-byte colour.
        Size = sizeof(ImDrawVert);
        Declaration = new VertexDeclaration(
            Size,

            // Position
            new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),

            // UV
            new VertexElement(8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),

            // Color
            new VertexElement(16, VertexElementFormat.Color, VertexElementUsage.Color, 0)
        );
    }
}
