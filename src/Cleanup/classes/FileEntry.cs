/*
 * Holds one directory entry's attributes, modified value and reparse tag, and derives boolean
 * tests from them by masking FileAttributes flags; IsSymLink also inspects the reparse tag once
 * the ReparsePoint flag is set.
 */
using System.IO;

namespace DD.Cleanup.classes {
    public class FileEntry {
        #region variables

        public long ModifiedDate;
        public System.IO.FileAttributes Attributes;
        /// <summary>
        /// Carries dwReserved0 from a Win32 find result, which Windows fills with the reparse tag
        /// for reparse points; IsSymLink reads it only in that case.
        /// </summary>
        public int dwReserved0Win32FindData;
        public bool IsHardLink;

        #endregion variables

        #region file tests

        #region basic

        public bool IsFile => !IsDirectory;

        public bool IsDirectory => (Attributes & FileAttributes.Directory) == FileAttributes.Directory;

        public bool IsReparsePoint => (Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;

        public bool IsSymLink {
            get {
                if (!IsReparsePoint) {
                    return false;
                }

                const uint IO_REPARSE_TAG_SYMLINK = 0xA000000C;
                const uint IO_REPARSE_TAG_MOUNT_POINT = 0xA0000003;
                // A tag qualifies when it holds every bit of either constant, so the exact symlink
                // tag and the mount point tag both pass, and junctions are reported as symlinks
                // too.
                return (dwReserved0Win32FindData & IO_REPARSE_TAG_SYMLINK) == IO_REPARSE_TAG_SYMLINK
                || (dwReserved0Win32FindData & IO_REPARSE_TAG_MOUNT_POINT) == IO_REPARSE_TAG_MOUNT_POINT;
            }
        }

        public bool IsCompressed => (Attributes & FileAttributes.Compressed) == FileAttributes.Compressed;

        public bool IsSparseFile => (Attributes & FileAttributes.SparseFile) == FileAttributes.SparseFile;

        public bool IsHidden => (Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;

        public bool IsSystem => (Attributes & FileAttributes.System) == FileAttributes.System;

        public bool IsHiddenSystem => (Attributes & FileAttributes.Hidden) == FileAttributes.Hidden
            && (Attributes & FileAttributes.System) == FileAttributes.System;

        public bool IsReadOnly => (Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;

        #endregion
        #endregion
    }
}
