// Stands in for the engine assembly DDCore: the machine's volumes (on Windows as partitions of their physical drives, each read
// through its own device) and attached image files as disks, watched for changes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using Claunia.PropertyList;
using Microsoft.Win32.SafeHandles;

namespace DDCore
{
    public partial class DiskInfo
    {
        internal string rawPath;      // file or device whose bytes are this disk's bytes
        internal bool gone, unreachable;
        internal string sshHost; internal int sshPort;

        public string label { get; internal set; }
        public string diskUID { get; internal set; }
        public string DevicePath { get; internal set; }
        public string VolumeDosPath { get; internal set; }
        public string bus { get; internal set; }
        public string serial { get; internal set; }
        public string vendor { get; internal set; }
        public string productId { get; internal set; }
        public string productRevision { get; internal set; }
        public ulong size { get; internal set; }
        public ulong freeSize { get; internal set; }
        public ulong offset { get; internal set; }
        public ulong badBlocks { get; internal set; }
        public int sectorSize { get; internal set; } = 512;
        public int physicalNumber { get; internal set; } = -1;
        public DiskType diskType { get; internal set; }
        public FSType fsType { get; internal set; }
        public bool isHidden { get; internal set; }
        public bool isReadOnly { get; internal set; }
        public bool canMakeReadOnly => diskType == DiskType.DiskImage;
        public bool canProtected => VolumeDosPath != null && !isReadOnly;
        public bool isProtected => canProtected && vaultConf.isActive && DisksEnumerator.shared.isVaultServiceActive;
        public bool isEncrypted { get; internal set; }
        public bool isCorruptedRaid => false;
        public bool canQuickScan => VolumeDosPath != null;
        public bool isSSH => diskType == DiskType.SSH;
        public ConcurrentDictionary<string, object> extraInfo { get; } = new ConcurrentDictionary<string, object>();

        internal DiskInfo parentDisk;
        internal readonly List<DiskInfo> childList = new List<DiskInfo>();
        public DiskInfo[] parents => parentDisk == null ? new DiskInfo[0] : new[] { parentDisk };
        public List<DiskInfo> allParents { get { var l = new List<DiskInfo>(); for (var p = parentDisk; p != null; p = p.parentDisk) l.Add(p); return l; } }
        public DiskInfo[] children { get { lock (childList) return childList.ToArray(); } }
        public List<DiskInfo> allChildren => children.SelectMany(c => new[] { c }.Concat(c.allChildren)).ToList();
        public DiskInfo firstParent => parentDisk;
        public DiskInfo lastChildRaid => null;
        /// <summary>The containing disk: the topmost parent, or itself.</summary>
        public DiskInfo disk { get { var d = this; while (d.parentDisk != null) d = d.parentDisk; return d; } }

        public bool isBoot() => VolumeDosPath != null && string.Equals(Path.GetPathRoot(Environment.SystemDirectory), VolumeDosPath, StringComparison.OrdinalIgnoreCase);
        public bool isSystem() => isBoot();
        public bool removed()
        {
            if (gone) return true;
            if (disk.sshHost != null) return disk.unreachable;
            if (VolumeDosPath != null) { try { return !new DriveInfo(VolumeDosPath).IsReady; } catch (Exception) { return true; } }
            return rawPath != null && (disk.diskType == DiskType.DiskImage ? !File.Exists(disk.rawPath) : allParents.Any(p => p.gone));
        }
        public bool haveDataBase() => File.Exists(autosavedScanFileName);

        public ScanType[] availableScanMethods()
        {
            if (rawPath == null && VolumeDosPath == null) return null;
            var l = new List<ScanType>();
            if (rawPath != null) l.AddRange(new[] { ScanType.Photo, ScanType.stLost });
            if (canQuickScan) l.AddRange(new[] { ScanType.stQuick, ScanType.SessionScan });
            l.AddRange(new[] { ScanType.stMega, ScanType.stDeep });
            return l.ToArray();
        }

        public string autosavedScanFileName => Path.Combine(DDSettings.workspacePath, "Sessions", fixFileName(diskUID ?? label ?? "disk") + ".ddscan");

        public static string fixFileName(string name)
        {
            var sb = new StringBuilder();
            foreach (char c in name ?? "") sb.Append(Path.GetInvalidFileNameChars().Contains(c) || c == ':' || c == '\\' || c == '/' ? '_' : c);
            return sb.ToString();
        }

