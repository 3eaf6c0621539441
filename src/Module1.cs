using System;
using System.Runtime.InteropServices;

internal class Module1
{
    /// <summary>
    /// Reads the native NUL-terminated 8-bit string that _from points at; a null string gives null.
    /// </summary>
    public static unsafe string sw(sbyte** _from)
    {
        return Marshal.PtrToStringAnsi((IntPtr)(*_from));
    }

    /// <summary>
    /// Frees memory from the HGlobal heap, where UnicodeStringBuffer allocates; a null pointer does
    /// nothing.
    /// </summary>
    public static unsafe void ach(sbyte* _ptr)
    {
        Marshal.FreeHGlobal((IntPtr)_ptr);
    }
}
