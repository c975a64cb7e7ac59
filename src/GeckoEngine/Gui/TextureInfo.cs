/*
 * Holds a Texture2D together with an IsManaged flag; nothing here reads either value.
 */
using System.Runtime.CompilerServices;
using Hexa.NET.ImGui;
using Microsoft.Xna.Framework.Graphics;
using NotEnoughLogs;

namespace GeckoEngine.Gui;

public sealed class TextureInfo
{
    public Texture2D       Texture   { get; set; }
    public bool            IsManaged { get; set; }
}
