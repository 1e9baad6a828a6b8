// Stands in for the engine assembly DDCore: the session of found files (tree, filters, marks, recovery, session
// files) and the byte-to-byte backup of a source into an image file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Claunia.PropertyList;

namespace DDCore
{
    public class SessionManager
    {
        public static SessionManager shared = new SessionManager();

        public HashSet<string> EXT_PICTURE { get; } = new HashSet<string> { "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "heic", "webp", "raw", "cr2", "nef", "arw", "dng", "psd", "ico", "svg" };
        public HashSet<string> EXT_VIDEO { get; } = new HashSet<string> { "mp4", "mov", "avi", "mkv", "wmv", "m4v", "mpg", "mpeg", "3gp", "flv", "webm", "mts" };
        public HashSet<string> EXT_SOUND { get; } = new HashSet<string> { "mp3", "wav", "flac", "aac", "m4a", "ogg", "wma", "aiff", "mid" };
        public HashSet<string> EXT_TEXT { get; } = new HashSet<string> { "txt", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "pdf", "rtf", "odt", "ods", "odp", "csv", "xml", "html", "htm", "md", "pages", "key", "numbers" };
        public HashSet<string> EXT_ARCH { get; } = new HashSet<string> { "zip", "rar", "7z", "tar", "gz", "bz2", "xz", "cab", "iso", "dmg" };

        internal static FileGroupType groupForExt(string ext)
        {
            var s = shared;
            if (s.EXT_PICTURE.Contains(ext)) return FileGroupType.fgPicture;
            if (s.EXT_VIDEO.Contains(ext)) return FileGroupType.fgVideo;
            if (s.EXT_SOUND.Contains(ext)) return FileGroupType.fgAudio;
            if (s.EXT_TEXT.Contains(ext)) return FileGroupType.fgDocument;
            if (s.EXT_ARCH.Contains(ext)) return FileGroupType.fgArchive;
            return FileGroupType.fgOther;
        }

        internal readonly object sync = new object();
        internal List<AbstractFile> found = new List<AbstractFile>();
        readonly List<string> lostParts = new List<string>();
        AbstractFolder root = new AbstractFolder(), plain = new AbstractFolder();
        FolderObjectSort lastSort = FolderObjectSort.nameAsc;
        volatile bool backupStop;

        public ScanType scanType { get; internal set; }
        public bool scanComplete { get; internal set; }
        public bool saveRequired { get; internal set; }
        public bool isRecoveringNow { get; private set; }
        public bool isCalculateRecoveryChances => Scanner.shared.isCalculateRecoveryChances && isScanTypeRequireRecoveryChances(scanType);
        public bool isCalculateRecoveryChancesNow => isCalculateRecoveryChances && Scanner.shared.isBusy;
        public NSDictionary statistics { get; internal set; }
        public string currentSaveFilename { get; private set; }
        public long totalFiles { get { lock (sync) return found.Count; } }
        public ulong totalSize { get; private set; }
        public ulong selectedFiles { get; private set; }
        public ulong selectedSize { get; private set; }
        public ulong selectedSizeVault { get; private set; }
        public string[] foundLostPartitions { get { lock (sync) return lostParts.ToArray(); } }
        public int lostPartitionCount => foundLostPartitions.Length;
        public static bool ignoreDirStructure { get; set; }
        public static bool adaptiveIgnoreDirStructure { get; set; }

        public ulong recoverErrorFiles { get; private set; }
        public ulong recoverErrorSize { get; private set; }
        public RangeWithFile recoverState { get; private set; }

        public Action fileListChangedCallback { get; set; }
        public Action selectionChangedCallback { get; set; }
        public Action autosaveRequiredCallback { get; set; }

        public FileGroupType filterGroup { get; set; }
        public string[] filterExts { get; set; }
        public bool filterExtsExclude { get; set; }
        public DateTime? filterDateMin { get; set; }
        public DateTime? filterDateMax { get; set; }
        public ulong? filterSizeMin { get; set; }
        public ulong? filterSizeMax { get; set; }
        public bool filterSystem { get; set; }
        public bool filterPossibleDuplicates { get; set; }
        public RecoveryChanceFilter filterRecoveryChance { get; set; }
        public string filterLostPartition { get; set; }
        public string filterSearch { get; set; }

        public AbstractFolder structuredFiles() => root;
        public AbstractFolder plainFiles() => plain;

        /// <summary>The marked files as one flat folder; kept while a recovery unmarks what it copied, for the recovery log.</summary>
        public AbstractFolder selectedFilesFolder()
        {
            var f = selCache;
            if (f != null) return f;
            f = new AbstractFolder { Name = "" };
            lock (sync) foreach (var x in found.Where(x => x.Mark == true)) f.add(x, false);
            f.sort = lastSort;
            f.computeTotals();
            return selCache = f;
        }
        AbstractFolder selCache;

        public bool isScanTypeRequireRecoveryChances(ScanType t) => t == ScanType.stMega || t == ScanType.stDeep || t == ScanType.Photo;

        public ulong countForFileGroup(FileGroupType g)
        {
            lock (sync) return (ulong)(g == FileGroupType.fgAll ? found.Count : found.Count(f => f.fileGroupType == g));
        }

        public ulong countForFileExt(string ext)
        {
            ext = (ext ?? "").TrimStart('.').ToLowerInvariant();
            lock (sync) return (ulong)found.Count(f => extOf(f) == ext);
        }

        /// <summary>Extensions present in the group, the most frequent first.</summary>
        public string[] extFor(FileGroupType g)
        {
            lock (sync)
                return found.Where(f => g == FileGroupType.fgAll || f.fileGroupType == g).GroupBy(extOf).Where(x => x.Key != "")
                    .OrderByDescending(x => x.Count()).Select(x => x.Key).ToArray();
        }

        static string extOf(AbstractFSObject f) => Path.GetExtension(f.Name ?? "").TrimStart('.').ToLowerInvariant();

        internal void markChanged(AbstractFile f, bool on)
        {
            lock (sync)
            {
                if (!isRecoveringNow) selCache = null;
                if (on) { selectedFiles++; selectedSize += f.size; if (f.group == vaultGroup) selectedSizeVault += f.size; }
                else { selectedFiles--; selectedSize -= f.size; if (f.group == vaultGroup) selectedSizeVault -= f.size; }
            }
            if (batch > 0) batchChanged = true; else selectionChangedCallback?.Invoke();
        }

        [ThreadStatic] static int batch;
        [ThreadStatic] static bool batchChanged;

        /// <summary>Marks many files with one selection-changed call at the end.</summary>
        internal static void markMany(IEnumerable<AbstractFile> files, bool on)
        {
            batch++;
            try { foreach (var f in files) f.Mark = on; }
            finally { batch--; }
            if (batch == 0 && batchChanged) { batchChanged = false; shared.selectionChangedCallback?.Invoke(); }
        }

        /// <summary>Drops the found files; objects still held elsewhere no longer count in the selection.</summary>
        internal void clearFound()
        {
            lock (sync) { foreach (var f in found) f.owner = null; found = new List<AbstractFile>(); lostParts.Clear(); totalSize = 0; }
            selectedFiles = selectedSize = selectedSizeVault = 0;
            selCache = null;
        }

        /// <summary>Marks the files not yet recovered (or recovered with an error) and unmarks the others.</summary>
        public void checkOnlyUnrecovered()
        {
            List<AbstractFile> l;
            lock (sync) l = found.ToList();
            markMany(l.Where(f => f.recoveredFileName != null && f.error == null), false);
            markMany(l.Where(f => f.recoveredFileName == null || f.error != null), true);
        }

        internal static string existingGroup => "Existing files";
        internal static string lostGroup => Localizer.LocalizeString("msg3506");
        internal static string vaultGroup => "Recovery Vault";

        /// <summary>Adds a found file; dir is its folder path inside the group, "\" separated.</summary>
        internal AbstractFile addFound(string group, string dir, string name, ulong size, DateTime? date, string source, long rawOffset, string partition, bool system)
        {
            var f = new AbstractFile { Name = name, size = size, date = date, sourcePath = source, rawOffset = rawOffset, carved = rawOffset >= 0, group = group, IsSystem = system, owner = this };
            f.dir = dir ?? "";
            f.partitionName = partition;
            lock (sync) { found.Add(f); totalSize += size; }
            saveRequired = true;
            return f;
        }

        internal void addLostPartition(string name) { lock (sync) if (!lostParts.Contains(name)) lostParts.Add(name); }

        bool passes(AbstractFile f, HashSet<(ulong, string)> existing, HashSet<string> exts)
        {
            string ext = extOf(f);
            if (filterGroup != FileGroupType.fgAll && f.fileGroupType != filterGroup) return false;
            if (exts != null && exts.Count > 0 && exts.Contains(ext) == filterExtsExclude) return false;
            if (filterDateMin != null && (f.date == null || f.date < filterDateMin)) return false;
            if (filterDateMax != null && (f.date == null || f.date > filterDateMax)) return false;
            if (filterSizeMin != null && f.size < filterSizeMin) return false;
            if (filterSizeMax != null && f.size > filterSizeMax) return false;
            if (!filterSystem && f.IsSystem) return false;
            if (filterPossibleDuplicates && f.carved && existing.Contains((f.size, ext))) return false;
            if (filterLostPartition != null && f.partitionName != filterLostPartition) return false;
            if (!string.IsNullOrEmpty(filterSearch) && (f.Name ?? "").IndexOf(filterSearch, StringComparison.OrdinalIgnoreCase) < 0) return false;
            if (filterRecoveryChance != RecoveryChanceFilter.None)
            {
                var c = f.RecoveryChance();
                var level = c == FSObjectRecoveryChance.ExistsHigh || c == FSObjectRecoveryChance.RecoveredHigh || c == FSObjectRecoveryChance.DestroyedHigh ? RecoveryChanceFilter.High
                    : c == FSObjectRecoveryChance.ExistsAverage || c == FSObjectRecoveryChance.RecoveredAverage || c == FSObjectRecoveryChance.DestroyedAverage ? RecoveryChanceFilter.Average : RecoveryChanceFilter.Low;
                if (level != filterRecoveryChance) return false;
            }
            return true;
        }

        /// <summary>Rebuilds the structured and plain views from the found files and the filters.</summary>
        internal void rebuild()
        {
            lock (rebuildSync) rebuildNow();
        }
        readonly object rebuildSync = new object();

        void rebuildNow()
        {
            List<AbstractFile> l;
            lock (sync) l = found.ToList();
            var existing = new HashSet<(ulong, string)>(l.Where(f => !f.carved).Select(f => (f.size, extOf(f))));
            var r = new AbstractFolder { Name = "" };
            var p = new AbstractFolder { Name = "" };
            var dirs = new Dictionary<string, AbstractFolder>(StringComparer.OrdinalIgnoreCase);
            var exts = filterExts?.Select(e => (e ?? "").TrimStart('.').ToLowerInvariant()).ToHashSet();
            foreach (var f in l.Where(f => passes(f, existing, exts)))
            {
                string key = f.group;
                if (!dirs.TryGetValue(key, out var d)) { d = new AbstractFolder { Name = f.group }; r.add(d); dirs[key] = d; }
                foreach (var part in (f.dir ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries))
                {
                    key += "\\" + part;
                    if (!dirs.TryGetValue(key, out var sub)) { sub = new AbstractFolder { Name = part }; d.add(sub); dirs[key] = sub; }
                    d = sub;
                }
                d.add(f);
                p.add(f, false);
            }
            r.sort = lastSort;
            p.sort = lastSort;
            r.computeTotals();
            p.computeTotals();
            root = r;
            plain = p;
        }

        public void updateFiles(Func<Range, bool> progress, Action<string> complete)
        {
            var ctx = SynchronizationContext.Current;
            lastSort = root.sort == FolderObjectSort.fsNone ? lastSort : root.sort;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string err = null;
                try { rebuild(); } catch (Exception e) { err = e.Message; }
                post(ctx, () => complete?.Invoke(err));
            });
        }

