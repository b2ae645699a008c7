/*
 * Keeps the native containers' storage through raw byte offsets. One growth routine serves every
 * vector type: each element type hands it function pointers to allocate, relocate and construct,
 * and adds thin wrappers to push, destroy a range and relocate. Relocation copies bytes and zeroes
 * the source, so a vector's teardown destroys its elements first and only then frees the storage
 * with VectorFree. A byte deque keeps its 16-byte blocks in a map that doubles as needed, and its
 * iterator finds an element by the same block arithmetic.
 */
using System.Runtime.InteropServices;
using std;

internal partial class Module1
{
    /// <summary>
    /// Returns a block aligned to 32 bytes, the kind that Deallocate releases with AlignedFree.
    /// </summary>
    internal unsafe static void* dls(ulong _Bytes)
    {
        return NativeMemory.AlignedAlloc((nuint)_Bytes, 32);
    }

    // Frees a block from any of the allocators by the same 4096-byte split that allocated it.
    internal unsafe static void Deallocate(void* memory, ulong byteCount)
    {
        // byteCount must be the size used at allocation: 4096 bytes goes to AlignedFree, 4095 to
        // delete.
        if (byteCount >= 4096)
        {
            NativeMemory.AlignedFree(memory);
        }
        else
        {
            delete(memory, byteCount);
        }
    }

    // Vectors: 0 first, 8 last, 16 end of storage. A full vector grows to the larger of one more
    // element and 1.5 times its capacity; the new element is built before the old ones move, so a
    // value that lives in the old storage is still whole.
    internal unsafe static void VectorPushBack(void* self, void* _Val, ulong elementSize, delegate*<void*, ulong, void*> allocate, delegate*<void*, void*, void*, void*, void*> umove, delegate*<void*, void*, void*, void> construct)
    {
        byte* first = *(byte**)self;
        byte* last = *(byte**)((byte*)self + 8);
        if (last == *(byte**)((byte*)self + 16))
        {
            // For example, a full vector of 4 grows to 6, one of 1 grows to 2 because 1 + 0 is
            // raised to count + 1, and an empty one grows to 1.
            ulong count = (ulong)(last - first) / elementSize;
            ulong capacity = count + count / 2;
            if (capacity < count + 1)
            {
                capacity = count + 1;
            }
            // allocate takes a count of elements, not bytes.
            byte* memory = (byte*)allocate(self, capacity);
            construct(self, memory + count * elementSize, _Val);
            // The old elements are relocated in front of the new one; umove zeroes their source
            // bytes, so freeing the old block releases no element's buffer.
            umove(self, first, last, memory);
            // Because the vector was full, count * elementSize is exactly its old capacity in
            // bytes.
            Deallocate(first, count * elementSize);
            *(byte**)self = memory;
            *(byte**)((byte*)self + 16) = memory + capacity * elementSize;
            // last now marks the new element's slot, so the shared step below moves it on by one
            // element.
            last = memory + count * elementSize;
        }
        else
        {
            // There is room, so the element is built in place at last.
            construct(self, last, _Val);
        }
        *(byte**)((byte*)self + 8) = last + elementSize;
    }

    // Frees a vector's storage and leaves it all-zero; its elements are destroyed already.
    internal unsafe static void VectorFree(void* self)
    {
        byte* first = *(byte**)self;
        // The freed size is the capacity in bytes: end of storage minus first.
        Deallocate(first, (ulong)(*(byte**)((byte*)self + 16) - first));
        // All-zero is the empty state: a later push sees last equal to end and grows from a count
        // of 0.
        memset(self, 0, 24);
    }

    // Moves the bytes of [_First, _Last) into uninitialized memory and leaves the source all-zero,
    // so destroying it afterwards frees nothing twice; returns the end of the moved range.
    internal unsafe static void* UninitializedMove(void* _First, void* _Last, void* _Dest)
    {
        // Moving raw bytes works for the strings here because an inline string keeps its
        // characters inside its own 32 bytes, not behind a pointer to itself.
        ulong byteCount = (ulong)((byte*)_Last - (byte*)_First);
        memmove(_Dest, _First, byteCount);
        memset(_First, 0, byteCount);
        return (byte*)_Dest + byteCount;
    }

