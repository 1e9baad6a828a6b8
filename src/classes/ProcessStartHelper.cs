using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace DD.classes
{
    /// <summary>
    /// Starts shell programs: the "Open with" dialog for a file, and Explorer with an item
    /// selected in its folder.
    /// </summary>
    public static class ProcessStartHelper
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ILCreateFromPathW(string pszPath);

        [DllImport("shell32.dll")]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr[] apidl, uint dwFlags);

        [DllImport("shell32.dll")]
        private static extern void ILFree(IntPtr pidl);

        /// <summary>
        /// Shows the system "Open with" dialog for the file; waits until it closes if asked to.
        /// </summary>
        public static void OpenWithDialog(string path, bool wait)
        {
            var p = Process.Start(new ProcessStartInfo("rundll32.exe", $"shell32.dll,OpenAs_RunDLL {path}"));
            if (wait) p?.WaitForExit();
        }

        /// <summary>
        /// Opens the folder in Explorer with the file selected; without the file only the folder
        /// opens.
        /// </summary>
        public static void OpenFolderAndSelectItem(string folderPath, string filePath)
        {
            IntPtr folder = ILCreateFromPathW(folderPath);
            IntPtr file = File.Exists(filePath) || Directory.Exists(filePath) ? ILCreateFromPathW(filePath) : IntPtr.Zero;
            try
            {
                if (folder == IntPtr.Zero) throw new FileNotFoundException(folderPath);
                int hr = file == IntPtr.Zero ? SHOpenFolderAndSelectItems(folder, 0, null, 0) : SHOpenFolderAndSelectItems(folder, 1, new[] { file }, 0);
                Marshal.ThrowExceptionForHR(hr);
            }
            finally
            {
                if (folder != IntPtr.Zero) ILFree(folder);
                if (file != IntPtr.Zero) ILFree(file);
            }
        }
    }
}
