// Stand-in for HexaGen.Runtime: the Utils members the ImGuiP files call, doing real UTF-8 and
// native-memory work.
using System.Runtime.InteropServices;
using System.Text;

namespace HexaGen.Runtime;

/// <summary>
/// UTF-8 conversion and native memory for the generated bindings.
/// </summary>
public static unsafe class Utils
{
    /// <summary>
    /// Strings whose UTF-8 form reaches this many bytes are encoded on the heap, not the stack.
    /// </summary>
    public const int MaxStackallocSize = 2048;

    public static int GetByteCountUTF8(string str) => Encoding.UTF8.GetByteCount(str);

    public static T* Alloc<T>(int count) where T : unmanaged
        => (T*)NativeMemory.Alloc((nuint)count, (nuint)sizeof(T));

    public static void Free(void* ptr) => NativeMemory.Free(ptr);

    /// <summary>
    /// Returns the number of bytes written, at most size.
    /// </summary>
    public static int EncodeStringUTF8(string str, byte* data, int size)
        => Encoding.UTF8.GetBytes(str, new Span<byte>(data, size));

    /// <summary>
    /// Reads up to the terminating zero; null for a null pointer.
    /// </summary>
    public static string? DecodeStringUTF8(byte* ptr) => ptr == null ? null : Marshal.PtrToStringUTF8((nint)ptr);
}