    internal unsafe static void edu(fu* self, cg* _Val)
    {
        // Narrow strings are 32-byte elements of the fu vector; each typed function pointer is
        // cast to the untyped form that VectorPushBack takes.
        VectorPushBack(self, _Val, 32, (delegate*<void*, ulong, void*>)(delegate*<hw*, ulong, cg*>)&EntryAllocate, (delegate*<void*, void*, void*, void*, void*>)(delegate*<fu*, cg*, cg*, cg*, cg*>)&EntryVectorUmove, (delegate*<void*, void*, void*, void>)(delegate*<hw*, cg*, cg*, void>)&EntryConstruct);
    }

    internal unsafe static void def(fu* self)
    {
        // The elements are destroyed through dgu before VectorFree, which expects them gone.
        dgu(self, *(cg**)self, *(cg**)((byte*)self + 8));
        VectorFree(self);
    }

    internal unsafe static void djz(cg* _First, cg* _Last, hw* _Al)
    {
        // Each string's buffer is released with flags 0, so the 32-byte slots themselves stay in
        // the vector's storage.
        for (; _First != _Last; _First++)
        {
            eii(_First, 0);
        }
    }

    internal unsafe static cg* ehn(cg* _First, cg* _Last, cg* _Dest, hw* _Al)
    {
        // Byte relocation for narrow-string vectors.
        return (cg*)UninitializedMove(_First, _Last, _Dest);
    }

    internal unsafe static void ekb(sh* self, fr* _Val)
    {
        // The same push for sh vectors of 32-byte wide strings.
        VectorPushBack(self, _Val, 32, (delegate*<void*, ulong, void*>)(delegate*<te*, ulong, fr*>)&WStringAllocate, (delegate*<void*, void*, void*, void*, void*>)(delegate*<sh*, fr*, fr*, fr*, fr*>)&WStringVectorUmove, (delegate*<void*, void*, void*, void>)(delegate*<te*, fr*, fr*, void>)&WStringConstruct);
    }

    internal unsafe static void ekp(sh* self)
    {
        // Destroys the wide strings, then frees the storage.
        WStringVectorDestroyRange(self, *(fr**)self, *(fr**)((byte*)self + 8));
        VectorFree(self);
    }

    internal unsafe static void emb(fr* _First, fr* _Last, te* _Al)
    {
        for (; _First != _Last; _First++)
        {
            // A character size of 2 makes the destroy test against the wide inline limit of 8
            // characters.
            StringDestroy(_First, 2);
        }
    }

    internal unsafe static fr* enc(fr* _First, fr* _Last, fr* _Dest, te* _Al)
    {
        return (fr*)UninitializedMove(_First, _Last, _Dest);
    }

    // A licence record: 0 SKU name, 32 its FNELicense (32 feature name, 64..120 plain data).
    internal unsafe static void LicenseConstruct(pa* allocator, SKU_FNELicense* _Ptr, SKU_FNELicense* value)
    {
        // fjg zeroes each target string before assigning, because the record's memory is
        // uninitialized; the last 56 bytes are plain data and are copied as they are.
        fjg((cg*)_Ptr, (cg*)value);
        fjg((cg*)((byte*)_Ptr + 32), (cg*)((byte*)value + 32));
        memcpy((byte*)_Ptr + 64, (byte*)value + 64, 56);
    }

