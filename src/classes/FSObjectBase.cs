// Shared helpers for found and existing file objects: the results sort and free-space checks.
using System;
using System.IO;
using System.Runtime.InteropServices;
using DDCore;

namespace DD.classes
{
    public static class FSObjectBase
    {
        /// <summary>
        /// The sort the user last picked in the results list, kept in the registry as "LastSort";
        /// by name ascending until then.
        /// </summary>
        public static FolderObjectSort CurrentSort
        {
            get { return (FolderObjectSort)RegistryHelper.GetIntValue("LastSort", (int)FolderObjectSort.nameAsc); }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes);

        /// <summary>
        /// The bytes the current user may still write under path; 0 when it can't be read.
        /// </summary>
        public static bool DriveFreeBytes(string path, out ulong freeBytes)
        {
            ulong total, totalFree;
            if (!GetDiskFreeSpaceEx(path, out freeBytes, out total, out totalFree))
            {
                freeBytes = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for FAT and FAT32 volumes, which can't hold files of 4 GB or more.
        /// </summary>
        public static bool isFAT(string root)
        {
            try
            {
                string format = new DriveInfo(root).DriveFormat;
                return format == "FAT" || format == "FAT32";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
