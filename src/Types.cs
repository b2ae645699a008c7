/*
 * Gives each native type of the module a name and a byte size only. The structs have no fields, so
 * the helpers hold them by pointer and reach their parts by the offsets in these comments. Structs
 * with a Size attribute match the native size; the empty ones without it serve only as type names,
 * such as the allocator types passed to element helpers. The b namespace adds the module's load
 * exceptions and a singleton that runs registered handlers, newest first, when the process exits.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace std
{
    // std::string (32): inline characters at 0 while the capacity at 24 is below 16, else a heap
    // pointer at 0; size at 16. hj, gz and he are the same string seen as its parts.
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct cg { }
    /// <summary>
    /// The nested 16-byte _Bxty is the inline buffer that doubles as the heap pointer's slot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct hj { [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Bxty { } }
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct gz { }
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct he { }
    /// <summary>
    /// An empty struct without a layout still has a size of 1 in C#, so it is used only by pointer,
    /// as a type name.
    /// </summary>
    internal struct ht { }

    // std::wstring (32), the same with two-byte characters, inline while the capacity is below 8.
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct fr { }
    /// <summary>
    /// Here the 16-byte buffer holds 8 wide characters: 7 plus the terminating zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct hi { [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Bxty { } }
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct gy { }
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct hd { }
    internal struct hp { }

    // String iterators: a character pointer.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gf { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gg { }

    // Vectors (24): 0 first, 8 last, 16 end of storage.
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct fo { }
    /// <summary>
    /// Each vector type shares the 24-byte layout above and differs only in its element type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct hn { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ia { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ib { }
    /// <summary>
    /// ho is the allocator type that ProductConstruct and the product vector helpers take.
    /// </summary>
    internal struct ho { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ft { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct hm { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct hy { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ik { }
    /// <summary>
    /// hz is the allocator type for FNELicense ranges, as in djy.
    /// </summary>
    internal struct hz { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct fu { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct hl { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct hv { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ij { }
    /// <summary>
    /// hw is the allocator type for narrow-string elements.
    /// </summary>
    internal struct hw { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ow { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct oy { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct oz { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct pb { }
    /// <summary>
    /// pa is the allocator type for licence records.
    /// </summary>
    internal struct pa { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ov { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ox { }
    /// <summary>
    /// sh is the vector of wide strings that ekb and ekp work on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct sh { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct td { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct tj { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ti { }
    /// <summary>
    /// te is the allocator type for wide strings.
    /// </summary>
    internal struct te { }

    // Deque of bytes (40): 0 proxy, 8 map, 16 map size, 24 offset of the first element, 32 count.
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct ps { }
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct pv { }
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct pw { }
    // Deque iterators (24): 0 proxy, 16 position.
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct pp { }
    /// <summary>
    /// eeu reads the deque through the proxy at 0 and the position at 16; it does not read bytes 8
    /// to 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct pq { }
    /// <summary>
    /// As edj fills it: 0 the owning deque, 8 zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Container_proxy { }
    /// <summary>
    /// Holds the 8-byte proxy pointer that a container keeps at 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Container_base12 { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Iterator_base12 { }
    internal struct pt { }
    internal struct px { }
    internal struct qa { }
    internal struct po { }

    /// <summary>
    /// Handled as 16 opaque bytes by __ExceptionPtrCopy and __ExceptionPtrDestroy.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct exception_ptr { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Mbstatet { }
    internal struct fp { }
    internal struct dt { }
    internal struct eh { }
    internal struct random_access_iterator_tag { }
    internal struct _Trivially_copyable_ptr_iterator_tag { }
    internal struct _Really_trivial_ptr_iterator_tag { }
    internal struct _Unused_parameter { }
    internal struct _Container_base0 { }
    internal struct _Iterator_base0 { }
    internal struct sg { }
    internal struct ag { internal struct __l11 { internal struct ej { } } }
    internal struct ah { internal struct __l11 { internal struct rx { } } }
}

// 0 its vector fo of ValidProductAndLevel (0 product, 4 level).
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ProgInfo { [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ValidProductAndLevel { } }
// 0 feature name (cg), 32..88 plain data.
[StructLayout(LayoutKind.Sequential, Size = 88)] internal struct FNELicense { }
// 0 SKU name (cg), 32 its FNELicense.
[StructLayout(LayoutKind.Sequential, Size = 120)] internal struct SKU_FNELicense { }
// 0 the vector ow of licences held.
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct FNEActivationHelperBase { }
/// <summary>
/// Has the same 24 bytes as the base helper.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct FNEActivationHelperWin { }
// 0 the ProgInfo of the accepted products.
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ActivateCheck { }
// 0 name (cg), 32 value (cg).
[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct ActivationRegEntry { }
/// <summary>
/// Activated is 0 and NotActivated is 1; dbc and dbd map a failed check to NotActivated.
/// </summary>
internal enum ActivationReturnValue { Activated, NotActivated }
/// <summary>
/// erk destroys it as a narrow string, so it shares cg's layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct UTF8StringBase { }
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct UTF8String { }
// 0 its deque of bytes, one bit a byte.
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct BitQueue { }
// 0 its Data_t*; Data_t: 0 the BSTR, 8 a narrow copy or null, 16 reference count.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _bstr_t { [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct Data_t { } }
// 0 vt, 8 the value (a BSTR when vt is 8).
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _variant_t { }
/// <summary>
/// Has the same 24 bytes as _variant_t.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct tagVARIANT { }

namespace b
{
    /// <summary>
    /// The exception thrown for load failures; the second constructor keeps the cause as
    /// InnerException.
    /// </summary>
    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message) { }
        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Keeps a second exception besides the inner one, readable through NestedException.
        /// </summary>
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        internal Exception NestedException { get; }
    }

    internal class ModuleUninitializer
    {
        /// <summary>
        /// The static initializer creates the single instance, so ProcessExit is subscribed once,
        /// when the class is first used.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
        /// <summary>
        /// Handlers are kept in registration order; the exit loop walks the list backwards.
        /// </summary>
        private readonly List<EventHandler> handlers = new List<EventHandler>();

        private ModuleUninitializer()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                // The newest handler runs first, the reverse of registration.
                for (int i = handlers.Count - 1; i >= 0; i--)
                {
                    // An exception from a handler leaves the loop, so the older handlers do not
                    // run.
                    handlers[i](sender, e);
                }
            };
        }

        internal void AddHandler(EventHandler handler)
        {
            // A handler added later runs earlier at exit.
            handlers.Add(handler);
        }
    }
}