    internal unsafe static void eah(ow* self, SKU_FNELicense* _Val)
    {
        // Licence records are 120-byte elements.
        VectorPushBack(self, _Val, 120, (delegate*<void*, ulong, void*>)(delegate*<pa*, ulong, SKU_FNELicense*>)&LicenseAllocate, (delegate*<void*, void*, void*, void*, void*>)(delegate*<ow*, SKU_FNELicense*, SKU_FNELicense*, SKU_FNELicense*, SKU_FNELicense*>)&LicenseVectorUmove, (delegate*<void*, void*, void*, void>)(delegate*<pa*, SKU_FNELicense*, SKU_FNELicense*, void>)&LicenseConstruct);
    }

    internal unsafe static void eat(ow* self)
    {
        for (SKU_FNELicense* p = *(SKU_FNELicense**)self; p != *(SKU_FNELicense**)((byte*)self + 8); p++)
        {
            // Each record is destroyed in place before the storage is freed.
            LicenseDestroy((pa*)self, p);
        }
        VectorFree(self);
    }

    internal unsafe static SKU_FNELicense* ecf(SKU_FNELicense* _First, SKU_FNELicense* _Last, SKU_FNELicense* _Dest, pa* _Al)
    {
        return (SKU_FNELicense*)UninitializedMove(_First, _Last, _Dest);
    }

    internal unsafe static void* ecr(SKU_FNELicense* self, uint flags)
    {
        // Only the two strings own memory; the 56 plain bytes need no destroying.
        eii((cg*)self, 0);
        eii((cg*)((byte*)self + 32), 0);
        // Bit 0 of flags also deletes the 120-byte record itself.
        if ((flags & 1u) != 0u)
        {
            delete(self, 120);
        }
        return self;
    }

    internal unsafe static void dee(ft* self)
    {
        // Destroys the FNELicense elements, then frees the storage.
        FNELicenseVectorDestroyRange(self, *(FNELicense**)self, *(FNELicense**)((byte*)self + 8));
        VectorFree(self);
    }

    internal unsafe static void djy(FNELicense* _First, FNELicense* _Last, hz* _Al)
    {
        for (; _First != _Last; _First++)
        {
            // Only the feature name at 0 owns memory; bytes 32 to 88 are plain data.
            eii((cg*)_First, 0);
        }
    }

    internal unsafe static void dpq(FNEActivationHelperBase* self)
    {
        // Tears down the helper's licence vector at offset 0 in place.
        LicenseVectorDestroy((ow*)self);
    }

    /// <summary>
    /// A product and its level are two ints, copied together as one 8-byte long.
    /// </summary>
    internal unsafe static void ProductConstruct(ho* allocator, ProgInfo.ValidProductAndLevel* _Ptr, ProgInfo.ValidProductAndLevel* value)
    {
        *(long*)_Ptr = *(long*)value;
    }

    internal unsafe static void dcj(fo* self, ProgInfo.ValidProductAndLevel* _Val)
    {
        // Product entries are 8-byte elements, allocated through dkm.
        VectorPushBack(self, _Val, 8, (delegate*<void*, ulong, void*>)(delegate*<ho*, ulong, ProgInfo.ValidProductAndLevel*>)&dkm, (delegate*<void*, void*, void*, void*, void*>)(delegate*<fo*, ProgInfo.ValidProductAndLevel*, ProgInfo.ValidProductAndLevel*, ProgInfo.ValidProductAndLevel*, ProgInfo.ValidProductAndLevel*>)&ProductVectorUmove, (delegate*<void*, void*, void*, void>)(delegate*<ho*, ProgInfo.ValidProductAndLevel*, ProgInfo.ValidProductAndLevel*, void>)&ProductConstruct);
    }

    internal unsafe static void del(fo* self)
    {
        // Products own no memory, so the storage is freed without a destroy pass.
        VectorFree(self);
    }

    internal unsafe static ProgInfo.ValidProductAndLevel* dlw(ProgInfo.ValidProductAndLevel* _First, ProgInfo.ValidProductAndLevel* _Last, ProgInfo.ValidProductAndLevel* _Dest, ho* _Al)
    {
        return (ProgInfo.ValidProductAndLevel*)UninitializedMove(_First, _Last, _Dest);
    }

