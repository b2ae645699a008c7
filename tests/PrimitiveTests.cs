/*
 * Tests the module's low-level pieces. These are the character helpers for length, comparison,
 * search, copy, move and fill on narrow and wide text, the codecvt and exception_ptr helpers, and
 * every sized allocator. Read gives all the test files a way to see the module's strings, to make
 * ANSI copies of text and to check that memory was zeroed.
 */
using System;
using System.Runtime.InteropServices;
using std;
using Xunit;

// The module keeps its lock, quiet flag and exit lists in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Reads the module's 32-byte string layout: a 16-byte inline buffer, the size at offset 16 and the
/// capacity at offset 24.
/// </summary>
internal static unsafe class Read
{
    // The characters of a narrow or wide string as laid out: inline below capacity 16 (wide: 8).
    internal static string Text(cg* s) => new string(*(ulong*)((byte*)s + 24) < 16 ? (sbyte*)s : *(sbyte**)s);

    /// <summary>
    /// The inline buffer holds 16 bytes. A wide string fits there up to capacity 7, seven chars and
    /// a NUL, where a narrow one fits up to 15.
    /// </summary>
    internal static string Text(fr* s) => new string(*(ulong*)((byte*)s + 24) < 8 ? (char*)s : *(char**)s);

    /// <summary>
    /// Copies the text into unmanaged memory as a NUL-terminated ANSI string, for calls that take
    /// sbyte*.
    /// </summary>
    internal static sbyte* Ansi(string text) => (sbyte*)Marshal.StringToHGlobalAnsi(text);

    /// <summary>
    /// True when no byte in the range is non-zero; a range of zero bytes counts as all zero.
    /// </summary>
    internal static bool AllZero(void* p, int bytes) => new ReadOnlySpan<byte>(p, bytes).IndexOfAnyExcept((byte)0) < 0;
}

public unsafe class PrimitiveTests
{
    [Fact]
    public void CharTraitsMeasureCompareFindMoveAndFill()
    {
        fixed (byte* abc = "abcdef"u8, abd = "abd"u8)
        fixed (char* wide = "wide text")
        {
            Assert.Equal(6UL, Module1.cxg((sbyte*)abc));
            Assert.Equal(9UL, Module1.dhv(wide));
            // cxf compares only the first n chars. 'c' < 'd' at the third char makes abc less than
            // abd, and with n = 2 the two match.
            Assert.True(Module1.cxf((sbyte*)abc, (sbyte*)abd, 3) < 0);
            Assert.True(Module1.cxf((sbyte*)abd, (sbyte*)abc, 3) > 0);
            Assert.Equal(0, Module1.cxf((sbyte*)abc, (sbyte*)abd, 2));
            // dma compares the two lengths as well as the chars, so "ab" against "ab" with lengths
            // 2 and 3 is unequal.
            Assert.True(Module1.dma((sbyte*)abc, 2, (sbyte*)abd, 2));
            Assert.False(Module1.dma((sbyte*)abc, 2, (sbyte*)abd, 3));
            sbyte d = (sbyte)'d', z = (sbyte)'z';
            // cxi searches only the first n chars and returns null when the char isn't among them.
            // 'd' sits at index 3, which lies outside a count of 3.
            Assert.True(Module1.cxi((sbyte*)abc, 6, &d) == (sbyte*)abc + 3);
            Assert.True(Module1.cxi((sbyte*)abc, 3, &d) == null);
            Assert.True(Module1.cxi((sbyte*)abc, 6, &z) == null);
        }

        sbyte* bytes = stackalloc sbyte[8];
        Module1.CharFill(bytes, 7, (sbyte)'x');
        bytes[7] = 0;
        Assert.Equal("xxxxxxx", new string(bytes));
        fixed (byte* src = "12345"u8)
        {
            Module1.cxh(bytes, (sbyte*)src, 5);
        }
        // cxj copies overlapping ranges as a move: writing "1234" one place to the right over
        // "12345xx" gives "11234xx".
        Module1.cxj(bytes + 1, bytes, 4);
        Assert.Equal("11234xx", new string(bytes));

        char* chars = stackalloc char[8];
        fixed (char* src = "abcdefg")
        {
            // Eight chars copy "abcdefg" along with its NUL. The move then writes "abc" at index 2
            // over "cde", giving "ababcfg".
            Module1.wmemcpy(chars, src, 8);
            Module1.wmemmove(chars + 2, chars, 3);
            Assert.Equal("ababcfg", new string(chars));
            // dgg puts "abc" back at the front, giving "abcbcfg". dhu then shifts "bcbcf" one
            // place left, giving "bcbcffg".
            Module1.dgg(chars, src, 3);
            Module1.dhu(chars, chars + 1, 5);
            Assert.Equal("bcbcffg", new string(chars));
        }
    }