        internal static void post(SynchronizationContext ctx, Action a) { if (ctx != null) ctx.Post(_ => a(), null); else a(); }
        internal static bool send(SynchronizationContext ctx, Func<bool> f)
        {
            if (ctx == null) return f();
            bool r = true;
            ctx.Send(_ => { try { r = f(); } catch (Exception e) { Logger.Info("callback: " + e.Message); } }, null);
            return r;
        }

        /// <summary>Clears the whole session: found files, counters, filters, state, the selected source.</summary>
        public void reset()
        {
            clearFound();
            root = new AbstractFolder(); plain = new AbstractFolder();
            recoverErrorFiles = recoverErrorSize = 0; recoverState = null;
            filterGroup = FileGroupType.fgAll; filterExts = null; filterExtsExclude = false; filterDateMin = filterDateMax = null;
            filterSizeMin = filterSizeMax = null; filterSystem = false; filterPossibleDuplicates = false;
            filterRecoveryChance = RecoveryChanceFilter.None; filterLostPartition = null; filterSearch = null;
            scanType = ScanType.stNone; scanComplete = false; saveRequired = false; statistics = null; currentSaveFilename = null;
            loadedDiskUID = null;
            DisksEnumerator.shared.selected = null;
            Scanner.shared.setResume(ScanType.stNone, 0);
        }

