/*
 * Connects MonoGame to a Dear ImGui context. The constructor creates and selects the context and
 * forwards window text input as characters. Each frame takes a fixed order: BeforeLayout builds
 * the font atlas on first use, sets display size and delta time, and queues only the input that
 * changed since the previous frame, then calls NewFrame. ImGui calls come next, then AfterLayout
 * returns the draw data, then Draw. Draw copies every command list into one shared pair of dynamic
 * buffers and draws each command clipped to its own rectangle. Textures are found by the ids
 * stored in _textures.
 */
using GeckoEngine.Graphics.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GeckoEngine.Gui;

/// <summary>
/// Owns the Dear ImGui context: feeds it the game's input each frame and draws its output through
/// the graphics device.
/// </summary>
public sealed unsafe class ImGuiRenderer : IDisposable
{
    /// <summary>
    /// Keys for navigation and editing; a modifier is down while either of its keys is.
    /// </summary>
    private static readonly (ImGuiKey Key, Keys[] XnaKeys)[] _keyMap =
    [
        (ImGuiKey.Tab, [Keys.Tab]), (ImGuiKey.LeftArrow, [Keys.Left]), (ImGuiKey.RightArrow, [Keys.Right]),
        (ImGuiKey.UpArrow, [Keys.Up]), (ImGuiKey.DownArrow, [Keys.Down]), (ImGuiKey.PageUp, [Keys.PageUp]),
        (ImGuiKey.PageDown, [Keys.PageDown]), (ImGuiKey.Home, [Keys.Home]), (ImGuiKey.End, [Keys.End]),
        (ImGuiKey.Insert, [Keys.Insert]), (ImGuiKey.Delete, [Keys.Delete]), (ImGuiKey.Backspace, [Keys.Back]),
        (ImGuiKey.Enter, [Keys.Enter]), (ImGuiKey.Escape, [Keys.Escape]), (ImGuiKey.Space, [Keys.Space]),
        (ImGuiKey.A, [Keys.A]), (ImGuiKey.C, [Keys.C]), (ImGuiKey.V, [Keys.V]),
        (ImGuiKey.X, [Keys.X]), (ImGuiKey.Y, [Keys.Y]), (ImGuiKey.Z, [Keys.Z]),
        (ImGuiKey.ModCtrl, [Keys.LeftControl, Keys.RightControl]),
        (ImGuiKey.ModShift, [Keys.LeftShift, Keys.RightShift]),
        (ImGuiKey.ModAlt, [Keys.LeftAlt, Keys.RightAlt]),
    ];

    private readonly Game _game;
    private readonly nint _context;
    private readonly BasicEffect _effect;
    /// <summary>
    /// Scissor testing must be on, otherwise the per-command ScissorRectangle set in Draw would not
    /// clip anything.
    /// </summary>
    private readonly RasterizerState _rasterizerState = new() { CullMode = CullMode.None, ScissorTestEnable = true };
    /// <summary>
    /// Maps the ids handed to ImGui to textures. IsManaged marks the entries that Dispose releases.
    /// </summary>
    private readonly Dictionary<nint, TextureInfo> _textures = [];

    private DynamicVertexBuffer? _vertexBuffer;
    private DynamicIndexBuffer? _indexBuffer;
    /// <summary>
    /// CPU staging arrays sized to the current buffer capacity, reused from frame to frame.
    /// </summary>
    private byte[] _vertexData = [];
    private byte[] _indexData = [];
    /// <summary>
    /// Previous states used to detect changes. Both start at their defaults, so on the first frame
    /// the current position and anything already held differ from them.
    /// </summary>
    private MouseState _lastMouse;
    private KeyboardState _lastKeyboard;

    public ImGuiRenderer(Game game)
    {
        _game = game;
        _context = ImGui.CreateContext();
        // Makes this context current so that later ImGui calls act on it.
        ImGui.SetCurrentContext(_context);
        // The output colour is the texture sample multiplied by the vertex colour.
        _effect = new BasicEffect(game.GraphicsDevice) { TextureEnabled = true, VertexColorEnabled = true };
        game.Window.TextInput += OnTextInput;
    }

    private void OnTextInput(object? sender, TextInputEventArgs e) => ImGui.GetIO().AddInputCharacter(e.Character);

