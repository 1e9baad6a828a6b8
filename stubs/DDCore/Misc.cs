// Stands in for the engine assembly DDCore: localizer, logger, settings, progress ranges and shared enums.
// Settings: the workspace folder is %LOCALAPPDATA%\DD (or DD_WORKSPACE); DD_VERBOSE=1 makes the log verbose.
using System;
using System.IO;

namespace DDCore
{
    public static class Localizer
    {
        /// <summary>Pointed by the app at its own strings at start; until then the key itself is returned.</summary>
        public static Func<string, string> LocalizeString = key => key ?? "";
    }

    public static class DDSettings
    {
        public static string workspacePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("DD_WORKSPACE");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DD");
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class Logger
    {
        static readonly object sync = new object();
        public static bool IsVerbose { get; set; } = Environment.GetEnvironmentVariable("DD_VERBOSE") == "1";

        public static string logPath() => Path.Combine(DDSettings.workspacePath, "dd.log");

        public static void Info(string format, params object[] args)
        {
            string text = format ?? "";
            if (args != null && args.Length > 0)
            {
                try { text = string.Format(format, args); }
                catch (FormatException) { text = format + " " + string.Join(" ", args); }
            }
            Write("INFO", text);
        }

        public static void Trace(string text) => Write("TRACE", text);

        static void Write(string level, string text)
        {
            try
            {
                lock (sync)
                    File.AppendAllText(logPath(), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {text}{Environment.NewLine}");
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }

    public class Range
    {
        public Range() { }
        public Range(ulong location, ulong length) { this.location = location; this.length = length; }
        public ulong location { get; set; }
        public ulong length { get; set; }
    }

    public class RangeWithStage : Range
    {
        public RangeWithStage() { }
        public RangeWithStage(ulong location, ulong length, string stage) : base(location, length) { this.stage = stage; }
        public string stage { get; set; }
    }

    public class RangeWithStageDeep : RangeWithStage
    {
        public RangeWithStageDeep(ulong location, ulong length, string stage) : base(location, length, stage) { }
    }

    public class RangeWithGprScanStat : RangeWithStage
    {
        public RangeWithGprScanStat(ulong location, ulong length, string stage, GprScanner gpr) : base(location, length, stage) { gprScanner = gpr; }
        public GprScanner gprScanner { get; }
    }

    public class RangeWithFile : Range
    {
        public RangeWithFile(ulong location, ulong length, ulong curSize, ulong totalSize, AbstractFile file) : base(location, length)
        {
            this.curSize = curSize; this.totalSize = totalSize; this.file = file;
        }
        public ulong curSize { get; set; }
        public ulong totalSize { get; set; }
        public AbstractFile file { get; set; }
    }

    public class RangeInfo
    {
        public RangeInfo(ulong from, ulong to) { this.from = from; this.to = to; }
        public ulong from { get; }
        public ulong to { get; }
    }

    public class RangeBackup : Range
    {
        public RangeBackup() { }
        public int stage { get; set; }
        public RangeInfo[] badList { get; set; } = new RangeInfo[0];
        public long nextReadSector { get; set; }
        public bool disconnectDetected { get; set; }
    }

    public delegate bool ScanProgressCallback(Range range);
    public delegate void CompleteCallback(string errorMessage);

    public enum ScanType
    {
        stNone = 0,
        Photo = 1, Custom = 1,
        stQuick = 2, QuickScan = 2, FastScan = 2, Simple = 2,
        SessionScan = 3,
        stLive = 4,
        stLost = 5, Recursive = 5,
        stVault = 6,
        stMega = 7, FullScan = 7, Smart = 7,
        stDeep = 8, DeepScan = 8, Thorough = 8,
        stGpr = 9, stGprScan = 9,
        FindLostPartition = 10, Hard = 10,
        stTimeMachine = 11,
        ftQuickScan = 12, // no scan sets it: the free allowance is charged after every scan
    }

    public enum FileGroupType
    {
        fgAll = 0, All = 0, None = 0, NONE = 0,
        fgPicture = 1, PICTURE = 1, ImageFiles = 1, enPictures = 1, gtPictures = 1,
        fgVideo = 2, VIDEO = 2, VideoFiles = 2, enVideo = 2, gtVideos = 2,
        fgAudio = 3, AUDIO = 3, AudioFiles = 3, enSound = 3, gtMusic = 3,
        fgDocument = 4, DOCUMENT = 4, DocumentFiles = 4, enText = 4, gtDocs = 4,
        fgArchive = 5, PACKAGE = 5, Archive = 5, enArch = 5, gtArchives = 5,
        fgOther = 6, UNKNOWN = 6, Unknown = 6, Other = 6, gtOther = 6,
        HTMLFiles = 7,
    }

    /// <summary>Ascending sorts are 1..8, the descending ones 8 higher.</summary>
    public enum FolderObjectSort
    {
        fsNone = 0,
        nameAsc = 1, fsNamePicture = 1,
        sizeAsc = 2, fsSizeScreen = 2,
        typeAsc = 3, fsTypePicture = 3,
        fsDatePicture = 4,
        fsRecoveryChancePicture = 5,
        fsPathPicture = 6,
        fileStatusAsc = 7,
        byAccuracyAsc = 8,
        nameDesc = 9, fsNameDesc = 9,
        sizeDesc = 10, fsSizeDesc = 10, BySizeDesc = 10,
        typeDesc = 11, fsFileTypeDesc = 11,
        fsDateDesc = 12,
        fsRecoveryChanceDesc = 13,
        fsPathDesc = 14,
        fileStatusDesc = 15,
        byAccuracy = 16,
    }

    public enum FSObjectMark { none = 0, fmSkip = 0, marked = 1, fmKeep = 1 }

    public enum FSObjectRecoveryChance
    {
        None, ExistsHigh, ExistsAverage, ExistsLow, RecoveredHigh, RecoveredAverage, RecoveredLow, DestroyedHigh, DestroyedAverage, DestroyedLow
    }

    public enum RecoveryChanceFilter { None, High, Average, Low }

    public enum FSType { Unknown, Physical, FS_Partitional, FSTypeISO9660, FAT, FAT32, exFAT, NTFS, ReFS, HFS, APFS, EXT }

    public enum DiskType
    {
        None, Unknown, AddNew, PhysicalHardDrive, PhysicalMMC, PhysicalPartNonMbr, Partition, Local = Partition, Volume, Boot, Bootcamp, MacPartition,
        DiskImage, FakeDiskImage, Memory, Virtual, VolumeShadow, SSH, DTSSH = SSH, network, Network = network, google, User, SOFTWARE,
        DTSLR, RAID0, RAID1, RAID5, JBOD, RaidSetMember, CorruptedRaid, LVG, LVMVolGroup, APFS_PHYSICAL, APFS_CONTAINER,
        APFS_CONTAINER_REMOVABLE, APFS_CONTAINER_NONREMOVABLE, iPhone, iPad, iPod, AppSpecificDevice,
        sshfs, sshfs_Drive, sshfs_Partition, sshfs_Raid, sshfs_MemberVol, sshfs_LVMVolGroup, sshfs_LVMLogicVolume,
    }
}
