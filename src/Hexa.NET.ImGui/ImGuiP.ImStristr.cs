/*
 * Wraps one native search routine, ImStristrNative, in overloads that take the haystack start as a
 * ref byte and the haystack end and both needle bounds each as a ref byte, a ReadOnlySpan<byte> or
 * a managed string. Every overload turns its arguments into raw byte pointers. Refs and spans are
 * pinned with fixed. Strings are encoded to zero-terminated UTF-8, on the stack below
 * Utils.MaxStackallocSize bytes and otherwise in a heap block from Utils.Alloc, and a null string
 * becomes a null pointer. The native call runs while every pointer is live, and any heap block is
 * then released with Utils.Free. ImStristr overloads hand back the native byte pointer unchanged,
 * while ImStristrS overloads first decode it into a string with Utils.DecodeStringUTF8.
 */
namespace Hexa.NET.ImGui
{
    using global::System;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;
    using global::System.Numerics;
    using global::HexaGen.Runtime;
    using NumericsMatrix4x4 = global::System.Numerics.Matrix4x4;
    using NumericsVector2 = global::System.Numerics.Vector2;
    using NumericsVector3 = global::System.Numerics.Vector3;
    using NumericsVector4 = global::System.Numerics.Vector4;
    public static unsafe partial class ImGuiP
    {
        /// <summary>
        /// Takes the haystack bounds as ref byte and both needle bounds as strings, so two separate
        /// UTF-8 buffers are built. Each one picks stack or heap on its own length, so a short
        /// needle can sit on the stack while a long needleEnd goes to the heap in the same call.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ref byte haystackEnd, string needle, string needleEnd)
        {
            // Pinning stops the garbage collector from moving the caller's variables while their
            // addresses are in use. The pointers are valid only inside this block, so the native
            // call, the decode and every free must all happen before it closes.
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd)
            {
                // A null needle leaves this pointer null and the count at zero. The native
                // function then receives a null pointer, not an empty zero-terminated string.
                byte* needlePtr = null;
                var needleByteCount = 0;
                if (needle != null)
                {
                    // Counts UTF-8 bytes, not chars. For "abc" the count is 3, while "é" alone
                    // gives 2 because that character encodes to two bytes. Both the buffer size
                    // and the stack-or-heap choice come from this count.
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    // The test is >=, so a count exactly equal to MaxStackallocSize already goes
                    // to the heap. The identical comparison is repeated before Utils.Free, which
                    // keeps allocation and release paired as long as needleByteCount is not
                    // changed in between.
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        // The extra byte holds the terminating zero written after encoding. This
                        // method owns the heap block and must free it once the native call has
                        // finished reading it.
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        // Memory from stackalloc lives until the method returns, not until this
                        // else block ends. That is why the pointer copied out here can still be
                        // handed to the native call further down. For "abc" this reserves 4 bytes.
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    // The zero goes at the offset the encoder reports, not blindly at
                    // needleByteCount, so the terminator sits right after the bytes actually
                    // written. For "abc" indices 0 to 2 hold the text and index 3 becomes 0.
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                // needleEnd gets its own buffer and its own count, so the two encoded strings
                // share no memory. Whether each one is freed depends only on its own length.
                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    needleEndPtr[needleEndOffset] = 0;
                }

                // The returned pointer is decoded while both encoded buffers are still allocated,
                // and the heap blocks are released only afterwards. This order ensures the native
                // routine never reads freed memory.
                var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                // Heap blocks are released in the reverse order of their creation. Stack buffers
                // need no release. When needleEnd was null, this comparison sees a count of zero.
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                if (needleByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needlePtr);
                }

