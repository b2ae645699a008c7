using System;
using System.Runtime.InteropServices;
using std;

internal partial class Module1
{
    // The lock object's GCHandle as a number, 0 for none, and its reference count.
    internal static long csz;
    internal static int cta;

    // The module's exit list and the application domain's: encoded begin, end and capacity.
    internal unsafe static delegate*<void>* csx;
    internal unsafe static delegate*<void>* ctb;
    internal static ulong csy;
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;
    internal unsafe static delegate*<void>* __onexitend_app_domain;
    internal static ulong __exit_list_size_app_domain;

    internal static void enz(object value)
    {
        csz = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToInt64();
    }

    internal static object eoa()
    {
        if (csz == 0)
        {
            return null;
        }
        return GCHandle.FromIntPtr(new IntPtr(csz)).Target;
    }

    internal static void eob()
    {
        GCHandle.FromIntPtr(new IntPtr(csz)).Free();
        csz = 0;
    }

    internal static void eti()
    {
        // E_OUTOFMEMORY
        _com_issue_error(unchecked((int)0x8007000E));
    }

    internal unsafe static void eiy(long data)
    {
        _bstr_t.Data_t* shared = (_bstr_t.Data_t*)data;
        uint* count = (uint*)((byte*)shared + 16);
        // The data is freed only when the last _bstr_t that shares it lets go.
        *count = *count - 1;
        if (*count == 0)
        {
            BstrDataScalarDelete(shared, 1);
        }
    }

    internal unsafe static void ejd(_bstr_t.Data_t* self)
    {
        Marshal.FreeBSTR(*(IntPtr*)self);
        erp(*(sbyte**)((byte*)self + 8));
    }
}
