/*
 * Low-level pointer helpers over raw memory, mostly thin wrappers around the C runtime routines
 * memcpy, memmove, memcmp, memchr, strlen and wcslen, plus character-trait operations and many
 * accessors that reinterpret an object pointer as a pointer to one of its parts at offset zero.
 * Several structures, such as string iterators and the container proxy holder, are read and
 * written through their first eight bytes as a single address. Allocation helpers share one rule:
 * a byte size of 4096 or more goes to dls, a smaller nonzero size goes to @new, and zero yields
 * null. A few activation routines sit on top: day and dbb choose between activation calls, and
 * CreateAndShowActivationHTMLPage builds three pages in a fixed order before showing the last one.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Forwards the two zero-terminated narrow paths and the int flag unchanged to CopyFileA, and
	/// returns its result as is.
	/// </summary>
	internal unsafe static int CopyFile(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
	{
		int result = Module1.CopyFileA(lpExistingFileName, lpNewFileName, bFailIfExists);
		return result;
	}

	/// <summary>
	/// Placement form: no memory is allocated and _Size is ignored; the caller must supply storage
	/// at _Where that is large enough, and that same address comes back.
	/// </summary>
	internal unsafe static void* @new(ulong _Size, void* _Where)
	{
		void* result = _Where;
		return result;
	}

	internal unsafe static void cxc(std.exception_ptr* self)
	{
		// Hands the exception pointer to __ExceptionPtrDestroy.
		Module1.__ExceptionPtrDestroy(self);
	}

	[SpecialName]
	internal unsafe static std.exception_ptr* cxd(std.exception_ptr* self, std.exception_ptr* _Rhs)
	{
		// Copies _Rhs into self through __ExceptionPtrCopy, then returns self so the assignment
		// can be chained.
		Module1.__ExceptionPtrCopy(self, _Rhs);
		return self;
	}

	internal unsafe static char* wmemcpy(char* _S1, char* _S2, ulong _N)
	{
		// _N counts two-byte characters, so it is doubled to get bytes: _N = 3 copies 6 bytes. The
		// multiply is unchecked, so a huge count wraps instead of failing.
		char* result = (char*)Module1.memcpy(_S1, _S2, unchecked(_N * 2UL));
		return result;
	}

	internal unsafe static char* wmemmove(char* _S1, char* _S2, ulong _N)
	{
		// Same byte doubling as wmemcpy, but memmove also copes with overlapping source and
		// destination ranges.
		char* result = (char*)Module1.memmove(_S1, _S2, unchecked(_N * 2UL));
		return result;
	}

	internal static long DifferenceMax()
	{
		long result = long.MaxValue;
		return result;
	}

	internal unsafe static int cxf(sbyte* _First1, sbyte* _First2, ulong _Count)
	{
		// The sign of the memcmp result orders the two byte ranges; zero means the first _Count
		// bytes match.
		int result = Module1.memcmp(_First1, _First2, _Count);
		return result;
	}

	internal unsafe static ulong cxg(sbyte* _First)
	{
		// strlen counts bytes up to but not including the terminating zero, so _First must be
		// zero-terminated.
		ulong result = Module1.strlen(_First);
		return result;
	}

	internal unsafe static sbyte* cxh(sbyte* _First1, sbyte* _First2, ulong _Count)
	{
		sbyte* result = (sbyte*)Module1.memcpy(_First1, _First2, _Count);
		return result;
	}

	internal unsafe static sbyte* cxi(sbyte* _First, ulong _Count, sbyte* _Ch)
	{
		// The search byte is read through _Ch, so that pointer must be valid; memchr returns null
		// when the byte is absent from the first _Count bytes.
		sbyte* result = (sbyte*)Module1.memchr(_First, *_Ch, _Count);
		return result;
	}

	internal unsafe static sbyte* cxj(sbyte* _First1, sbyte* _First2, ulong _Count)
	{
		// Uses memmove rather than memcpy, so the ranges may overlap.
		sbyte* result = (sbyte*)Module1.memmove(_First1, _First2, _Count);
		return result;
	}

	internal unsafe static void CharTraitsAssign(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CharTraitsEquals(sbyte* _Left, sbyte* _Right)
	{
		// Compares the characters pointed to, not the addresses.
		return *_Left == *_Right;
	}

	internal unsafe static sbyte CharTraitsToCharType(int* _Meta)
	{
		// Keeps only the low eight bits as a signed byte: 200 becomes -56, and 0x141 becomes 0x41.
		sbyte result = (sbyte)(*_Meta);
		return result;
	}

	internal unsafe static int CharTraitsToIntType(sbyte* _Ch)
	{
		// Going through byte zero-extends the character, so a stored -1 becomes 255 rather than -1
		// and cannot be mistaken for the end-of-file value from CharTraitsEof.
		int result = (byte)(*_Ch);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CharTraitsEqIntType(int* _Left, int* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// Returns the value unchanged unless it equals the end-of-file value -1, in which case it
	/// returns 0: 65 gives 65 and -1 gives 0.
	/// </summary>
	internal unsafe static int CharTraitsNotEof(int* _Meta)
	{
		// num is fixed at -1 and never changes, so the test below always takes the branch that
		// yields 0.
		int num = -1;
		int result;
		if (*_Meta != -1)
		{
			result = *_Meta;
		}
		else
		{
			int result2;
			if (num == 0)
			{
				result2 = 1;
			}
			else
			{
				result2 = 0;
			}
			result = result2;
		}
		int result3 = result;
		return result3;
	}

	internal static int CharTraitsEof()
	{
		// -1 is the end-of-file marker that CharTraitsNotEof tests against.
		int result = -1;
		return result;
	}

	/// <summary>
	/// Has no body, so calling it changes nothing.
	/// </summary>
	internal unsafe static void ContainerBaseOrphanAll(std._Container_base0* _Mycont)
	{
	}

	internal unsafe static void IteratorBaseAdopt(std._Iterator_base0* _Left, void* _Right)
	{
	}

	/// <summary>
	/// Clears the first eight bytes of self to zero and never reads _Right, so the proxy pointer is
	/// reset rather than copied, and self is returned.
	/// </summary>
	[SpecialName]
	internal unsafe static std._Container_base12* ContainerBaseAssign(std._Container_base12* self, std._Container_base12* _Right)
	{
		*(long*)self = 0L;
		return self;
	}

	internal unsafe static void IteratorBaseAdopt(std._Iterator_base12* self, std._Container_base12* _Parent)
	{
		// With a null parent self is left untouched; otherwise the parent's first eight bytes, its
		// proxy pointer, are copied into self's first eight bytes.
		if (_Parent != null)
		{
			std._Container_proxy* ptr = (std._Container_proxy*)(*(long*)_Parent);
			*(long*)self = (long)ptr;
		}
	}

	/// <summary>
	/// For narrow characters the byte count equals the character count, so the value comes back
	/// unchanged.
	/// </summary>
	internal static ulong NarrowCharByteCount(ulong _Count)
	{
		ulong result = _Count;
		return result;
	}

	internal unsafe static void* DefaultAllocate(ulong _Bytes)
	{
		// Calls the one-argument @new directly, without the 4096-byte split that dge and djw
		// apply.
		void* result = Module1.@new(_Bytes);
		return result;
	}

	internal static ulong ConvertSize(ulong _Len)
	{
		ulong result = _Len;
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool cze(ActivationRegEntry* lhs, ActivationRegEntry* rhs)
	{
		// Gives the logical opposite of dnl for the same two entries.
		return !Module1.dnl(lhs, rhs);
	}

	internal unsafe static void czu(FNEActivationHelperWin* self)
	{
		// Passes self, reinterpreted as its base type, to dpq.
		Module1.dpq((FNEActivationHelperBase*)self);
	}

	[SpecialName]
	internal unsafe static std.fp* czw(std.fp* self, std.fp* _Right)
	{
		// Returns self without reading _Right, so nothing is copied.
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool daf(string url, [MarshalAs(UnmanagedType.U1)] bool initial)
	{
		// Returns true for any url and either value of initial; neither argument is read.
		bool result = true;
		return result;
	}

	internal unsafe static void dal(ProgInfo* self)
	{
		// Passes self, reinterpreted, to del, the same routine dcl calls.
		Module1.del((std.fo*)self);
	}

	internal unsafe static void dat(UTF8String* self)
	{
		// Passes self, reinterpreted as the base string type, to erk.
		Module1.erk((UTF8StringBase*)self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool day(ActivateCheck* self, [MarshalAs(UnmanagedType.U1)] bool showWarning, [MarshalAs(UnmanagedType.U1)] bool tryToActivate)
	{
		bool result;
		// A dba result other than -1 ends the check with false, and no further call is made. When
		// it is -1, a false tryToActivate gives true without calling dan; otherwise the result is
		// the opposite of what dan returns. dan therefore runs only when dba gave -1 and
		// tryToActivate is true.
		if (Module1.dba(self, showWarning) != -1)
		{
			result = false;
		}
		else if (!tryToActivate)
		{
			result = true;
		}
		else
		{
			result = !Module1.dan(self);
		}
		return result;
	}

	internal unsafe static ActivationReturnValue dbb(ActivateCheck* self)
	{
		ActivationReturnValue result;
		// Exactly one of dbd or dbc runs, chosen by the Module1.zl flag, and its result is
		// returned unchanged.
		if (Module1.zl)
		{
			result = Module1.dbd(self);
		}
		else
		{
			result = Module1.dbc(self);
		}
		return result;
	}

	internal unsafe static void dca(std.ft* self)
	{
		// Forwards self to dee.
		Module1.dee(self);
	}

	internal unsafe static std.cg* dcc(std.fu* self, ulong _Pos)
	{
		// Reads the first eight bytes of self as a base address and steps _Pos elements of 32
		// bytes each: _Pos = 3 gives base + 96. _Pos must lie within the stored elements, since no
		// range test is made.
		std.cg* result = (std.cg*)(*(long*)self + unchecked((long)(_Pos * 32UL)));
		return result;
	}

	internal unsafe static std.cg* dcf(std.fu* self)
	{
		// The same base address that dcc computes for position 0.
		std.cg* result = (std.cg*)(*(long*)self);
		return result;
	}

	internal unsafe static void dcg(std.fu* self)
	{
		// Forwards self to def.
		Module1.def(self);
	}

	internal unsafe static void dci(std.fo* self, ProgInfo.ValidProductAndLevel* _Val)
	{
		// Passes the element pointer through to dcj unchanged.
		Module1.dcj(self, _Val);
	}

	internal unsafe static void dcl(std.fo* self)
	{
		// Forwards self to del.
		Module1.del(self);
	}

	internal unsafe static sbyte* StringIteratorUnwrapped(std.gf* self)
	{
		// The iterator holds its raw character address in its first eight bytes, and that address
		// is returned directly.
		sbyte* result = (sbyte*)(*(long*)self);
		return result;
	}

	internal unsafe static sbyte* StringConstIteratorUnwrapped(std.gg* self)
	{
		sbyte* result = (sbyte*)(*(long*)self);
		return result;
	}

	internal unsafe static std.fr* dcr(std.fr* self, [MarshalAs(UnmanagedType.U2)] char _Ch)
	{
		// Calls dfk with the character, then returns self so calls can be chained.
		Module1.dfk(self, _Ch);
		std.fr* result = self;
		return result;
	}

	internal unsafe static std.cg* ddc(std.cg* self, sbyte* _Ptr)
	{
		// strlen measures _Ptr without its terminator, and that length goes to the three-argument
		// ddc; _Ptr must therefore be zero-terminated.
		ulong num = Module1.strlen(_Ptr);
		return Module1.ddc(self, _Ptr, num);
	}

	internal unsafe static std.cg* ddd(std.cg* self, sbyte* _Ptr)
	{
		// Same steps as the pointer form of ddc, ending in the same three-argument call.
		ulong num = Module1.strlen(_Ptr);
		return Module1.ddc(self, _Ptr, num);
	}

	internal unsafe static std.cg* ddd(std.cg* self, std.cg* _Right)
	{
		// Forwards both string objects to the ddc overload that takes two strings.
		return Module1.ddc(self, _Right);
	}

	internal unsafe static std.cg* dde(std.cg* self, sbyte* _Ptr)
	{
		ulong num = Module1.strlen(_Ptr);
		// Measures _Ptr with strlen and hands pointer and length to the three-argument dfv.
		return Module1.dfv(self, _Ptr, num);
	}

	/// <summary>
	/// Has no body; nothing is released.
	/// </summary>
	internal unsafe static void WStringAllocatorBaseDestroy(std.gy* self)
	{
	}

	internal unsafe static void StringAllocatorBaseDestroy(std.gz* self)
	{
	}

	internal unsafe static void WStringValPairDestroy(std.hd* self)
	{
	}

	internal unsafe static void StringValPairDestroy(std.he* self)
	{
	}

	internal unsafe static void WStringValDestroy(std.hi* self)
	{
	}

	internal unsafe static void StringValDestroy(std.hj* self)
	{
	}

	internal unsafe static sbyte* NarrowCharAddressOf(sbyte* _Val)
	{
		sbyte* result = _Val;
		return result;
	}

	/// <summary>
	/// The first member lies at offset zero, so the pair pointer is reinterpreted directly instead
	/// of being offset.
	/// </summary>
	internal unsafe static std.cg** EntryPairFirstGet(std.hl* self)
	{
		std.cg** ptr = (std.cg**)self;
		return ptr;
	}

	internal unsafe static std.cg** EntryPairFirstRef(std.hl* self)
	{
		std.cg** ptr = (std.cg**)self;
		return ptr;
	}

	internal unsafe static FNELicense** FNELicensePairFirstGet(std.hm* self)
	{
		FNELicense** ptr = (FNELicense**)self;
		return ptr;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel** ProductPairFirstGet(std.hn* self)
	{
		ProgInfo.ValidProductAndLevel** ptr = (ProgInfo.ValidProductAndLevel**)self;
		return ptr;
	}

	/// <summary>
	/// Returns the same address as ProductPairFirstGet, since both cast self with no offset.
	/// </summary>
	internal unsafe static std.ho* ProductPairAllocatorGet(std.hn* self)
	{
		std.ho* ptr = (std.ho*)self;
		return ptr;
	}

	/// <summary>
	/// Has no body, so nothing in the range is touched.
	/// </summary>
	internal unsafe static void ProductVectorOrphanRange(std.fo* self, ProgInfo.ValidProductAndLevel* _First, ProgInfo.ValidProductAndLevel* _Last)
	{
	}

	internal unsafe static void WStringBufferDestroy(std.hi._Bxty* self)
	{
	}

	internal unsafe static std.hi* WStringAllocatorBaseValGet(std.gy* self)
	{
		// Both this accessor and WStringAllocatorBaseAllocatorGet return self cast with no offset.
		std.hi* ptr = (std.hi*)self;
		return ptr;
	}

	internal unsafe static std.hp* WStringAllocatorBaseAllocatorGet(std.gy* self)
	{
		std.hp* ptr = (std.hp*)self;
		return ptr;
	}

	/// <summary>
	/// Subtracts _Off from the stored address; on a byte pointer _Off counts bytes, so an address
	/// of 1000 with _Off 3 becomes 997. The arithmetic is unchecked and wraps on overflow.
	/// </summary>
	internal unsafe static std.gf* StringIteratorSubtract(std.gf* self, long _Off)
	{
		*(long*)self = unchecked(*(long*)self + -_Off);
		return self;
	}

	/// <summary>
	/// Only _Parg is stored; _Pstring is ignored.
	/// </summary>
	internal unsafe static std.gf* StringIteratorConstruct(std.gf* self, sbyte* _Parg, std._Container_base0* _Pstring)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	/// <summary>
	/// Same backward step as StringIteratorSubtract, for the gg pointer.
	/// </summary>
	internal unsafe static std.gg* StringConstIteratorSubtract(std.gg* self, long _Off)
	{
		*(long*)self = unchecked(*(long*)self + -_Off);
		return self;
	}

	/// <summary>
	/// Stores _Parg in the first eight bytes exactly as StringIteratorConstruct does; _Pstring is
	/// ignored.
	/// </summary>
	internal unsafe static std.gg* StringConstIteratorConstruct(std.gg* self, sbyte* _Parg, std._Container_base0* _Pstring)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	internal unsafe static void StringBufferDestroy(std.hj._Bxty* self)
	{
	}

	internal unsafe static std.ht* NarrowCharAllocatorCopy(std.ht* self, std.ht* _Al)
	{
		// Returns self without reading _Al, so no state is copied.
		std.ht* ptr = self;
		return ptr;
	}

	internal unsafe static std.hj* StringAllocatorBaseValGet(std.gz* self)
	{
		std.hj* ptr = (std.hj*)self;
		return ptr;
	}

	/// <summary>
	/// Same address as StringAllocatorBaseValGet; the two differ only in name.
	/// </summary>
	internal unsafe static std.hj* StringAllocatorBaseValRef(std.gz* self)
	{
		std.hj* ptr = (std.hj*)self;
		return ptr;
	}

	internal unsafe static std.ht* StringAllocatorBaseAllocatorGet(std.gz* self)
	{
		std.ht* ptr = (std.ht*)self;
		return ptr;
	}

	internal unsafe static std.ht* StringAllocatorBaseAllocatorRef(std.gz* self)
	{
		std.ht* ptr = (std.ht*)self;
		return ptr;
	}

	/// <summary>
	/// Has no body, so calling it changes nothing.
	/// </summary>
	internal unsafe static void StringAllocatorBaseOrphanAll(std.gz* self)
	{
	}

	internal unsafe static void StringAllocatorBaseConstruct(std.gz* self, std.ht* _Al)
	{
	}

	internal unsafe static void StringAllocatorBaseAllocateProxy(std.gz* self, std.ht* _Al)
	{
	}

	internal unsafe static std.fr* dfm(std.fr* self, char* _Ptr)
	{
		// wcslen counts two-byte characters, not bytes, up to the terminator, and that count goes
		// to the three-argument dfm.
		ulong num = Module1.wcslen(_Ptr);
		return Module1.dfm(self, _Ptr, num);
	}

	internal unsafe static std.ht* StringGetAllocator(std.cg* self, std.ht* _Plist)
	{
		// Returns _Plist itself; self is never read.
		std.ht* ptr = _Plist;
		return ptr;
	}

	/// <summary>
	/// Returns a pointer to the larger value, and _Left on a tie: 5 and 5 gives _Left, 3 and 7
	/// gives _Right.
	/// </summary>
	internal unsafe static ulong* LargerSize(ulong* _Left, ulong* _Right)
	{
		ulong* result;
		if (*_Left < *_Right)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	internal unsafe static std.cg* dfv(std.cg* self, sbyte* _Ptr)
	{
		// Same steps as dde: strlen length, then the three-argument dfv.
		ulong num = Module1.strlen(_Ptr);
		return Module1.dfv(self, _Ptr, num);
	}

	internal unsafe static sbyte* dge(std.ht* self, ulong _Count)
	{
		void* ptr;
		if (_Count >= 4096UL)
		{
			ptr = Module1.dls(_Count);
		}
		else if (_Count != 0UL)
		{
			ptr = Module1.@new(_Count);
		}
		else
		{
			ptr = null;
		}
		sbyte* result = (sbyte*)ptr;
		return result;
	}

	internal unsafe static char* dgg(char* _First1, char* _First2, ulong _Count)
	{
		// _Count counts two-byte characters and is doubled to bytes before memcpy, as in wmemcpy.
		char* result = (char*)Module1.memcpy(_First1, _First2, unchecked(_Count * 2UL));
		return result;
	}

	internal unsafe static std.hv* EntryPairValueGet(std.hl* self)
	{
		std.hv* ptr = (std.hv*)self;
		return ptr;
	}

	internal unsafe static std.hv* EntryPairValueRef(std.hl* self)
	{
		std.hv* ptr = (std.hv*)self;
		return ptr;
	}

	internal unsafe static std.hw* EntryPairAllocatorRef(std.hl* self)
	{
		std.hw* ptr = (std.hw*)self;
		return ptr;
	}

	/// <summary>
	/// Has no body, so nothing is destroyed.
	/// </summary>
	internal unsafe static void EntryPairDestroy(std.hl* self)
	{
	}

	internal unsafe static FNELicense** FNELicensePairFirstRef(std.hm* self)
	{
		FNELicense** ptr = (FNELicense**)self;
		return ptr;
	}

	internal unsafe static std.hy* FNELicensePairValueGet(std.hm* self)
	{
		std.hy* ptr = (std.hy*)self;
		return ptr;
	}

	internal unsafe static std.hz* FNELicensePairAllocatorGet(std.hm* self)
	{
		std.hz* ptr = (std.hz*)self;
		return ptr;
	}

	internal unsafe static void FNELicensePairDestroy(std.hm* self)
	{
	}

	internal unsafe static void FNELicenseVectorDestroyRange(std.ft* self, FNELicense* _First, FNELicense* _Last)
	{
		// Passes the range and self, reinterpreted as the allocator type, to djy.
		Module1.djy(_First, _Last, (std.hz*)self);
	}

	internal unsafe static void dgu(std.fu* self, std.cg* _First, std.cg* _Last)
	{
		// Passes the range and self, reinterpreted, to djz.
		Module1.djz(_First, _Last, (std.hw*)self);
	}

	internal unsafe static std.ho* ProductConstPairAllocatorGet(std.ia* self)
	{
		std.ho* ptr = (std.ho*)self;
		return ptr;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel** ProductPairFirstRef(std.hn* self)
	{
		ProgInfo.ValidProductAndLevel** ptr = (ProgInfo.ValidProductAndLevel**)self;
		return ptr;
	}

	internal unsafe static std.ib* ProductPairValueGet(std.hn* self)
	{
		std.ib* ptr = (std.ib*)self;
		return ptr;
	}

	internal unsafe static std.ib* ProductPairValueRef(std.hn* self)
	{
		std.ib* ptr = (std.ib*)self;
		return ptr;
	}

	internal unsafe static void ProductPairDestroy(std.hn* self)
	{
	}

	internal unsafe static std.hi* WStringValPairValGet(std.hd* self)
	{
		std.hi* ptr = (std.hi*)self;
		return ptr;
	}

	internal unsafe static std.hp* WStringValPairAllocatorGet(std.hd* self)
	{
		std.hp* ptr = (std.hp*)self;
		return ptr;
	}

	internal unsafe static std.hi* WStringAllocatorBaseValRef(std.gy* self)
	{
		std.hi* ptr = (std.hi*)self;
		return ptr;
	}

	internal unsafe static void WStringAllocatorBaseOrphanAll(std.gy* self)
	{
	}

	internal unsafe static std.hj* StringValPairValGet(std.he* self)
	{
		std.hj* ptr = (std.hj*)self;
		return ptr;
	}

	internal unsafe static std.hj* StringValPairValRef(std.he* self)
	{
		std.hj* ptr = (std.hj*)self;
		return ptr;
	}

	internal unsafe static std.ht* StringValPairAllocatorGet(std.he* self)
	{
		std.ht* ptr = (std.ht*)self;
		return ptr;
	}

	internal unsafe static std.ht* StringValPairAllocatorRef(std.he* self)
	{
		std.ht* ptr = (std.ht*)self;
		return ptr;
	}

	/// <summary>
	/// Adds _Off bytes to the stored address; unchecked, so it wraps on overflow.
	/// </summary>
	internal unsafe static std.gf* StringIteratorAdd(std.gf* self, long _Off)
	{
		*(long*)self = (*(long*)self) + _Off;
		return self;
	}

	internal unsafe static std.gg* StringConstIteratorAdd(std.gg* self, long _Off)
	{
		*(long*)self = (*(long*)self) + _Off;
		return self;
	}

	internal unsafe static ulong NarrowCharAllocatorMaxSize(std.ht* self)
	{
		// For one-byte characters the byte size equals the count, so no tighter limit than
		// ulong.MaxValue applies.
		ulong result = ulong.MaxValue;
		return result;
	}

	/// <summary>
	/// Builds a new bit set from four input bits and ignores every other bit. _Mode 0 gives 6,
	/// _Mode 3 gives 0, _Mode 1 gives 2, and _Mode 12 gives 30.
	/// </summary>
	internal static int TranslateModeFlags(int _Mode)
	{
		int num = 0;
		// The sense is inverted for the two low bits: bit 1 clear sets 4, and bit 2 clear sets 2.
		if ((_Mode & 1) == 0)
		{
			num |= 4;
		}
		if ((_Mode & 2) == 0)
		{
			num |= 2;
		}
		// Bit 8 keeps its position, while bit 4 moves to 16.
		if ((_Mode & 8) != 0)
		{
			num |= 8;
		}
		if ((_Mode & 4) != 0)
		{
			num |= 16;
		}
		int result = num;
		return result;
	}

	internal unsafe static std.ht* NarrowCharAllocatorSelect(std.ht* self)
	{
		return self;
	}

	internal unsafe static void WCharTraitsAssign(char* _Left, char* _Right)
	{
		*_Left = *_Right;
	}

	internal unsafe static char* dhu(char* _First1, char* _First2, ulong _Count)
	{
		// Doubles the two-byte character count to bytes and uses memmove, so overlap is allowed.
		char* result = (char*)Module1.memmove(_First1, _First2, unchecked(_Count * 2UL));
		return result;
	}

	internal unsafe static ulong dhv(char* _First)
	{
		// Returns the count of two-byte characters before the terminator, not the byte size.
		ulong result = Module1.wcslen(_First);
		return result;
	}

	internal unsafe static std.hv* EntryConstPairValueGet(std.ij* self)
	{
		std.hv* ptr = (std.hv*)self;
		return ptr;
	}

	internal unsafe static std.hv* EntryConstPairValueRef(std.ij* self)
	{
		std.hv* ptr = (std.hv*)self;
		return ptr;
	}

	internal unsafe static std.hw* EntryConstPairAllocatorRef(std.ij* self)
	{
		std.hw* ptr = (std.hw*)self;
		return ptr;
	}

	internal unsafe static std.hy* FNELicenseConstPairValueGet(std.ik* self)
	{
		std.hy* ptr = (std.hy*)self;
		return ptr;
	}

	internal unsafe static std.hz* FNELicenseConstPairAllocatorGet(std.ik* self)
	{
		std.hz* ptr = (std.hz*)self;
		return ptr;
	}

	internal unsafe static std.hy* FNELicensePairValueRef(std.hm* self)
	{
		std.hy* ptr = (std.hy*)self;
		return ptr;
	}

	internal unsafe static std.ib* ProductConstPairValueGet(std.ia* self)
	{
		std.ib* ptr = (std.ib*)self;
		return ptr;
	}

	internal unsafe static std.ib* ProductConstPairValueRef(std.ia* self)
	{
		std.ib* ptr = (std.ib*)self;
		return ptr;
	}

	internal unsafe static std.hi* WStringValPairValRef(std.hd* self)
	{
		std.hi* ptr = (std.hi*)self;
		return ptr;
	}

	internal unsafe static std.hy* FNELicenseConstPairValueRef(std.ik* self)
	{
		std.hy* ptr = (std.hy*)self;
		return ptr;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dif(std.cg* _Left, std.cg* _Right)
	{
		// Always the opposite of dig for the same two strings, since both come from dkv.
		return !Module1.dkv(_Left, _Right);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dig(std.cg* _Left, std.cg* _Right)
	{
		bool result = Module1.dkv(_Left, _Right);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dig(std.cg* _Left, sbyte* _Right)
	{
		// Same test as the two-string dig, using the dkv overload that takes a zero-terminated
		// narrow string.
		bool result = Module1.dkv(_Left, _Right);
		return result;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* ProductForward(ProgInfo.ValidProductAndLevel* _Arg)
	{
		return _Arg;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* ProductUnfancy(ProgInfo.ValidProductAndLevel* _Ptr)
	{
		ProgInfo.ValidProductAndLevel* result = _Ptr;
		return result;
	}

	internal unsafe static std.hp* CharAllocatorMove(std.hp* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.fr* WStringMove(std.fr* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Picks _Right only when it is strictly smaller, so ties return _Left: 4 and 4 gives _Left, 7
	/// and 2 gives _Right.
	/// </summary>
	internal unsafe static ulong* SmallerSize(ulong* _Left, ulong* _Right)
	{
		ulong* result;
		if (*_Right < *_Left)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	internal unsafe static sbyte* NarrowCharUnfancy(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static std.hj* StringValAddressOf(std.hj* _Val)
	{
		return _Val;
	}

	internal unsafe static sbyte* NarrowCharToAddress(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static std.hj* div(std.hj* _Val)
	{
		return _Val;
	}

	internal unsafe static sbyte* diw(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static std.cg* EntryValueAddressOf(std.cg* _Val)
	{
		return _Val;
	}

	internal unsafe static std.cg* diy(std.cg* _Val)
	{
		return _Val;
	}

	internal unsafe static std.cg* EntryAddressOf(std.cg* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ht* NarrowCharAllocatorForward(std.ht* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Compares the stored addresses, not the characters they point to, and returns _Left on a tie.
	/// </summary>
	internal unsafe static sbyte** HigherCharPointer(sbyte** _Left, sbyte** _Right)
	{
		sbyte** result;
		if (*_Left < *_Right)
		{
			result = _Right;
		}
		else
		{
			result = _Left;
		}
		return result;
	}

	internal unsafe static sbyte* djd(sbyte* _Val)
	{
		return _Val;
	}

	internal unsafe static char* CharToAddress(char* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Has no body; nothing passes from _Right to _Left.
	/// </summary>
	internal unsafe static void NarrowCharAllocatorPropagate(std.ht* _Left, std.ht* _Right)
	{
	}

	internal unsafe static void djj(std.ht* _Left, std.ht* _Right)
	{
	}

	internal unsafe static char** CharPointerAddressOf(char** _Val)
	{
		return _Val;
	}

	internal unsafe static void CharPointerDestroy(std.hp* _Al, char** _Ptr)
	{
	}

	internal unsafe static std.hi* WStringValAddressOf(std.hi* _Val)
	{
		return _Val;
	}

	internal unsafe static sbyte** NarrowCharPointerAddressOf(sbyte** _Val)
	{
		return _Val;
	}

	internal unsafe static void NarrowCharPointerDestroy(std.ht* _Al, sbyte** _Ptr)
	{
	}

	/// <summary>
	/// Copies the eight-byte address held in _Val into the slot at _Ptr; _Al is never read.
	/// </summary>
	internal unsafe static void NarrowCharPointerConstruct(std.ht* _Al, sbyte** _Ptr, sbyte** _Val)
	{
		*(long*)_Ptr = (*(long*)_Val);
	}

	internal unsafe static void* djw(ulong _Bytes)
	{
		void* result;
		if (_Bytes >= 4096UL)
		{
			result = Module1.dls(_Bytes);
		}
		else if (_Bytes != 0UL)
		{
			result = Module1.@new(_Bytes);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal unsafe static std.hz* FNELicenseAllocatorSelect(std.hz* self)
	{
		return self;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* dkj(std.fo* self, ProgInfo.ValidProductAndLevel* _First, ProgInfo.ValidProductAndLevel* _Last, ProgInfo.ValidProductAndLevel* _Dest)
	{
		// Passes the range and destination to dlw with self reinterpreted as the allocator, and
		// returns dlw's result.
		ProgInfo.ValidProductAndLevel* result = Module1.dlw(_First, _Last, _Dest, (std.ho*)self);
		return result;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* dkm(std.ho* self, ulong _Count)
	{
		ulong num;
		if (2305843009213693951UL < _Count)
		{
			num = ulong.MaxValue;
		}
		else
		{
			num = unchecked(_Count * 8UL);
		}
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = Module1.dls(num);
		}
		else if (num != 0UL)
		{
			ptr = Module1.@new(num);
		}
		else
		{
			ptr = null;
		}
		ProgInfo.ValidProductAndLevel* result = (ProgInfo.ValidProductAndLevel*)ptr;
		return result;
	}

	internal unsafe static std.ho* ProductAllocatorSelect(std.ho* self)
	{
		return self;
	}

	internal unsafe static void dkx(std.ag.__l11.ej* self, sbyte* _New_ptr, sbyte* _Old_ptr, ulong _Old_size)
	{
		// Copies _Old_size + 1 bytes so the terminating zero after the old contents moves too: a
		// size of 5 copies 6 bytes. self is never read.
		Module1.memcpy(_New_ptr, _Old_ptr, _Old_size + 1UL);
	}

	internal unsafe static std.cg* dla(std.cg* self, ulong _Off, sbyte* _Ptr)
	{
		// Measures _Ptr with strlen and forwards it, with _Off, to the four-argument dla.
		ulong num = Module1.strlen(_Ptr);
		return Module1.dla(self, _Off, _Ptr, num);
	}

	internal unsafe static char* dlb(std.hp* self, ulong _Count)
	{
		ulong num;
		if (9223372036854775807UL < _Count)
		{
			num = ulong.MaxValue;
		}
		else
		{
			num = unchecked(_Count * 2UL);
		}
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = Module1.dls(num);
		}
		else if (num != 0UL)
		{
			ptr = Module1.@new(num);
		}
		else
		{
			ptr = null;
		}
		char* result = (char*)ptr;
		return result;
	}

	internal unsafe static std.hp* CharAllocatorSelect(std.hp* self)
	{
		return self;
	}

	/// <summary>
	/// Largest element count whose size in eight-byte elements still fits in ulong; it matches the
	/// limit tested in dkm and ProductByteCount.
	/// </summary>
	internal unsafe static ulong ProductAllocatorMaxSize(std.ho* self)
	{
		ulong result = 2305843009213693951UL;
		return result;
	}

	internal unsafe static std.ho* ProductPairAllocatorRef(std.hn* self)
	{
		std.ho* ptr = (std.ho*)self;
		return ptr;
	}

	internal unsafe static void dle(std.fo* self, ProgInfo.ValidProductAndLevel* _First, ProgInfo.ValidProductAndLevel* _Last, ProgInfo.ValidProductAndLevel* _Dest, std.dt _Tag)
	{
		// Performs the same dlw call as dkj but discards the returned pointer; _Tag only selects
		// this overload.
		Module1.dlw(_First, _Last, _Dest, (std.ho*)self);
	}

	internal unsafe static std.hi._Bxty* WStringBufferConstruct(std.hi._Bxty* self)
	{
		return self;
	}

	/// <summary>
	/// Largest two-byte-character count whose byte size still fits in ulong; it matches the limit
	/// in dlb and CharByteCount.
	/// </summary>
	internal unsafe static ulong CharAllocatorMaxSize(std.hp* self)
	{
		ulong result = 9223372036854775807UL;
		return result;
	}

	internal unsafe static std.hp* WStringAllocatorBaseAllocatorRef(std.gy* self)
	{
		std.hp* ptr = (std.hp*)self;
		return ptr;
	}

	internal unsafe static std.hj._Bxty* StringBufferConstruct(std.hj._Bxty* self)
	{
		return self;
	}

	internal unsafe static std.ho* ProductConstPairAllocatorRef(std.ia* self)
	{
		std.ho* ptr = (std.ho*)self;
		return ptr;
	}

	internal unsafe static std.hp* WStringValPairAllocatorRef(std.hd* self)
	{
		std.hp* ptr = (std.hp*)self;
		return ptr;
	}

	internal unsafe static std.hp* dlk(std.hp* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ht* NarrowCharAllocatorMove(std.ht* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void NarrowCharAllocatorPropagate(std.ht* _Left, std.ht* _Right, std.dt _Tag)
	{
	}

	internal unsafe static void djj(std.ht* _Left, std.ht* _Right, std.eh _Tag)
	{
	}

	/// <summary>
	/// Copies the eight-byte address held in _Val into the slot at _Ptr; _Al is never read.
	/// </summary>
	internal unsafe static void CharPointerConstruct(std.hp* _Al, char** _Ptr, char** _Val)
	{
		*(long*)_Ptr = (*(long*)_Val);
	}

	internal unsafe static sbyte** NarrowCharPointerForward(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.ht* dlq(std.ht* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Has no body, so nothing is constructed at _Ptr.
	/// </summary>
	internal unsafe static void dlv(ProgInfo.ValidProductAndLevel* _Ptr, ProgInfo.ValidProductAndLevel* _Val, std.ho* _Al, std.dt _Tag)
	{
	}

	internal unsafe static long ProductDistance(ProgInfo.ValidProductAndLevel** _First, ProgInfo.ValidProductAndLevel** _Last)
	{
		// Subtraction binds before the shift, so the byte difference of the two stored addresses
		// is divided by the eight-byte element size: 1000 and 1040 give 5. The shift is
		// arithmetic, so a reversed pair gives -5.
		long result = *(long*)_Last - *(long*)_First >> 3;
		return result;
	}

	/// <summary>
	/// Applies the same saturating eight-byte size rule as dkm, without allocating.
	/// </summary>
	internal static ulong ProductByteCount(ulong _Count)
	{
		ulong result;
		if (2305843009213693951UL < _Count)
		{
			result = ulong.MaxValue;
		}
		else
		{
			result = unchecked(_Count * 8UL);
		}
		return result;
	}

	/// <summary>
	/// Applies the same saturating two-byte size rule as dlb, without allocating.
	/// </summary>
	internal static ulong CharByteCount(ulong _Count)
	{
		ulong result;
		if (9223372036854775807UL < _Count)
		{
			result = ulong.MaxValue;
		}
		else
		{
			result = unchecked(_Count * 2UL);
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool dma(sbyte* _Left, ulong _Left_size, sbyte* _Right, ulong _Right_size)
	{
		// memcmp runs only when the sizes match. Two empty ranges compare equal, while "abc" and
		// "abd" of size 3 differ at the last byte.
		return _Left_size == _Right_size && Module1.memcmp(_Left, _Right, _Left_size) == 0;
	}

	internal unsafe static char** CharPointerForward(char** _Arg)
	{
		char** ptr = _Arg;
		return ptr;
	}

	internal unsafe static FNELicense* FNELicenseUnfancy(FNELicense* _Ptr)
	{
		FNELicense* ptr = _Ptr;
		return ptr;
	}

	internal unsafe static std.cg* EntryToAddress(std.cg* _Ptr)
	{
		std.cg* ptr = _Ptr;
		return ptr;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* ProductToAddress(ProgInfo.ValidProductAndLevel* _Ptr)
	{
		ProgInfo.ValidProductAndLevel* ptr = _Ptr;
		return ptr;
	}

	/// <summary>
	/// Same distance as the overload without a tag; the tag only picks this overload.
	/// </summary>
	internal unsafe static long ProductDistance(ProgInfo.ValidProductAndLevel** _First, ProgInfo.ValidProductAndLevel** _Last, std.random_access_iterator_tag _Tag)
	{
		long result = *(long*)_Last - *(long*)_First >> 3;
		return result;
	}

	/// <summary>
	/// Returns _Src unchanged; _Count is ignored.
	/// </summary>
	internal unsafe static ProgInfo.ValidProductAndLevel* ProductGetUnwrappedN(ProgInfo.ValidProductAndLevel* _Src, long _Count)
	{
		return _Src;
	}

	/// <summary>
	/// Returns _Result unchanged without reading either iterator.
	/// </summary>
	internal unsafe static std._Trivially_copyable_ptr_iterator_tag* dml(std._Trivially_copyable_ptr_iterator_tag* _Result, ProgInfo.ValidProductAndLevel** _First1, ProgInfo.ValidProductAndLevel** _First2)
	{
		std._Trivially_copyable_ptr_iterator_tag* result = _Result;
		return result;
	}

	internal unsafe static std._Unused_parameter* dmn(std._Unused_parameter* _Result, std.dt* _Tag)
	{
		return _Result;
	}

	/// <summary>
	/// Writes the raw pointer back into the first eight bytes of the iterator.
	/// </summary>
	internal unsafe static void ProductSeekWrapped(ProgInfo.ValidProductAndLevel** _It, ProgInfo.ValidProductAndLevel* _UIt)
	{
		*(long*)_It = (long)_UIt;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* ProductAddressOf(ProgInfo.ValidProductAndLevel* _Arg)
	{
		return _Arg;
	}

	internal unsafe static ProgInfo.ValidProductAndLevel* dmx(ProgInfo.ValidProductAndLevel* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Builds the fax page, then the email page, then the main page from filename. The main page
	/// receives only the file names of the first two, with directories stripped, while those two
	/// get empty strings in the same positions. The first null or empty result stops the method
	/// silently, so the page is shown only after all three succeed.
	/// </summary>
	internal static void CreateAndShowActivationHTMLPage(string filename, string name, string version, string serial, string company, string email, string actcode)
	{
		string faxPage = Module1.CreateModifiedActivationHTMLPage("registerproductfax.html", name, version, serial, company, email, "", "", actcode);
		if (string.IsNullOrEmpty(faxPage))
		{
			return;
		}
		string emailPage = Module1.CreateModifiedActivationHTMLPage("registerproductemail.html", name, version, serial, company, email, "", "", actcode);
		if (string.IsNullOrEmpty(emailPage))
		{
			return;
		}
		string mainPage = Module1.CreateModifiedActivationHTMLPage(filename, name, version, serial, company, email, Path.GetFileName(faxPage), Path.GetFileName(emailPage), actcode);
		if (string.IsNullOrEmpty(mainPage))
		{
			return;
		}
		// The main page is shown with false as the second argument to ShowWebPage.
		Module1.ShowWebPage(mainPage, false);
	}
}
