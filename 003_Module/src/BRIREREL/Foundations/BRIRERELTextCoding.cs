using System;
using System.Runtime.InteropServices;

namespace BRIREREL.Foundations
{
    public static class BRIRERELTextCoding
    {
        /// <summary>Reads a NUL-terminated UTF-8 string from native memory; null for a null pointer.</summary>
        public static string StringFromPtr(IntPtr ptr)
        {
            return ptr == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(ptr);
        }
    }
}