        int gpr(string key)
        {
            if (extraInfo.TryGetValue("ExtraGprDiskInfo", out object o) && o is NSDictionary d && d.ContainsKey(key) && d[key] is NSNumber n) return n.ToInt();
            return -1;
        }
        public int GprCameraType => gpr("CameraType");
        public int GprSectorsPerCluster => gpr("ClusterSize");
        public int GprClusterStartSector => gpr("ClusterStart");

        VaultConfig _vault;
        public VaultConfig vaultConf => _vault ??= VaultConfig.load(this);
        public Tuple<int, int, int, long> vaultStats => vaultConf.stats();

        SmartInfoWrapper _smart;
        public SmartInfoWrapper smartInfo => diskType == DiskType.SSH ? null : (_smart ??= new SmartInfoWrapper(this));

        /// <summary>Opens this disk's raw bytes (position 0 = its first byte), or throws.</summary>
        internal Stream openRaw()
        {
            if (rawPath == null) throw new IOException("The source cannot be read byte by byte");
            return RawStream.open(rawPath, (long)offset, (long)size);
        }

        /// <summary>Sets or clears read-only on an attached image file.</summary>
        public bool setReadOnly(bool readOnly)
        {
            if (!canMakeReadOnly) return false;
            try { new FileInfo(rawPath).IsReadOnly = readOnly; isReadOnly = readOnly; return true; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info(e.Message); return false; }
        }

        public override string ToString() => label;
    }

    public partial class DisksEnumerator
    {
        public static DisksEnumerator shared = new DisksEnumerator();

        readonly List<DiskInfo> list = new List<DiskInfo>();
        SynchronizationContext ctx;
        Timer timer;
        bool vaultActive;

        public Action detectionStartCallback { get; set; }
        public Action detectionEndCallback { get; set; }
        public Action<DiskInfo> addedCallback { get; set; }
        public Action<DiskInfo> removedCallback { get; set; }
        public Action<DiskInfo> changedCallback { get; set; }
        DiskInfo _selected; string lostUID;   // lostUID: the selected source that went away, selected again when it comes back
        public DiskInfo selected { get => _selected; set { _selected = value; lostUID = null; } }

        DisksEnumerator() { vaultActive = File.Exists(vaultFlagPath); }

        static string vaultFlagPath => Path.Combine(DDSettings.workspacePath, "vault.service");

        void post(Action a)
        {
            if (a == null) return;
            if (ctx != null) ctx.Post(_ => a(), null); else a();
        }

        public List<DiskInfo> disks() { lock (list) return list.ToList(); }

        public DiskInfo getDiskByUID(string uid) => disks().SelectMany(d => new[] { d }.Concat(d.allChildren)).FirstOrDefault(d => d.diskUID == uid);

        /// <summary>Lists the ready volumes now, then checks every two seconds for volumes that come or go.</summary>
        public void startWatch()
        {
            ctx = SynchronizationContext.Current;
            post(detectionStartCallback);
            foreach (var d in scanVolumes()) add(d);
            post(detectionEndCallback);
            timer ??= new Timer(_ => poll(), null, 2000, 2000);
        }

