using std;

internal partial class Module1
{
    // A string (cg, or fr with two-byte characters): 0 the characters while the capacity at 24 is
    // below 16 bytes' worth, else a pointer to capacity + 1 characters; 16 size. The shared helpers
    // take the character size, 1 or 2.
    internal unsafe static byte* StringData(void* self, ulong charSize)
    {
        if (*(ulong*)((byte*)self + 24) < 16 / charSize)
        {
            return (byte*)self;
        }
        return *(byte**)self;
    }

    // Makes room for newSize characters and keeps the text. The buffer grows to the larger of
    // (newSize | 15) (wide: | 7) and 1.5 times the capacity.
    internal unsafe static byte* StringReserve(void* self, ulong newSize, ulong charSize)
    {
        ulong inlineCapacity = 16 / charSize - 1;
        ulong capacity = *(ulong*)((byte*)self + 24);
        byte* data = StringData(self, charSize);
        if (newSize <= inlineCapacity || newSize <= capacity)
        {
            return data;
        }
        ulong newCapacity = newSize | inlineCapacity;
        if (newCapacity < capacity + capacity / 2)
        {
            newCapacity = capacity + capacity / 2;
        }
        ulong size = *(ulong*)((byte*)self + 16);
        byte* memory;
        if (charSize == 1)
        {
            memory = (byte*)dge(null, newCapacity + 1);
            dkx(null, (sbyte*)memory, (sbyte*)data, size);
        }
        else
        {
            memory = (byte*)dlb(null, newCapacity + 1);
            WStringCopyForGrow(null, (char*)memory, (char*)data, size);
        }
        if (capacity > inlineCapacity)
        {
            Deallocate(data, (capacity + 1) * charSize);
        }
        *(byte**)self = memory;
        *(ulong*)((byte*)self + 24) = newCapacity;
        return memory;
    }

    // Inserts _Count characters at _Off; the tail moves up first, its terminating zero included.
    internal unsafe static void* StringInsert(void* self, ulong _Off, void* _Ptr, ulong _Count, ulong charSize)
    {
        ulong size = *(ulong*)((byte*)self + 16);
        byte* data = StringData(self, charSize);
        // Text that lies in the string's own buffer (inline: its 16 bytes) goes through a copy first,
        // as growing the buffer or moving the tail would overwrite it.
        if ((byte*)_Ptr >= data && (byte*)_Ptr < data + (data == self ? 16 : (*(ulong*)((byte*)self + 24) + 1) * charSize))
        {
            byte* copy = stackalloc byte[32];
            memset(copy, 0, 32);
            StringInsert(copy, 0, _Ptr, _Count, charSize);
            StringInsert(self, _Off, StringData(copy, charSize), _Count, charSize);
            StringDestroy(copy, charSize);
            return self;
        }
        data = StringReserve(self, size + _Count, charSize);
        memmove(data + (_Off + _Count) * charSize, data + _Off * charSize, (size - _Off + 1) * charSize);
        memcpy(data + _Off * charSize, _Ptr, _Count * charSize);
        *(ulong*)((byte*)self + 16) = size + _Count;
        return self;
    }

    // Empties the string and inserts the new text, which may lie in the string itself, then ends it
    // with a zero in place of the old first character that moved up behind it.
    internal unsafe static void* StringAssign(void* self, void* _Ptr, ulong _Count, ulong charSize)
    {
        *(ulong*)((byte*)self + 16) = 0;
        StringInsert(self, 0, _Ptr, _Count, charSize);
        memset(StringData(self, charSize) + _Count * charSize, 0, charSize);
        return self;
    }

    // Frees the heap buffer, if any, and leaves the string all-zero, an empty string.
    internal unsafe static void StringDestroy(void* self, ulong charSize)
    {
        ulong capacity = *(ulong*)((byte*)self + 24);
        if (capacity >= 16 / charSize)
        {
            Deallocate(*(byte**)self, (capacity + 1) * charSize);
        }
        memset(self, 0, 32);
    }

    internal unsafe static cg* ddc(cg* self, sbyte* _Ptr, ulong _Count)
    {
        return (cg*)StringAssign(self, _Ptr, _Count, 1);
    }

    internal unsafe static cg* ddc(cg* self, cg* _Right)
    {
        if (self == _Right)
        {
            return self;
        }
        return ddc(self, (sbyte*)StringData(_Right, 1), *(ulong*)((byte*)_Right + 16));
    }

    internal unsafe static cg* dfv(cg* self, sbyte* _Ptr, ulong _Count)
    {
        return (cg*)StringInsert(self, *(ulong*)((byte*)self + 16), _Ptr, _Count, 1);
    }

    internal unsafe static cg* dla(cg* self, ulong _Off, sbyte* _Ptr, ulong _Count)
    {
        return (cg*)StringInsert(self, _Off, _Ptr, _Count, 1);
    }

    internal unsafe static bool dkv(cg* _Left, cg* _Right)
    {
        return dma((sbyte*)StringData(_Left, 1), *(ulong*)((byte*)_Left + 16), (sbyte*)StringData(_Right, 1), *(ulong*)((byte*)_Right + 16));
    }

    internal unsafe static bool dkv(cg* _Left, sbyte* _Right)
    {
        return dma((sbyte*)StringData(_Left, 1), *(ulong*)((byte*)_Left + 16), _Right, strlen(_Right));
    }

    // Copy into uninitialized memory.
    internal unsafe static void fjg(cg* self, cg* _Right)
    {
        memset(self, 0, 32);
        ddc(self, _Right);
    }

    internal unsafe static void* eii(cg* self, ulong flags)
    {
        StringDestroy(self, 1);
        // Bit 0 of flags also deletes the 32-byte string itself.
        if ((flags & 1UL) != 0UL)
        {
            delete(self, 32);
        }
        return self;
    }

    internal unsafe static void erk(UTF8StringBase* self)
    {
        eii((cg*)self, 0);
    }

    internal unsafe static fr* dfm(fr* self, char* _Ptr, ulong _Count)
    {
        return (fr*)StringAssign(self, _Ptr, _Count, 2);
    }

    internal unsafe static fr* ele(fr* self, fr* _Right)
    {
        return ele(self, (char*)StringData(_Right, 2), *(ulong*)((byte*)_Right + 16));
    }

    internal unsafe static fr* ele(fr* self, char* _Ptr, ulong _Count)
    {
        return (fr*)StringInsert(self, *(ulong*)((byte*)self + 16), _Ptr, _Count, 2);
    }

    internal unsafe static fr* emp(fr* self, ulong _Off, char* _Ptr, ulong _Count)
    {
        return (fr*)StringInsert(self, _Off, _Ptr, _Count, 2);
    }

    internal unsafe static fr* dfk(fr* self, char _Ch)
    {
        return ele(self, &_Ch, 1);
    }

    // Copy into uninitialized memory.
    internal unsafe static void fjd(fr* self, fr* _Right)
    {
        memset(self, 0, 32);
        StringAssign(self, StringData(_Right, 2), *(ulong*)((byte*)_Right + 16), 2);
    }
}
