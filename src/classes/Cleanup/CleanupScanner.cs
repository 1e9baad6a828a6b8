using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DD.Commands;
using DDCore;
using DiskDrill;
using static DDCore.Localizer;
using Strings = DD.Resources.Strings.Default_aspx;

namespace DD.classes.Cleanup
{
    /// <summary>
    /// Scans a volume or a custom folder in the background for the clean-up screens. It builds the
    /// ExistingFolder/ExistingFile tree with sizes and file counts, the large files of each
    /// category and the path indexes, and keeps the caddy of items chosen for removal. Progress and
    /// completion reach the caller through the synchronization context of the thread that called
    /// Start, that is the UI thread; without one they run on the scan thread.
    /// </summary>
    public class CleanupScanner : IDisposable
    {
        /// <summary>
        /// Files of this size and more are listed among the large files.
        /// </summary>
        const ulong LargeFileSize = 100UL << 20;

        CancellationTokenSource cancel;
        bool reset;
        Dictionary<CopyEngineResult, string> operationErrors;

        public ExistingFolder rootFolder { get; private set; }
        public DiskInfo scannedDisk { get; private set; }
        public CustomFolder scannedFolder { get; private set; }
        public string scannedPath { get; private set; }
        public bool IsUNC => scannedPath != null && scannedPath.StartsWith(@"\\");
        public bool IsOffline => scannedPath != null && !Directory.Exists(scannedPath);
        /// <summary>
        /// False once the scanner has been reset or disposed.
        /// </summary>
        public bool IsExists => !reset;

        public List<AbstractFSObject> Caddy { get; } = new List<AbstractFSObject>();
        public ulong SizeForRemove { get; set; }
        public ulong CountForRemove { get; set; }
        public ulong SourceDiskTotalNumberOfBytes { get; private set; }
        public ulong SourceDiskFreeNumberOfBytes { get; private set; }

        /// <summary>
        /// Every file and folder of the tree by its full path (fileName).
        /// </summary>
        public ConcurrentDictionary<string, ExistingFile> FilesDictionary { get; } = new ConcurrentDictionary<string, ExistingFile>();
        public ConcurrentDictionary<string, ExistingFolder> FoldersDictionary { get; } = new ConcurrentDictionary<string, ExistingFolder>();

        /// <summary>
        /// Virtual folders of the large files, all of them and by category, largest first. Their
        /// files keep their real parents.
        /// </summary>
        public ExistingFolder largeObjectsAll { get; private set; }
        public ExistingFolder largeObjectsPictures { get; private set; }
        public ExistingFolder largeObjectsVideo { get; private set; }
        public ExistingFolder largeObjectsArchives { get; private set; }
        public ExistingFolder largeObjectsDocuments { get; private set; }
        public ExistingFolder largeObjectsAudio { get; private set; }
        public ExistingFolder largeObjectsOther { get; private set; }

        /// <summary>
        /// Texts for the results a removal reports; others fall back to a general I/O text.
        /// </summary>
        public Dictionary<CopyEngineResult, string> OperationErrors => operationErrors ??= new Dictionary<CopyEngineResult, string>
        {
            { CopyEngineResult.COPYENGINE_E_ACCESS_DENIED_SRC, Strings.msg3668 },
            { CopyEngineResult.COPYENGINE_E_ACCESSDENIED_READONLY, Strings.msg3668 },
            { CopyEngineResult.COPYENGINE_E_REQUIRES_ELEVATION, Strings.msg3668 },
            { CopyEngineResult.COPYENGINE_E_USER_CANCELLED, Strings.msg0262 },
            { CopyEngineResult.COPYENGINE_E_CANCELLED, Strings.msg0262 },
            { CopyEngineResult.COPYENGINE_E_CANT_REACH_SOURCE, new FileNotFoundException().Message },
        };