    internal unsafe static ProgInfo.ValidProductAndLevel* ecd(ProgInfo.ValidProductAndLevel* _First, ProgInfo.ValidProductAndLevel* _Last, ProgInfo.ValidProductAndLevel* _Dest, ho* _Al)
    {
        return dlw(_First, _Last, _Dest, _Al);
    }

    // Deque of bytes: 0 proxy, 8 map, 16 map size, 24 offset of the first element, 32 count.
    // Position p lives in block (p / 16) % map size, at p % 16.
    internal unsafe static void edj(BitQueue* self, byte bit)
    {
        byte* deque = (byte*)self;
        // The proxy is made on the first push; its 0 points back to the deque and its 8 is zeroed.
        if (*(_Container_proxy**)deque == null)
        {
            _Container_proxy* proxy = ContainerProxyAllocate(null, 1);
            *(byte**)proxy = deque;
            *(long*)((byte*)proxy + 8) = 0;
            *(_Container_proxy**)deque = proxy;
        }
        ulong mapSize = *(ulong*)(deque + 16);
        ulong offset = *(ulong*)(deque + 24);
        // position is the new element's absolute index, offset + count; for example, offset 20 and
        // count 5 give 25, which is block 1, byte 9.
        ulong position = offset + *(ulong*)(deque + 32);
        // The map grows when the next block would wrap onto the first one in use. Each old slot
        // keeps its block at the same block number in the new map.
        if (mapSize == 0 || position / 16 - offset / 16 >= mapSize)
        {
            // For example, with map size 8, offset 0 and count 128, block 8 minus block 0 reaches
            // 8, so the map doubles to 16; an empty deque starts with 8 slots.
            ulong newSize = mapSize == 0 ? 8 : mapSize * 2;
            byte** newMap = BytePointerAllocate(null, newSize);
            memset(newMap, 0, newSize * 8);
            byte** oldMap = *(byte***)(deque + 8);
            // With offset 20 and size 8, blocks 1 to 8 are copied; block 8 sat in old slot 0 and
            // lands in new slot 8.
            for (ulong block = offset / 16; block < offset / 16 + mapSize; block++)
            {
                newMap[block % newSize] = oldMap[block % mapSize];
            }
            // On the first growth the old map is null and its size is 0.
            Deallocate(oldMap, mapSize * 8);
            *(byte***)(deque + 8) = newMap;
            *(ulong*)(deque + 16) = newSize;
            mapSize = newSize;
        }
        byte** slot = *(byte***)(deque + 8) + position / 16 % mapSize;
        // Blocks are allocated lazily and, once in a slot, stay there to be reused.
        if (*slot == null)
        {
            *slot = ByteAllocate(null, 16);
        }
        (*slot)[position % 16] = bit;
        *(ulong*)(deque + 32) += 1;
    }

    internal unsafe static byte* eeu(pq* self)
    {
        // The iterator reaches its deque through the proxy.
        byte* deque = **(byte***)self;
        ulong position = *(ulong*)((byte*)self + 16);
        byte** map = *(byte***)(deque + 8);
        // Uses the same block arithmetic as edj: position 25 in a map of 8 is block 1, byte 9.
        return map[position / 16 % *(ulong*)(deque + 16)] + position % 16;
    }

    internal unsafe static void efa(ps* self)
    {
        byte* deque = (byte*)self;
        byte** map = *(byte***)(deque + 8);
        ulong mapSize = *(ulong*)(deque + 16);
        for (ulong i = 0; i < mapSize; i++)
        {
            // Every map slot is released, empty ones included, then the map, then the 16-byte
            // proxy.
            Deallocate(map[i], 16);
        }
        Deallocate(map, mapSize * 8);
        Deallocate(*(_Container_proxy**)deque, 16);
        // Zeroing all 40 bytes leaves an empty deque, which edj rebuilds from a null proxy and a
        // map size of 0.
        memset(deque, 0, 40);
    }
}
