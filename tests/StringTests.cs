/*
 * Exercises the module's narrow and wide strings through their 32-byte layout: assignment, append,
 * insert, push, copy construction, comparison, arguments that point into the string itself, and
 * destruction. The strings cross the inline limit of 15 narrow or 7 wide characters, so both
 * inline and heap storage are used. Each test expects destroyed strings to read as all zero bytes.
 */
using std;
using Xunit;

public unsafe class StringTests
{
    [Fact]
    public void NarrowStringBuildsAppendsInsertsComparesCopiesAndDestroys()
    {
        // Four 32-byte strings share one 128-byte buffer, and the fourth is used as a UTF8String.
        cg* s = stackalloc cg[4];
        cg* copy = s + 1;
        cg* other = s + 2;
        UTF8String* utf8 = (UTF8String*)(s + 3);
        new System.Span<byte>(s, 128).Clear();
        fixed (byte* hello = "hello"u8, world = " wide world"u8, big = ", and more"u8, middle = "big "u8)
        {
            Module1.ddc(s, (sbyte*)hello);
            Assert.Equal("hello", Read.Text(s));
            Assert.True(Module1.dig(s, (sbyte*)hello));
            Module1.dde(s, (sbyte*)world);
            Assert.Equal("hello wide world", Read.Text(s));
            // Sixteen chars pass the 15 that fit inline, and the size at offset 16 reads 16.
            Assert.Equal(16UL, *(ulong*)((byte*)s + 16));
            Module1.dfv(s, (sbyte*)big);
            // dfv appends ", and more", and dla inserts "big " at index 6, right after "hello ".
            Module1.dla(s, 6, (sbyte*)middle);
            Assert.Equal("hello big wide world, and more", Read.Text(s));

            Module1.EntryConstruct(null, copy, s);
            Assert.True(Module1.dig(copy, s));
            // Shrinking s to "hello" must leave copy alone, so the copy owns its own text.
            Module1.ddd(s, (sbyte*)hello);
            Assert.Equal("hello", Read.Text(s));
            Assert.Equal("hello big wide world, and more", Read.Text(copy));
            // dif reports inequality and dig reports equality, taking either a string or a C
            // string as the argument.
            Assert.True(Module1.dif(copy, s));
            Assert.False(Module1.dig(copy, (sbyte*)hello));

            Module1.ddd(other, copy);
            Assert.True(Module1.dig(other, copy));
            Module1.ddd(other, s);
            Assert.Equal("hello", Read.Text(other));
            // Equal prefixes of other lengths are not equal.
            Module1.ddc((cg*)utf8, (sbyte*)hello);
            Module1.dde((cg*)utf8, (sbyte*)world);
            Assert.True(Module1.dif((cg*)utf8, s));
        }

        Module1.EntryDestroyInPlace(copy);
        Module1.EntryDestroyInPlace(s);
        Module1.EntryDestroyInPlace(other);
        Module1.dat(utf8);
        Assert.True(Read.AllZero(s, 128));
    }

    [Fact]
    public void WideStringBuildsAppendsInsertsCopiesAndDestroys()
    {
        fr* s = stackalloc fr[3];
        new System.Span<byte>(s, 96).Clear();
        fr* copy = s + 1;
        fr* built = s + 2;
        fixed (char* abc = "abc", tail = "defgh", more = "ijk", middle = "-+-")
        {
            Module1.dfm(s, abc);
            Module1.WStringAppend(s, tail);
            Assert.Equal("abcdefgh", Read.Text(s));
            // Eight wide chars pass the 7 that fit inline.
            Assert.Equal(8UL, *(ulong*)((byte*)s + 16));
            Module1.WStringAppendAssign(s, more);
            // "-+-" goes in at index 3, and dcr appends a single char.
            Module1.WStringInsert(s, 3, middle);
            Module1.dcr(s, '!');
            Assert.Equal("abc-+-defghijk!", Read.Text(s));

            Module1.WStringConstruct(null, copy, s);
            Module1.WStringConstructFromChars(built, abc);
            Module1.WStringAppendAssign(built, copy);
            Module1.dfm(s, more);
            Assert.Equal("ijk", Read.Text(s));
            Assert.Equal("abc-+-defghijk!", Read.Text(copy));
            Assert.Equal("abcabc-+-defghijk!", Read.Text(built));
        }

        Module1.WStringVectorDestroyRange(null, s, s + 3);
        Assert.True(Read.AllZero(s, 96));
    }

    // Text that lies in the string itself reads as a copy of it, also when the buffer grows.
    [Fact]
    public void StringTakesItsOwnTextAcrossGrowth()
    {
        cg* o = stackalloc cg[1];
        fr* d = stackalloc fr[1];
        new System.Span<byte>(o, 32).Clear();
        new System.Span<byte>(d, 32).Clear();
        fixed (byte* narrow = "short"u8)
        fixed (char* wide = "tiny")
        {
            Module1.ddc(o, (sbyte*)narrow);
            for (int i = 0; i < 3; i++)
            {
                // The argument points into o itself: inline while the capacity is below 16, on the
                // heap after that. Each pass doubles the text, from 5 to 10 to 20 to 40 chars, so
                // growth happens while the argument still points into the old buffer.
                Module1.dde(o, *(ulong*)((byte*)o + 24) < 16 ? (sbyte*)o : *(sbyte**)o);
            }
            Assert.Equal(string.Concat(System.Linq.Enumerable.Repeat("short", 8)), Read.Text(o));
            // Assigning from one char into o's own text drops the first char, taking the length
            // from 40 to 39. Assigning from its own start then changes nothing.
            Module1.ddd(o, *(sbyte**)o + 1);
            Module1.ddd(o, *(sbyte**)o);
            Assert.Equal(string.Concat(System.Linq.Enumerable.Repeat("short", 8)).Substring(1), Read.Text(o));

            Module1.dfm(d, wide);
            // Appending d to itself twice takes it from 4 to 8 and then 16 chars. Inserting all 16
            // at index 4 leaves "tiny" 8 times.
            Module1.WStringAppendAssign(d, d);
            Module1.WStringAppendAssign(d, d);
            Module1.WStringInsert(d, 4, *(char**)d);
            Assert.Equal(string.Concat(System.Linq.Enumerable.Repeat("tiny", 8)), Read.Text(d));
        }

        Module1.EntryDestroyInPlace(o);
        Module1.WStringVectorDestroyRange(null, d, d + 1);
    }
}
