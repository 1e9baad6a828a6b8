// Stands in for the engine assembly DDCore: the scanner. It walks a volume's folders, finds JPEG and PNG files by their
// signatures in the raw bytes, finds FAT and NTFS boot sectors (lost partitions) and counts MP4 boxes (GPR).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DDCore
{
    public enum GprCameraType { ctUndefined = -1, ctGoPro = 1, ctDJI = 2, ctOther = 3 }
    public enum GprCameraTypeIssue { None, CamerNotFoundDisplayComboAllCameras, CamerNotFoundTypeSelectedByUser, CameraTypeDetectedDisplayComboDetectedCameras, VideoParamsDetectedTypeSelectedByUser }

    public class ClusterParametersSuggested
    {
        public ulong size { get; internal set; }
        public ulong start { get; internal set; }
        public int numberOfMatchingFiles { get; internal set; }
    }

    public class Scanner
    {
        public static Scanner shared = new Scanner();

        readonly Stopwatch watch = new Stopwatch();
        volatile bool stopRequested;
        internal ScanType resumeType = ScanType.stNone;
        internal long resumeOffset;
        bool walkDone;
        SynchronizationContext ctx;
        ScanProgressCallback progress;
        DateTime lastProgress, lastRebuild, lastAutosave;

        public bool isBusy { get; private set; }
        public bool userCancelled { get; private set; }
        public bool isCancelled { get; private set; }
        public bool canResume { get; private set; }
        public bool canPaused => isBusy && pausable(current);
        public bool isCalculateRecoveryChances { get; set; }
        public bool scanFreeSpaceOnly { get; set; }
        public double elapsedTime => watch.Elapsed.TotalSeconds;
        public long startScan { get; private set; }
        public GprScanner gprScanner { get; private set; }
        /// <summary>True while a partition (not a whole disk) is scanned.</summary>
        public bool needNotifyAboutDiskScan => DisksEnumerator.shared.selected?.parentDisk != null;
        ScanType current;

        static bool pausable(ScanType t) => t == ScanType.stMega || t == ScanType.stDeep || t == ScanType.stGpr;

        /// <summary>Lets a loaded session that was paused continue where it stopped.</summary>
        internal void setResume(ScanType t, long offset)
        {
            resumeType = t; resumeOffset = offset; walkDone = true;
            canResume = t != ScanType.stNone && !SessionManager.shared.scanComplete;
            isCancelled = userCancelled = canResume;
        }

        public void cancelScan() { if (isBusy) stopRequested = true; }

        public void beginScan(ScanType type, ScanProgressCallback progress, CompleteCallback complete)
        {
            if (isBusy) return;
            ctx = SynchronizationContext.Current;
            this.progress = progress;
            var disk = DisksEnumerator.shared.selected;
            var session = SessionManager.shared;
            bool lostOnly = type == ScanType.stLost || type == ScanType.FindLostPartition;
            // The app resumes a paused all-methods scan with stDeep: it continues as the scan that was paused.
            bool resume = canResume && (type == resumeType || (type == ScanType.stDeep && resumeType == ScanType.stMega));
            if (resume) type = resumeType;
            if (resume && (type == ScanType.stMega || type == ScanType.stDeep) && !walkDone) resume = false;
            if (!resume) { resumeOffset = 0; walkDone = false; watch.Reset(); }
            if (!resume && !lostOnly) { session.clearFound(); session.rebuild(); }
            if (type == ScanType.stGpr && (!resume || gprScanner == null)) gprScanner = new GprScanner(disk);
            if (type != ScanType.FindLostPartition) session.scanType = type;
            session.scanComplete = false;
            session.statistics = null;
            current = type;
            lastProgress = lastRebuild = DateTime.MinValue;
            lastAutosave = DateTime.Now;
            isBusy = true; userCancelled = false; isCancelled = false; canResume = false; stopRequested = false;
            startScan = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            watch.Start();
            var t = new Thread(() =>
            {
                string err = null;
                try
                {
                    if (disk == null) throw new InvalidOperationException("No source is selected");
                    switch (type)
                    {
                        case ScanType.stLost: case ScanType.FindLostPartition: findPartitions(disk); break;
                        case ScanType.stGpr: gpr(disk); break;
                        case ScanType.Photo: carve(disk); break;
                        case ScanType.stMega: case ScanType.stDeep:
                            if (disk.VolumeDosPath != null && !walkDone) walk(disk, disk.VolumeDosPath, SessionManager.existingGroup);
                            if (!stopRequested) walkDone = true;
                            if (type == ScanType.stMega && resumeOffset == 0 && !stopRequested && disk.rawPath != null) findPartitions(disk);
                            if (!stopRequested && disk.rawPath != null) carve(disk);
                            break;
                        case ScanType.stVault:
                            if (disk.VolumeDosPath == null) throw new InvalidOperationException("The source has no folders to read");
                            foreach (var f in disk.vaultConf.folders)
                                if (!stopRequested) walk(disk, Path.Combine(disk.VolumeDosPath, f.TrimStart('\\', '/')), SessionManager.vaultGroup);
                            break;
                        default:
                            // A source without folders (an image, a found partition) is read byte by byte, as the deep scan reads it.
                            if (disk.VolumeDosPath == null) { carve(disk); break; }
                            walk(disk, disk.VolumeDosPath, SessionManager.existingGroup);
                            break;
                    }
                }
                catch (Exception e) when (!(e is OutOfMemoryException)) { err = e.Message; Logger.Info("scan: " + e); }
                watch.Stop();
                session.rebuild();
                bool stopped = stopRequested;
                userCancelled = isCancelled = stopped;
                canResume = stopped && pausable(type);
                resumeType = canResume ? type : ScanType.stNone;
                session.scanComplete = err == null && (!stopped || !pausable(type));
                if (gprScanner != null && type == ScanType.stGpr) gprScanner.finish(disk);
                isBusy = false;
                session.saveRequired = true;
                SessionManager.post(ctx, () => { session.fileListChangedCallback?.Invoke(); complete?.Invoke(stopped ? null : err); });
            }) { IsBackground = true, Name = "scan" };
            t.Start();
        }

        /// <summary>Sends progress at most five times a second; a false answer stops the scan.</summary>
        void report(Func<Range> make)
        {
            var now = DateTime.Now;
            if ((now - lastRebuild).TotalSeconds >= 2)
            {
                lastRebuild = now;
                SessionManager.shared.rebuild();
                SessionManager.post(ctx, () => SessionManager.shared.fileListChangedCallback?.Invoke());
            }
            if ((now - lastAutosave).TotalMinutes >= 5)
            {
                lastAutosave = now;
                SessionManager.shared.autosaveRequiredCallback?.Invoke();
            }
            if ((now - lastProgress).TotalMilliseconds < 200) return;
            lastProgress = now;
            var r = make();
            if (!SessionManager.send(ctx, () => progress == null || progress(r))) stopRequested = true;
        }

        void walk(DiskInfo disk, string root, string group)
        {
            if (!Directory.Exists(root)) return;
            ulong used = disk.size - disk.freeSize, seen = 0;
            string baseDir = disk.VolumeDosPath ?? root;
            var opts = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
            string stage = "Reading folders";
            foreach (var fi in new DirectoryInfo(root).EnumerateFiles("*", opts))
            {
                if (stopRequested) return;
                string rel = Path.GetRelativePath(baseDir, fi.DirectoryName ?? baseDir);
                if (rel == ".") rel = "";
                long len;
                try { len = fi.Length; } catch (IOException) { continue; }
                SessionManager.shared.addFound(group, rel.Replace(Path.DirectorySeparatorChar, '\\'), fi.Name, (ulong)len, fi.LastWriteTime, fi.FullName, -1, null,
                    (fi.Attributes & (FileAttributes.System | FileAttributes.Hidden)) != 0);
                seen += (ulong)len;
                report(() => new RangeWithStage(Math.Min(seen, used), used, stage));
            }
        }

        static readonly byte[] jpegSig = { 0xFF, 0xD8, 0xFF }, pngSig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        const long maxCarve = 256L << 20;

        /// <summary>Finds JPEG and PNG files by their signatures and structure in the raw bytes.</summary>
        void carve(DiskInfo disk)
        {
            using var raw = disk.openRaw();
            long total = raw.Length;
            var buf = new byte[4 << 20];
            long pos = resumeOffset;
            int n = 0;
            string stage = ". " + "Searching for photos";
            while (pos < total && !stopRequested)
            {
                raw.Position = pos;
                int got = readFull(raw, buf, (int)Math.Min(buf.Length, total - pos));
                if (got <= 0) break;
                long next = pos + Math.Max(1, got - 16);
                for (int i = 0; i < got - 8; i++)
                {
                    if (buf[i] != 0xFF && buf[i] != 0x89) continue;
                    long at = pos + i, len = 0;
                    string ext = null;
                    if (match(buf, i, jpegSig)) { len = jpegLength(raw, at); ext = "jpg"; }
                    else if (match(buf, i, pngSig)) { len = pngLength(raw, at); ext = "png"; }
                    if (len <= 0) continue;
                    n++;
                    long abs = (long)disk.offset + at;
                    string part = disk.children.FirstOrDefault(c => abs >= (long)c.offset && abs < (long)(c.offset + c.size))?.label;
                    SessionManager.shared.addFound(SessionManager.lostGroup, ext.ToUpperInvariant(), $"file{n:D6}.{ext}", (ulong)len, null, disk.rawPath, abs, part, false);
                    if (at + len > pos + got) { next = at + len; break; }
                    i += (int)len - 1;
                }
                pos = next;
                resumeOffset = pos;
                long p = pos;
                report(() => new RangeWithStageDeep((ulong)p, (ulong)total, stage));
            }
        }

        static int readFull(Stream s, byte[] b, int count)
        {
            int got = 0, n;
            while (got < count && (n = s.Read(b, got, count - got)) > 0) got += n;
            return got;
        }

        static bool match(byte[] b, int i, byte[] sig)
        {
            for (int k = 0; k < sig.Length; k++) if (b[i + k] != sig[k]) return false;
            return true;
        }

        /// <summary>Reads bytes at an absolute position through a small window.</summary>
        class Reader
        {
            readonly Stream s; readonly byte[] win = new byte[1 << 16]; long winAt = -1; int winLen;
            public Reader(Stream s) { this.s = s; }
            public int this[long p]
            {
                get
                {
                    if (winAt < 0 || p < winAt || p >= winAt + winLen)
                    {
                        winAt = p; s.Position = p; winLen = readFull(s, win, win.Length);
                        if (winLen <= 0) { winAt = -1; return -1; }
                    }
                    return win[p - winAt];
                }
            }
        }

        /// <summary>Length of a JPEG at p, following its segments to the end marker; 0 when it is not one.</summary>
        static long jpegLength(Stream s, long p)
        {
            var r = new Reader(s);
            long q = p + 2;
            while (q - p < maxCarve)
            {
                if (r[q] != 0xFF) return 0;
                while (r[q + 1] == 0xFF) q++;
                int m = r[q + 1];
                if (m < 0) return 0;
                if (m == 0xD9) return q + 2 - p;
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { q += 2; continue; }
                int len = (r[q + 2] << 8) | r[q + 3];
                if (len < 2) return 0;
                q += 2 + len;
                if (m != 0xDA) continue;
                for (; q - p < maxCarve; q++)
                {
                    int b = r[q];
                    if (b < 0) return 0;
                    if (b != 0xFF) continue;
                    int c = r[q + 1];
                    if (c == 0x00 || (c >= 0xD0 && c <= 0xD7)) { q++; continue; }
                    break;
                }
            }
            return 0;
        }

        /// <summary>Length of a PNG at p, following its chunks to IEND; 0 when it is not one.</summary>
        static long pngLength(Stream s, long p)
        {
            var r = new Reader(s);
            long q = p + 8;
            while (q - p < maxCarve)
            {
                long len = ((long)r[q] << 24) | ((long)r[q + 1] << 16) | ((long)r[q + 2] << 8) | (long)r[q + 3];
                var type = new char[4];
                for (int k = 0; k < 4; k++) { int c = r[q + 4 + k]; if (c < 'A' || (c > 'Z' && c < 'a') || c > 'z') return 0; type[k] = (char)c; }
                if (len < 0 || len > maxCarve) return 0;
                q += 12 + len;
                if (new string(type) == "IEND") return q - p;
            }
            return 0;
        }

        /// <summary>Searches every sector for FAT or NTFS boot sectors and adds each as a child partition, and as a lost partition
        /// unless a present drive-letter volume lies there.</summary>
        void findPartitions(DiskInfo disk)
        {
            using var raw = disk.openRaw();
            long total = raw.Length;
            var buf = new byte[4 << 20];
            var found = new List<(long start, long end)>();
            long pos = 0;
            string stage = "Searching for partitions";
            while (pos < total && !stopRequested)
            {
                raw.Position = pos;
                int got = readFull(raw, buf, (int)Math.Min(buf.Length, total - pos));
                if (got < 512) break;
                for (int i = 0; i + 512 <= got; i += 512)
                {
                    long at = pos + i;
                    if (buf[i + 510] != 0x55 || buf[i + 511] != 0xAA) continue;
                    if (at == 0 && disk.diskType != DiskType.DiskImage) continue;
                    if (found.Any(f => at >= f.start && at < f.end)) continue;
                    var (fs, size) = bootSector(buf, i);
                    if (size == 0) continue;
                    found.Add((at, at + size));
                    string label = $"Partition {found.Count} ({fs})";
                    DisksEnumerator.shared.addChild(disk, label, (ulong)at, (ulong)size, fs == "NTFS" ? FSType.NTFS : fs == "FAT32" ? FSType.FAT32 : FSType.FAT);
                    if (!disk.children.Any(c => c.VolumeDosPath != null && c.offset == disk.offset + (ulong)at)) SessionManager.shared.addLostPartition(label);
                }
                pos += got;
                long p = pos;
                report(() => new RangeWithStage((ulong)p, (ulong)total, stage));
            }
        }

        static (string, long) bootSector(byte[] b, int i)
        {
            int bps = BitConverter.ToUInt16(b, i + 11), spc = b[i + 13];
            if (bps != 512 && bps != 1024 && bps != 2048 && bps != 4096) return (null, 0);
            if (Encoding.ASCII.GetString(b, i + 3, 8) == "NTFS    ")
                return ("NTFS", (long)BitConverter.ToUInt64(b, i + 40) * bps + bps);
            if ((b[i] != 0xEB && b[i] != 0xE9) || spc == 0 || (spc & (spc - 1)) != 0) return (null, 0);
            int reserved = BitConverter.ToUInt16(b, i + 14), fats = b[i + 16];
            if (reserved == 0 || fats < 1 || fats > 2) return (null, 0);
            long sectors = BitConverter.ToUInt16(b, i + 19);
            if (sectors == 0) sectors = BitConverter.ToUInt32(b, i + 32);
            if (Encoding.ASCII.GetString(b, i + 82, 5) == "FAT32") return ("FAT32", sectors * bps);
            if (Encoding.ASCII.GetString(b, i + 54, 3) == "FAT") return ("FAT", sectors * bps);
            return (null, 0);
        }

        void gpr(DiskInfo disk)
        {
            using var raw = disk.openRaw();
            var g = gprScanner;
            long total = raw.Length;
            var buf = new byte[4 << 20];
            long pos = resumeOffset;
            g.CurrentStage = 1;
            g.stage = "Searching for video parts";
            while (pos < total && !stopRequested)
            {
                raw.Position = pos;
                int got = readFull(raw, buf, (int)Math.Min(buf.Length, total - pos));
                if (got < 8) break;
                for (long k = (pos + 511) / 512 * 512; k < pos + got - 7; k += 512)
                    if (match(buf, (int)(k - pos), jpegSig)) g.jpegFound++;
                for (int i = 0; i + 8 <= got; i++)
                {
                    byte c4 = buf[i + 4];
                    if (c4 != (byte)'f' && c4 != (byte)'m' && c4 != (byte)'a' && c4 != (byte)'h' && c4 != (byte)'G') continue;
                    string type = Encoding.ASCII.GetString(buf, i + 4, 4);
                    long at = pos + i;
                    switch (type)
                    {
                        case "ftyp":
                            if (!g.onUserCluster(at)) break;
                            if (at % 512 != 0) { g.ftypNonAlignedFound++; if (g.IgnoreFtypNonAligned) break; }
                            g.ftypFound++;
                            g.ftypAt.Add(at);
                            long len = boxChain(raw, at);
                            if (len > 0) SessionManager.shared.addFound(SessionManager.lostGroup, "MP4", $"video{g.ftypFound:D5}.mp4", (ulong)len, null, disk.rawPath, (long)disk.offset + at, null, false);
                            raw.Position = pos + got;
                            break;
                        case "moov": g.moovFound++; break;
                        case "mdat": g.mdatFound++; break;
                        case "avc1": case "hvc1": g.frameFoundCommon++; break;
                        case "GPMF": g.frameFoundHero++; break;
                    }
                }
                pos += got - 7;
                resumeOffset = pos;
                long p = pos;
                report(() => new RangeWithGprScanStat((ulong)p, (ulong)total, g.stage, g));
            }
        }

        /// <summary>Total size of consecutive MP4 boxes from p (ftyp, moov, mdat...); 0 if the chain has no media data.</summary>
        static long boxChain(Stream s, long p)
        {
            var h = new byte[16];
            long q = p;
            bool mdat = false;
            while (true)
            {
                s.Position = q;
                if (readFull(s, h, 16) < 8) break;
                long size = ((long)h[0] << 24) | ((long)h[1] << 16) | ((long)h[2] << 8) | h[3];
                string type = Encoding.ASCII.GetString(h, 4, 4);
                if (!type.All(ch => ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || ch >= '0' && ch <= '9' || ch == ' ')) break;
                if (size == 1) { size = 0; for (int k = 8; k < 16; k++) size = (size << 8) | h[k]; }
                if (size < 8 || q + size - p > maxCarve * 16) break;
                if (type == "mdat") mdat = true;
                q += size;
                if (q >= s.Length) break;
            }
            return mdat ? q - p : 0;
        }
    }

    public class GprScanner
    {
        public enum CameraType { ctUndefined = -1, ctGoPro = 1, ctDJI = 2, ctOther = 3 }

        internal readonly List<long> ftypAt = new List<long>();
        internal GprScanner(DiskInfo d) { cameraTypeSelectedByUser = (CameraType)d.GprCameraType; userCluster = d.GprSectorsPerCluster; userStart = d.GprClusterStartSector; }
        readonly int userCluster, userStart;

        /// <summary>True when byte p starts a cluster of the layout the user chose; always true when none is chosen ("Auto").</summary>
        internal bool onUserCluster(long p) => userCluster <= 0 || userStart < 0 || (p % 512 == 0 && p / 512 >= userStart && (p / 512 - userStart) % userCluster == 0);

        public int CurrentStage { get; internal set; }
        public string stage { get; internal set; }
        public ulong frameFoundCommon { get; internal set; }
        public ulong frameFoundHero { get; internal set; }
        public int ftypFound { get; internal set; }
        public int ftypNonAlignedFound { get; internal set; }
        public ulong moovFound { get; internal set; }
        public ulong mdatFound { get; internal set; }
        public ulong jpegFound { get; internal set; }
        public ulong clusterSizeSectorsDetected { get; internal set; }
        public ulong clusterStartSectorDetected { get; internal set; }
        public CameraType cameraTypeSelectedByUser { get; }
        public GprCameraTypeIssue cameraTypeIssueCase { get; internal set; }
        public string CameraTypesAllString => string.Join(", ", Enum.GetValues(typeof(GprCameraType)).Cast<GprCameraType>().Where(t => !isCameraTypeHidden(t)).Select(cameraType2Name));
        public string CameraTypesDetectedString { get; internal set; } = "";
        public List<ClusterParametersSuggested> SuggestedClusterParameters { get; } = new List<ClusterParametersSuggested>();
        public bool IgnoreFtypNonAligned { get; set; }
        public bool IsNeedToNotifyAboutMemoryLimitExceeded { get; set; }
        public bool IsNeedToNotifyAboutFrameLimitExceeded { get; set; }
        public bool IsNeedToNotifyAboutVideoSectionsMissing { get; set; }
        public bool IsNeedToNotifyAboutFtypNonAligned { get; set; }
        public bool IsNeedToNotifyAboutCameraType { get; set; }
        public bool IsVideoSectionMissing => ftypFound > 0 && (moovFound < (ulong)ftypFound || mdatFound < (ulong)ftypFound);

        /// <summary>Works out the cluster layout from where the ftyp boxes start and sets the notices.</summary>
        internal void finish(DiskInfo disk)
        {
            CurrentStage = 2;
            SuggestedClusterParameters.Clear();
            if (userCluster > 0 && userStart >= 0) { clusterSizeSectorsDetected = (ulong)userCluster; clusterStartSectorDetected = (ulong)userStart; }
            var sectors = ftypAt.Where(a => a % 512 == 0).Select(a => (ulong)(a / 512)).ToList();
            if (sectors.Count > 1)
            {
                for (ulong size = 1024; size >= 1; size /= 2)
                {
                    var byStart = sectors.GroupBy(s => s % size).OrderByDescending(x => x.Count()).First();
                    if (byStart.Count() * 2 < sectors.Count) continue;
                    SuggestedClusterParameters.Add(new ClusterParametersSuggested { size = size, start = byStart.Key, numberOfMatchingFiles = byStart.Count() });
                    if (clusterSizeSectorsDetected == 0) { clusterSizeSectorsDetected = size; clusterStartSectorDetected = byStart.Key; }
                    if (SuggestedClusterParameters.Count == 3) break;
                }
            }
            bool detected = CameraTypesDetectedString.Length > 0;
            bool byUser = cameraTypeSelectedByUser != CameraType.ctUndefined;
            cameraTypeIssueCase = detected ? (byUser ? GprCameraTypeIssue.VideoParamsDetectedTypeSelectedByUser : GprCameraTypeIssue.CameraTypeDetectedDisplayComboDetectedCameras)
                : (byUser ? GprCameraTypeIssue.CamerNotFoundTypeSelectedByUser : GprCameraTypeIssue.CamerNotFoundDisplayComboAllCameras);
            IsNeedToNotifyAboutCameraType = !byUser && ftypFound > 0;
            IsNeedToNotifyAboutVideoSectionsMissing = IsVideoSectionMissing;
            IsNeedToNotifyAboutFtypNonAligned = ftypNonAlignedFound > 0 && !IgnoreFtypNonAligned;
        }

        public static bool isCameraTypeHidden(GprCameraType t) => false;
        public static string cameraType2Name(GprCameraType t) => t == GprCameraType.ctUndefined ? "Auto" : t.ToString().Substring(2);
        public static string cameraType2Name(CameraType t) => cameraType2Name((GprCameraType)(int)t);
    }
}
