/*
 * Overloads of RenderTextClippedEx in the ImGuiP partial class that turn managed arguments into
 * raw pointers and pass them in one call to RenderTextClippedExNative. Text and end arguments
 * arrive as a ref byte, a ReadOnlySpan<byte>, a nullable string or a raw byte pointer. Refs and
 * spans are pinned with fixed. Strings are encoded to NUL-terminated UTF-8 in a buffer on the
 * stack below Utils.MaxStackallocSize bytes, and on the heap from Utils.Alloc at or above it. The
 * draw list is either an ImDrawListPtr cast to a pointer or a ref ImDrawList pinned for the call,
 * and the clip rectangle is pinned from a ref in every overload. Every pointer is prepared before
 * the native call, and heap buffers are freed only after it returns.
 */
namespace Hexa.NET.ImGui;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime;
using System.Runtime.CompilerServices;
using HexaGen.Runtime;

public static partial class ImGuiP
{

    /// <summary>
    /// Takes the text as a ref to its first byte and the end as a managed string, which is encoded
    /// into a separate UTF-8 buffer before the call; align is forwarded unchanged and only the end
    /// buffer can need freeing.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, ref byte text, string? textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        // Pinning the ref byte keeps the caller's byte from being moved by the GC while native
        // code reads from its address; only that address is passed, with no length.
        fixed (byte* textPtr = &text)
        {
            // A null end string leaves this pointer null and the count 0, so nothing is allocated
            // and nothing is freed.
            byte* textEndPtr = default;
            int textEndByteCount = 0;
            if (textEnd != null)
            {
                // The byte count sizes the buffer, e.g. "abc" counts 3 bytes and gets a 4-byte
                // buffer, the spare byte holding the terminator written below.
                textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                // Counts at or above Utils.MaxStackallocSize go to the heap so a long string does
                // not take a large block of stack; the same comparison is made again after the
                // call to decide whether to free.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    // Heap case: textEndByteCount + 1 bytes, one more than the encoded text, to
                    // fit the zero terminator.
                    textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                }
                else
                {
                    // Memory from stackalloc lasts until the method returns, not just to the end
                    // of this else block, so the pointer copied out here still holds the text when
                    // the native call runs.
                    byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                    textEndPtr = textEndPtrStack;
                }
                // EncodeStringUTF8 is given textEndByteCount as the space to fill, and its return
                // value is used as the offset where the encoded text ends; the count + 1 buffer
                // has room for a terminator at any offset up to that count.
                int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                // The zero byte makes the buffer a C-style string; an empty string still gets this
                // one byte, so it arrives as a pointer to a lone terminator rather than as null.
                textEndPtr[textEndOffset] = 0;
            }
            // clipRect is pinned only inside this block, so both the native call and the free that
            // follows it are placed within it.
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // The ImDrawListPtr is cast to a raw ImDrawList* here; this call is the only place
                // where any of the pinned or encoded pointers are read.
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                // Uses the same test as the allocation, so a buffer from Utils.Alloc is freed
                // exactly once and a stack buffer never reaches Utils.Free.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textEndPtr);
                }
            }
        }
    }

    /// <summary>
    /// Same marshalling as the overload above, but it has no align parameter, and a zero vector is
    /// passed in its place.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, ref byte text, string? textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (byte* textPtr = &text)
        {
            byte* textEndPtr = default;
            int textEndByteCount = 0;
            if (textEnd != null)
            {
                textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                // Threshold check: at or above Utils.MaxStackallocSize the end string is copied to
                // the heap, below it to the stack.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                }
                else
                {
                    // The stack buffer stays valid until this method returns, which covers the
                    // native call below.
                    byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                    textEndPtr = textEndPtrStack;
                }
                int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                // Writes the terminator right after the last encoded byte, inside the extra byte
                // reserved by the + 1.
                textEndPtr[textEndOffset] = 0;
            }
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // new Vector2(0f, 0f) stands in for the align argument this overload does not
                // take.
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                // Freed only when the heap branch was taken; a stack buffer is reclaimed on
                // return.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textEndPtr);
                }
            }
        }
    }

    /// <summary>
    /// Text and end are both raw byte sources, so nothing is encoded, allocated or freed; the
    /// method pins the span, the end byte and the clip rectangle and forwards them with align.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, ref byte textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        // GetPinnableReference on an empty span returns a null reference, so an empty text span
        // reaches the native call as a null pointer instead of a pointer to data.
        fixed (byte* textPtr = &text.GetPinnableReference())
        {
            // textEnd is a ref to a single byte; its address is what the native call receives as
            // the end pointer.
            fixed (byte* textEndPtr = &textEnd)
            {
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    // All three pins are still held at this point, since the call sits in the
                    // innermost fixed block.
                    RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                }
            }
        }
    }

    /// <summary>
    /// Variant without align: the text span, end byte and clip rectangle are pinned in that order,
    /// and a zero align vector is passed.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, ref byte textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (byte* textPtr = &text.GetPinnableReference())
        {
            fixed (byte* textEndPtr = &textEnd)
            {
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                }
            }
        }
    }

    /// <summary>
    /// Combines a pinned span for the text with an encoded copy of the end string; only that copy
    /// may have to be freed after the call.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, string? textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        // An empty text span gives a null textPtr here; a non-empty one gives the address of its
        // first byte.
        fixed (byte* textPtr = &text.GetPinnableReference())
        {
            byte* textEndPtr = default;
            int textEndByteCount = 0;
            if (textEnd != null)
            {
                // The UTF-8 byte count of textEnd, not its character count, decides both the
                // buffer size and the stack-or-heap choice.
                textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    // Heap buffer of count + 1 bytes; this branch is the only one paired with
                    // Utils.Free below.
                    textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                }
                else
                {
                    // Stack buffer of count + 1 bytes, released when the method returns.
                    byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                    textEndPtr = textEndPtrStack;
                }
                int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                // Terminates the encoded end string so it is read as a NUL-terminated byte string.
                textEndPtr[textEndOffset] = 0;
            }
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                // Mirrors the allocation test so only the Utils.Alloc buffer is released, after
                // the native call has finished reading it.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textEndPtr);
                }
            }
        }
    }

    /// <summary>
    /// Same as the previous overload except that align is fixed at zero.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, string? textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (byte* textPtr = &text.GetPinnableReference())
        {
            byte* textEndPtr = default;
            int textEndByteCount = 0;
            if (textEnd != null)
            {
                textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                // At or above Utils.MaxStackallocSize the heap is used; below it, the stack.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                }
                else
                {
                    // The stack memory outlives this else block and lasts to the end of the
                    // method.
                    byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                    textEndPtr = textEndPtrStack;
                }
                int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                // The terminator goes at the offset EncodeStringUTF8 returned.
                textEndPtr[textEndOffset] = 0;
            }
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // The zero vector takes the place of align.
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                // The heap buffer is released only after the native call returns, so the callee
                // never reads freed memory.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textEndPtr);
                }
            }
        }
    }

    /// <summary>
    /// Here the text, not the end, is the string that gets encoded, while textEnd is pinned from a
    /// ref byte; the free after the call applies to the text buffer.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, string? text, ref byte textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        byte* textPtr = default;
        int textByteCount = 0;
        // A null text leaves textPtr null and textByteCount 0, so no buffer is created and the
        // free after the call is skipped.
        if (text != null)
        {
            // E.g. a 10-byte UTF-8 string needs an 11-byte buffer; whether it sits on the stack or
            // the heap depends on how 10 compares with Utils.MaxStackallocSize.
            textByteCount = Utils.GetByteCountUTF8(text);
            if (textByteCount >= Utils.MaxStackallocSize)
            {
                // Heap case, matched by the Utils.Free call after the native call.
                textPtr = Utils.Alloc<byte>(textByteCount + 1);
            }
            else
            {
                // Stack case; the block stays valid for the rest of the method, including the
                // native call.
                byte* textPtrStack = stackalloc byte[textByteCount + 1];
                textPtr = textPtrStack;
            }
            int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
            // Adds the zero terminator after the encoded text.
            textPtr[textOffset] = 0;
        }
        // textEnd is pinned only after the text buffer is ready, and the pin lasts until after the
        // free below.
        fixed (byte* textEndPtr = &textEnd)
        {
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                // Same comparison as the allocation, so the stack buffer is never freed and the
                // heap buffer is freed once.
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textPtr);
                }
            }
        }
    }

    /// <summary>
    /// Variant without align of the string-text, ref-byte-end overload; it passes a zero align
    /// vector.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, string? text, ref byte textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        byte* textPtr = default;
        int textByteCount = 0;
        if (text != null)
        {
            textByteCount = Utils.GetByteCountUTF8(text);
            if (textByteCount >= Utils.MaxStackallocSize)
            {
                // Heap buffer for a long text.
                textPtr = Utils.Alloc<byte>(textByteCount + 1);
            }
            else
            {
                // Stack buffer for a short text, valid until the method returns.
                byte* textPtrStack = stackalloc byte[textByteCount + 1];
                textPtr = textPtrStack;
            }
            int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
            textPtr[textOffset] = 0;
        }
        fixed (byte* textEndPtr = &textEnd)
        {
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // A zero vector stands in for align.
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textPtr);
                }
            }
        }
    }

    /// <summary>
    /// Encodes the text string and pins the end from a span; align is forwarded.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, string? text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        byte* textPtr = default;
        int textByteCount = 0;
        if (text != null)
        {
            textByteCount = Utils.GetByteCountUTF8(text);
            if (textByteCount >= Utils.MaxStackallocSize)
            {
                textPtr = Utils.Alloc<byte>(textByteCount + 1);
            }
            else
            {
                byte* textPtrStack = stackalloc byte[textByteCount + 1];
                textPtr = textPtrStack;
            }
            int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
            textPtr[textOffset] = 0;
        }
        // An empty textEnd span gives a null end pointer through GetPinnableReference, while a
        // non-empty one gives the address of its first byte.
        fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
        {
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                // The text buffer is released only when it came from Utils.Alloc.
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textPtr);
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above with align fixed at zero.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, string? text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        byte* textPtr = default;
        int textByteCount = 0;
        if (text != null)
        {
            textByteCount = Utils.GetByteCountUTF8(text);
            if (textByteCount >= Utils.MaxStackallocSize)
            {
                textPtr = Utils.Alloc<byte>(textByteCount + 1);
            }
            else
            {
                byte* textPtrStack = stackalloc byte[textByteCount + 1];
                textPtr = textPtrStack;
            }
            int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
            textPtr[textOffset] = 0;
        }
        // Pinning the span holds its memory in place until this block ends, which is after the
        // native call and the free.
        fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
        {
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // Zero align is passed.
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textPtr);
                }
            }
        }
    }

    /// <summary>
    /// All four reference arguments come from refs, so the method only nests four fixed blocks and
    /// makes one native call inside the innermost; nothing is allocated.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ref byte text, ref byte textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        // Pinning the ImDrawList keeps the GC from moving it while native code holds its address;
        // drawListPtr is valid only inside this block.
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text)
            {
                fixed (byte* textEndPtr = &textEnd)
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above with a zero align vector.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ref byte text, ref byte textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text)
            {
                fixed (byte* textEndPtr = &textEnd)
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        // Each of the four pins is still held here because the call is in the
                        // innermost block.
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both text and end come from spans; an empty span becomes a null pointer, so either argument
    /// can reach the native call as null.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text.GetPinnableReference())
            {
                fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Span-based variant that passes zero for align.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text.GetPinnableReference())
            {
                fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Encodes both strings, each with its own stack-or-heap choice; e.g. a short text can sit on
    /// the stack while a long end is on the heap, and then only the end buffer is freed.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, string? text, string? textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            byte* textPtr = default;
            int textByteCount = 0;
            if (text != null)
            {
                // Text byte count, used both to size the buffer and in the free check at the end.
                textByteCount = Utils.GetByteCountUTF8(text);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    textPtr = Utils.Alloc<byte>(textByteCount + 1);
                }
                else
                {
                    byte* textPtrStack = stackalloc byte[textByteCount + 1];
                    textPtr = textPtrStack;
                }
                int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
                textPtr[textOffset] = 0;
            }
            byte* textEndPtr = default;
            int textEndByteCount = 0;
            if (textEnd != null)
            {
                // The end string is handled independently of the text, with its own count, buffer
                // and terminator.
                textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                }
                else
                {
                    byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                    textEndPtr = textEndPtrStack;
                }
                int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                textEndPtr[textEndOffset] = 0;
            }
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // Both encoded buffers are still alive here; heap ones are released only after
                // this call returns.
                RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                // Each buffer has its own check, so freeing one never depends on how the other was
                // allocated.
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textEndPtr);
                }
                // The text buffer is freed only if it came from the heap; a null text leaves the
                // count at 0 and skips this.
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(textPtr);
                }
            }
        }
    }

    /// <summary>
    /// Like the overload above but passes a zero align vector.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, string? text, string? textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            byte* textPtr = default;
            int textByteCount = 0;
            if (text != null)
            {
                textByteCount = Utils.GetByteCountUTF8(text);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    textPtr = Utils.Alloc<byte>(textByteCount + 1);
                }
                else
                {
                    byte* textPtrStack = stackalloc byte[textByteCount + 1];
                    textPtr = textPtrStack;
                }
                int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
                textPtr[textOffset] = 0;
            }
            byte* textEndPtr = default;
            int textEndByteCount = 0;
            if (textEnd != null)
            {
                textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                }
                else
                {
                    byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                    textEndPtr = textEndPtrStack;
                }
                int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                textEndPtr[textEndOffset] = 0;
            }
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                // Zero stands in for align.
                RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                if (textEndByteCount >= Utils.MaxStackallocSize)
                {
                    // The end buffer is freed only if it was taken from the heap.
                    Utils.Free(textEndPtr);
                }
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    // The text buffer is freed on the same rule as the end buffer.
                    Utils.Free(textPtr);
                }
            }
        }
    }

    /// <summary>
    /// Pins the draw list, the text byte, the end span and the clip rectangle, then forwards align;
    /// nothing is allocated.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ref byte text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text)
            {
                // An empty end span gives a null end pointer here.
                fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above with a zero align vector.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ref byte text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text)
            {
                fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pins the draw list and the text byte, and encodes the end string into its own UTF-8 buffer.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ref byte text, string? textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text)
            {
                byte* textEndPtr = default;
                int textEndByteCount = 0;
                if (textEnd != null)
                {
                    textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                    // The stack-or-heap decision depends only on the end string's UTF-8 byte
                    // count.
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                    }
                    else
                    {
                        byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                        textEndPtr = textEndPtrStack;
                    }
                    int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                    // Adds the terminator after the encoded end string.
                    textEndPtr[textEndOffset] = 0;
                }
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    // The free happens inside all pins and only after the native call.
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textEndPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Variant without align of the overload above.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ref byte text, string? textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text)
            {
                byte* textEndPtr = default;
                int textEndByteCount = 0;
                if (textEnd != null)
                {
                    textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                    }
                    else
                    {
                        byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                        textEndPtr = textEndPtrStack;
                    }
                    int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                    textEndPtr[textEndOffset] = 0;
                }
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    // A zero vector replaces align.
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textEndPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pins the draw list, the text span, the end byte and the clip rectangle; an empty text span
    /// reaches the call as null.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, ref byte textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text.GetPinnableReference())
            {
                fixed (byte* textEndPtr = &textEnd)
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above with a zero align vector.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, ref byte textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text.GetPinnableReference())
            {
                fixed (byte* textEndPtr = &textEnd)
                {
                    fixed (ImRect* clipRectPtr = &clipRect)
                    {
                        RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Text comes from a pinned span and the end from an encoded string; only the string's buffer
    /// may be freed.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, string? textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text.GetPinnableReference())
            {
                byte* textEndPtr = default;
                int textEndByteCount = 0;
                if (textEnd != null)
                {
                    textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        // Heap buffer of count + 1 bytes, freed after the call.
                        textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                    }
                    else
                    {
                        // Stack buffer that lives until the method returns.
                        byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                        textEndPtr = textEndPtrStack;
                    }
                    int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                    textEndPtr[textEndOffset] = 0;
                }
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textEndPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above except that align is fixed at zero.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, ReadOnlySpan<byte> text, string? textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            fixed (byte* textPtr = &text.GetPinnableReference())
            {
                byte* textEndPtr = default;
                int textEndByteCount = 0;
                if (textEnd != null)
                {
                    textEndByteCount = Utils.GetByteCountUTF8(textEnd);
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        textEndPtr = Utils.Alloc<byte>(textEndByteCount + 1);
                    }
                    else
                    {
                        byte* textEndPtrStack = stackalloc byte[textEndByteCount + 1];
                        textEndPtr = textEndPtrStack;
                    }
                    int textEndOffset = Utils.EncodeStringUTF8(textEnd, textEndPtr, textEndByteCount);
                    textEndPtr[textEndOffset] = 0;
                }
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    // The zero vector is passed where align would go.
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    if (textEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textEndPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Encodes the text string and pins the end byte inside the pinned draw list; align is
    /// forwarded.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, string? text, ref byte textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            byte* textPtr = default;
            int textByteCount = 0;
            // A null text skips encoding, so textPtr stays null and the free check sees a count of
            // 0.
            if (text != null)
            {
                textByteCount = Utils.GetByteCountUTF8(text);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    textPtr = Utils.Alloc<byte>(textByteCount + 1);
                }
                else
                {
                    byte* textPtrStack = stackalloc byte[textByteCount + 1];
                    textPtr = textPtrStack;
                }
                int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
                textPtr[textOffset] = 0;
            }
            fixed (byte* textEndPtr = &textEnd)
            {
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    // Only a heap-allocated text buffer is freed.
                    if (textByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Variant without align; a zero vector is passed instead.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, string? text, ref byte textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            byte* textPtr = default;
            int textByteCount = 0;
            if (text != null)
            {
                textByteCount = Utils.GetByteCountUTF8(text);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    textPtr = Utils.Alloc<byte>(textByteCount + 1);
                }
                else
                {
                    byte* textPtrStack = stackalloc byte[textByteCount + 1];
                    textPtr = textPtrStack;
                }
                int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
                textPtr[textOffset] = 0;
            }
            fixed (byte* textEndPtr = &textEnd)
            {
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    if (textByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Encodes the text string and pins the end span; align is forwarded.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, string? text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            byte* textPtr = default;
            int textByteCount = 0;
            if (text != null)
            {
                textByteCount = Utils.GetByteCountUTF8(text);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    textPtr = Utils.Alloc<byte>(textByteCount + 1);
                }
                else
                {
                    byte* textPtrStack = stackalloc byte[textByteCount + 1];
                    textPtr = textPtrStack;
                }
                int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
                textPtr[textOffset] = 0;
            }
            // An empty end span gives a null end pointer.
            fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
            {
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, align, clipRectPtr);
                    if (textByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(textPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above with zero align.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ref ImDrawList drawList, Vector2 posMin, Vector2 posMax, string? text, ReadOnlySpan<byte> textEnd, Vector2* textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (ImDrawList* drawListPtr = &drawList)
        {
            byte* textPtr = default;
            int textByteCount = 0;
            if (text != null)
            {
                textByteCount = Utils.GetByteCountUTF8(text);
                if (textByteCount >= Utils.MaxStackallocSize)
                {
                    textPtr = Utils.Alloc<byte>(textByteCount + 1);
                }
                else
                {
                    byte* textPtrStack = stackalloc byte[textByteCount + 1];
                    textPtr = textPtrStack;
                }
                int textOffset = Utils.EncodeStringUTF8(text, textPtr, textByteCount);
                textPtr[textOffset] = 0;
            }
            fixed (byte* textEndPtr = &textEnd.GetPinnableReference())
            {
                fixed (ImRect* clipRectPtr = &clipRect)
                {
                    RenderTextClippedExNative(drawListPtr, posMin, posMax, textPtr, textEndPtr, textSizeIfKnown, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
                    if (textByteCount >= Utils.MaxStackallocSize)
                    {
                        // The heap text buffer is released last, after the native call has
                        // returned.
                        Utils.Free(textPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Text and end are raw byte pointers and are passed unchanged, and only the size and clip
    /// rectangle are pinned. Because textSizeIfKnown is a ref here, the native call always receives
    /// a non-null size pointer, unlike the Vector2* overloads, where the caller may pass any
    /// pointer, including null.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, byte* text, byte* textEnd, ref Vector2 textSizeIfKnown, Vector2 align, ref ImRect clipRect)
    {
        // Pins the caller's Vector2 so its address stays fixed for the call.
        fixed (Vector2* textSizeIfKnownPtr = &textSizeIfKnown)
        {
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, text, textEnd, textSizeIfKnownPtr, align, clipRectPtr);
            }
        }
    }

    /// <summary>
    /// Same as the overload above but without align; a zero vector is passed in its place.
    /// </summary>
    public static unsafe void RenderTextClippedEx(ImDrawListPtr drawList, Vector2 posMin, Vector2 posMax, byte* text, byte* textEnd, ref Vector2 textSizeIfKnown, ref ImRect clipRect)
    {
        fixed (Vector2* textSizeIfKnownPtr = &textSizeIfKnown)
        {
            fixed (ImRect* clipRectPtr = &clipRect)
            {
                RenderTextClippedExNative((ImDrawList*)drawList, posMin, posMax, text, textEnd, textSizeIfKnownPtr, new System.Numerics.Vector2(0f, 0f), clipRectPtr);
            }
        }
    }

}