    [Fact]
    public void CodecvtAndExceptionPtr()
    {
        Assert.Equal(6, Module1.CodecvtMaxLength(null));
        sbyte* buffer = stackalloc sbyte[4];
        sbyte* mid = null;
        // The unshift step is expected to answer 0 and leave mid at the buffer's start, so nothing
        // was written.
        Assert.Equal(0, Module1.CodecvtUnshift(null, null, buffer, buffer + 4, &mid));
        Assert.True(mid == buffer);

        long* source = stackalloc long[] { 11, 22 };
        long* target = stackalloc long[2];
        // cxd copies both 8-byte words and returns the target; cxc then zeroes all 16 bytes.
        Assert.True(Module1.cxd((exception_ptr*)target, (exception_ptr*)source) == target);
        Assert.Equal(22, target[1]);
        Module1.cxc((exception_ptr*)target);
        Assert.True(Read.AllZero(target, 16));
    }

    [Fact]
    public void SizedAllocatorsGiveWritableBlocksNullForZeroAndFailWhenSaturated()
    {
        // Writes the first and last byte, so each block is touched across its whole expected size.
        void Writable(void* block, ulong bytes)
        {
            Assert.True(block != null);
            ((byte*)block)[0] = 1;
            ((byte*)block)[bytes - 1] = 2;
            Assert.Equal(2, ((byte*)block)[bytes - 1]);
        }
        // Each allocator with a small count and one of 4096 bytes or more.
        Writable(Module1.dkm(null, 3), 24);
        // The byte sizes give each element size. 24 for 3 is 8 bytes each, 10 for 5 is 2, 240 for
        // 2 is 120, 64 for 2 is 32, 32 for 1 is 32, and 16 for 1 is 16.
        Writable(Module1.dkm(null, 512), 4096);
        Writable(Module1.dlb(null, 5), 10);
        Writable(Module1.dlb(null, 2048), 4096);
        Writable(Module1.dge(null, 9), 9);
        Writable(Module1.dge(null, 5000), 5000);
        Writable(Module1.djw(7), 7);
        Writable(Module1.djw(4096), 4096);
        Writable(Module1.LicenseAllocate(null, 2), 240);
        Writable(Module1.LicenseAllocate(null, 40), 4800);
        Writable(Module1.EntryAllocate(null, 2), 64);
        Writable(Module1.EntryAllocate(null, 200), 6400);
        Writable(Module1.WStringAllocate(null, 1), 32);
        Writable(Module1.WStringAllocate(null, 128), 4096);
        Writable(Module1.ByteAllocate(null, 16), 16);
        Writable(Module1.ByteAllocate(null, 4096), 4096);
        Writable(Module1.BytePointerAllocate(null, 8), 64);
        Writable(Module1.BytePointerAllocate(null, 600), 4800);
        Writable(Module1.ContainerProxyAllocate(null, 1), 16);
        Writable(Module1.ContainerProxyAllocate(null, 300), 4800);

        // A count of zero yields null from every allocator.
        Assert.True(Module1.dkm(null, 0) == null);
        Assert.True(Module1.dlb(null, 0) == null);
        Assert.True(Module1.dge(null, 0) == null);
        Assert.True(Module1.djw(0) == null);
        Assert.True(Module1.LicenseAllocate(null, 0) == null);
        Assert.True(Module1.EntryAllocate(null, 0) == null);
        Assert.True(Module1.WStringAllocate(null, 0) == null);
        Assert.True(Module1.ByteAllocate(null, 0) == null);
        Assert.True(Module1.BytePointerAllocate(null, 0) == null);
        Assert.True(Module1.ContainerProxyAllocate(null, 0) == null);

        // Counts whose byte size would wrap saturate, and the request fails.
        Assert.Throws<OutOfMemoryException>(() => { Module1.dkm(null, 2305843009213693952UL); });
        // Each count times its element size reaches 2^64: 2^61 × 8 for dkm and
        // BytePointerAllocate, 2^63 × 2, 2^59 × 32 twice, and 2^60 × 16. 153722867280912931 × 120
        // passes 2^64 by 104.
        Assert.Throws<OutOfMemoryException>(() => { Module1.dlb(null, 9223372036854775808UL); });
        Assert.Throws<OutOfMemoryException>(() => { Module1.LicenseAllocate(null, 153722867280912931UL); });
        Assert.Throws<OutOfMemoryException>(() => { Module1.EntryAllocate(null, 576460752303423488UL); });
        Assert.Throws<OutOfMemoryException>(() => { Module1.WStringAllocate(null, 576460752303423488UL); });
        Assert.Throws<OutOfMemoryException>(() => { Module1.BytePointerAllocate(null, 2305843009213693952UL); });
        Assert.Throws<OutOfMemoryException>(() => { Module1.ContainerProxyAllocate(null, 1152921504606846976UL); });
    }
}
