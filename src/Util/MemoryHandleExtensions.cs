/*
 * Returns a MemoryHandle's raw pointer as a native-sized integer.
 */
using System.Buffers;

namespace Lycoris.Util;

internal static class MemoryHandleExtensions
{
    internal static unsafe nint IntPtr(this MemoryHandle handle)
    {
        return new nint(handle.Pointer);
    }
}