        static List<DiskInfo> scanVolumes()
        {
            var r = new List<DiskInfo>();
            var drives = new Dictionary<string, DiskInfo>();
            foreach (var di in DriveInfo.GetDrives())
            {
                try
                {
                    if (!di.IsReady) continue;
                    if (!OperatingSystem.IsWindows() && di.DriveType != DriveType.Fixed && di.DriveType != DriveType.Removable) continue;
                    var v = volume(di);
                    if (OperatingSystem.IsWindows() && v.diskType == DiskType.Partition) attachToDrive(v, drives);
                    r.Add(v);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { }
            }
            return r;
        }

        static DiskInfo volume(DriveInfo di)
        {
            string root = di.RootDirectory.FullName;
            var d = new DiskInfo
            {
                label = string.IsNullOrEmpty(di.VolumeLabel) ? root : di.VolumeLabel + " (" + root.TrimEnd('\\') + ")",
                diskUID = "vol:" + root + ":" + di.TotalSize,
                VolumeDosPath = root,
                DevicePath = OperatingSystem.IsWindows() ? @"\\.\" + root.TrimEnd('\\') : root,
                rawPath = OperatingSystem.IsWindows() ? @"\\.\" + root.TrimEnd('\\') : null,
                size = (ulong)di.TotalSize,
                freeSize = (ulong)di.TotalFreeSpace,
                diskType = di.DriveType == DriveType.Network ? DiskType.Network : DiskType.Partition,
                fsType = fsTypeOf(di.DriveFormat),
                bus = di.DriveType.ToString(),
                isReadOnly = false,
            };
            d.extraInfo["ExtraInfoIsRemovableKey"] = di.DriveType == DriveType.Removable;
            return d;
        }

        static readonly string[] buses = { null, "SCSI", "ATAPI", "ATA", "1394", "SSA", "Fibre", "USB", "RAID", "iSCSI", "SAS", "SATA", "SD", "MMC", "Virtual", "Virtual", "Spaces", "NVMe", "SCM", "UFS" };

        /// <summary>Windows: makes a volume that lies on one physical drive a child of that drive (one DiskInfo per drive in drives), at the volume's offset on the drive.</summary>
        static void attachToDrive(DiskInfo v, Dictionary<string, DiskInfo> drives)
        {
            byte[] ext = ioctl(v.DevicePath, 0x00560000, null, 32);   // IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS: count, then disk number and offset
            if (ext == null || BitConverter.ToInt32(ext, 0) != 1) return;
            int n = BitConverter.ToInt32(ext, 8);
            string path = @"\\.\PhysicalDrive" + n;
            if (!drives.TryGetValue(path, out DiskInfo p))
            {
                byte[] geo = ioctl(path, 0x000700A0, null, 256);   // IOCTL_DISK_GET_DRIVE_GEOMETRY_EX: disk size at 24
                if (geo == null) return;
                byte[] desc = ioctl(path, 0x002D1400, new byte[12], 1024);   // IOCTL_STORAGE_QUERY_PROPERTY, StorageDeviceProperty
                string text(int at)
                {
                    int o = desc == null ? 0 : BitConverter.ToInt32(desc, at);
                    if (o <= 0 || o >= desc.Length) return null;
                    int end = Array.IndexOf(desc, (byte)0, o);
                    string t = Encoding.ASCII.GetString(desc, o, (end < 0 ? desc.Length : end) - o).Trim();
                    return t == "" ? null : t;
                }
                int bus = desc == null ? 0 : BitConverter.ToInt32(desc, 28);
                p = new DiskInfo
                {
                    vendor = text(12), productId = text(16), serial = text(24),
                    DevicePath = path, rawPath = path, size = (ulong)BitConverter.ToInt64(geo, 24), physicalNumber = n,
                    diskType = DiskType.PhysicalHardDrive, fsType = FSType.Physical, bus = bus > 0 && bus < buses.Length ? buses[bus] : null,
                };
                p.label = string.Join(" ", new[] { p.vendor, p.productId }.Where(x => x != null));
                if (p.label == "") p.label = "PhysicalDrive" + n;
                p.diskUID = "disk:" + (p.serial ?? path) + ":" + p.size;
                p.extraInfo["ExtraInfoIsRemovableKey"] = desc != null ? desc[10] != 0 : v.extraInfo["ExtraInfoIsRemovableKey"];
                drives[path] = p;
            }
            v.parentDisk = p;
            v.rawPath = path;
            v.offset = (ulong)BitConverter.ToInt64(ext, 16);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern SafeFileHandle CreateFile(string name, uint access, uint share, IntPtr security, uint disposition, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeviceIoControl(SafeFileHandle device, uint code, byte[] input, int inputSize, byte[] output, int outputSize, out int returned, IntPtr overlapped);

        /// <summary>Sends a control code to a device opened for no access (which needs no rights); null when that fails.</summary>
        static byte[] ioctl(string device, uint code, byte[] input, int outputSize)
        {
            using SafeFileHandle h = CreateFile(device, 0, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);   // share read and write, open existing
            var output = new byte[outputSize];
            return !h.IsInvalid && DeviceIoControl(h, code, input, input?.Length ?? 0, output, outputSize, out _, IntPtr.Zero) ? output : null;
        }

        static FSType fsTypeOf(string name)
        {
            switch ((name ?? "").ToUpperInvariant())
            {
                case "NTFS": return FSType.NTFS;
                case "FAT": case "FAT16": case "MSDOS": return FSType.FAT;
                case "FAT32": case "VFAT": return FSType.FAT32;
                case "EXFAT": return FSType.exFAT;
                case "REFS": return FSType.ReFS;
                case "CDFS": case "ISO9660": case "UDF": return FSType.FSTypeISO9660;
                case "EXT2": case "EXT3": case "EXT4": return FSType.EXT;
                default: return FSType.FS_Partitional;
            }
        }

        /// <summary>Lists a disk, or a volume under its drive (the drive is listed first if new); a lost selected source is selected again.</summary>
        void add(DiskInfo d)
        {
            if (d.parentDisk == null) lock (list) list.Add(d);
            else
            {
                var p = getDiskByUID(d.parentDisk.diskUID);
                if (p == null) add(p = d.parentDisk);
                d.parentDisk = p;
                lock (p.childList) p.childList.Add(d);
            }
            if (lostUID != null && d.diskUID == lostUID) selected = d;
            post(() => addedCallback?.Invoke(d));
        }

        internal void changed(DiskInfo d) => post(() => changedCallback?.Invoke(d));

        void remove(DiskInfo d)
        {
            foreach (var c in d.children) remove(c);
            if (d.parentDisk == null) lock (list) list.Remove(d); else lock (d.parentDisk.childList) d.parentDisk.childList.Remove(d);
            d.gone = true;
            if (selected == d) { selected = null; lostUID = d.diskUID; }
            post(() => removedCallback?.Invoke(d));
        }

        void poll()
        {
            var now = scanVolumes();
            List<DiskInfo> old = disks().SelectMany(d => new[] { d }.Concat(d.allChildren)).ToList();
            foreach (var d in old.Where(o => o.VolumeDosPath != null && o.diskType != DiskType.DiskImage))
            {
                var n = now.FirstOrDefault(x => x.diskUID == d.diskUID);
                if (n == null) remove(d);
                else d.freeSize = n.freeSize;
            }
            foreach (var d in old.Where(o => o.diskType == DiskType.PhysicalHardDrive && now.All(x => x.parentDisk?.diskUID != o.diskUID))) remove(d);
            lock (detached) detached.IntersectWith(now.Select(x => x.diskUID));
            foreach (var n in now.Where(x => old.All(o => o.diskUID != x.diskUID) && !isDetached(x.diskUID))) add(n);
            foreach (var d in old.Where(o => o.diskType == DiskType.DiskImage && !File.Exists(o.rawPath))) remove(d);
        }

        /// <summary>Attaches an image file: a disk of type DiskImage whose bytes are the file's bytes.</summary>
        public bool attachImage(string path)
        {
            if (!File.Exists(path)) return false;
            string full = Path.GetFullPath(path);
            if (disks().Any(d => d.rawPath == full)) return true;
            var fi = new FileInfo(full);
            var d = new DiskInfo
            {
                label = fi.Name,
                diskUID = "img:" + full,
                DevicePath = full,
                rawPath = full,
                size = (ulong)fi.Length,
                diskType = DiskType.DiskImage,
                fsType = FSType.Physical,
                isReadOnly = fi.IsReadOnly,
                bus = "Image",
            };
            d.extraInfo["ExtraInfoIsRemovableKey"] = false;
            add(d);
            return true;
        }

        readonly HashSet<string> detached = new HashSet<string>();
        bool isDetached(string uid) { lock (detached) return detached.Contains(uid); }

        /// <summary>Removes a disk and its children from the list; a volume stays out until it is unplugged and comes back.</summary>
        public void DetachDisk(DiskInfo d)
        {
            if (d == null) return;
            foreach (var v in new[] { d }.Concat(d.allChildren).Where(x => x.VolumeDosPath != null)) lock (detached) detached.Add(v.diskUID);
            var p = d.parentDisk;
            remove(d);
            if (p != null) post(() => changedCallback?.Invoke(p));
        }

        /// <summary>Adds a partition found inside a disk as its child.</summary>
        internal DiskInfo addChild(DiskInfo parent, string label, ulong offset, ulong size, FSType fs)
        {
            var c = new DiskInfo
            {
                label = label, diskUID = parent.diskUID + "@" + offset, DevicePath = parent.DevicePath, rawPath = parent.rawPath,
                size = size, offset = offset + parent.offset, diskType = DiskType.Partition, fsType = fs, parentDisk = parent, isReadOnly = true,
            };
            lock (parent.childList)
            {
                if (parent.childList.Any(x => x.offset == c.offset)) return null;
                parent.childList.Add(c);
            }
            post(() => addedCallback?.Invoke(c));
            post(() => changedCallback?.Invoke(parent));
            return c;
        }

        public void refreshDisks(DiskInfo disk, Action<string, DiskInfo> callback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string err = null;
                if (disk != null && disk.VolumeDosPath != null && !disk.isSSH)
                {
                    try { var di = new DriveInfo(disk.VolumeDosPath); disk.freeSize = (ulong)di.TotalFreeSpace; disk.size = (ulong)di.TotalSize; }
                    catch (Exception e) { err = e.Message; }
                }
                else if (disk != null && disk.disk.isSSH) err = SshLink.alive(disk.disk);
                else if (disk != null && disk.rawPath != null && !File.Exists(disk.disk.rawPath)) err = "The source is not available";
                post(() => callback?.Invoke(err, disk));
            });
        }

        public bool isVaultServiceActive => vaultActive;

        public bool activateVaultService()
        {
            try { File.WriteAllText(vaultFlagPath, DateTime.Now.ToString("o")); vaultActive = true; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info(e.Message); }
            return vaultActive;
        }

        public void deactivateVaultService()
        {
            try { File.Delete(vaultFlagPath); vaultActive = false; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info(e.Message); }
        }

        public static void cleanUp()
        {
            shared.timer?.Dispose();
            shared.timer = null;
            Scanner.shared.cancelScan();
        }

        public static void GCCollect() => GC.Collect();
    }

