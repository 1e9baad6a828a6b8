using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using DiskDrill;

namespace DD.classes.Cleanup
{
    /// <summary>
    /// File work of the clean-up: measures a folder, deletes or moves an item with System.IO and
    /// sends an item to the Recycle Bin through the shell's IFileOperation.
    /// </summary>
    public static class FileOperation
    {
        static readonly Guid CLSID_FileOperation = new Guid("3ad05575-8857-4850-9277-11b85bdb8e09");

        /// <summary>
        /// Sums the sizes of all files under the folder, hidden and system ones included, without
        /// following links. A cancel through the folder's token or the run's (all) leaves Size as it was.
        /// </summary>
        public static void CalculateFolderSize(CustomFolder folder, CancellationTokenSource all = null)
        {
            // The source is polled, not its Token: quick-access folders share their loader's, disposed by now.
            var cancel = folder.CancelToken;
            ulong size = 0;
            foreach (var file in new DirectoryInfo(folder.FullPath).EnumerateFiles("*", Entries(true)))
            {
                if (cancel != null && cancel.IsCancellationRequested || all != null && all.IsCancellationRequested)
                    return;
                size += (ulong)file.Length;
            }
            folder.Size = size;
        }

        /// <summary>
        /// Every entry, hidden and system ones included; a recursive walk skips links so nothing is
        /// counted twice and no loop is entered.
        /// </summary>
        internal static EnumerationOptions Entries(bool recurse) => new EnumerationOptions
        {
            RecurseSubdirectories = recurse, IgnoreInaccessible = true, AttributesToSkip = recurse ? FileAttributes.ReparsePoint : 0
        };

        /// <summary>
        /// Deletes a file or a folder with its contents for good, read-only ones included. A link is
        /// removed itself, never what it points to.
        /// </summary>
        public static void Delete(string path)
        {
            var attr = File.GetAttributes(path);
            bool dir = (attr & FileAttributes.Directory) != 0;
            if (dir && (attr & FileAttributes.ReparsePoint) == 0)
                foreach (var entry in Directory.EnumerateFileSystemEntries(path, "*", Entries(false)))
                    Delete(entry);
            if ((attr & FileAttributes.ReadOnly) != 0)
                File.SetAttributes(path, attr & ~FileAttributes.ReadOnly);
            if (dir)
                Directory.Delete(path);
            else
                File.Delete(path);
        }

        /// <summary>
        /// Moves a file or folder into the target folder; a name already taken there gets " (2)",
        /// " (3)" and so on. A folder going to another volume is copied and then deleted.
        /// </summary>
        public static void Move(string path, string targetFolder)
        {
            var target = Path.Combine(targetFolder, Path.GetFileName(path));
            for (int i = 2; File.Exists(target) || Directory.Exists(target); i++)
                target = Path.Combine(targetFolder, string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(path), i, Path.GetExtension(path)));

            if (!Directory.Exists(path))
                File.Move(path, target);
            else if (string.Equals(Path.GetPathRoot(Path.GetFullPath(path)), Path.GetPathRoot(Path.GetFullPath(target)), StringComparison.OrdinalIgnoreCase))
                Directory.Move(path, target);
            else
            {
                Copy(path, target);
                Delete(path);
            }
        }

        static void Copy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var entry in new DirectoryInfo(source).EnumerateFileSystemInfos("*", Entries(false)))
            {
                if (entry is FileInfo file)
                    file.CopyTo(Path.Combine(target, entry.Name));
                else if ((entry.Attributes & FileAttributes.ReparsePoint) == 0)
                    Copy(entry.FullName, Path.Combine(target, entry.Name));
            }
        }

        /// <summary>
        /// Sends a file or folder to the Recycle Bin with the shell, without dialogs except the
        /// shell's warning when an item would be destroyed instead of recycled. IFileOperation
        /// works only in a single-threaded apartment, so it runs on one of its own.
        /// </summary>
        public static void Recycle(string path)
        {
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException();
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var op = (IFileOperation)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_FileOperation));
                    using var opReleaser = new ComReleaser<IFileOperation>(op);
                    op.SetOperationFlags(FileOperationFlags.FOF_NOCONFIRMATION | FileOperationFlags.FOF_NOERRORUI | FileOperationFlags.FOF_SILENT |
                        FileOperationFlags.FOF_ALLOWUNDO | FileOperationFlags.FOF_WANTNUKEWARNING | FileOperationFlags.FOFX_RECYCLEONDELETE | FileOperationFlags.FOFX_EARLYFAILURE);
                    SHCreateItemFromParsingName(path, IntPtr.Zero, typeof(IShellItem).GUID, out IShellItem item);
                    using var itemReleaser = new ComReleaser<IShellItem>(item);
                    op.DeleteItem(item, IntPtr.Zero);
                    op.PerformOperations();
                    if (op.GetAnyOperationsAborted())
                        throw new COMException(null, unchecked((int)CopyEngineResult.COPYENGINE_E_USER_CANCELLED));
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        static extern void SHCreateItemFromParsingName(string pszPath, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem ppv);

        [ComImport, Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellItem
        {
        }

        /// <summary>
        /// The methods before DeleteItem only hold their places in the interface's table.
        /// </summary>
        [ComImport, Guid("947aab5f-0a5c-4c13-b4d6-4bf7836fc9f8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IFileOperation
        {
            void Advise(); void Unadvise();
            void SetOperationFlags(FileOperationFlags flags);
            void SetProgressMessage(); void SetProgressDialog(); void SetProperties(); void SetOwnerWindow();
            void ApplyPropertiesToItem(); void ApplyPropertiesToItems(); void RenameItem(); void RenameItems();
            void MoveItem(); void MoveItems(); void CopyItem(); void CopyItems();
            void DeleteItem(IShellItem item, IntPtr sink);
            void DeleteItems(); void NewItem();
            void PerformOperations();
            [return: MarshalAs(UnmanagedType.Bool)] bool GetAnyOperationsAborted();
        }
    }
}
