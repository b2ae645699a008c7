/*
 * Checks the module's container helpers through raw memory: narrow and wide string vectors,
 * licence record vectors walked with iterators, a feature licence vector built by hand, the
 * product-and-level list, and a bit queue stored in byte blocks. Each test fills a structure and
 * reads its elements back at known offsets. It then destroys the structure and expects the header
 * bytes to be all zero. Names mixes short strings with one of 26 characters, past the 15 a narrow
 * string holds inline, so both storage forms are covered.
 */
using System;
using std;
using Xunit;

public unsafe class ContainerTests
{
    private static readonly string[] Names = { "alpha", "beta", "a name longer than fifteen", "delta", "epsilon", "zeta", "eta" };

    [Fact]
    public void StringVectorsGrowKeepOrderAndDestroyToEmpty()
    {
        fu* entries = stackalloc fu[1];
        sh* wide = stackalloc sh[1];
        cg* value = stackalloc cg[1];
        fr* wideValue = stackalloc fr[1];
        new Span<byte>(entries, 24).Clear();
        new Span<byte>(wide, 24).Clear();
        new Span<byte>(value, 32).Clear();
        new Span<byte>(wideValue, 32).Clear();
        // value and wideValue are reused for every name, so each push must store a copy.
        foreach (string name in Names)
        {
            fixed (char* chars = name)
            {
                Module1.dfm(wideValue, chars);
            }
            Module1.ddc(value, Read.Ansi(name));
            Module1.EntryVectorPushBack(entries, value);
            Module1.WStringVectorPushBack(wide, wideValue);
        }
        // An element of the vector itself, pushed while the vector is full.
        Module1.EntryVectorPushBack(entries, Module1.dcc(entries, 2));

        Assert.Equal("alpha", Read.Text(Module1.dcf(entries)));
        for (int i = 0; i < Names.Length; i++)
        {
            Assert.Equal(Names[i], Read.Text(Module1.dcc(entries, (ulong)i)));
            Assert.Equal(Names[i], Read.Text(Module1.WStringVectorAt(wide, (ulong)i)));
        }
        // The self-push lands at index 7 and must read as the long name from index 2.
        Assert.Equal(Names[2], Read.Text(Module1.dcc(entries, 7)));

        Module1.dcg(entries);
        Module1.WStringVectorDestroy(wide);
        Assert.True(Read.AllZero(entries, 24));
        Assert.True(Read.AllZero(wide, 24));
        Module1.EntryDestroyInPlace(value);
        Module1.WStringVectorDestroyRange(null, wideValue, wideValue + 1);
    }

    [Fact]
    public void LicenceRecordsWalkInOrderAndDestroy()
    {
        FNEActivationHelperWin* helper = stackalloc FNEActivationHelperWin[1];
        ow* licences = (ow*)helper;
        // A licence record takes 120 bytes, as the 240 bytes from LicenseAllocate(null, 2) show:
        // narrow strings sit at offsets 0 and 32, and an int at 64.
        byte* record = stackalloc byte[120];
        new Span<byte>(helper, 24).Clear();
        new Span<byte>(record, 120).Clear();
        foreach (string name in Names)
        {
            Module1.ddc((cg*)record, Read.Ansi(name));
            Module1.ddc((cg*)(record + 32), Read.Ansi("feature " + name));
            *(int*)(record + 64) = name.Length;
            Module1.LicenseVectorPushBack(licences, (SKU_FNELicense*)record);
        }
        // The scratch record is destroyed once the pushes are done, and only its two strings, the
        // first 64 bytes, must come back zeroed.
        Module1.LicenseDestroy(null, (SKU_FNELicense*)record);
        Assert.True(Read.AllZero(record, 64));

        ox* it = stackalloc ox[1];
        ov* end = stackalloc ov[1];
        // The end iterator is copied from the vector's second pointer, so the walk visits the
        // elements in push order.
        Module1.LicenseVectorBegin(licences, it);
        *(long*)end = *(long*)((byte*)licences + 8);
        int count = 0;
        for (; !Module1.LicenseIteratorEquals((ov*)it, end); Module1.LicenseIteratorIncrement((ov*)it))
        {
            byte* licence = *(byte**)it;
            Assert.Equal(Names[count], Read.Text((cg*)licence));
            Assert.Equal("feature " + Names[count], Read.Text((cg*)(licence + 32)));
            Assert.Equal(Names[count].Length, *(int*)(licence + 64));
            count++;
        }
        Assert.Equal(Names.Length, count);

        Module1.czu(helper);
        Assert.True(Read.AllZero(helper, 24));
        // The cleared record is pushed once more, so LicenseVectorDestroy also runs on a vector
        // that isn't empty.
        Module1.LicenseVectorPushBack(licences, (SKU_FNELicense*)record);
        Module1.LicenseVectorDestroy(licences);
        Assert.True(Read.AllZero(helper, 24));
    }