    public static class SSHConnection
    {
        static string passFile => Path.Combine(DDSettings.workspacePath, "ssh.plist");

        internal static void savePass(Uri uri, string user, string pwd)
        {
            try
            {
                var d = File.Exists(passFile) ? (NSDictionary)PropertyListParser.Parse(passFile) : new NSDictionary();
                d[user + "@" + uri.Host + ":" + (uri.Port < 0 ? 22 : uri.Port)] = new NSString(pwd ?? "");
                PropertyListParser.SaveAsXml(d, new FileInfo(passFile));
            }
            catch (Exception e) { Logger.Info(e.Message); }
        }

        public static string savedPass(Uri uri, string user)
        {
            try
            {
                if (!File.Exists(passFile)) return null;
                var d = (NSDictionary)PropertyListParser.Parse(passFile);
                return d.ObjectForKey(user + "@" + uri.Host + ":" + (uri.Port < 0 ? 22 : uri.Port))?.ToString();
            }
            catch (Exception e) { Logger.Info(e.Message); return null; }
        }
    }

    /// <summary>Reads a file or a device in whole aligned blocks (devices accept nothing else), as a window [start, start+length).</summary>
    internal class RawStream : Stream
    {
        const int Align = 4096;
        readonly Stream fs; readonly long start, length; long pos;
        public RawStream(string path, long start, long length) : this(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 0), start, length) { }

