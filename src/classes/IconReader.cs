using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DD.classes
{
    /// <summary>
    /// Reads the shell's icons for files, folders, drives and the recycle bin, in the small,
    /// large, extra large and jumbo sizes.
    /// </summary>
    public static class IconReader
    {
        public enum IconSize { Large = 0, Small = 1 }

        public enum FolderType { Open = 0, Closed = 1 }

        /// <summary>
        /// The layout must match the native structure field for field. Unicode matches the wide
        /// entry point that the Unicode import binds to, and the fixed lengths are the native array
        /// sizes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        /// <summary>
        /// cbSize must hold the marshaled size of this struct before the call, or the shell rejects
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysIconIndex;
            public int iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szPath;
        }

        private const uint SHGFI_ICON = 0x100, SHGFI_LARGEICON = 0x0, SHGFI_SMALLICON = 0x1, SHGFI_OPENICON = 0x2,
            SHGFI_SYSICONINDEX = 0x4000, SHGFI_LINKOVERLAY = 0x8000, SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10, FILE_ATTRIBUTE_NORMAL = 0x80;
        /// <summary>
        /// Indexes of the shell's 48 and 256 pixel system image lists.
        /// </summary>
        private const int SHIL_EXTRALARGE = 2, SHIL_JUMBO = 4;
        private const uint SHGSI_ICON = 0x100, SHGSI_SMALLICON = 0x1;
        private const int SIID_RECYCLER = 31;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("shell32.dll")]
        private static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

        [DllImport("shell32.dll")]
        private static extern int SHGetStockIconInfo(int siid, uint uFlags, ref SHSTOCKICONINFO psii);

        [DllImport("comctl32.dll")]
        private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Copies the icon behind a handle into a managed Icon and frees the handle.
        /// </summary>
        private static Icon TakeIcon(IntPtr hIcon)
        {
            // A zero handle means the shell gave no icon, so callers get null rather than an
            // exception.
            if (hIcon == IntPtr.Zero) return null;
            // Icon.FromHandle does not own the handle, so the icon is cloned before the handle is
            // destroyed. The returned Icon stays valid afterwards.
            Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
            DestroyIcon(hIcon);
            return icon;
        }

        private static Icon ShellIcon(string path, uint attributes, uint flags)
        {
            var info = new SHFILEINFO();
            // The return value is ignored. On failure hIcon stays zero and the result is null.
            SHGetFileInfo(path, attributes, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | flags);
            return TakeIcon(info.hIcon);
        }

        /// <summary>
        /// The icon for a file name or extension; the file need not exist.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            // SHGFI_USEFILEATTRIBUTES makes the shell go only by the name and the given
            // attributes. That is why a bare extension such as ".pdf" works.
            uint flags = SHGFI_USEFILEATTRIBUTES | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON) | (linkOverlay ? SHGFI_LINKOVERLAY : 0);
            return ShellIcon(name ?? "", FILE_ATTRIBUTE_NORMAL, flags);
        }

        public static Icon GetFolderIcon(IconSize size, FolderType folderType, bool linkOverlay)
        {
            uint flags = SHGFI_USEFILEATTRIBUTES | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON)
                | (folderType == FolderType.Open ? SHGFI_OPENICON : 0) | (linkOverlay ? SHGFI_LINKOVERLAY : 0);
            // The name is never looked up. The directory attribute plus SHGFI_USEFILEATTRIBUTES
            // yields the generic folder icon.
            return ShellIcon("folder", FILE_ATTRIBUTE_DIRECTORY, flags);
        }

        /// <summary>
        /// The small icon of an existing file, folder or drive.
        /// </summary>
        public static Icon GetPathIcon(string path) => ShellIcon(path, 0, SHGFI_SMALLICON);

        public static Icon GetPathExtraLargeIcon(string path) => ImageListIcon(path, SHIL_EXTRALARGE, false);

        public static Icon GetPathJumboIcon(string path) => ImageListIcon(path, SHIL_JUMBO, false);

        public static Icon GetJumboFolderIcon(string path, bool linkOverlay) => ImageListIcon(path, SHIL_JUMBO, linkOverlay);

        /// <summary>
        /// Takes the icon of a path from one of the shell's system image lists.
        /// </summary>
        private static Icon ImageListIcon(string path, int list, bool linkOverlay)
        {
            var info = new SHFILEINFO();
            // With SHGFI_SYSICONINDEX no icon handle is created. Only info.iIcon, the index into
            // the system image lists, is used, and a zero return means failure.
            if (SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_SYSICONINDEX | (linkOverlay ? SHGFI_LINKOVERLAY : 0)) == IntPtr.Zero)
                return null;
            // Interface id of IImageList, which SHGetImageList requires.
            Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
            // Any nonzero HRESULT is a failure and gives null.
            if (SHGetImageList(list, ref iidImageList, out IntPtr imageList) != 0)
                return null;
            // ImageList_GetIcon creates a new handle, which TakeIcon copies and destroys.
            return TakeIcon(ImageList_GetIcon(imageList, info.iIcon, 1));
        }

        public static Icon GetRecycleIcon()
        {
            // cbSize is set here because the call fails without it.
            var info = new SHSTOCKICONINFO { cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO)) };
            if (SHGetStockIconInfo(SIID_RECYCLER, SHGSI_ICON | SHGSI_SMALLICON, ref info) != 0)
                return null;
            return TakeIcon(info.hIcon);
        }
    }
}
