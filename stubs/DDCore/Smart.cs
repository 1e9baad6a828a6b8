// Stands in for the engine assembly DDCore: S.M.A.R.T. of a disk, computed from ATA SMART data and threshold blocks
// read from files (the device itself is a host that can't be had). The folder is named by the DD_SMART_DIR environment
// variable, else it is "SMART" under the workspace folder; a disk's files are <name>.data and <name>.thr (512 bytes each),
// <name> being the disk's serial, DiskInfo.fixFileName(diskUID) or DiskInfo.fixFileName(label).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DDCore
{
    public enum SmartStatus
    {
        None = 0, NONE = 0,
        SmartOk = 1,
        WARNING = 2, Problem = 2, SmartWarning = 2,
        BREACHING = 3, Bad = 3, SmartError = 3,
    }

    public class SmartInfoAttribute
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            {1, "Raw Read Error Rate"}, {2, "Throughput Performance"}, {3, "Spin-Up Time"}, {4, "Start/Stop Count"}, {5, "Reallocated Sectors Count"},
            {7, "Seek Error Rate"}, {8, "Seek Time Performance"}, {9, "Power-On Hours"}, {10, "Spin Retry Count"}, {11, "Calibration Retry Count"},
            {12, "Power Cycle Count"}, {169, "Remaining Life"}, {173, "Wear Leveling Count"}, {174, "Unexpected Power Loss Count"},
            {177, "Wear Leveling Count"}, {179, "Used Reserved Block Count"}, {181, "Program Fail Count"}, {182, "Erase Fail Count"},
            {183, "Runtime Bad Block"}, {184, "End-to-End Error"}, {187, "Reported Uncorrectable Errors"}, {188, "Command Timeout"},
            {189, "High Fly Writes"}, {190, "Airflow Temperature"}, {191, "G-Sense Error Rate"}, {192, "Power-off Retract Count"},
            {193, "Load Cycle Count"}, {194, "Temperature"}, {195, "Hardware ECC Recovered"}, {196, "Reallocation Event Count"},
            {197, "Current Pending Sector Count"}, {198, "Uncorrectable Sector Count"}, {199, "UltraDMA CRC Error Count"},
            {200, "Multi-Zone Error Rate"}, {202, "Percent Lifetime Remaining"}, {231, "SSD Life Left"}, {232, "Available Reserved Space"},
            {233, "Media Wearout Indicator"}, {241, "Total LBAs Written"}, {242, "Total LBAs Read"},
        };
        static readonly int[] critical = { 5, 10, 184, 187, 188, 196, 197, 198 };

        public int Id { get; internal set; }
        public string AttributeName => names.TryGetValue(Id, out string n) ? n : "Vendor Specific";
        public ushort StatusFlags { get; internal set; }
        public byte CurrentValue { get; internal set; }
        public byte WorstValue { get; internal set; }
        public byte thresholdValue { get; internal set; }
        public byte Reserved { get; internal set; }
        public byte[] RawValue { get; internal set; }
        internal ulong raw => RawValue.Select((b, i) => (ulong)b << (8 * i)).Aggregate(0UL, (a, b) => a | b);

        public SmartStatus Status
        {
            get
            {
                if (thresholdValue != 0 && thresholdValue != 0xFE && CurrentValue <= thresholdValue) return SmartStatus.BREACHING;
                if (critical.Contains(Id) && (raw & 0xFFFFFFFF) > 0) return SmartStatus.WARNING;
                return SmartStatus.SmartOk;
            }
        }
    }

    public class SmartInfoWrapper
    {
        readonly DiskInfo disk;
        List<SmartInfoAttribute> attrs;

        internal SmartInfoWrapper(DiskInfo d) { disk = d; refresh(); }

        static string folder
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("DD_SMART_DIR");
                return string.IsNullOrEmpty(p) ? Path.Combine(DDSettings.workspacePath, "SMART") : p;
            }
        }

        string file(string ext)
        {
            foreach (var n in new[] { disk.serial, DiskInfo.fixFileName(disk.diskUID ?? ""), DiskInfo.fixFileName(disk.label ?? "") })
                if (!string.IsNullOrEmpty(n) && File.Exists(Path.Combine(folder, n + ext))) return Path.Combine(folder, n + ext);
            return null;
        }

        /// <summary>Re-reads the data and threshold blocks: 30 entries of 12 bytes from offset 2.</summary>
        public void refresh()
        {
            attrs = null;
            try
            {
                string data = file(".data");
                if (data == null) return;
                byte[] d = File.ReadAllBytes(data);
                string thr = file(".thr");
                byte[] t = thr != null ? File.ReadAllBytes(thr) : new byte[0];
                var l = new List<SmartInfoAttribute>();
                for (int i = 0; i < 30 && 2 + i * 12 + 12 <= d.Length; i++)
                {
                    int o = 2 + i * 12;
                    if (d[o] == 0) continue;
                    var a = new SmartInfoAttribute
                    {
                        Id = d[o], StatusFlags = BitConverter.ToUInt16(d, o + 1), CurrentValue = d[o + 3], WorstValue = d[o + 4],
                        RawValue = d.Skip(o + 5).Take(6).ToArray(), Reserved = d[o + 11],
                    };
                    for (int j = 0; j < 30 && 2 + j * 12 + 2 <= t.Length; j++)
                        if (t[2 + j * 12] == a.Id) { a.thresholdValue = t[2 + j * 12 + 1]; break; }
                    l.Add(a);
                }
                attrs = l;
            }
            catch (IOException e) { Logger.Info("SMART: " + e.Message); }
        }

        public bool IsCapable() => attrs != null;
        public List<SmartInfoAttribute> smartAttributes() => attrs;
        SmartInfoAttribute attr(params int[] ids) => attrs?.FirstOrDefault(a => ids.Contains(a.Id));

        public SmartStatus status()
        {
            if (attrs == null) return SmartStatus.NONE;
            return attrs.Select(a => a.Status).Concat(new[] { SmartStatus.SmartOk }).Max();
        }

        /// <summary>Degrees Celsius; -1000 when not reported.</summary>
        public double diskTemperature()
        {
            var a = attr(194, 190);
            return a == null ? -1000 : a.RawValue[0];
        }

        public SmartStatus temperatureStatus()
        {
            double t = diskTemperature();
            if (t <= -1000) return SmartStatus.NONE;
            return t >= 60 ? SmartStatus.BREACHING : t >= 50 ? SmartStatus.WARNING : SmartStatus.SmartOk;
        }

        public ulong diskUptime() => (attr(9)?.raw ?? 0) & 0xFFFFFFFF;
        public ulong diskPowerCycles() => (attr(12)?.raw ?? 0) & 0xFFFFFFFF;
        public string diskFirmwareRev() => disk.productRevision ?? "";

        /// <summary>Normalised wear value in percent, 0 when the drive reports none.</summary>
        public int ssdHealthLevel() => attr(231, 233, 202, 169, 177, 173)?.CurrentValue ?? 0;

        public SmartStatus ssdHealthStatus()
        {
            int l = ssdHealthLevel();
            return l <= 0 ? SmartStatus.NONE : l <= 10 ? SmartStatus.BREACHING : l <= 30 ? SmartStatus.WARNING : SmartStatus.SmartOk;
        }
    }
}
