// Stand-in for the Windows and COM calls the module makes (kernel32, oleaut32, comsupp): file
// copy, pointer encoding, VARIANT init and copy, and the COM error raiser.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private static readonly nuint pointerCookie = (nuint)Random.Shared.NextInt64();

    internal unsafe static int CopyFileA(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
    {
        try
        {
            File.Copy(new string(lpExistingFileName), new string(lpNewFileName), bFailIfExists == 0);
            return 1;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    internal unsafe static void* EncodePointer(void* Ptr)
    {
        return (void*)((nuint)Ptr ^ pointerCookie);
    }

    internal unsafe static void VariantInit(tagVARIANT* pvarg)
    {
        *(ushort*)pvarg = 0;
    }

    internal unsafe static int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc)
    {
        if (*(ushort*)pvargDest == 8)
        {
            Marshal.FreeBSTR(*(IntPtr*)((byte*)pvargDest + 8));
        }
        *(ushort*)pvargDest = 0;
        ushort vt = *(ushort*)pvargSrc;
        // IDispatch (9), IUnknown (13), arrays and by-reference values are not copied here.
        if (vt == 9 || vt == 13 || (vt & 0x6000) != 0)
        {
            return unchecked((int)0x80020008);
        }
        memcpy(pvargDest, pvargSrc, 24);
        if (vt == 8)
        {
            // A null BSTR is an empty string and its copy stays null.
            IntPtr bstr = *(IntPtr*)((byte*)pvargSrc + 8);
            *(IntPtr*)((byte*)pvargDest + 8) = bstr == IntPtr.Zero ? IntPtr.Zero : Marshal.StringToBSTR(Marshal.PtrToStringBSTR(bstr));
        }
        return 0;
    }

    internal static void _com_issue_error(int hr)
    {
        throw new COMException(null, hr);
    }
}
