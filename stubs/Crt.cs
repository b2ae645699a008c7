// Stand-in for the C runtime that the module is linked against on Windows: the memory, string and
// exception_ptr routines it calls, done with .NET's native memory.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal unsafe static void* memcpy(void* _Dst, void* _Src, ulong _Size)
    {
        Buffer.MemoryCopy(_Src, _Dst, _Size, _Size);
        return _Dst;
    }

    internal unsafe static void* memmove(void* _Dst, void* _Src, ulong _Size)
    {
        // Buffer.MemoryCopy copies overlapping ranges correctly.
        Buffer.MemoryCopy(_Src, _Dst, _Size, _Size);
        return _Dst;
    }

    internal unsafe static int memcmp(void* _Buf1, void* _Buf2, ulong _Size)
    {
        for (ulong i = 0; i < _Size; i++)
        {
            byte left = ((byte*)_Buf1)[i];
            byte right = ((byte*)_Buf2)[i];
            if (left != right)
            {
                return left < right ? -1 : 1;
            }
        }
        return 0;
    }

    internal unsafe static void* memchr(void* _Buf, int _Val, ulong _MaxCount)
    {
        for (ulong i = 0; i < _MaxCount; i++)
        {
            if (((byte*)_Buf)[i] == (byte)_Val)
            {
                return (byte*)_Buf + i;
            }
        }
        return null;
    }

    internal unsafe static void* memset(void* _Dst, int _Val, ulong _Size)
    {
        NativeMemory.Fill(_Dst, (nuint)_Size, (byte)_Val);
        return _Dst;
    }

    internal unsafe static ulong strlen(sbyte* _Str)
    {
        ulong length = 0;
        while (_Str[length] != 0)
        {
            length++;
        }
        return length;
    }

    internal unsafe static ulong wcslen(char* _Str)
    {
        ulong length = 0;
        while (_Str[length] != '\0')
        {
            length++;
        }
        return length;
    }

    internal unsafe static void* calloc(ulong _Count, ulong _Size)
    {
        try
        {
            return NativeMemory.AllocZeroed((nuint)_Count, (nuint)_Size);
        }
        catch (OutOfMemoryException)
        {
            return null;
        }
    }

    internal unsafe static void erp(sbyte* _Block)
    {
        NativeMemory.Free(_Block);
    }

    internal unsafe static void* @new(ulong _Size)
    {
        return NativeMemory.Alloc((nuint)_Size);
    }

    internal unsafe static void delete(void* _Block, ulong _Size)
    {
        NativeMemory.Free(_Block);
    }

    internal unsafe static void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
    {
        // Elements are destroyed last to first, the reverse of construction.
        for (ulong i = count; i > 0; i--)
        {
            destructor((byte*)ptr + (i - 1) * size);
        }
    }

    internal unsafe static void __ExceptionPtrCopy(void* _Dest, void* _Src)
    {
        // This stub copies the 16 bytes only; the platform's runtime also adds a reference to the
        // shared exception.
        memcpy(_Dest, _Src, 16);
    }

    internal unsafe static void __ExceptionPtrDestroy(void* _Ptr)
    {
        // Zeroing is all this stub does; the platform's runtime drops its reference and frees the
        // exception when none remain.
        memset(_Ptr, 0, 16);
    }
}