        /// <summary>
        /// Starts the scan of a DiskInfoWrapper's volume or a CustomFolder and returns at once.
        /// progress returning false stops the scan; complete gets null, or the error text with
        /// rootFolder left null.
        /// </summary>
        public void Start(object target, Func<RangeWithStage, bool> progress, Action<string> complete)
        {
            scannedFolder = target as CustomFolder;
            if (scannedFolder != null)
                scannedPath = scannedFolder.FullPath;
            else
            {
                scannedDisk = DiskOf(target);
                scannedPath = scannedDisk?.VolumeDosPath;
            }

            var context = SynchronizationContext.Current;
            cancel = new CancellationTokenSource();
            var token = cancel.Token;
            Task.Run(() =>
            {
                string error = null;
                try
                {
                    Scan(range => progress == null || OnContext(context, () => progress(range)), token);
                }
                catch (UnauthorizedAccessException)
                {
                    error = Strings.msg3668;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                if (error != null)
                    rootFolder = null;
                if (complete != null)
                    OnContext(context, () => { complete(error); return true; });
            });
        }

        /// <summary>
        /// The wrapper is a WPF type, so it is only touched when the target is not a folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DiskInfo DiskOf(object target) => (target as DiskInfoWrapper)?.dInfo;

        static bool OnContext(SynchronizationContext context, Func<bool> call)
        {
            if (context == null)
                return call();
            bool result = true;
            context.Send(_ => result = call(), null);
            return result;
        }

        void Scan(Func<RangeWithStage, bool> progress, CancellationToken token)
        {
            var path = scannedPath ?? throw new DirectoryNotFoundException();
            // Reading the top level first turns a folder that cannot be read into an error.
            Directory.EnumerateFileSystemEntries(path).Any();
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                SourceDiskTotalNumberOfBytes = (ulong)drive.TotalSize;
                SourceDiskFreeNumberOfBytes = (ulong)drive.TotalFreeSpace;
            }
            catch (Exception)
            {
            }
            ulong used = SourceDiskTotalNumberOfBytes - Math.Min(SourceDiskFreeNumberOfBytes, SourceDiskTotalNumberOfBytes);

            var large = new List<ExistingFile>();
            var root = new ExistingFolder(path, null);
            FoldersDictionary[root.fileName] = root;
            rootFolder = root;

            var clock = Stopwatch.StartNew();
            var folders = new Stack<ExistingFolder>();
            folders.Push(root);
            while (folders.Count > 0)
            {
                var folder = folders.Pop();
                FileSystemInfo[] entries;
                try
                {
                    entries = new DirectoryInfo(folder.fileName).GetFileSystemInfos("*", FileOperation.Entries(false));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // A folder that cannot be read, or is gone by now, stays empty.
                    continue;
                }
                foreach (var entry in entries)
                {
                    if (token.IsCancellationRequested)
                        return;
                    if (entry is DirectoryInfo)
                    {
                        // A link or junction is left out: what it points to is counted where it lies.
                        if ((entry.Attributes & FileAttributes.ReparsePoint) != 0)
                            continue;
                        var sub = new ExistingFolder(entry.FullName, folder);
                        FoldersDictionary[sub.fileName] = sub;
                        folders.Push(sub);
                        continue;
                    }
                    var file = new ExistingFile(entry.FullName, folder);
                    FilesDictionary[file.fileName] = file;
                    for (var p = folder; p != null; p = p.parent)
                    {
                        p.size += file.size;
                        p.allCount++;
                        p.RawSize += file.size;
                        p.RawCount++;
                    }
                    if (file.size >= LargeFileSize)
                        large.Add(file);
                }
                if (progress != null && clock.ElapsedMilliseconds >= 100)
                {
                    clock.Restart();
                    // A folder has no known total, so its progress only counts.
                    var length = scannedFolder != null ? 0 : Math.Max(used, root.size);
                    if (!progress(new RangeWithStage(root.size, length, folder.fileName)))
                        return;
                }
            }

            large.Sort((x, y) => y.size.CompareTo(x.size));
            largeObjectsAll = LargeFolder(FileGroupType.fgAll, large);
            largeObjectsPictures = LargeFolder(FileGroupType.gtPictures, large);
            largeObjectsVideo = LargeFolder(FileGroupType.gtVideos, large);
            largeObjectsArchives = LargeFolder(FileGroupType.gtArchives, large);
            largeObjectsDocuments = LargeFolder(FileGroupType.gtDocs, large);
            largeObjectsAudio = LargeFolder(FileGroupType.gtMusic, large);
            largeObjectsOther = LargeFolder(FileGroupType.gtOther, large);
        }