        /// <summary>Copies a found file's bytes to target; onBytes gets the bytes copied so far and may stop the copy.</summary>
        internal static void copyOut(AbstractFile f, string target, Func<long, bool> onBytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var src = f.OpenData())
            using (var dst = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                var buf = new byte[1 << 20];
                long done = 0;
                int n;
                while ((n = src.Read(buf, 0, buf.Length)) > 0)
                {
                    dst.Write(buf, 0, n);
                    done += n;
                    if (onBytes != null && !onBytes(done)) throw new OperationCanceledException();
                }
            }
            if (f.date.HasValue) File.SetLastWriteTime(target, f.date.Value);
        }

        /// <summary>Copies every marked file into destFolder, keeping the folders unless ignoreDirStructure.</summary>
        public void recoverFiles(string destFolder, Func<RangeWithFile, bool> progress, Action<string> complete)
        {
            var ctx = SynchronizationContext.Current;
            List<AbstractFile> files;
            lock (sync) files = found.Where(f => f.Mark == true).ToList();
            selectedFilesFolder();
            string adaptive = adaptiveIgnoreDirStructure ? root.adaptiveRoot.fileName : "";
            isRecoveringNow = true;
            recoverErrorFiles = recoverErrorSize = 0;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                ulong total = (ulong)files.Sum(f => (decimal)f.size), doneBytes = 0;
                ulong i = 0;
                string err = null;
                try
                {
                    foreach (var f in files)
                    {
                        string rel = ignoreDirStructure ? f.Name : f.fileName;
                        if (!ignoreDirStructure && adaptive != "" && rel.StartsWith(adaptive + "\\")) rel = rel.Substring(adaptive.Length);
                        string target = targetFor(destFolder, rel);
                        if (ignoreDirStructure) target = unique(target);
                        var file = f;
                        ulong before = doneBytes;
                        if (!send(ctx, () => progress == null || progress(new RangeWithFile(i, (ulong)files.Count, before, total, file)))) { break; }
                        try
                        {
                            copyOut(f, target, n => true);
                            f.recoveredFileName = "\\" + Path.GetRelativePath(destFolder, target).Replace(Path.DirectorySeparatorChar, '\\');
                            f.error = null;
                            f.Mark = false;
                        }
                        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException)
                        {
                            f.error = e.Message;
                            recoverErrorFiles++;
                            recoverErrorSize += f.size;
                        }
                        doneBytes += f.size;
                        i++;
                    }
                }
                catch (Exception e) { err = e.Message; }
                recoverState = new RangeWithFile(i, (ulong)files.Count, doneBytes, total, null);
                isRecoveringNow = false;
                saveRequired = true;
                post(ctx, () => complete?.Invoke(err));
            });
        }

        /// <summary>dest joined with the "\\" separated path rel, each part made a valid file name.</summary>
        internal static string targetFor(string dest, string rel)
            => Path.Combine(new[] { dest }.Concat(rel.Split('\\', StringSplitOptions.RemoveEmptyEntries).Select(DiskInfo.fixFileName)).ToArray());

        static string unique(string path)
        {
            if (!File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            for (int k = 1; ; k++) { string p = Path.Combine(dir, $"{name} ({k}){ext}"); if (!File.Exists(p)) return p; }
        }

        // Session file: "DDSESSION1\n", 4-byte header length, header plist (XML), then the file list plist (XML).
        static readonly byte[] magic = Encoding.ASCII.GetBytes("DDSESSION1\n");
        string loadedDiskUID;

        NSDictionary header()
        {
            var d = DisksEnumerator.shared.selected;
            return new NSDictionary
            {
                { "diskName", new NSString(d?.label ?? loadedName ?? "") },
                { "diskUID", new NSString(d?.diskUID ?? loadedDiskUID ?? "") },
                { "size", new NSNumber((long)totalSize) },
                { "files", new NSNumber(totalFiles) },
                { "lost", new NSNumber(lostPartitionCount) },
                { "completed", new NSNumber(scanComplete) },
                { "isCancelled", new NSNumber(Scanner.shared.isCancelled) },
                { "scanType", new NSNumber((int)scanType) },
                { "diskType", new NSNumber((int)(d?.diskType ?? loadedDiskType)) },
                { "resumeType", new NSNumber((int)Scanner.shared.resumeType) },
                { "resumeOffset", new NSNumber(Scanner.shared.resumeOffset) },
            };
        }
        string loadedName; DiskType loadedDiskType;

        public void saveSession(string path, Func<Range, bool> progress, Action<string> complete)
        {
            var ctx = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string err = null;
                try
                {
                    List<AbstractFile> l;
                    lock (sync) l = found.ToList();
                    var arr = new NSArray(l.Count);
                    foreach (var f in l)
                        arr.Add(new NSDictionary
                        {
                            { "n", new NSString(f.Name) }, { "d", new NSString(f.dir ?? "") }, { "g", new NSString(f.group) },
                            { "p", new NSString(f.partitionName ?? "") }, { "s", new NSNumber((long)f.size) }, { "t", new NSNumber(f.date?.Ticks ?? 0) },
                            { "src", new NSString(f.sourcePath ?? "") }, { "o", new NSNumber(f.rawOffset) }, { "sys", new NSNumber(f.IsSystem) },
                            { "m", new NSNumber(f.Mark == true) }, { "r", new NSString(f.recoveredFileName ?? "") }, { "e", new NSString(f.error ?? "") },
                        });
                    var body = new NSDictionary { { "files", arr }, { "lostPartitions", new NSArray(foundLostPartitions.Select(x => (NSObject)new NSString(x)).ToArray()) } };
                    byte[] h = Encoding.UTF8.GetBytes(header().ToXmlPropertyList()), b = Encoding.UTF8.GetBytes(body.ToXmlPropertyList());
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    using (var fs = new FileStream(path, FileMode.Create))
                    {
                        fs.Write(magic); fs.Write(BitConverter.GetBytes(h.Length)); fs.Write(h); fs.Write(b);
                    }
                    currentSaveFilename = path;
                    saveRequired = false;
                }
                catch (Exception e) { err = e.Message; }
                post(ctx, () => complete?.Invoke(err));
            });
        }

        static NSDictionary readHeader(Stream s)
        {
            var m = new byte[magic.Length];
            if (s.Read(m, 0, m.Length) != m.Length || !m.SequenceEqual(magic)) throw new InvalidDataException("Not a session file");
            var lb = new byte[4];
            s.ReadExactly(lb);
            var h = new byte[BitConverter.ToInt32(lb, 0)];
            s.ReadExactly(h);
            return (NSDictionary)PropertyListParser.Parse(h);
        }

        /// <summary>The summary a saved session holds, or null when the file can't be read.</summary>
        public NSDictionary statForSession(string path)
        {
            try { using var s = File.OpenRead(path); return readHeader(s); }
            catch (Exception e) { Logger.Info("statForSession " + path + ": " + e.Message); return null; }
        }

        public void loadSession(string path, Func<Range, bool> progress, Action<string> complete)
        {
            var ctx = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string err = null;
                try
                {
                    NSDictionary h, body;
                    using (var s = File.OpenRead(path))
                    {
                        h = readHeader(s);
                        var rest = new MemoryStream();
                        s.CopyTo(rest);
                        body = (NSDictionary)PropertyListParser.Parse(rest.ToArray());
                    }
                    reset();
                    var arr = (NSArray)body["files"];
                    var toMark = new List<AbstractFile>();
                    ulong n = 0;
                    foreach (NSDictionary d in arr)
                    {
                        long t = ((NSNumber)d["t"]).ToLong();
                        var f = addFound(d["g"].ToString(), d["d"].ToString(), d["n"].ToString(), (ulong)((NSNumber)d["s"]).ToLong(), t == 0 ? (DateTime?)null : new DateTime(t),
                            d["src"].ToString(), ((NSNumber)d["o"]).ToLong(), d["p"].ToString() == "" ? null : d["p"].ToString(), ((NSNumber)d["sys"]).ToBool());
                        f.recoveredFileName = d["r"].ToString() == "" ? null : d["r"].ToString();
                        f.error = d["e"].ToString() == "" ? null : d["e"].ToString();
                        if (((NSNumber)d["m"]).ToBool()) toMark.Add(f);
                        if (++n % 5000 == 0 && !send(ctx, () => progress == null || progress(new RangeWithStage(n, (ulong)arr.Count, null)))) throw new OperationCanceledException();
                    }
                    markMany(toMark, true);
                    foreach (var x in (NSArray)body["lostPartitions"]) addLostPartition(x.ToString());
                    scanType = (ScanType)((NSNumber)h["scanType"]).ToInt();
                    scanComplete = ((NSNumber)h["completed"]).ToBool();
                    loadedDiskUID = h["diskUID"].ToString();
                    loadedName = h["diskName"].ToString();
                    loadedDiskType = (DiskType)((NSNumber)h["diskType"]).ToInt();
                    statistics = h;
                    Scanner.shared.setResume((ScanType)((NSNumber)h["resumeType"]).ToInt(), ((NSNumber)h["resumeOffset"]).ToLong());
                    currentSaveFilename = path;
                    if (Path.GetExtension(path).Equals(".ddwscan", StringComparison.OrdinalIgnoreCase))
                    {
                        currentSaveFilename = Path.ChangeExtension(path, ".ddscan");
                        File.Copy(path, currentSaveFilename, true);
                    }
                    rebuild();
                    saveRequired = false;
                }
                catch (Exception e) { err = e.Message; }
                post(ctx, () => complete?.Invoke(err));
            });
        }

        /// <summary>The source of the loaded session if it is attached now, else null (offline).</summary>
        public DiskInfo partitionForLoadedSession() => loadedDiskUID == null ? null : DisksEnumerator.shared.getDiskByUID(loadedDiskUID);

        /// <summary>Copies bytes [location, location+length) of the selected source into imagePath, continuing an existing file.</summary>
        public void backup2dmg(string imagePath, RangeBackup range, Func<Range, bool> progress, Action<string> complete)
        {
            var ctx = SynchronizationContext.Current;
            var disk = DisksEnumerator.shared.selected;
            backupStop = false;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string err = null;
                var bad = new List<RangeInfo>();
                try
                {
                    using var src = disk.openRaw();
                    using var dst = new FileStream(imagePath, FileMode.Append, FileAccess.Write);
                    ulong done = (ulong)dst.Length;
                    int sector = Math.Max(512, disk.sectorSize);
                    var buf = new byte[1 << 20];
                    range.stage = 0; range.nextReadSector = -1;
                    var last = DateTime.MinValue;
                    while (done < range.length && !backupStop)
                    {
                        int want = (int)Math.Min((ulong)buf.Length, range.length - done);
                        int got;
                        try
                        {
                            src.Position = (long)(range.location + done);
                            got = src.Read(buf, 0, want);
                            if (got <= 0) { err = "Unexpected end of the source"; break; }
                        }
                        catch (IOException)
                        {
                            if (disk.removed()) { range.disconnectDetected = true; err = "The source was disconnected"; break; }
                            got = Math.Min(want, sector);
                            Array.Clear(buf, 0, got);
                            bad.Add(new RangeInfo(done, done + (ulong)got));
                            range.badList = bad.ToArray();
                            disk.badBlocks++;
                            DisksEnumerator.shared.changed(disk);
                        }
                        dst.Write(buf, 0, got);
                        done += (ulong)got;
                        if ((DateTime.Now - last).TotalMilliseconds < 200 && done < range.length) continue;
                        last = DateTime.Now;
                        var snap = new RangeBackup { location = done, length = range.length, badList = bad.ToArray(), nextReadSector = -1, stage = 0 };
                        if (!send(ctx, () => progress == null || progress(snap))) { err = "The backup was cancelled"; break; }
                    }
                }
                catch (Exception e) { err = e.Message; }
                post(ctx, () => complete?.Invoke(err));
            });
        }

        /// <summary>Ends the copy early (pause); the file stays for a later append.</summary>
        public void stopBackup() => backupStop = true;
    }
}