        /// <summary>Opens a window of an SSH device, a file or a device. A window on a physical drive that starts inside a listed
        /// drive-letter volume is read through that volume's own device, which gives an unlocked encrypted volume's plain bytes.</summary>
        internal static Stream open(string path, long start, long length)
        {
            var v = DisksEnumerator.shared.disks().SelectMany(d => d.allChildren).FirstOrDefault(c => c.VolumeDosPath != null && c.rawPath == path
                && c.DevicePath != path && start >= (long)c.offset && start < (long)(c.offset + c.size));
            return SshLink.open(path, start, length) ?? (v != null ? new RawStream(v.DevicePath, start - (long)v.offset, length) : new RawStream(path, start, length));
        }
        protected RawStream(Stream fs, long start, long length)
        {
            this.fs = fs;
            this.start = start;
            this.length = length > 0 ? length : fs.Length - start;
        }
        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => false;
        public override long Length => length;
        public override long Position { get => pos; set => pos = Math.Max(0, Math.Min(value, length)); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count)
        {
            count = (int)Math.Min(count, length - pos);
            if (count <= 0) return 0;
            long abs = start + pos, from = abs / Align * Align;
            int skip = (int)(abs - from), span = (skip + count + Align - 1) / Align * Align;
            var tmp = new byte[span];
            fs.Position = from;
            int got = 0, n;
            while (got < span && (n = fs.Read(tmp, got, span - got)) > 0) got += n;
            int r = Math.Max(0, Math.Min(count, got - skip));
            Array.Copy(tmp, skip, buffer, offset, r);
            pos += r;
            return r;
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            Position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? pos + offset : length + offset;
            return pos;
        }
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        protected override void Dispose(bool disposing) { if (disposing) fs.Dispose(); base.Dispose(disposing); }
    }
}
