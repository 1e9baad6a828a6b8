using System;
using System.Runtime.InteropServices;

namespace DD.classes
{
    /// <summary>
    /// GDI calls used when converting bitmaps.
    /// </summary>
    public static class Gdi32
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }

    /// <summary>
    /// Kernel calls used by the cleanup file walker.
    /// </summary>
    public static class Win32Interop
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FindClose(IntPtr hFindFile);
    }
}