    /// <summary>
    /// Starts a frame: display size, time and the input that changed since the last frame.
    /// </summary>
    public void BeforeLayout(GameTime gameTime)
    {
        ImGuiIOPtr io = ImGui.GetIO();
        // A TexID of 0 means no atlas has been uploaded yet, so the first frame builds it.
        if (io.Fonts.TexID == 0) BuildFontAtlas(io);

        PresentationParameters backBuffer = _game.GraphicsDevice.PresentationParameters;
        io.DisplaySize = new(backBuffer.BackBufferWidth, backBuffer.BackBufferHeight);
        // Clamped to one millisecond so DeltaTime stays positive. A frame reporting 0 s passes
        // 0.001.
        io.DeltaTime = Math.Max((float)gameTime.ElapsedGameTime.TotalSeconds, 1f / 1000);

        MouseState mouse = Mouse.GetState();
        if (mouse.Position != _lastMouse.Position) io.AddMousePosEvent(mouse.X, mouse.Y);
        if (mouse.LeftButton != _lastMouse.LeftButton) io.AddMouseButtonEvent(0, mouse.LeftButton == ButtonState.Pressed);
        if (mouse.RightButton != _lastMouse.RightButton) io.AddMouseButtonEvent(1, mouse.RightButton == ButtonState.Pressed);
        if (mouse.MiddleButton != _lastMouse.MiddleButton) io.AddMouseButtonEvent(2, mouse.MiddleButton == ButtonState.Pressed);
        // One wheel notch is 120 units, so a change of 240 becomes a step of 2.
        if (mouse.ScrollWheelValue != _lastMouse.ScrollWheelValue)
            io.AddMouseWheelEvent(0, (mouse.ScrollWheelValue - _lastMouse.ScrollWheelValue) / 120f);
        _lastMouse = mouse;

        KeyboardState keyboard = Keyboard.GetState();
        foreach ((ImGuiKey key, Keys[] xnaKeys) in _keyMap)
        {
            // A key counts as down while any of its mapped keys is down. If left Ctrl is held and
            // right Ctrl is then pressed, ModCtrl stays true and no event is sent.
            bool down = xnaKeys.Any(keyboard.IsKeyDown);
            if (down != xnaKeys.Any(_lastKeyboard.IsKeyDown)) io.AddKeyEvent(key, down);
        }
        _lastKeyboard = keyboard;

        // Runs after all input events are queued, so this frame sees them.
        ImGui.NewFrame();
    }

    /// <summary>
    /// Fonts are added after the constructor, so the atlas is built on the first frame.
    /// </summary>
    private void BuildFontAtlas(ImGuiIOPtr io)
    {
        io.Fonts.GetTexDataAsRGBA32(out byte* pixels, out int width, out int height, out int bytesPerPixel);
        XnaTexture texture = XnaTexture.FromRawBytes(_game.GraphicsDevice, new ReadOnlySpan<byte>(pixels, width * height * bytesPerPixel), width, height);
        // Ids start at 1 so that 0 keeps meaning no atlas. The first texture gets id 1.
        nint id = _textures.Count + 1;
        _textures[id] = new TextureInfo { Texture = texture, IsManaged = true };
        io.Fonts.SetTexID(id);
    }

    public ImDrawDataPtr AfterLayout()
    {
        ImGui.Render();
        return ImGui.GetDrawData();
    }

    /// <summary>
    /// Draws every command list over the display; the device's viewport and scissor are put back.
    /// </summary>
    public void Draw(ImDrawDataPtr drawData)
    {
        // With no vertices the method returns before touching any device state.
        if (drawData.TotalVtxCount == 0) return;
        GraphicsDevice device = _game.GraphicsDevice;
        // The viewport and scissor are saved here and restored at the end.
        Viewport viewport = device.Viewport;
        Rectangle scissor = device.ScissorRectangle;

        UploadBuffers(drawData);
        device.Viewport = new Viewport(0, 0, (int)drawData.DisplaySize.X, (int)drawData.DisplaySize.Y);
        device.BlendState = BlendState.NonPremultiplied;
        device.RasterizerState = _rasterizerState;
        device.DepthStencilState = DepthStencilState.None;
        device.SamplerStates[0] = SamplerState.LinearClamp;
        device.SetVertexBuffer(_vertexBuffer);
        device.Indices = _indexBuffer;
        // The top is 0 and the bottom is the height, so y grows downward as in ImGui. On an
        // 800x600 display, vertex (0,0) lands at the top-left corner.
        _effect.Projection = Matrix.CreateOrthographicOffCenter(0, drawData.DisplaySize.X, drawData.DisplaySize.Y, 0, -1, 1);

        // The lists were concatenated in this same order, so each list's base is the sum of the
        // earlier lists' sizes. If list 0 has 100 vertices, a command in list 1 with VtxOffset 0
        // starts at vertex 100.
        int vertexOffset = 0;
        int indexOffset = 0;
        for (int n = 0; n < drawData.CmdListsCount; n++)
        {
            ImDrawListPtr list = drawData.CmdLists[n];
            for (int i = 0; i < list.CmdBuffer.Size; i++)
            {
                ImDrawCmdPtr command = list.CmdBuffer[i];
                if (command.ElemCount == 0) continue;
                System.Numerics.Vector4 clip = command.ClipRect;
                // ClipRect holds x1, y1, x2 and y2. (10,20,110,70) becomes x 10, y 20, width 100,
                // height 50.
                device.ScissorRectangle = new Rectangle((int)clip.X, (int)clip.Y, (int)(clip.Z - clip.X), (int)(clip.W - clip.Y));
                // The dictionary indexer throws if a command names an id that is not in _textures.
                _effect.Texture = _textures[command.TextureId].Texture;
                _effect.CurrentTechnique.Passes[0].Apply();
                // ElemCount counts indices, and a triangle list uses three per triangle, so the
                // primitive count is ElemCount / 3.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, vertexOffset + (int)command.VtxOffset,
                    indexOffset + (int)command.IdxOffset, (int)command.ElemCount / 3);
            }
            vertexOffset += list.VtxBuffer.Size;
            indexOffset += list.IdxBuffer.Size;
        }