        ExistingFolder LargeFolder(FileGroupType type, List<ExistingFile> files)
        {
            var folder = new ExistingFolder(scannedPath, null) { FolderType = type };
            // Kinds without a category of their own (group None) count as other files.
            folder.children.AddRange(files.Where(f => type == FileGroupType.fgAll || f.fileGroupType == type ||
                type == FileGroupType.gtOther && f.fileGroupType == FileGroupType.None));
            Recount(folder);
            return folder;
        }

        /// <summary>
        /// Sets a folder's totals from its children, whose totals must be right already.
        /// </summary>
        static void Recount(ExistingFolder folder)
        {
            ulong size = 0, count = 0;
            foreach (var child in folder.children)
            {
                size += child.size;
                count += child is ExistingFolder sub ? sub.RawCount : 1;
            }
            folder.size = folder.RawSize = size;
            folder.RawCount = count;
            folder.allCount = (int)count;
        }

        /// <summary>
        /// Brings the tree up to date after a removal: removed items leave the tree, the large
        /// lists and the path indexes, and the totals of every folder are counted again.
        /// </summary>
        public void SetNeedRecalcSize()
        {
            if (rootFolder == null)
                return;
            Prune(rootFolder);
            foreach (var folder in new[] { largeObjectsAll, largeObjectsPictures, largeObjectsVideo, largeObjectsArchives, largeObjectsDocuments, largeObjectsAudio, largeObjectsOther })
            {
                if (folder == null)
                    continue;
                folder.children.RemoveAll(f => f.Removed || !FilesDictionary.ContainsKey(f.fileName));
                Recount(folder);
            }
        }

        void Prune(ExistingFolder folder)
        {
            folder.children.RemoveAll(child =>
            {
                if (!child.Removed)
                    return false;
                Forget(child);
                return true;
            });
            foreach (var sub in folder.children.OfType<ExistingFolder>())
                Prune(sub);
            Recount(folder);
        }

        void Forget(AbstractFSObject item)
        {
            if (item is ExistingFolder folder)
            {
                FoldersDictionary.TryRemove(folder.fileName, out _);
                foreach (var child in folder.children)
                    Forget(child);
            }
            else
                FilesDictionary.TryRemove(item.fileName, out _);
        }

        /// <summary>
        /// Clears the marks and the tiles of every object, as a new result view starts.
        /// </summary>
        public void ResetFSObjects()
        {
            foreach (var file in FilesDictionary.Values)
            {
                file.Mark = false;
                file.ViewObject = null;
            }
            foreach (var folder in FoldersDictionary.Values)
                folder.ViewObject = null;
        }

        /// <summary>
        /// Stops a running scan and empties the caddy; the scanner then no longer exists for the
        /// screens.
        /// </summary>
        public void ResetScaner()
        {
            cancel?.Cancel();
            Caddy.Clear();
            SizeForRemove = CountForRemove = 0;
            reset = true;
        }

        public void Dispose()
        {
            ResetScaner();
            rootFolder = null;
            FilesDictionary.Clear();
            FoldersDictionary.Clear();
            largeObjectsAll = largeObjectsPictures = largeObjectsVideo = largeObjectsArchives = largeObjectsDocuments = largeObjectsAudio = largeObjectsOther = null;
        }

        /// <summary>
        /// Asks whether to leave the results although items wait in the caddy; true means leave.
        /// </summary>
        public bool ShowExitMessage()
        {
            var box = new CustomMessageBoxWindow(LocalizeString("msg3670"), Strings.msgalert, MessageBoxButton.YesNo, MessageBoxImage.Warning)
            {
                YesButtonText = Strings.msgyes,
                NoButtonText = Strings.msgno,
            };
            box.ShowDialog();
            return box.Result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Tells that the scanned disk or folder is gone, stops the scan and goes home.
        /// </summary>
        public void ShowOfflineMessageAndExit()
        {
            cancel?.Cancel();
            new CustomMessageBoxWindow(scannedDisk != null ? Strings.msg3233 : Strings.msg3427, Strings.msgerror, MessageBoxButton.OK, MessageBoxImage.Warning)
            {
                OkButtonText = Strings.msgok
            }.ShowDialog();
            Global.Instance.MainCommand.Execute(MainCommands.cmdHome);
        }
    }
}