                return result;
            }
        }

        /// <summary>
        /// A pure pinning overload: no string is encoded and nothing is allocated. The four inputs
        /// are fixed, and the native pointer is returned as it came back. This method's pins end
        /// when it returns.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ref byte needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle)
            fixed (byte* needleEndPtr = &needleEnd)
            {
                return ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
            }
        }

        /// <summary>
        /// Pins the same four inputs as the matching ImStristr overload. The native pointer is
        /// decoded into a managed string while all four are still fixed, so the decode runs before
        /// any pin is dropped.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ref byte needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle)
            fixed (byte* needleEndPtr = &needleEnd)
            {
                // The decode has to stay inside the fixed block. Once the block exits, the inputs
                // are no longer pinned by this method.
                return Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
            }
        }

        /// <summary>
        /// Both the haystack end and the needle end come from spans here. Each is reduced to its
        /// first element's address, or null when empty, so the spans' lengths do not bound the
        /// search.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ref byte needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle)
            fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
            {
                return ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
            }
        }

        /// <summary>
        /// The string-returning twin of the overload above. Pinning works the same way, and
        /// decoding happens before the pins are released.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ref byte needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle)
            fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
            {
                // If either span is empty, its pointer reaches the native call as null, as with
                // any empty span in this file.
                return Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
            }
        }

        /// <summary>
        /// Only needleEnd is a managed string, so a single encoding buffer is needed. The three
        /// pinned inputs stay fixed across encoding, the native call and the release.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ref byte needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle)
            {
                // With a null needleEnd the pointer stays null and its count stays zero, and
                // encoding is skipped entirely.
                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    // Same threshold rule as elsewhere: at or above MaxStackallocSize the bytes go
                    // to a heap block that this method must free.
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        // The stack buffer survives past this block because stackalloc memory is
                        // reclaimed only when the method returns.
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    // Writes the terminating zero right after the encoded bytes, so the native
                    // side sees a zero-terminated UTF-8 string.
                    needleEndPtr[needleEndOffset] = 0;
                }

                // The pointer value is captured in result before the heap block is freed.
                // Releasing the block cannot change the returned value, because the block held
                // only needleEnd's bytes.
                var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                // This repeats the allocation test on the same count, so Utils.Free runs only on a
                // block that Utils.Alloc produced.
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                return result;
            }
        }

        /// <summary>
        /// Like the overload above, but the search result is decoded to a string before the
        /// needleEnd buffer is released.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ref byte needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle)
            {
                // A null needleEnd is passed as a null pointer, and the release step below then
                // sees a count of zero.
                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    needleEndPtr[needleEndOffset] = 0;
                }

                // Decoding first and freeing second keeps the needleEnd bytes readable for the
                // whole native call.
                var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                return result;
            }
        }

        /// <summary>
        /// The needle comes from a span and the needle end from a ref byte. Everything is pinned
        /// and nothing is allocated. An empty needle span becomes a null pointer.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ReadOnlySpan<byte> needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle.GetPinnableReference())
            fixed (byte* needleEndPtr = &needleEnd)
            {
                // The native pointer is returned unchanged. This overload does no decoding and has
                // no cleanup.
                return ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
            }
        }

        /// <summary>
        /// The decoding twin of the overload above. The conversion runs while haystack,
        /// haystackEnd, needle and needleEnd are all still pinned.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ReadOnlySpan<byte> needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle.GetPinnableReference())
            fixed (byte* needleEndPtr = &needleEnd)
            {
                return Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
            }
        }

        /// <summary>
        /// All three bounds past the haystack start are spans, each turned into its first element's
        /// address. No buffers are created, so there is nothing to free.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ReadOnlySpan<byte> needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle.GetPinnableReference())
            fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
            {
                return ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
            }
        }

        /// <summary>
        /// Decodes the native result while every span and the ref byte are still fixed. Empty spans
        /// reach the native routine as null pointers.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ReadOnlySpan<byte> needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle.GetPinnableReference())
            fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
            {
                return Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
            }
        }

        /// <summary>
        /// The needle comes from a span and needleEnd from a string. Only needleEnd needs encoding,
        /// and it is encoded after the three fixed pointers are already in place.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ReadOnlySpan<byte> needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle.GetPinnableReference())
            {
                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    // The count is in UTF-8 bytes, so non-ASCII text needs more bytes than it has
                    // chars. For example, "é" needs 2 bytes plus 1 for the terminator.
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    needleEndPtr[needleEndOffset] = 0;
                }

                // The native call reads needleEnd from the buffer filled just above. The free must
                // therefore come after this line and never before it.
                var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                return result;
            }
        }

        /// <summary>
        /// String-returning form of the overload above. It decodes first and then releases a
        /// heap-allocated needleEnd.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, ReadOnlySpan<byte> needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            fixed (byte* needlePtr = &needle.GetPinnableReference())
            {
                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    // The same count drives the buffer size, the stack-or-heap choice and the
                    // later free check, so all three stay consistent.
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    needleEndPtr[needleEndOffset] = 0;
                }

                // Both the decode and the native call finish before Utils.Free, so neither touches
                // released memory.
                var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                return result;
            }
        }

        /// <summary>
        /// The needle is a string but needleEnd is a ref byte. The string is encoded first, then
        /// needleEnd is pinned in an inner fixed block that encloses the native call and the free.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, string needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            {
                byte* needlePtr = null;
                var needleByteCount = 0;
                // A null needle skips encoding, leaving needlePtr null and needleByteCount at zero
                // for the free check inside the inner block.
                if (needle != null)
                {
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                // The inner fixed keeps needleEnd pinned only as long as needed. The free and the
                // return both sit inside it, so nothing reads an unpinned address.
                fixed (byte* needleEndPtr = &needleEnd)
                {
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    // Only the needle could have been heap-allocated in this overload, so this is
                    // the only release.
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(needlePtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Same shape as the overload above, except the result is decoded into a string inside the
        /// inner fixed block before the needle buffer is freed.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, string needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            {
                byte* needlePtr = null;
                var needleByteCount = 0;
                if (needle != null)
                {
                    // Buffer size is this byte count plus one. A 5-byte needle therefore takes 6
                    // bytes, whether on the stack or the heap.
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                fixed (byte* needleEndPtr = &needleEnd)
                {
                    // Decoding happens before the needle buffer is freed and while needleEnd is
                    // still pinned.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(needlePtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The needle is a string and needleEnd a span. The string is encoded before the span is
        /// pinned, and an empty needleEnd span becomes a null pointer.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, string needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            {
                byte* needlePtr = null;
                var needleByteCount = 0;
                if (needle != null)
                {
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                // Pinning the span inside an inner block limits the pin to the native call and the
                // cleanup that follows it.
                fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
                {
                    // The raw pointer is captured before the needle buffer is released, so the
                    // return value does not depend on that buffer still existing.
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(needlePtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The decoding twin of the overload above. It converts the native pointer to a string,
        /// then releases a heap-allocated needle.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, string needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            {
                byte* needlePtr = null;
                var needleByteCount = 0;
                if (needle != null)
                {
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
                {
                    // The decode runs inside the inner fixed block, before the needle buffer is
                    // freed.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(needlePtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Both needle bounds are strings and the haystack end is a span. Two independent buffers
        /// are built, each sized to its own UTF-8 count plus a terminator.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, ReadOnlySpan<byte> haystackEnd, string needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            {
                byte* needlePtr = null;
                var needleByteCount = 0;
                if (needle != null)
                {
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                // needleEnd is encoded only after needle is complete, into separate memory, so
                // writing one buffer never overwrites the other.
                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    needleEndPtr[needleEndOffset] = 0;
                }

                // Both encoded buffers must still exist here. The frees below come strictly after
                // this call.
                var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                // Each heap block is checked against its own count, so a long needle paired with a
                // short needleEnd frees only the needle.
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                if (needleByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needlePtr);
                }

                return result;
            }
        }

        /// <summary>
        /// String-returning form of the overload above. It decodes the result, then frees whichever
        /// of the two encoded buffers went to the heap.
        /// </summary>
        public static string ImStristrS(ref byte haystack, ReadOnlySpan<byte> haystackEnd, string needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            fixed (byte* haystackEndPtr = &haystackEnd.GetPinnableReference())
            {
                byte* needlePtr = null;
                var needleByteCount = 0;
                if (needle != null)
                {
                    needleByteCount = Utils.GetByteCountUTF8(needle);
                    if (needleByteCount >= Utils.MaxStackallocSize)
                    {
                        needlePtr = Utils.Alloc<byte>(needleByteCount + 1);
                    }
                    else
                    {
                        var needlePtr_stackalloc = stackalloc byte[needleByteCount + 1];
                        needlePtr = needlePtr_stackalloc;
                    }
                    var needleOffset = Utils.EncodeStringUTF8(needle, needlePtr, needleByteCount);
                    needlePtr[needleOffset] = 0;
                }

                byte* needleEndPtr = null;
                var needleEndByteCount = 0;
                if (needleEnd != null)
                {
                    needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                    }
                    else
                    {
                        var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                        needleEndPtr = needleEndPtr_stackalloc;
                    }
                    var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                    needleEndPtr[needleEndOffset] = 0;
                }

                // Decoding precedes both frees, so the native search has fully finished with both
                // needle buffers before they go.
                var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                if (needleEndByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needleEndPtr);
                }

                if (needleByteCount >= Utils.MaxStackallocSize)
                {
                    Utils.Free(needlePtr);
                }

                return result;
            }
        }

        /// <summary>
        /// The haystack end arrives as a string. It is encoded into its own zero-terminated UTF-8
        /// buffer before needle and needleEnd are pinned, and a null haystackEnd is passed as a
        /// null pointer.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, string haystackEnd, ref byte needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    // Sizing follows the same rule as the needle strings: the UTF-8 byte count
                    // plus one, with stack or heap chosen by MaxStackallocSize.
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                // needle and needleEnd are pinned only after haystackEnd has been encoded. The
                // native call and the free of the haystackEnd buffer both sit inside this block.
                fixed (byte* needlePtr = &needle)
                fixed (byte* needleEndPtr = &needleEnd)
                {
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    // Only haystackEnd may have been heap-allocated in this overload, so this is
                    // the single release.
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Like the overload above, but the native pointer is decoded into a string while
        /// haystackEnd's buffer still exists and both needle refs are still pinned.
        /// </summary>
        public static string ImStristrS(ref byte haystack, string haystackEnd, ref byte needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle)
                fixed (byte* needleEndPtr = &needleEnd)
                {
                    // Decoding before freeing keeps haystackEnd's bytes valid for the whole
                    // search.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// haystackEnd is a string, needle a ref byte and needleEnd a span. Only haystackEnd is
        /// encoded, and an empty needleEnd span becomes a null pointer.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, string haystackEnd, ref byte needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle)
                fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
                {
                    // The pointer is saved before haystackEnd's buffer is released, so the free
                    // cannot change the returned value.
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// String-returning twin of the overload above. Decode first, then release a heap-allocated
        /// haystackEnd.
        /// </summary>
        public static string ImStristrS(ref byte haystack, string haystackEnd, ref byte needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle)
                fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
                {
                    // All inputs are still valid here: the refs and the span are pinned and the
                    // encoded haystackEnd is not yet freed.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Both haystackEnd and needleEnd are strings and needle is a ref byte. haystackEnd is
        /// encoded first, needle is pinned, and then needleEnd is encoded inside that pin.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, string haystackEnd, ref byte needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle)
                {
                    // needleEnd's buffer is independent of haystackEnd's. Each has its own count,
                    // and each is freed only if its own count reached the threshold.
                    byte* needleEndPtr = null;
                    var needleEndByteCount = 0;
                    if (needleEnd != null)
                    {
                        needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                        if (needleEndByteCount >= Utils.MaxStackallocSize)
                        {
                            needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                        }
                        else
                        {
                            var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                            needleEndPtr = needleEndPtr_stackalloc;
                        }
                        var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                        needleEndPtr[needleEndOffset] = 0;
                    }

                    // Both encoded buffers and the pinned needle are all live at this point. Both
                    // frees follow this call.
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    // Frees happen in reverse order of encoding, needleEnd first and haystackEnd
                    // second. Neither frees a stack buffer.
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(needleEndPtr);
                    }

                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Decoding form of the overload above. The result becomes a string before either encoded
        /// buffer is released.
        /// </summary>
        public static string ImStristrS(ref byte haystack, string haystackEnd, ref byte needle, string needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle)
                {
                    byte* needleEndPtr = null;
                    var needleEndByteCount = 0;
                    if (needleEnd != null)
                    {
                        needleEndByteCount = Utils.GetByteCountUTF8(needleEnd);
                        if (needleEndByteCount >= Utils.MaxStackallocSize)
                        {
                            needleEndPtr = Utils.Alloc<byte>(needleEndByteCount + 1);
                        }
                        else
                        {
                            var needleEndPtr_stackalloc = stackalloc byte[needleEndByteCount + 1];
                            needleEndPtr = needleEndPtr_stackalloc;
                        }
                        var needleEndOffset = Utils.EncodeStringUTF8(needleEnd, needleEndPtr, needleEndByteCount);
                        needleEndPtr[needleEndOffset] = 0;
                    }

                    // Decoding finishes before either free, so the native routine and the decoder
                    // both read live memory.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (needleEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(needleEndPtr);
                    }

                    // A null haystackEnd left its count at zero. This check then uses that zero,
                    // the same count that governed allocation.
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// haystackEnd is a string, needle a span and needleEnd a ref byte. One buffer is encoded,
        /// and the span and the ref are pinned after it.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, string haystackEnd, ReadOnlySpan<byte> needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                // An empty needle span gives a null pointer here. The ref byte needleEnd always
                // gives the caller's address.
                fixed (byte* needlePtr = &needle.GetPinnableReference())
                fixed (byte* needleEndPtr = &needleEnd)
                {
                    // The native result is kept before haystackEnd's buffer is released and is
                    // returned unchanged.
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The string-returning version of the overload above. It decodes while the span and the
        /// ref are pinned, then frees haystackEnd if it went to the heap.
        /// </summary>
        public static string ImStristrS(ref byte haystack, string haystackEnd, ReadOnlySpan<byte> needle, ref byte needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle.GetPinnableReference())
                fixed (byte* needleEndPtr = &needleEnd)
                {
                    // Decode comes before release, so haystackEnd's bytes remain readable during
                    // the native call.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// haystackEnd is a string and both needle bounds are spans. Only haystackEnd is encoded,
        /// and empty spans become null pointers.
        /// </summary>
        public static byte* ImStristr(ref byte haystack, string haystackEnd, ReadOnlySpan<byte> needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                // Both spans are pinned only after haystackEnd's buffer is ready, and the pins
                // stay in place through the free that follows.
                fixed (byte* needlePtr = &needle.GetPinnableReference())
                fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
                {
                    // The pointer is captured first, and haystackEnd's heap block, if any, is
                    // released afterwards.
                    var result = ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The decoding twin of the overload above. The result string is produced before
        /// haystackEnd's buffer is released.
        /// </summary>
        public static string ImStristrS(ref byte haystack, string haystackEnd, ReadOnlySpan<byte> needle, ReadOnlySpan<byte> needleEnd)
        {
            fixed (byte* haystackPtr = &haystack)
            {
                byte* haystackEndPtr = null;
                var haystackEndByteCount = 0;
                if (haystackEnd != null)
                {
                    haystackEndByteCount = Utils.GetByteCountUTF8(haystackEnd);
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        haystackEndPtr = Utils.Alloc<byte>(haystackEndByteCount + 1);
                    }
                    else
                    {
                        var haystackEndPtr_stackalloc = stackalloc byte[haystackEndByteCount + 1];
                        haystackEndPtr = haystackEndPtr_stackalloc;
                    }
                    var haystackEndOffset = Utils.EncodeStringUTF8(haystackEnd, haystackEndPtr, haystackEndByteCount);
                    haystackEndPtr[haystackEndOffset] = 0;
                }

                fixed (byte* needlePtr = &needle.GetPinnableReference())
                fixed (byte* needleEndPtr = &needleEnd.GetPinnableReference())
                {
                    // Conversion happens here while all inputs are live. The only cleanup after it
                    // is the optional free of the encoded haystackEnd.
                    var result = Utils.DecodeStringUTF8(ImStristrNative(haystackPtr, haystackEndPtr, needlePtr, needleEndPtr));
                    if (haystackEndByteCount >= Utils.MaxStackallocSize)
                    {
                        Utils.Free(haystackEndPtr);
                    }

                    return result;
                }
            }
        }
    }
}