        device.Viewport = viewport;
        device.ScissorRectangle = scissor;
    }

    /// <summary>
    /// Copies all lists' vertices and 16-bit indices into one pair of buffers, growing them as
    /// needed.
    /// </summary>
    private void UploadBuffers(ImDrawDataPtr drawData)
    {
        GraphicsDevice device = _game.GraphicsDevice;
        // A buffer is replaced only when it is too small, and then with 1.5 times the need. 1000
        // vertices gives a capacity of 1500. Buffers never shrink.
        if (_vertexBuffer == null || _vertexBuffer.VertexCount < drawData.TotalVtxCount)
        {
            _vertexBuffer?.Dispose();
            _vertexBuffer = new DynamicVertexBuffer(device, DrawVertDeclaration.Declaration, drawData.TotalVtxCount * 3 / 2, BufferUsage.None);
            _vertexData = new byte[_vertexBuffer.VertexCount * DrawVertDeclaration.Size];
        }
        if (_indexBuffer == null || _indexBuffer.IndexCount < drawData.TotalIdxCount)
        {
            _indexBuffer?.Dispose();
            // The staging array uses two bytes per index to match the SixteenBits buffer.
            _indexBuffer = new DynamicIndexBuffer(device, IndexElementSize.SixteenBits, drawData.TotalIdxCount * 3 / 2, BufferUsage.None);
            _indexData = new byte[_indexBuffer.IndexCount * sizeof(ushort)];
        }

        int vertexBytes = 0;
        int indexBytes = 0;
        for (int n = 0; n < drawData.CmdListsCount; n++)
        {
            ImDrawListPtr list = drawData.CmdLists[n];
            int listVertexBytes = list.VtxBuffer.Size * DrawVertDeclaration.Size;
            int listIndexBytes = list.IdxBuffer.Size * sizeof(ushort);
            // Vertex bytes are copied unchanged, so DrawVertDeclaration must match ImGui's vertex
            // layout byte for byte.
            new ReadOnlySpan<byte>((void*)list.VtxBuffer.Data, listVertexBytes).CopyTo(_vertexData.AsSpan(vertexBytes));
            new ReadOnlySpan<byte>((void*)list.IdxBuffer.Data, listIndexBytes).CopyTo(_indexData.AsSpan(indexBytes));
            vertexBytes += listVertexBytes;
            indexBytes += listIndexBytes;
        }
        // Only the used bytes are uploaded. Discard fits because the whole contents are rewritten
        // every frame.
        _vertexBuffer.SetData(_vertexData, 0, vertexBytes, SetDataOptions.Discard);
        _indexBuffer.SetData(_indexData, 0, indexBytes, SetDataOptions.Discard);
    }

    public void Dispose()
    {
        // Unsubscribes first so no text reaches the context after it is destroyed.
        _game.Window.TextInput -= OnTextInput;
        _vertexBuffer?.Dispose();
        _indexBuffer?.Dispose();
        _effect.Dispose();
        _rasterizerState.Dispose();
        foreach (TextureInfo info in _textures.Values)
        {
            // Only textures flagged as managed are disposed here.
            if (info.IsManaged) info.Texture.Dispose();
        }
        // The context is destroyed last, after everything that used it.
        ImGui.DestroyContext(_context);
    }
}
