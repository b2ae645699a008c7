/*
 * Covers the module's runtime support. This takes in VARIANT copies, HRESULT checks, wide string
 * duplication, and shared BSTR data with a reference count. It also covers the exit-list and lock
 * start-up, reverse-order array destruction, the module-load exceptions and the file copy wrapper.
 * Each test works on raw memory laid out the way the module reads it, and checks the effect byte
 * by byte or through the thrown exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class RuntimeTests
{
    [Fact]
    public void VariantsCopyNumbersAndStringsAndRefuseInterfaces()
    {
        byte* source = stackalloc byte[24];
        byte* target = stackalloc byte[24];
        *(ushort*)source = 3;
        *(int*)(source + 8) = 42;
        // A VARIANT here is 24 bytes, with a type tag in the first two bytes and the value at
        // offset 8; type 3 with 42 must come across unchanged.
        Module1.VariantCopyConstruct((_variant_t*)target, (_variant_t*)source);
        Assert.Equal(3, *(ushort*)target);
        Assert.Equal(42, *(int*)(target + 8));

        IntPtr text = Marshal.StringToBSTR("some text");
        *(ushort*)source = 8;
        *(IntPtr*)(source + 8) = text;
        Module1.VariantCopyConstruct((_variant_t*)target, (_variant_t*)source);
        Assert.Equal(8, *(ushort*)target);
        // A BSTR is copied into a new string with the same text, not shared by pointer.
        Assert.NotEqual(text, *(IntPtr*)(target + 8));
        Assert.Equal("some text", Marshal.PtrToStringBSTR(*(IntPtr*)(target + 8)));
        *(IntPtr*)(source + 8) = IntPtr.Zero;
        Module1.VariantCopyConstruct((_variant_t*)target, (_variant_t*)source);
        Assert.Equal(8, *(ushort*)target);
        Assert.Equal(IntPtr.Zero, *(IntPtr*)(target + 8));

        *(ushort*)source = 9;
        COMException refused = Assert.Throws<COMException>(() => { Module1.VariantCopyConstruct((_variant_t*)target, (_variant_t*)source); });
        Assert.Equal(unchecked((int)0x80020008), refused.HResult);
        *(ushort*)source = 0x4003;
        // 0x4003 sets a bit inside the 0x6000 mask that VariantCopy refuses, so this copy is
        // expected to throw as well.
        Assert.Throws<COMException>(() => { Module1.VariantCopyConstruct((_variant_t*)target, (_variant_t*)source); });

        // 0 and 1 must pass quietly, while 0x80004005 must come back as a COMException that
        // carries that HRESULT.
        Module1.CheckHResult(0);
        Module1.CheckHResult(1);
        Assert.Equal(unchecked((int)0x80004005), Assert.Throws<COMException>(() => Module1.CheckHResult(unchecked((int)0x80004005))).HResult);
        fixed (char* chars = "duplicate me")
        {
            char* copy = Module1.WideStringDuplicate(chars);
            Assert.True(copy != chars);
            Assert.Equal("duplicate me", new string(copy));
        }
    }

    [Fact]
    public void SharedBstrDataIsFreedOnlyAtTheLastRelease()
    {
        // The 24-byte block holds a BSTR at 0, a narrow buffer at 8 and a reference count of 2 at
        // 16. The two handles, first and second, share it.
        byte* data = (byte*)Module1.BstrDataAllocate(24);
        *(IntPtr*)data = Marshal.StringToBSTR("shared");
        *(sbyte**)(data + 8) = (sbyte*)Module1.ByteAllocate(null, 7);
        *(uint*)(data + 16) = 2;
        long* first = stackalloc long[] { (long)data };
        long* second = stackalloc long[] { (long)data };

        // Releasing a handle nulls it and drops the count by one, while the data stays readable.
        Module1.BstrFree((_bstr_t*)first);
        Assert.Equal(0, *first);
        Assert.Equal(1u, *(uint*)(data + 16));
        Assert.Equal("shared", Marshal.PtrToStringBSTR(*(IntPtr*)data));
        // A second release through the handle, now null, must leave the count alone.
        Module1.BstrFree((_bstr_t*)first);
        Assert.Equal(1u, *(uint*)(data + 16));
        // Clearing second releases the last reference.
        Module1.BstrClear((_bstr_t*)second);
        Assert.Equal(0, *second);
    }

    /// <summary>
    /// Collects the value of each element that Destroy sees, in call order.
    /// </summary>
    private static readonly List<int> destroyed = new List<int>();

    private static void Destroy(void* element)
    {
        destroyed.Add(*(int*)element);
    }

    [Fact]
    public void ModuleStartUpSetsUpExitListsCountsTheLockAndRaises()
    {
        // Both exit-list set-ups report 1. The app-domain list starts empty, with begin equal to
        // end and room for 32, and csx, ctb and csy are expected to show that same shape.
        Assert.Equal(1, Module1._initatexit_m());
        Assert.Equal(1, Module1._initatexit_app_domain());
        Assert.True(Module1.csx != null && Module1.ctb == Module1.csx && Module1.csy == 32);
        Assert.True(Module1.__onexitbegin_app_domain != null && Module1.__onexitend_app_domain == Module1.__onexitbegin_app_domain);
        Assert.Equal(32UL, Module1.__exit_list_size_app_domain);
        Assert.NotNull(Module1.GetLockHandle());
        Assert.True(Module1.EnterLockIfInitialized());
        Assert.True(Module1.ExitLockIfInitialized());
        // The lock is counted: the first DeallocateLock keeps the handle and the second clears it.
        // After that, entering or leaving reports false.
        Module1.DeallocateLock();
        Assert.NotNull(Module1.GetLockHandle());
        Module1.DeallocateLock();
        Assert.Null(Module1.GetLockHandle());
        Assert.False(Module1.EnterLockIfInitialized());
        Assert.False(Module1.ExitLockIfInitialized());
        // InitializeLock brings the handle back with a count that a single DeallocateLock ends.
        Assert.True(Module1.InitializeLock());
        Module1.DeallocateLock();
        Assert.Null(Module1.GetLockHandle());

        int* elements = stackalloc int[] { 1, 2, 3 };
        // The three 4-byte elements are destroyed last first, so the list reads 3, 2, 1.
        Module1.__ehvec_dtor(elements, 4, 3, &Destroy);
        Assert.Equal(new[] { 3, 2, 1 }, destroyed);

        Exception inner = new InvalidOperationException("first");
        Exception nested = new ArgumentException("second");
        Assert.Equal("plain", Assert.Throws<b.ModuleLoadException>(() => Module1.ThrowModuleLoadException("plain")).Message);
        b.ModuleLoadException load = Assert.Throws<b.ModuleLoadException>(() => Module1.ThrowModuleLoadException("with inner", inner));
        Assert.Equal("with inner", load.Message);
        Assert.Same(inner, load.InnerException);
        // Raising two exceptions together gives the handler exception, with the first as
        // InnerException and the second as NestedException.
        b.ModuleLoadExceptionHandlerException both = Assert.Throws<b.ModuleLoadExceptionHandlerException>(() => Module1.ThrowNestedModuleLoadException(inner, nested));
        Assert.Same(inner, both.InnerException);
        Assert.Same(nested, both.NestedException);
        Assert.Contains("nested exception", both.Message);
    }

    [Fact]
    public void CopyFileCopiesRefusesAnOverwriteAndFailsOnAMissingSource()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string source = Path.Combine(folder, "source.txt");
        string target = Path.Combine(folder, "target.txt");
        File.WriteAllText(source, "first");
        // This copy goes through because the target doesn't exist yet.
        Assert.Equal(1, Module1.CopyFile(Read.Ansi(source), Read.Ansi(target), 1));
        Assert.Equal("first", File.ReadAllText(target));
        File.WriteAllText(source, "second");
        // Flag 1 refuses to overwrite an existing target, so the copy fails and the old text
        // stays; flag 0 then overwrites it.
        Assert.Equal(0, Module1.CopyFile(Read.Ansi(source), Read.Ansi(target), 1));
        Assert.Equal("first", File.ReadAllText(target));
        Assert.Equal(1, Module1.CopyFile(Read.Ansi(source), Read.Ansi(target), 0));
        Assert.Equal("second", File.ReadAllText(target));
        Assert.Equal(0, Module1.CopyFile(Read.Ansi(Path.Combine(folder, "missing.txt")), Read.Ansi(target), 0));
        Directory.Delete(folder, true);
    }
}