    [Fact]
    public void FeatureLicenceVectorDestroysItsNames()
    {
        ft* vector = stackalloc ft[1];
        FNELicense* storage = (FNELicense*)Module1.djw(176);
        new Span<byte>(storage, 176).Clear();
        // The 176 bytes hold two 88-byte licences. The first name is longer than 15 characters and
        // the second fits inline, so both string forms get destroyed.
        Module1.ddc((cg*)storage, Read.Ansi("a feature name past the inline room"));
        Module1.ddc((cg*)((byte*)storage + 88), Read.Ansi("short"));
        *(FNELicense**)vector = storage;
        *(byte**)((byte*)vector + 8) = (byte*)storage + 176;
        *(byte**)((byte*)vector + 16) = (byte*)storage + 176;
        // Begin, end and capacity end were set by hand, describing a full vector of two.
        Module1.dca(vector);
        Assert.True(Read.AllZero(vector, 24));
    }

    [Fact]
    public void ProductListGrowsKeepsOrderAndDestroys()
    {
        ProgInfo* info = stackalloc ProgInfo[1];
        new Span<byte>(info, 24).Clear();
        int* product = stackalloc int[2];
        for (int i = 0; i < 10; i++)
        {
            product[0] = 100 + i;
            product[1] = i % 3;
            Module1.dci((fo*)info, (ProgInfo.ValidProductAndLevel*)product);
        }
        int* first = *(int**)info;
        // Each entry is two ints, or 8 bytes, so the byte span from first to the end pointer,
        // divided by 8, gives the count.
        Assert.Equal(10, (*(long*)((byte*)info + 8) - (long)first) / 8);
        for (int i = 0; i < 10; i++)
        {
            Assert.Equal(100 + i, first[2 * i]);
            Assert.Equal(i % 3, first[2 * i + 1]);
        }
        Module1.dal(info);
        Assert.True(Read.AllZero(info, 24));
        Module1.dci((fo*)info, (ProgInfo.ValidProductAndLevel*)product);
        Module1.dcl((fo*)info);
        Assert.True(Read.AllZero(info, 24));
    }

    [Fact]
    public void BitQueueHoldsEachBitAcrossBlocksAndMapGrowth()
    {
        BitQueue* queue = stackalloc BitQueue[1];
        new Span<byte>(queue, 40).Clear();
        // 50 pushes of 3 bits: 150 bits, over 8 blocks of 16, so the map of 8 grows.
        for (int i = 0; i < 50; i++)
        {
            // Push i adds 3 bits of the value i % 8, which are read back lowest bit first.
            Module1.BitQueuePushBits(queue, (byte)(i % 8), 3);
        }
        Assert.Equal(150UL, *(ulong*)((byte*)queue + 32));

        pq* it = stackalloc pq[1];
        new Span<byte>(it, 24).Clear();
        Module1.ByteDequeConstIteratorAdopt(it, (pw*)queue);
        // Offset 16 of the iterator is set to the bit's position, so each bit is read by its
        // absolute index.
        for (int i = 0; i < 150; i++)
        {
            *(ulong*)((byte*)it + 16) = (ulong)i;
            // Bit i comes from push i / 3 and is bit i % 3 of that push's value. For i = 3 that is
            // bit 0 of 1, giving 1; for i = 5 it is bit 2 of 1, giving 0.
            Assert.Equal((i / 3 % 8 >> (i % 3)) & 1, *Module1.ByteDequeIteratorDeref((pp*)it));
        }

        Module1.ByteDequeDestroy((ps*)queue);
        Assert.True(Read.AllZero(queue, 40));
        // A null buffer is expected to be accepted without a throw.
        Module1.csBase64FreeOutput(null);
        Module1.csBase64FreeOutput((sbyte*)Module1.ByteAllocate(null, 8));
    }
}
