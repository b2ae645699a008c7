/*
 * Support routines for native-style containers and module startup, working directly on raw memory.
 * Vectors of 120-byte license records, 32-byte entries and 32-byte wide strings, plus a byte
 * deque, are handled by reinterpreting pointers: the first eight bytes of a container or iterator
 * hold an element address, and increments and distances use the fixed element size. Every
 * allocator here follows one pattern: a count too large to fit in bytes saturates to
 * ulong.MaxValue, requests of 4096 bytes or more go to dls, smaller ones to @new, and zero bytes
 * give null. Further helpers copy wide strings, free BSTRs, copy VARIANTs and report negative
 * HRESULTs. A reference-counted monitor object guards the exit-list setup, which calls
 * InitializeLock before allocating its lists.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using std;

internal partial class Module1
{
    /// <summary>
    /// Reads the vector's first pointer field, which is its first element, into the caller's
    /// iterator storage and returns that same storage, so no new iterator is allocated.
    /// </summary>
    internal unsafe static ox* LicenseVectorBegin(ow* self, ox* iterator)
    {
        ox* result = default(ox*);
        SKU_FNELicense* first;
        // The vector's first eight bytes are its begin pointer; the iterator keeps its element
        // pointer in its own first eight bytes.
        first = *(SKU_FNELicense**)self;
        *(SKU_FNELicense**)iterator = first;
        result = iterator;
        return result;
    }

    /// <summary>
    /// Appending is handed to eah with the vector and the value pointer.
    /// </summary>
    internal unsafe static void LicenseVectorPushBack(ow* self, SKU_FNELicense* _Val)
    {
        eah(self, _Val);
    }

    internal unsafe static void LicenseVectorDestroy(ow* self)
    {
        eat(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool LicenseIteratorEquals(ov* self, ov* _Right)
    {
        bool result = default(bool);
        int equal;
        if (*(SKU_FNELicense**)self == *(SKU_FNELicense**)_Right)
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        result = (byte)equal != 0;
        return result;
    }

    /// <summary>
    /// Advances the iterator in place by one 120-byte license record and returns it so calls can be
    /// chained.
    /// </summary>
    internal unsafe static ov* LicenseIteratorIncrement(ov* self)
    {
        ov* result = default(ov*);
        *(long*)self += 120;
        result = self;
        return result;
    }

    /// <summary>
    /// Stores the element pointer in the iterator; _Pvector is accepted but not recorded, so the
    /// iterator carries no link back to its vector.
    /// </summary>
    internal unsafe static ox* LicenseIteratorConstruct(ox* self, SKU_FNELicense* _Parg, _Container_base0* _Pvector)
    {
        *(SKU_FNELicense**)self = _Parg;
        return self;
    }

    /// <summary>
    /// The pair keeps its element pointer at offset zero, so reading the pointer is just a
    /// reinterpretation of self.
    /// </summary>
    internal unsafe static SKU_FNELicense** LicensePairFirstGet(oy* self)
    {
        SKU_FNELicense** result = default(SKU_FNELicense**);
        result = (SKU_FNELicense**)self;
        return result;
    }

    /// <summary>
    /// The stored value starts at the pair's own address, so the same pointer is returned under
    /// another type.
    /// </summary>
    internal unsafe static oz* LicensePairValueGet(oy* self)
    {
        oz* result = default(oz*);
        result = (oz*)self;
        return result;
    }

    /// <summary>
    /// The allocator takes no storage of its own and shares the pair's address, which is why it is
    /// obtained by casting self.
    /// </summary>
    internal unsafe static pa* LicensePairAllocatorGet(oy* self)
    {
        pa* result = default(pa*);
        result = (pa*)self;
        return result;
    }

    internal unsafe static void LicenseVectorOrphanRange(ow* self, SKU_FNELicense* first, SKU_FNELicense* last)
    {

    }

    /// <summary>
    /// Assigning one allocator to another changes nothing, because it carries no state; self is
    /// returned for chaining.
    /// </summary>
    internal unsafe static ho* ProductAllocatorCopy(ho* self, ho* _Al)
    {
        ho* result = default(ho*);
        result = self;
        return result;
    }

    internal unsafe static oz* LicenseConstPairValueGet(pb* self)
    {
        oz* result = default(oz*);
        result = (oz*)self;
        return result;
    }

    internal unsafe static pa* LicenseConstPairAllocatorGet(pb* self)
    {
        pa* result = default(pa*);
        result = (pa*)self;
        return result;
    }

    internal unsafe static void LicenseIteratorCompat(ov* self, ov* _Right)
    {

    }

    /// <summary>
    /// Same layout as the mutable iterator: only the element address is stored, and the vector
    /// pointer is not used.
    /// </summary>
    internal unsafe static ov* LicenseConstIteratorConstruct(ov* self, SKU_FNELicense* _Parg, _Container_base0* _Pvector)
    {
        *(SKU_FNELicense**)self = _Parg;
        return self;
    }

    internal unsafe static void LicensePairDestroy(oy* self)
    {

    }

    internal unsafe static SKU_FNELicense** LicensePairFirstRef(oy* self)
    {
        SKU_FNELicense** result = default(SKU_FNELicense**);
        result = (SKU_FNELicense**)self;
        return result;
    }

    internal unsafe static oz* LicensePairValueRef(oy* self)
    {
        oz* result = default(oz*);
        result = (oz*)self;
        return result;
    }

    internal unsafe static oz* LicenseConstPairValueRef(pb* self)
    {
        oz* result = default(oz*);
        result = (oz*)self;
        return result;
    }

    internal unsafe static oz* LicenseValueAddressOf(oz* _Val)
    {
        oz* result = _Val;
        return result;
    }

    /// <summary>
    /// Returns the pointer it is given; no copy or conversion takes place, and the related Move,
    /// AddressOf and ToAddress helpers behave the same way.
    /// </summary>
    internal unsafe static SKU_FNELicense* LicenseForward(SKU_FNELicense* _Arg)
    {
        SKU_FNELicense* result = _Arg;
        return result;
    }

    internal unsafe static SKU_FNELicense* LicenseToAddress(SKU_FNELicense* _Ptr)
    {
        SKU_FNELicense* result = _Ptr;
        return result;
    }

    /// <summary>
    /// Moves a range of product entries into uninitialised space at _Dest through ecd, reusing self
    /// as the allocator because the allocator sits at the start of the container; returns what ecd
    /// returns.
    /// </summary>
    internal unsafe static ProgInfo.ValidProductAndLevel* ProductVectorUmove(fo* self, ProgInfo.ValidProductAndLevel* _First, ProgInfo.ValidProductAndLevel* _Last, ProgInfo.ValidProductAndLevel* _Dest)
    {
        ProgInfo.ValidProductAndLevel* result = default(ProgInfo.ValidProductAndLevel*);
        result = ecd(_First, _Last, _Dest, (ho*)self);
        return result;
    }

    /// <summary>
    /// Same as the product version but for license records, handing the range to ecf.
    /// </summary>
    internal unsafe static SKU_FNELicense* LicenseVectorUmove(ow* self, SKU_FNELicense* _First, SKU_FNELicense* _Last, SKU_FNELicense* _Dest)
    {
        SKU_FNELicense* result = default(SKU_FNELicense*);
        result = ecf(_First, _Last, _Dest, (pa*)self);
        return result;
    }

    /// <summary>
    /// Returns raw storage for _Count license records of 120 bytes each, or null when _Count is
    /// zero.
    /// </summary>
    internal unsafe static SKU_FNELicense* LicenseAllocate(pa* self, ulong _Count)
    {
        ulong byteCount = default(ulong);
        void* memory = default(void*);
        SKU_FNELicense* result = default(SKU_FNELicense*);
        // This is the largest count whose byte size, at 120 bytes per record, still fits in a
        // ulong.
        ulong maxCount = 153722867280912930ul;
        // The product is computed first and may wrap for huge counts; the next check replaces a
        // wrapped value.
        byteCount = _Count * 120;
        if (maxCount < _Count)
        {
            // Saturating to ulong.MaxValue makes an oversized request fail in the allocator
            // instead of silently getting a small block.
            byteCount = ulong.MaxValue;
        }
        // Example: 40 records give 4800 bytes and go to dls; 10 records give 1200 bytes and go to
        // @new.
        if (byteCount >= 4096)
        {
            memory = dls(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        result = (SKU_FNELicense*)memory;
        return result;
    }

    internal unsafe static pa* LicenseAllocatorSelect(pa* self)
    {
        return self;
    }

    /// <summary>
    /// Reports the same per-120-byte ceiling as LicenseAllocate, so size checks and allocation
    /// agree.
    /// </summary>
    internal unsafe static ulong LicenseAllocatorMaxSize(pa* allocator)
    {
        ulong result = 153722867280912930ul;
        return result;
    }

    internal unsafe static pa* LicensePairAllocatorRef(oy* self)
    {
        pa* result = default(pa*);
        result = (pa*)self;
        return result;
    }

    /// <summary>
    /// The noexcept selection tag is ignored and the move always goes through ecf; the returned end
    /// pointer is dropped.
    /// </summary>
    internal unsafe static void LicenseVectorUmoveIfNoexcept(ow* self, SKU_FNELicense* _First, SKU_FNELicense* _Last, SKU_FNELicense* _Dest, dt tag)
    {
        ecf(_First, _Last, _Dest, (pa*)self);
    }

    internal unsafe static pa* LicenseConstPairAllocatorRef(pb* self)
    {
        pa* result = default(pa*);
        result = (pa*)self;
        return result;
    }

    internal unsafe static ho* ProductAllocatorForward(ho* _Arg)
    {
        ho* result = _Arg;
        return result;
    }

    internal unsafe static long LicenseDistance(SKU_FNELicense** _First, SKU_FNELicense** _Last)
    {
        // Both arguments point at iterators whose first field is an address; the byte gap divided
        // by 120 gives whole records. Example: 0x1000 to 0x10F0 is 240 bytes, giving 2.
        long result = (*(long*)_Last - *(long*)_First) / 120;
        return result;
    }

    /// <summary>
    /// Gives the byte size of _Count license records, saturating to ulong.MaxValue past the same
    /// limit that LicenseAllocate uses.
    /// </summary>
    internal static ulong LicenseByteCount(ulong _Count)
    {
        ulong byteCount = default(ulong);
        ulong result = default(ulong);
        ulong maxCount = 153722867280912930ul;
        byteCount = _Count * 120;
        if (maxCount < _Count)
        {
            byteCount = ulong.MaxValue;
        }
        result = byteCount;
        return result;
    }

    /// <summary>
    /// Returns the tag storage it is given; the range pointers are not inspected.
    /// </summary>
    internal unsafe static _Trivially_copyable_ptr_iterator_tag* ProductIteratorCategory(_Trivially_copyable_ptr_iterator_tag* self, ProgInfo.ValidProductAndLevel** first, ProgInfo.ValidProductAndLevel** last)
    {
        _Trivially_copyable_ptr_iterator_tag* result = default(_Trivially_copyable_ptr_iterator_tag*);
        result = self;
        return result;
    }

    /// <summary>
    /// Destruction of one record is passed to ecr with a zero flag; the allocator argument is not
    /// used.
    /// </summary>
    internal unsafe static void LicenseDestroy(pa* allocator, SKU_FNELicense* _Ptr)
    {
        ecr(_Ptr, 0u);
    }

    internal unsafe static SKU_FNELicense* LicenseUnfancy(SKU_FNELicense* _Ptr)
    {
        SKU_FNELicense* result = _Ptr;
        return result;
    }

    internal unsafe static long LicenseDistance(SKU_FNELicense** _First, SKU_FNELicense** _Last, random_access_iterator_tag tag)
    {
        long result = (*(long*)_Last - *(long*)_First) / 120;
        return result;
    }

    /// <summary>
    /// The count is ignored; for plain pointers the unwrapped iterator is the pointer itself.
    /// </summary>
    internal unsafe static SKU_FNELicense* LicenseGetUnwrappedN(SKU_FNELicense* _Src, long count)
    {
        SKU_FNELicense* result = _Src;
        return result;
    }

    /// <summary>
    /// Writes the unwrapped position back into the wrapped iterator, whose only field is that
    /// pointer.
    /// </summary>
    internal unsafe static void LicenseSeekWrapped(SKU_FNELicense** _It, SKU_FNELicense* _UIt)
    {
        *_It = _UIt;
    }

    internal unsafe static SKU_FNELicense* LicenseMove(SKU_FNELicense* _Arg)
    {
        SKU_FNELicense* result = _Arg;
        return result;
    }

    internal unsafe static ProgInfo.ValidProductAndLevel* ProductMove(ProgInfo.ValidProductAndLevel* _Arg)
    {
        ProgInfo.ValidProductAndLevel* result = _Arg;
        return result;
    }

    internal unsafe static SKU_FNELicense* LicenseAddressOf(SKU_FNELicense* _Arg)
    {
        SKU_FNELicense* result = _Arg;
        return result;
    }

    /// <summary>
    /// Fills _Count bytes with _Ch through memset and returns memset's result, the start of the
    /// buffer.
    /// </summary>
    internal unsafe static sbyte* CharFill(sbyte* _First, ulong _Count, sbyte _Ch)
    {
        sbyte* result = default(sbyte*);
        result = (sbyte*)memset(_First, _Ch, _Count);
        return result;
    }

    /// <summary>
    /// Clears the first eight bytes, the container's proxy pointer, so a new container begins with
    /// no proxy attached.
    /// </summary>
    internal unsafe static _Container_base12* ContainerBaseConstruct(_Container_base12* self)
    {
        _Container_base12* result = default(_Container_base12*);
        result = self;
        *(long*)result = 0;
        return result;
    }

    internal unsafe static void IteratorBaseDestroy(_Iterator_base12* self)
    {
        return;
    }

    internal unsafe static void ContainerBaseOrphanAll(_Container_base12* self)
    {
        return;
    }

    /// <summary>
    /// Keeps only the low 32 bits of the address. Example: 0x1_0000_0010 yields 0x10.
    /// </summary>
    internal unsafe static uint PTR_TO_UINT32(void* x)
    {
        uint value = (uint)(nint)x;
        return value;
    }

    /// <summary>
    /// Pushes the low n bits of bits into the queue, least significant first. Example: bits 0b110
    /// with n 3 pushes 0, then 1, then 1.
    /// </summary>
    internal unsafe static void BitQueuePushBits(BitQueue* queue, byte bits, int n)
    {
        int i = default(int);
        for (i = 0; i < n; i++)
        {
            // Only bit 0 is passed each time; shifting afterwards brings the next bit into place,
            // so n above 8 pushes zeros and n of zero or less pushes nothing.
            edj(queue, (byte)(bits & 1));
            bits >>= 1;
        }
    }

    /// <summary>
    /// A null output is skipped; any other pointer is passed to erp.
    /// </summary>
    internal unsafe static void csBase64FreeOutput(sbyte* output)
    {
        if (output != null)
        {
            erp(output);
        }
    }

    internal unsafe static void EntryVectorPushBack(fu* self, cg* _Val)
    {
        edu(self, _Val);
    }

    internal unsafe static void ByteDequeIteratorDestroy(pp* self)
    {

    }

    internal unsafe static void ByteDequeConstIteratorDestroy(pq* self)
    {

    }

    /// <summary>
    /// Dereferences through the const iterator routine eeu, since both iterator kinds share one
    /// layout.
    /// </summary>
    internal unsafe static byte* ByteDequeIteratorDeref(pp* self)
    {
        byte* result = default(byte*);
        result = eeu((pq*)self);
        return result;
    }

    internal unsafe static pt* ByteDequeAllocatorGet(ps* self)
    {
        pt* result = default(pt*);
        result = (pt*)self;
        return result;
    }

    internal unsafe static void ByteDequeOrphanAll(ps* self)
    {

    }

    internal unsafe static void ByteDequeDestroy(ps* self)
    {
        efa(self);
    }

    /// <summary>
    /// Bytes need no multiplication, so no overflow check is made; the 4096 threshold and the
    /// null-for-zero rule match the other allocators.
    /// </summary>
    internal unsafe static byte* ByteAllocate(pt* self, ulong _Count)
    {
        void* memory = default(void*);
        if (_Count >= 4096)
        {
            memory = dls(_Count);
        }
        else if (_Count != 0)
        {
            memory = @new(_Count);
        }
        else
        {
            memory = null;
        }
        byte* result = (byte*)memory;
        return result;
    }

    internal unsafe static void EntryVectorOrphanRange(fu* self, cg* first, cg* last)
    {

    }

    internal unsafe static void EntryPairAssign(hl* self, hl* _Right)
    {

    }

    internal unsafe static pt* ByteConstDequeAllocatorGet(pv* self)
    {
        pt* result = default(pt*);
        result = (pt*)self;
        return result;
    }

    /// <summary>
    /// Allocates _Count byte pointers at eight bytes each; the limit is the largest count whose
    /// byte size fits in a ulong.
    /// </summary>
    internal unsafe static byte** BytePointerAllocate(px* self, ulong _Count)
    {
        ulong byteCount = default(ulong);
        void* memory = default(void*);
        byte** result = default(byte**);
        ulong maxCount = 2305843009213693951ul;
        byteCount = _Count * 8;
        if (maxCount < _Count)
        {
            // A wrapped product is replaced by ulong.MaxValue so the allocation fails rather than
            // returning a short block.
            byteCount = ulong.MaxValue;
        }
        if (byteCount >= 4096)
        {
            memory = dls(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        result = (byte**)memory;
        return result;
    }

    internal unsafe static pw* ByteDequeValueGet(ps* self)
    {
        pw* result = default(pw*);
        result = (pw*)self;
        return result;
    }

    internal unsafe static pw* ByteDequeValueRef(ps* self)
    {
        pw* result = default(pw*);
        result = (pw*)self;
        return result;
    }

    /// <summary>
    /// Byte containers report ulong.MaxValue as their limit because each element is one byte.
    /// </summary>
    internal unsafe static ulong ByteContainerMaxSize(po* self)
    {
        ulong result = default(ulong);
        result = ulong.MaxValue;
        return result;
    }

    internal unsafe static pw* ByteConstDequeValueGet(pv* self)
    {
        pw* result = default(pw*);
        result = (pw*)self;
        return result;
    }

    internal unsafe static pw* ByteConstDequeValueRef(pv* self)
    {
        pw* result = default(pw*);
        result = (pw*)self;
        return result;
    }

    internal unsafe static ulong ByteAllocatorMaxSize(pt* allocator)
    {
        ulong result = ulong.MaxValue;
        return result;
    }

    internal unsafe static pt* ByteDequeAllocatorRef(ps* self)
    {
        pt* result = default(pt*);
        result = (pt*)self;
        return result;
    }

    /// <summary>
    /// The deque's first field is its proxy pointer, so a pointer to self also points to that
    /// field.
    /// </summary>
    internal unsafe static _Container_proxy** ByteDequeProxyPointer(ps* self)
    {
        _Container_proxy** result = default(_Container_proxy**);
        result = (_Container_proxy**)self;
        return result;
    }

    /// <summary>
    /// Allocates proxy records of 16 bytes each; the ceiling is the largest count whose byte size
    /// fits in a ulong.
    /// </summary>
    internal unsafe static _Container_proxy* ContainerProxyAllocate(qa* self, ulong _Count)
    {
        ulong byteCount = default(ulong);
        void* memory = default(void*);
        _Container_proxy* result = default(_Container_proxy*);
        ulong maxCount = 1152921504606846975ul;
        byteCount = _Count * 16;
        if (maxCount < _Count)
        {
            byteCount = ulong.MaxValue;
        }
        if (byteCount >= 4096)
        {
            memory = dls(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        result = (_Container_proxy*)memory;
        return result;
    }

    internal unsafe static pt* ByteConstDequeAllocatorRef(pv* self)
    {
        pt* result = default(pt*);
        result = (pt*)self;
        return result;
    }

    /// <summary>
    /// Copies the deque's proxy pointer into the iterator so both refer to the same proxy; a null
    /// deque leaves the iterator unchanged.
    /// </summary>
    internal unsafe static void ByteDequeConstIteratorAdopt(pq* self, pw* _Pdeque)
    {
        if (_Pdeque != null)
        {
            _Container_proxy* proxy = *(_Container_proxy**)_Pdeque;
            *(_Container_proxy**)self = proxy;
        }
    }

    internal unsafe static byte* ByteUnfancy(byte* _Ptr)
    {
        byte* result = _Ptr;
        return result;
    }

    /// <summary>
    /// Construction of a byte is a plain copy of the source value into the target slot.
    /// </summary>
    internal unsafe static void ByteConstruct(pt* allocator, byte* _Ptr, byte* value)
    {
        *_Ptr = *value;
    }

    internal unsafe static void ByteDestroy(pt* allocator, byte* _Ptr)
    {

    }

    internal unsafe static cg* EntryForward(cg* _Arg)
    {
        cg* result = _Arg;
        return result;
    }

    internal unsafe static hw* EntryAllocatorForward(hw* _Arg)
    {
        hw* result = _Arg;
        return result;
    }

    internal unsafe static fu* EntryVectorForward(fu* _Arg)
    {
        fu* result = _Arg;
        return result;
    }

    /// <summary>
    /// Converting from the byte allocator yields self, because these allocators carry no state.
    /// </summary>
    internal unsafe static px* BytePointerAllocatorConvert(px* self, pt* other)
    {
        return self;
    }

    internal unsafe static byte** BytePointerAddressOf(byte** _Val)
    {
        byte** result = _Val;
        return result;
    }

    internal unsafe static void BytePointerDestroy(px* allocator, byte** _Ptr)
    {

    }

    internal unsafe static long BytePointerDistance(byte*** _First, byte*** _Last)
    {
        // Shifting right by 3 divides the byte gap by the eight-byte size of a pointer. Example: a
        // 64-byte gap gives 8.
        long result = (*(long*)_Last - *(long*)_First) >> 3;
        return result;
    }

    internal unsafe static pw* ByteDequeValueAddressOf(pw* _Val)
    {
        pw* result = _Val;
        return result;
    }

    internal unsafe static qa* ContainerProxyAllocatorConvert(qa* self, pt* other)
    {
        return self;
    }

    internal unsafe static void ContainerProxyDestroy(qa* allocator, _Container_proxy* _Ptr)
    {

    }

    internal unsafe static _Container_proxy* ContainerProxyUnfancy(_Container_proxy* _Ptr)
    {
        _Container_proxy* result = _Ptr;
        return result;
    }

    /// <summary>
    /// Gives the byte size of _Count proxy records, saturating like ContainerProxyAllocate.
    /// </summary>
    internal unsafe static ulong ContainerProxyByteCount(ulong _Count)
    {
        ulong byteCount = default(ulong);
        ulong result = default(ulong);
        ulong maxCount = 1152921504606846975ul;
        byteCount = _Count * 16;
        if (maxCount < _Count)
        {
            byteCount = ulong.MaxValue;
        }
        result = byteCount;
        return result;
    }

    internal unsafe static pt* ByteAllocatorSelect(pt* self)
    {
        return self;
    }

    /// <summary>
    /// Moves entries into uninitialised space through ehn, with self reinterpreted as the
    /// allocator.
    /// </summary>
    internal unsafe static cg* EntryVectorUmove(fu* self, cg* _First, cg* _Last, cg* _Dest)
    {
        cg* result = default(cg*);
        result = ehn(_First, _Last, _Dest, (hw*)self);
        return result;
    }

    /// <summary>
    /// Allocates 32-byte entries; the ceiling is the largest count whose byte size fits in a ulong.
    /// </summary>
    internal unsafe static cg* EntryAllocate(hw* self, ulong _Count)
    {
        ulong byteCount = default(ulong);
        void* memory = default(void*);
        cg* result = default(cg*);
        ulong maxCount = 576460752303423487ul;
        // Example: 200 entries give 6400 bytes, which reaches 4096 and goes to dls; 4 entries give
        // 128 bytes and go to @new.
        byteCount = _Count * 32;
        if (maxCount < _Count)
        {
            byteCount = ulong.MaxValue;
        }
        if (byteCount >= 4096)
        {
            memory = dls(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        result = (cg*)memory;
        return result;
    }

    internal unsafe static hw* EntryAllocatorSelect(hw* self)
    {
        return self;
    }

    /// <summary>
    /// Matches the ceiling in EntryAllocate so size checks and allocation agree.
    /// </summary>
    internal unsafe static ulong EntryAllocatorMaxSize(hw* allocator)
    {
        ulong result = 576460752303423487ul;
        return result;
    }

    internal unsafe static hw* EntryPairAllocatorGet(hl* self)
    {
        hw* result = default(hw*);
        result = (hw*)self;
        return result;
    }

    /// <summary>
    /// The tag is ignored; the move always uses ehn and its result is discarded.
    /// </summary>
    internal unsafe static void EntryVectorUmoveIfNoexcept(fu* self, cg* _First, cg* _Last, cg* _Dest, dt tag)
    {
        ehn(_First, _Last, _Dest, (hw*)self);
    }

    internal unsafe static hw* EntryConstPairAllocatorGet(ij* self)
    {
        hw* result = default(hw*);
        result = (hw*)self;
        return result;
    }

    internal unsafe static byte* ByteForward(byte* _Arg)
    {
        byte* result = _Arg;
        return result;
    }

    internal unsafe static hw* EntryAllocatorMove(hw* _Arg)
    {
        hw* result = _Arg;
        return result;
    }

    internal unsafe static byte** BytePointerUnfancy(byte** _Ptr)
    {
        byte** result = _Ptr;
        return result;
    }

    internal unsafe static long BytePointerDistance(byte*** _First, byte*** _Last, random_access_iterator_tag tag)
    {
        long result = (*(long*)_Last - *(long*)_First) >> 3;
        return result;
    }

    internal unsafe static byte** BytePointerGetUnwrappedN(byte** _Src, long count)
    {
        byte** result = _Src;
        return result;
    }

    internal unsafe static _Really_trivial_ptr_iterator_tag* BytePointerIteratorCategory(_Really_trivial_ptr_iterator_tag* self, byte*** first, byte*** last)
    {
        _Really_trivial_ptr_iterator_tag* result = default(_Really_trivial_ptr_iterator_tag*);
        result = self;
        return result;
    }

    internal unsafe static void BytePointerSeekWrapped(byte*** _It, byte** _UIt)
    {
        *_It = _UIt;
    }

    internal unsafe static void BytePointerDestroyRange(byte** first, byte** last, px* allocator, dt tag)
    {

    }

    internal unsafe static _Container_proxy* ContainerProxyForward(_Container_proxy* _Arg)
    {
        _Container_proxy* result = _Arg;
        return result;
    }

    internal unsafe static long EntryDistance(cg** _First, cg** _Last)
    {
        // Shifting right by 5 divides the byte gap by the 32-byte entry size. Example: a 96-byte
        // gap gives 3.
        long result = (*(long*)_Last - *(long*)_First) >> 5;
        return result;
    }

    /// <summary>
    /// Byte size of _Count entries, saturating to ulong.MaxValue past the same limit used by
    /// EntryAllocate.
    /// </summary>
    internal static ulong EntryByteCount(ulong _Count)
    {
        ulong byteCount = default(ulong);
        ulong result = default(ulong);
        ulong maxCount = 576460752303423487ul;
        byteCount = _Count * 32;
        if (maxCount < _Count)
        {
            byteCount = ulong.MaxValue;
        }
        result = byteCount;
        return result;
    }

    internal unsafe static cg* EntryUnfancy(cg* _Ptr)
    {
        cg* result = _Ptr;
        return result;
    }

    internal unsafe static long EntryDistance(cg** _First, cg** _Last, random_access_iterator_tag tag)
    {
        long result = (*(long*)_Last - *(long*)_First) >> 5;
        return result;
    }

    internal unsafe static cg* EntryGetUnwrappedN(cg* _Src, long count)
    {
        cg* result = _Src;
        return result;
    }

    internal unsafe static void EntrySeekWrapped(cg** _It, cg* _UIt)
    {
        *_It = _UIt;
    }

    internal unsafe static cg* EntryMove(cg* _Arg)
    {
        cg* result = _Arg;
        return result;
    }

    /// <summary>
    /// In-place construction is passed to fjg with the target and source; the allocator argument is
    /// not used.
    /// </summary>
    internal unsafe static void EntryConstruct(hw* allocator, cg* _Ptr, cg* value)
    {
        fjg(_Ptr, value);
    }

    /// <summary>
    /// In-place destruction goes to eii with a zero flag.
    /// </summary>
    internal unsafe static void EntryDestroyInPlace(cg* self)
    {
        eii(self, 0ul);
    }

    /// <summary>
    /// Returns a new heap copy of a null-terminated wide string, terminator included.
    /// </summary>
    internal unsafe static char* WideStringDuplicate(char* _Ptr)
    {
        char* copy = default(char*);
        // Adding one counts the terminator that wcslen leaves out. Example: "ab" gives 3
        // characters, 6 bytes.
        ulong length = wcslen(_Ptr) + 1;
        // calloc takes the character count and two bytes per character, and zero-fills the block.
        copy = (char*)calloc(length, 2);
        if (copy == null)
        {
            // A null block is handed to eti before the copy is attempted.
            eti();
        }
        // Copies the terminator along with the characters, so the result can be read with wcslen.
        memcpy(copy, _Ptr, length * 2);
        char* result = copy;
        return result;
    }

    /// <summary>
    /// A negative HRESULT marks failure; those codes go to _com_issue_error, and success or warning
    /// codes return quietly.
    /// </summary>
    internal static void CheckHResult(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    /// <summary>
    /// The first eight bytes of the wrapper hold the shared data pointer; it is passed to eiy and
    /// then zeroed, so a second call finds zero and does nothing.
    /// </summary>
    internal unsafe static void BstrFree(_bstr_t* self)
    {
        if (*(long*)self != 0)
        {
            eiy(*(long*)self);
            *(long*)self = 0;
        }
    }

    /// <summary>
    /// Same steps as BstrFree: release once, then clear the field so a repeated call has no effect.
    /// </summary>
    internal unsafe static void BstrClear(_bstr_t* self)
    {
        if (*(long*)self != 0)
        {
            eiy(*(long*)self);
            *(long*)self = 0;
        }
    }

    /// <summary>
    /// Runs ejd, then frees the 24-byte block only when bit 0 of flags is set; the address of self
    /// is returned either way.
    /// </summary>
    internal unsafe static void* BstrDataScalarDelete(_bstr_t.Data_t* self, uint flags)
    {
        ejd(self);
        if ((flags & 1u) != 0u)
        {
            delete(self, 24ul);
        }
        void* result = self;
        return result;
    }

    /// <summary>
    /// The wide-string pointer is the first field of the data block, so a pointer to self addresses
    /// it.
    /// </summary>
    internal unsafe static char** BstrDataWideString(_bstr_t.Data_t* self)
    {
        char** result = (char**)self;
        return result;
    }

    internal unsafe static void* BstrDataAllocate(ulong sz)
    {
        void* result = @new(sz);
        return result;
    }

    internal unsafe static void BstrDataDestroy(_bstr_t.Data_t* self)
    {
        ejd(self);
    }

    /// <summary>
    /// VariantInit runs first so that VariantCopy, which clears its destination before copying,
    /// sees an empty variant rather than uninitialised memory.
    /// </summary>
    [SpecialName]
    internal unsafe static _variant_t* VariantCopyConstruct(_variant_t* self, _variant_t* varSrc)
    {
        VariantInit((tagVARIANT*)self);
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        // A failed copy is passed to _com_issue_error instead of being returned to the caller.
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
        _variant_t* result = self;
        return result;
    }

    /// <summary>
    /// Returns 0, which the standard codecvt contract reads as a variable number of bytes per
    /// character.
    /// </summary>
    internal unsafe static int CodecvtEncoding(sg* self)
    {
        int result = default(int);
        result = 0;
        return result;
    }

    /// <summary>
    /// Up to six bytes may be needed for one character in this conversion.
    /// </summary>
    internal unsafe static int CodecvtMaxLength(sg* self)
    {
        int result = default(int);
        result = 6;
        return result;
    }

    /// <summary>
    /// Returns false, so callers must always run the conversion rather than copy bytes through.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CodecvtAlwaysNoconv(sg* self)
    {
        bool result = default(bool);
        result = false;
        return result;
    }

    /// <summary>
    /// No shift sequence is written: the output end is set to the output start and 0, meaning ok,
    /// is returned.
    /// </summary>
    internal unsafe static int CodecvtUnshift(sg* self, _Mbstatet* state, sbyte* _First2, sbyte* last2, sbyte** _Mid2)
    {
        int result = default(int);
        *_Mid2 = _First2;
        result = 0;
        return result;
    }

    /// <summary>
    /// Indexes straight from the base pointer in the vector's first field, at 32 bytes per string;
    /// no range check is made, so _Pos must be below the element count.
    /// </summary>
    internal unsafe static fr* WStringVectorAt(sh* self, ulong _Pos)
    {
        fr* result = (fr*)(*(long*)self + (long)(_Pos * 32));
        return result;
    }

    internal unsafe static void WStringVectorPushBack(sh* self, fr* _Val)
    {
        ekb(self, _Val);
    }

    internal unsafe static void WStringVectorDestroy(sh* self)
    {
        ekp(self);
    }

    /// <summary>
    /// Measures the source with wcslen, which excludes the terminator, and builds the string from
    /// that many characters through dfm.
    /// </summary>
    internal unsafe static fr* WStringConstructFromChars(fr* self, char* _Ptr)
    {
        fr* result = default(fr*);
        ulong length = wcslen(_Ptr);
        result = dfm(self, _Ptr, length);
        return result;
    }

    internal unsafe static fr** WStringPairFirstGet(td* self)
    {
        fr** result = default(fr**);
        result = (fr**)self;
        return result;
    }

    internal unsafe static fr** WStringPairFirstRef(td* self)
    {
        fr** result = default(fr**);
        result = (fr**)self;
        return result;
    }

    internal unsafe static te* WStringPairAllocatorGet(td* self)
    {
        te* result = default(te*);
        result = (te*)self;
        return result;
    }

    internal unsafe static void WStringVectorOrphanRange(sh* self, fr* first, fr* last)
    {

    }

    internal unsafe static void WStringAllocatorBaseConstruct(gy* self, hp* _Al)
    {

    }

    /// <summary>
    /// Appends another string object through ele and returns what ele returns.
    /// </summary>
    internal unsafe static fr* WStringAppendAssign(fr* self, fr* _Right)
    {
        fr* result = default(fr*);
        result = ele(self, _Right);
        return result;
    }

    internal unsafe static te* WStringConstPairAllocatorGet(ti* self)
    {
        te* result = default(te*);
        result = (te*)self;
        return result;
    }

    internal unsafe static tj* WStringPairValueGet(td* self)
    {
        tj* result = default(tj*);
        result = (tj*)self;
        return result;
    }

    internal unsafe static tj* WStringPairValueRef(td* self)
    {
        tj* result = default(tj*);
        result = (tj*)self;
        return result;
    }

    internal unsafe static void WStringPairMoveAssign(td* self, td* _Right)
    {

    }

    internal unsafe static void WStringPairDestroy(td* self)
    {

    }

    /// <summary>
    /// Destroys strings in the range through emb, reusing self as the allocator.
    /// </summary>
    internal unsafe static void WStringVectorDestroyRange(sh* self, fr* _First, fr* _Last)
    {
        emb(_First, _Last, (te*)self);
    }

    internal unsafe static hp* CharAllocatorCopy(hp* self, hp* _Al)
    {
        hp* result = default(hp*);
        result = self;
        return result;
    }

    internal unsafe static tj* WStringConstPairValueGet(ti* self)
    {
        tj* result = default(tj*);
        result = (tj*)self;
        return result;
    }

    internal unsafe static tj* WStringConstPairValueRef(ti* self)
    {
        tj* result = default(tj*);
        result = (tj*)self;
        return result;
    }

    internal unsafe static fr* WStringForward(fr* _Arg)
    {
        fr* result = _Arg;
        return result;
    }

    internal unsafe static fr* WStringToAddress(fr* _Ptr)
    {
        fr* result = _Ptr;
        return result;
    }

    internal unsafe static void WStringConstruct(te* allocator, fr* _Ptr, fr* value)
    {
        fjd(_Ptr, value);
    }

    internal unsafe static te* WStringAllocatorForward(te* _Arg)
    {
        te* result = _Arg;
        return result;
    }

    internal unsafe static sh* WStringVectorForward(sh* _Arg)
    {
        sh* result = _Arg;
        return result;
    }

    internal unsafe static fr* WStringAddressOf(fr* _Val)
    {
        fr* result = _Val;
        return result;
    }

    internal unsafe static void CharAllocatorPropagate(hp* _Left, hp* _Right)
    {

    }

    /// <summary>
    /// Moves strings into uninitialised space through enc, with self reinterpreted as the
    /// allocator.
    /// </summary>
    internal unsafe static fr* WStringVectorUmove(sh* self, fr* _First, fr* _Last, fr* _Dest)
    {
        fr* result = default(fr*);
        result = enc(_First, _Last, _Dest, (te*)self);
        return result;
    }

    /// <summary>
    /// Allocates 32-byte string objects with the same ceiling, saturation and 4096-byte split as
    /// EntryAllocate.
    /// </summary>
    internal unsafe static fr* WStringAllocate(te* self, ulong _Count)
    {
        ulong byteCount = default(ulong);
        void* memory = default(void*);
        fr* result = default(fr*);
        ulong maxCount = 576460752303423487ul;
        byteCount = _Count * 32;
        if (maxCount < _Count)
        {
            byteCount = ulong.MaxValue;
        }
        if (byteCount >= 4096)
        {
            memory = dls(byteCount);
        }
        else if (byteCount != 0)
        {
            memory = @new(byteCount);
        }
        else
        {
            memory = null;
        }
        result = (fr*)memory;
        return result;
    }

    internal unsafe static te* WStringAllocatorSelect(te* self)
    {
        return self;
    }

    /// <summary>
    /// Copies the old contents plus the terminator, so _Old_size + 1 characters at two bytes each.
    /// Example: size 5 copies 12 bytes.
    /// </summary>
    internal unsafe static void WStringCopyForGrow(ah.__l11.rx* self, char* _New_ptr, char* _Old_ptr, ulong _Old_size)
    {
        memcpy(_New_ptr, _Old_ptr, (_Old_size + 1) * 2);
    }

    /// <summary>
    /// Inserts the whole null-terminated text at _Off, measuring it with wcslen and passing the
    /// length to emp.
    /// </summary>
    internal unsafe static fr* WStringInsert(fr* self, ulong _Off, char* _Ptr)
    {
        fr* result = default(fr*);
        ulong length = wcslen(_Ptr);
        result = emp(self, _Off, _Ptr, length);
        return result;
    }

    /// <summary>
    /// Append and += share one path: measure with wcslen, then append that many characters through
    /// ele.
    /// </summary>
    internal unsafe static fr* WStringAppend(fr* self, char* _Ptr)
    {
        fr* result = default(fr*);
        ulong length = wcslen(_Ptr);
        result = ele(self, _Ptr, length);
        return result;
    }

    internal unsafe static fr* WStringAppendAssign(fr* self, char* _Ptr)
    {
        fr* result = default(fr*);
        ulong length = wcslen(_Ptr);
        result = ele(self, _Ptr, length);
        return result;
    }

    internal unsafe static ulong WStringAllocatorMaxSize(te* allocator)
    {
        ulong result = 576460752303423487ul;
        return result;
    }

    internal unsafe static te* WStringPairAllocatorRef(td* self)
    {
        te* result = default(te*);
        result = (te*)self;
        return result;
    }

    /// <summary>
    /// The tag is ignored; strings are always moved through enc and the result is discarded.
    /// </summary>
    internal unsafe static void WStringVectorUmoveIfNoexcept(sh* self, fr* _First, fr* _Last, fr* _Dest, dt tag)
    {
        enc(_First, _Last, _Dest, (te*)self);
    }

    internal unsafe static te* WStringConstPairAllocatorRef(ti* self)
    {
        te* result = default(te*);
        result = (te*)self;
        return result;
    }

    internal unsafe static void CharPointerDestroyRange(char** first, char** last, eh allocator)
    {

    }

    internal unsafe static te* WStringAllocatorMove(te* _Arg)
    {
        te* result = _Arg;
        return result;
    }

    internal unsafe static char* CharUnfancy(char* _Ptr)
    {
        char* result = _Ptr;
        return result;
    }

    internal unsafe static void CharAllocatorPropagate(hp* _Left, hp* _Right, dt tag)
    {

    }

    internal unsafe static long WStringDistance(fr** _First, fr** _Last)
    {
        // Shifting right by 5 divides the byte gap by the 32-byte string size.
        long result = (*(long*)_Last - *(long*)_First) >> 5;
        return result;
    }

    internal unsafe static fr* WStringUnfancy(fr* _Ptr)
    {
        fr* result = _Ptr;
        return result;
    }

    internal unsafe static long WStringDistance(fr** _First, fr** _Last, random_access_iterator_tag tag)
    {
        long result = (*(long*)_Last - *(long*)_First) >> 5;
        return result;
    }

    internal unsafe static fr* WStringGetUnwrappedN(fr* _Src, long count)
    {
        fr* result = _Src;
        return result;
    }

    internal unsafe static void WStringSeekWrapped(fr** _It, fr* _UIt)
    {
        *_It = _UIt;
    }

    internal unsafe static hp* CharAllocatorForward(hp* _Arg)
    {
        hp* result = _Arg;
        return result;
    }

    /// <summary>
    /// Widens count to ulong and calls the overload that takes a ulong count; a negative count
    /// would turn into a huge value, so callers must pass zero or more.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    /// <summary>
    /// csz holds a GCHandle stored as an integer; zero means no lock object is recorded, and null
    /// is returned then.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ValueType GetLockHandle()
    {
        if (csz != 0)
        {
            IntPtr handle = new IntPtr((void*)csz);
            return (ValueType)GCHandle.FromIntPtr(handle);
        }
        return null;
    }

    /// <summary>
    /// The recorded handle is cleared first, and the new lock object is then passed to enz.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void SetLockObject(object value)
    {
        csz = 0L;
        enz(value);
    }

    /// <summary>
    /// The lock counts as present whenever eoa returns a non-null object.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static bool IsLockInitialized()
    {
        int initialized;
        if (eoa() != null)
        {
            initialized = 1;
        }
        else
        {
            initialized = 0;
        }
        return (byte)initialized != 0;
    }

    /// <summary>
    /// The first reference creates the lock object and resets the counter, so the counter always
    /// starts from zero before being incremented.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockReference()
    {
        if (!IsLockInitialized())
        {
            SetLockObject(new object());
            cta = 0;
        }
        cta++;
    }

    /// <summary>
    /// When the last reference is released the counter reaches zero and eob runs; calls must be
    /// paired with AddLockReference or the count drifts.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLockReference()
    {
        cta--;
        if (cta == 0)
        {
            eob();
        }
    }

    /// <summary>
    /// Monitor.Enter on the shared object; eoa must return a non-null object, so the lock has to be
    /// initialised first.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock()
    {
        Monitor.Enter(eoa());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(eoa());
    }

    /// <summary>
    /// Enters only when a lock exists and reports whether it did, so the caller knows if ExitLock
    /// must follow.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnterLockIfInitialized()
    {
        bool entered = false;
        if (IsLockInitialized())
        {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    /// <summary>
    /// Exits only when a lock exists and reports whether an exit happened.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static bool ExitLockIfInitialized()
    {
        bool exited = false;
        if (IsLockInitialized())
        {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Adds one reference, creating the lock on first use, and then reports whether the lock object
    /// now exists.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    [SecurityCritical]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return IsLockInitialized();
    }

    /// <summary>
    /// Drops one reference; the lock is torn down only when the count reaches zero.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void DeallocateLock()
    {
        ReleaseLockReference();
    }

    /// <summary>
    /// Sets up the exit-function list once a lock is available; returns 1 on success and 0 if no
    /// lock could be set up.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_m()
    {
        bool expected = true;
        int result = 0;
        if (InitializeLock() == expected)
        {
            // 256 bytes give 32 slots at eight bytes per function pointer, matching the capacity
            // stored below.
            IntPtr memory = Marshal.AllocHGlobal(256);
            // EncodePointer stores the list start in encoded form, so it must be decoded before
            // use.
            csx = (delegate*<void>*)EncodePointer(memory.ToPointer());
            // Start and end begin at the same address, which marks the list as empty.
            ctb = csx;
            csy = 32ul;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup as _initatexit_m for the app-domain list, but 1 is returned even when no lock is
    /// available.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_app_domain()
    {
        if (InitializeLock() == true)
        {
            IntPtr memory = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        return 1;
    }

    /// <summary>
    /// Raises the module load exception that carries both the first failure and the later one; it
    /// never returns normally.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Both overloads always throw, so code after a call to them does not run.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new b.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new b.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the uninitializer's list so it is called when modules are torn down.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
}
