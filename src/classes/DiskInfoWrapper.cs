/*
 * Wraps a DiskInfo record as a WPF-bindable view model for one drive, partition, volume, image or
 * remote device, turning its fields into display strings, icons, sort keys and group names. Most
 * properties are recomputed from dInfo on every read. When a node lacks data it borrows it: SMART
 * status and issue count come from the first parent, and the volume path from children, parents or
 * the owning disk. GroupOrder classifies the disk type and feeds VolumePath, PhysicalNumber,
 * order, GroupName and GroupNames. Vault settings are reached through VC, and pattern objects
 * built from them forward their edits as a PropertyChanged with an empty name. The SMART
 * monitoring list and the temperature unit live in the registry and are accessed through
 * RegistryHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using AT.MIN;
using DD.Resources.Strings;
using DDCore;
using static DDCore.Localizer;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Microsoft.Win32;

namespace DD.classes
{
    /// <summary>
    /// Bindable wrapper around one DiskInfo. It is a DependencyObject for use in WPF and raises
    /// PropertyChanged itself when vault patterns change.
    /// </summary>
    public class DiskInfoWrapper:DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// GetFileAttributes returns 0xFFFFFFFF on failure, which is uint.MaxValue, so this value
        /// means the path could not be queried.
        /// </summary>
        private const uint INVALID_FILE_ATTRIBUTES = uint.MaxValue;

        /// <summary>
        /// Detail window tied to this item, if one is open; this class only stores the reference.
        /// </summary>
        public DetailInfoWindow InfoWindow = null;
        bool isExpanded = true;
        /// <summary>
        /// Backing field for VC; it is either an explicit override or a copy taken from the wrapped
        /// DiskInfo.
        /// </summary>
        private VaultConfig _vc = null;
        public VaultConfig VC
        {
            // Lazy: while nothing is set, the first read takes the wrapped DiskInfo's vaultConf. A
            // value assigned later through the setter wins until dInfo is replaced.
            get
            {
                if (_vc == null)
                    _vc = _dInfo.vaultConf;
                return _vc;
            }
            set
            {
                _vc = value;
            }
        }

        /// <summary>
        /// The wrapper needs a DiskInfo up front: almost every property dereferences dInfo without
        /// a null check, and VC falls back to its vaultConf.
        /// </summary>
        public DiskInfoWrapper(DiskInfo o) {
            _dInfo = o;
            IsExpanded = true;
        }

        /// <summary>
        /// Bit flags stored per vault pattern in VC.patternFlags and unpacked into
        /// VaultPattern.Files, Subfolders and Path by vaultPatterns.
        /// </summary>
        [Flags]
        public enum PatternFlag : uint
        {
            filter2file = 1 << 0,
            filter2folder = 1 << 1,
            filter2path = 1 << 2,
        }

        /// <summary>
        /// True only for an existing directory. Any attribute-query failure counts as absent.
        /// </summary>
        public static bool DirectoryExists(string path)
        {
            // Local paths get the "\\?\" extended-length prefix so long paths are not cut off at
            // MAX_PATH. For example, "C:\Data" is queried as "\\?\C:\Data". Paths already starting
            // with "\\" (UNC or already prefixed) are passed unchanged.
            uint attributes = GetFileAttributes(path.StartsWith(@"\\") ? path : @"\\?\" + path);
            return attributes != INVALID_FILE_ATTRIBUTES && ((FileAttributes)attributes).HasFlag(FileAttributes.Directory);
        }
        /// <summary>
        /// Mirror of DirectoryExists: true when the path resolves to anything that is not a
        /// directory, using the same prefixing rule.
        /// </summary>
        public static bool FileExists(string path)
        {
            uint attributes = GetFileAttributes(path.StartsWith(@"\\") ? path : @"\\?\" + path);
            return attributes != INVALID_FILE_ATTRIBUTES && !((FileAttributes)attributes).HasFlag(FileAttributes.Directory);
        }

        public List<DiskInfoWrapper> RootObjects { get; set; }

        public bool IsSelected { get; set; }
        public bool IsExpanded { get { return isExpanded; } set { isExpanded = value; }}
        /// <summary>
        /// Disk images and fake disk images that are not system disks are always shown, whatever
        /// their isHidden flag says. Every other type reports isHidden unchanged.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                bool res = dInfo.isHidden;
                if (dInfo.diskType == DiskType.DiskImage || dInfo.diskType == DiskType.FakeDiskImage)
                    if (!dInfo.isSystem())
                        res = false;
                return res;
            }
        }

        /// <summary>
        /// Wrapped disk record; assign it through dInfo so VC stays in step with it.
        /// </summary>
        private DiskInfo _dInfo = null;

        public DiskInfo dInfo
        {
            get
            {
                return _dInfo;
            }
            set
            {
                // Replacing the record also resets the cached vault configuration to the new
                // record's vaultConf.
                _dInfo = value;
                _vc = _dInfo.vaultConf;
            }
        }

        public string Label
        {
            get
            {
                // Empty text when no record is wrapped. Otherwise the record's own label is
                // returned, whether or not it has parents.
                if (dInfo == null) return "";
                if (dInfo.parents.Length == 0)
                {
                    return dInfo.label;
                }
                DiskInfo firstParent = dInfo.parents.First();
                return dInfo.label;
            }
        }

        public SmartStatus SmartStatus
        {
            get 
            { 
                // A node without its own SMART data, such as a partition, reports the status of
                // its first parent if that parent has SMART data. Otherwise it reports NONE.
                if (dInfo.smartInfo == null) 
                {
                    if(dInfo.allParents.Count() > 0 && dInfo.allParents[0].smartInfo != null)
                        return dInfo.allParents[0].smartInfo.status();
                    return SmartStatus.NONE;
                }
                return dInfo.smartInfo.status(); 
            }
        }

        public BitLockerState BitLocker
        {
            get
            {
                // Without a DOS volume path there is nothing to query, so the result is
                // NotEncrypted.
                if (dInfo.VolumeDosPath != null)
                {
                    try
                    {
                        // Reads the shell property System.Volume.BitLockerProtection for the
                        // volume; a missing object or property yields null.
                        ShellProperty<int?> bitLockerState = ShellObject.FromParsingName(dInfo.VolumeDosPath)?.Properties?.GetProperty("System.Volume.BitLockerProtection")
                    as ShellProperty<int?>;
                        
                        // Values 1, 3 and 5 map to Encrypted and 6 to Locked. Every other value, a
                        // null value and any exception thrown by the shell lookup fall through to
                        // NotEncrypted.
                        if (bitLockerState?.Value is 1 or 3 or 5)
                            return BitLockerState.Encrypted;
                        else if (bitLockerState?.Value is 6)
                            return BitLockerState.Locked;
                    }
                    catch(Exception e) {

                    }
                }
                return BitLockerState.NotEncrypted;
            }
        }

        /// <summary>
        /// Only acts on a volume whose BitLocker state is Locked, which triggers a fresh shell
        /// query. It launches the system unlock UI for the volume and returns without waiting.
        /// Failures to start the process are swallowed.
        /// </summary>
        public void UnlockBitLocker()
        {
            if(BitLocker == BitLockerState.Locked)
            {
                try
                {
                    // Windows 7 (version 6.1) ships BdeUnlockWizard.exe, while later systems use
                    // bdeunlock.exe. Both receive the volume's DOS path.
                    if (IsWindows7)
                    {
                        System.Diagnostics.Process.Start("BdeUnlockWizard.exe", dInfo.VolumeDosPath);
                    }
                    else
                    {
                        System.Diagnostics.Process.Start("bdeunlock.exe", dInfo.VolumeDosPath);
                    }
                }
                catch (Exception e) {}
            }
        }

        /// <summary>
        /// Sort key built from the group enum's name followed by a volume path, so items sort by
        /// group first and then by drive letter. For example, a partition at "D:\" gives
        /// "DTGPartitionsD:\".
        /// </summary>
        public string VolumePath {
            get {
                if(dInfo.VolumeDosPath != null)
                    return (GroupOrder.ToString() + dInfo.VolumeDosPath);
                else
                {
                    // Fallback order when the node has no path of its own: the first child that
                    // has one, else the first parent that has one, then the owning disk's
                    // children. A node that has children but no child with a path skips the parent
                    // search.
                    if (dInfo.allChildren.Count() > 0)
                    {
                        for (int i = 0; i < dInfo.allChildren.Count(); i++)
                        {
                            if (dInfo.allChildren[i].VolumeDosPath != null && dInfo.allChildren[i].VolumeDosPath != null)
                            {
                                return (GroupOrder.ToString() + dInfo.allChildren[i].VolumeDosPath);
                            }
                        }
                    }
                    else if (dInfo.allParents.Count() > 0)
                    {
                        for (int i = 0; i < dInfo.allParents.Count(); i++)
                        {
                            if (dInfo.allParents[i].VolumeDosPath != null)
                            {
                                return (GroupOrder.ToString() + dInfo.allParents[i].VolumeDosPath);
                            }
                        }
                    }
                    if (dInfo.disk != null)
                    {
                        for (int j = 0; j < dInfo.disk.allChildren.Count(); j++)
                        {
                            if (dInfo.disk.allChildren[j].VolumeDosPath != null)
                                return (GroupOrder.ToString() + dInfo.disk.allChildren[j].VolumeDosPath);
                        }
                    }
                }
                // When no path is found, "ZZZZ" places the item after lettered volumes within its
                // group.
                return GroupOrder.ToString() + "ZZZZ";
            }
        }
        public string FileSystemString {
            get {
                // Physical drives have no file system, so their bus name is shown when known.
                // Otherwise the FSType enum name is shown.
                if (dInfo.fsType != FSType.Physical) {
                    return dInfo.fsType.ToString();
                }
                else {
                    if (dInfo.bus != null)
                        return dInfo.bus;
                    return dInfo.fsType.ToString();
                }
            }
        }

        public string SubStringInfo
        {
            get
            {
                // Default text is file system and size formatted through localized message
                // msg3505.
                string curInfo = Tools.sprintf(LocalizeString.Invoke("msg3505"),FileSystemString, DiskSizeStr);
                // A physical drive with an unknown bus shows only its size.
                if (dInfo.fsType == FSType.Physical && dInfo.bus == null)
                {
                    curInfo = DiskSizeStr;
                }
                // Top-level nodes with children get a trailing ", " separator.
                // UnderLineSubStringInfo supplies the child count text under the same condition.
                if (dInfo.allParents.Count() == 0 && dInfo.allChildren.Count() > 0)
                {
                    curInfo += ", ";
                }

                // Nodes with a parent are wrapped in localized message msg3013 and a trailing
                // space, which takes precedence over the separator added above.
                if (dInfo.allParents.Count() > 0)
                {
                    return Tools.sprintf(LocalizeString.Invoke("msg3013"), curInfo) + " ";
                }
                return curInfo;
            }
        }

        public string UnderLineSubStringInfo
        {
            get
            {
                // Top-level items with children show their child count through msg3012, child
                // items show their first parent's label, and stand-alone items show nothing.
                if (dInfo.allParents.Count() == 0 && dInfo.allChildren.Count() > 0)
                {
                    return Tools.sprintf(LocalizeString.Invoke("msg3012"), dInfo.allChildren.Count().ToString());
                }
                if (dInfo.allParents.Count() > 0)
                {
                    string main = dInfo.allParents[0].label;
                    return main;
                }
                return "";
            }
        }

        /// <summary>
        /// Not cached: each read asks IconReader for the volume's jumbo icon and falls back to the
        /// bundled DriveIcon bitmap if any step yields null.
        /// </summary>
        public ImageSource ImageJumbo
        {
            get
            {
                if (dInfo != null)
                {
                    if (dInfo.VolumeDosPath != null)
                    {
                        var icon = IconReader.GetPathJumboIcon(dInfo.VolumeDosPath);
                        if(icon != null)
                        {
                            var res = ImageExtension.Icon2ImageSource(icon);
                            if(res != null)
                                return res;
                        }
                    }
                }
                return DD.Properties.Resources.DriveIcon.ImageSourceFromBitmap();
            }
        }

        /// <summary>
        /// Cache for ImageExtraLarge. Once filled, either with the shell icon or the fallback, it
        /// is never recomputed, even if dInfo changes.
        /// </summary>
        private ImageSource imageExtraLarge;

        public ImageSource ImageExtraLarge
        {
            get
            {
                if(imageExtraLarge != null)
                {
                    return imageExtraLarge;
                }
                // The shell icon is tried only for volumes with a DOS path. A null icon or a
                // failed conversion leads to the bundled DriveIcon, which is cached as well.
                if (dInfo != null)
                {
                    if (dInfo.VolumeDosPath != null)
                    {
                        var icon = IconReader.GetPathExtraLargeIcon(dInfo.VolumeDosPath);
                        if(icon != null)
                        {
                            imageExtraLarge = ImageExtension.Icon2ImageSource(icon);
                            if(imageExtraLarge!= null)
                            {
                                return imageExtraLarge;
                            }
                        }
                    }
                }
                imageExtraLarge= DD.Properties.Resources.DriveIcon.ImageSourceFromBitmap();
                return imageExtraLarge;
            }
        }

        /// <summary>
        /// Small icon, built the same way as ImageJumbo and also not cached.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                if (dInfo != null)
                {
                    if (dInfo.VolumeDosPath != null)
                    {
                        var icon = IconReader.GetPathIcon(dInfo.VolumeDosPath);
                        if(icon != null)
                        {
                            var res = ImageExtension.Icon2ImageSource(icon);
                            if(res != null)
                                return res;
                        }
                    }
                }
                return DD.Properties.Resources.DriveIcon.ImageSourceFromBitmap();
            }
        }
        public int PhysicalNumber
        {
            get
            {
                // A non-negative physical number from the record is used as is.
                if (dInfo.physicalNumber >= 0)
                    return dInfo.physicalNumber;
                if (dInfo.parents.Length != 0)
                {
                    DiskInfo firstParent = dInfo.parents.First();
                    // A partition without its own number takes the integer value of its group enum
                    // instead of its parent's number. Other child nodes take the first parent's
                    // physicalNumber.
                    if (dInfo.diskType == DiskType.Partition) {
                        return (int)GroupOrder;
                    }
                    return firstParent.physicalNumber;
                }
                // With no parents, the record's own (negative) number is returned.
                return dInfo.physicalNumber;
            }

        }

        /// <summary>
        /// Checks run in this order and the first match wins. Reordering them moves the sshfs
        /// subtypes between groups.
        /// </summary>
        public DiskTypeGroup GroupOrder
        {
            get
            {
                if (dInfo == null) return DiskTypeGroup.DTGOthers;
                // sshfs_Drive is caught here as a hardware disk before the SSH check below is
                // reached.
                if (dInfo.diskType == DiskType.PhysicalHardDrive || 
                    dInfo.diskType == DiskType.PhysicalMMC || 
                    dInfo.diskType == DiskType.sshfs_Drive)
                    return DiskTypeGroup.DTGHardwareDisks;
                if (dInfo.diskType == DiskType.FakeDiskImage ||
                    dInfo.diskType == DiskType.DiskImage)
                    return DiskTypeGroup.DTGMountedImages;
                if (dInfo.diskType == DiskType.Bootcamp ||
                    dInfo.diskType == DiskType.LVMVolGroup ||
                    dInfo.diskType == DiskType.sshfs_LVMVolGroup ||
                    dInfo.diskType == DiskType.sshfs_MemberVol)
                    return DiskTypeGroup.DTGLogicalVolumes;
                if (dInfo.diskType == DiskType.Partition ||
                    dInfo.diskType == DiskType.MacPartition ||
                    dInfo.diskType == DiskType.PhysicalPartNonMbr ||
                    dInfo.diskType == DiskType.sshfs_Partition)
                    return DiskTypeGroup.DTGPartitions;
                if (dInfo.diskType == DiskType.CorruptedRaid ||
                    dInfo.diskType == DiskType.RaidSetMember ||
                    dInfo.diskType == DiskType.sshfs_Raid)
                    return DiskTypeGroup.DTGRaids;
                if (dInfo.diskType == DiskType.iPhone ||
                    dInfo.diskType == DiskType.iPad ||
                    dInfo.diskType == DiskType.AppSpecificDevice ||
                    dInfo.diskType == DiskType.iPod)
                    return DiskTypeGroup.DTGIOS;
                // Because of the earlier checks, only sshfs, sshfs_LVMLogicVolume and SSH actually
                // end up in DTGSSH. The other sshfs types listed here were already classified
                // above.
                if (dInfo.diskType == DiskType.sshfs ||
                        dInfo.diskType == DiskType.sshfs_Drive ||
                        dInfo.diskType == DiskType.sshfs_Partition ||
                        dInfo.diskType == DiskType.sshfs_Raid ||
                        dInfo.diskType == DiskType.sshfs_MemberVol||
                        dInfo.diskType == DiskType.sshfs_LVMVolGroup ||
                        dInfo.diskType == DiskType.sshfs_LVMLogicVolume ||
                        dInfo.diskType == DiskType.SSH)
                    return DiskTypeGroup.DTGSSH;

                return DiskTypeGroup.DTGOthers;
            }
        }

        public bool IsMounted
        {
            get
            {
                // A disk image is mounted by definition. Any other node counts as mounted when its
                // first parent is a disk image.
                if (dInfo.diskType == DiskType.DiskImage) return true;
                if ((dInfo.diskType != DiskType.DiskImage) && (dInfo.parents.Count() > 0))
                {
                    DiskInfo pInfo = dInfo.firstParent;
                    if (pInfo != null)
                    {
                        if (pInfo.diskType == DiskType.DiskImage)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Localized plural caption for each group, such as a list header. GroupName holds the
        /// singular forms. Both share msg3674 for SSH.
        /// </summary>
        public String GroupNames
        {
            get
            {
                switch (GroupOrder)
                {
                    case DiskTypeGroup.DTGHardwareDisks:
                        return Default_aspx.msg2087;
                    case DiskTypeGroup.DTGMountedImages:
                        return Default_aspx.msg0157;
                    case DiskTypeGroup.DTGLogicalVolumes:
                        return Default_aspx.msg2086;
                    case DiskTypeGroup.DTGPartitions:
                        return Default_aspx.msg2610;
                    case DiskTypeGroup.DTGRaids:
                        return Default_aspx.msg2595;
                    case DiskTypeGroup.DTGSSH:
                        return Default_aspx.msg3674;
                    default:
                        return Default_aspx.msg2088;
                }
            }
        }


        /// <summary>
        /// Localized singular type name for this item's group, also used by SizeLabel.
        /// </summary>
        public String GroupName
        {

            get
            {
                 switch (GroupOrder)
                {
                    case DiskTypeGroup.DTGHardwareDisks:
                        return Default_aspx.msg2576;
                    case DiskTypeGroup.DTGMountedImages:
                        return Default_aspx.msg2577;
                    case DiskTypeGroup.DTGLogicalVolumes:
                        return Default_aspx.msg2578;
                    case DiskTypeGroup.DTGPartitions:
                        return Default_aspx.msg2579;
                    case DiskTypeGroup.DTGRaids:
                        return Default_aspx.msg2604;
                    case DiskTypeGroup.DTGSSH:
                        return Default_aspx.msg3674;
                    default:
                        return Default_aspx.msg2276;
                }
           }
        }
 
        public List<String> vaultFolders {
            get
            {
                return VC.folders;
            }
        }
        
        /// <summary>
        /// Builds a fresh list of VaultPattern objects on every read, so edits to the returned
        /// objects do not write back to VC. VC.patternFlags must have at least as many entries as
        /// VC.patterns.
        /// </summary>
        public List<VaultPattern> vaultPatterns
        {
            get {
                List<VaultPattern> result = new List<VaultPattern>();
                for (int i = 0; i < VC.patterns.Count(); i++)
                {
                    var pattern = new VaultPattern();
                    pattern.index = i;
                    pattern.Title = VC.patterns[i];
                    // Each bit is unpacked on its own. For example, flag 5 (filter2file |
                    // filter2path) gives Files = true, Subfolders = false, Path = true.
                    uint flag = VC.patternFlags[i];
                    if ((flag & (uint)PatternFlag.filter2file) == (uint)PatternFlag.filter2file)
                    {
                        pattern.Files = true;
                    }
                    else
                    {
                        pattern.Files = false;
                    }
                    if ((flag & (uint)PatternFlag.filter2folder) == (uint)PatternFlag.filter2folder)
                    {
                        pattern.Subfolders = true;
                    }
                    else
                    {
                        pattern.Subfolders = false;
                    }
                    if ((flag & (uint)PatternFlag.filter2path) == (uint)PatternFlag.filter2path)
                    {
                        pattern.Path = true;
                    }
                    else
                    {
                        pattern.Path = false;
                    }
                    // Every pattern created here forwards its PropertyChanged to this wrapper.
                    // Each read of vaultPatterns therefore adds one subscription per new pattern
                    // object.
                    pattern.PropertyChanged += this.PatternStateChanged;
                    result.Add(pattern);
                }
                return result;
            }
        }

        /// <summary>
        /// Copies the record's four-item vault statistics into a value tuple. A null record value
        /// becomes (0, 0, 0, 0), so callers never see null.
        /// </summary>
        public (int, int, int, long) vaultStats
        {
            get
            {
                var tuple = this._dInfo.vaultStats;
                if(tuple == null)
                {
                    return (0,0,0,0);
                }
                return (tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4);
            }
        }
        /// <summary>
        /// Removes the entire current invocation list of PropertyChanged, leaving no subscribers,
        /// and always returns true.
        /// </summary>
        public bool isEventNull() {
            var oldEventHandler = PropertyChanged ;
            PropertyChanged -= oldEventHandler ;
            return true ;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern uint GetFileAttributes(string lpFileName);

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Re-raises a pattern's change as this wrapper's PropertyChanged with an empty property
        /// name, which WPF treats as "all properties changed". The pattern, not this wrapper, is
        /// passed as sender.
        /// </summary>
        public void PatternStateChanged(object sender, PropertyChangedEventArgs e)
        {
            var oldEventHandler = PropertyChanged;
            if (oldEventHandler != null)
            {
                oldEventHandler(sender, new PropertyChangedEventArgs(""));
            }
        }

        /// <summary>
        /// Returns "" when the autosaved scan file is missing or SessionManager cannot provide
        /// statistics for it. Otherwise returns the file's last write time.
        /// </summary>
        public string SessionDate()
        {
            string path = dInfo.autosavedScanFileName;
            if (!File.Exists(path))
                return "";

            if (SessionManager.shared.statForSession(path) == null)
            {
                System.Console.WriteLine("DiskInfoWrapper::SessionDate::load session error");
                return "";
            }

            DateTime lastTime = File.GetLastWriteTime(path);
            // Two-digit month, unpadded day, two-digit year. In a .NET custom format "/" is
            // replaced by the current culture's date separator.
            String format = "MM/d/yy";
            return lastTime.ToString(format);
        }

        /// <summary>
        /// Relative age of the autosaved scan, with the same empty-string cases as SessionDate.
        /// </summary>
        public string SessionAgo()
        {
            string path = dInfo.autosavedScanFileName;
            if (!File.Exists(path))
                return "";

            if (SessionManager.shared.statForSession(path) == null)
            {
                System.Console.WriteLine("DiskInfoWrapper::SessionAgo::load session error");
                return "";
            }
            DateTime lastTime = File.GetLastWriteTime(path);
            String agoString = "";
            TimeSpan span = DateTime.Now - lastTime;
            // The three checks run in sequence and later ones overwrite earlier results. At 30
            // minutes the result is "30" plus msg0919, and at 5 hours it is "5" plus msg0917. At
            // 30 hours the hour text is set first, then replaced by "1" plus msg1103 because whole
            // days exceed 0.
            if ((int)span.TotalDays <= 1 && (span.TotalHours < 1))
            {
                agoString = ((int)span.TotalMinutes).ToString() + " " + Default_aspx.msg0919;
            }
            if ((int)span.TotalDays <= 1 && (span.TotalHours >= 1))
            {
                agoString = ((int)span.TotalHours).ToString() + " " + Default_aspx.msg0917;
            }
            if ((int)span.TotalDays > 0)
            {
                agoString = ((int)span.TotalDays).ToString() + " " + Default_aspx.msg1103;
            }
            return agoString;
        }


        /// <summary>
        /// Null means "not yet known or not found". Only a positive registry lookup is cached.
        /// </summary>
        private bool? _isSmartMonitoring = null;

        public bool isSmartMonitoring
        {
            get
            {
                if (!_isSmartMonitoring.HasValue)
                {
                    // The drive is monitored when its diskUID appears in the "MonitoringDrives"
                    // multi-string registry value. If it is absent, the field stays null and the
                    // registry is read again on the next get.
                    if (RegistryHelper.GetMultyStringValue("MonitoringDrives").FindIndex(x => x == dInfo.diskUID) >= 0)
                    {
                        _isSmartMonitoring = true;
                    }
                }
                // Convert.ToBoolean on a boxed null returns false, so an unknown state reads as
                // not monitored.
                return Convert.ToBoolean(_isSmartMonitoring);
            }
            set
            {
                // Reloads the registry list and adds or removes this diskUID without creating
                // duplicates, then writes the whole list back.
                var drives = RegistryHelper.GetMultyStringValue("MonitoringDrives");
                _isSmartMonitoring = value;
                int index = drives.FindIndex(x => x == dInfo.diskUID);
                if (value)
                {
                    if (index < 0)
                    {
                        drives.Add(dInfo.diskUID);
                    }
                }
                else
                {
                    if (index >= 0)
                    {
                        drives.RemoveAt(index);
                    }
                }
                RegistryHelper.SaveMultyStringValue(drives, "MonitoringDrives");
            }
        }


        /// <summary>
        /// Requires smartInfo to be non-null. The SSD health line appears only when the health
        /// level is above 0, while the uptime and power-cycle lines are always added.
        /// </summary>
        public string DriveInfo
        {
            get
            {
                string info = string.Empty;
                if (dInfo.smartInfo.ssdHealthLevel() > 0)
                {
                    info = Default_aspx.msg0799 + " " + dInfo.smartInfo.ssdHealthLevel().ToString() + "% \n";
                }
                info += Default_aspx.msg0340 + " " + dInfo.smartInfo.diskUptime().ToString() + " " + Default_aspx.msg0917 + "\n";
                info += Default_aspx.msg0798 + " " + dInfo.smartInfo.diskPowerCycles().ToString();
                return info;
            }
        }

        public string DriveTemp
        {
            get
            {
                // Temperatures at or below -1000 are shown as "--" instead of a number.
                if (dInfo.smartInfo.diskTemperature() <= -1000)
                {
                    return "--";
                }
                // "TempFormat" in the registry selects the unit, and a nonzero value means
                // Fahrenheit. When the key is missing, non-metric regions default to 1
                // (Fahrenheit) and metric ones to 0 (Celsius).
                int useCelsius = Convert.ToInt32(!RegionInfo.CurrentRegion.IsMetric);
                bool isCelsius = !Convert.ToBoolean(RegistryHelper.GetIntValue("TempFormat", useCelsius));
                String tempValue = dInfo.smartInfo.diskTemperature().ToString() + "°C";
                if (!isCelsius)
                {
                    // Converts and then truncates. For example, 40 gives 104°F, and 37 gives 98.6,
                    // shown as 98°F.
                    tempValue = ((int)((dInfo.smartInfo.diskTemperature() * 1.8) + 32)).ToString() + "°F";
                }
                return tempValue;
            }
        }

        /// <summary>
        /// Same reading and unit choice as DriveTemp, but the unit letter is left off after the
        /// degree sign.
        /// </summary>
        public string SmartTemp {
            get
            {
                if (dInfo.smartInfo.diskTemperature() <= -1000)
                {
                    return "--";
                }
                String tempValue = dInfo.smartInfo.diskTemperature().ToString() + "°";
                int useCelsius = Convert.ToInt32(!RegionInfo.CurrentRegion.IsMetric);
                bool isCelsius = !Convert.ToBoolean(RegistryHelper.GetIntValue("TempFormat", useCelsius));
                if (!isCelsius)
                    tempValue = ((int)((dInfo.smartInfo.diskTemperature()*1.8) + 32)).ToString() + "°";
                return tempValue;
            }
        }

        public int IssuesCount {
            get
            {
                // A node with no SMART data of its own counts the issues of its first parent, but
                // only if that parent is SMART-capable.
                if(dInfo.smartInfo == null && dInfo.allParents.Count() > 0 && dInfo.allParents[0].smartInfo != null && dInfo.allParents[0].smartInfo.IsCapable())
                {
                    return issuesCount(dInfo.allParents[0].smartInfo);
                }
                // Nodes without SMART data or without SMART capability report 0 issues.
                if (dInfo.smartInfo == null || !dInfo.smartInfo.IsCapable())
                    return 0;
                return issuesCount(dInfo.smartInfo);
            }
        }
        /// <summary>
        /// Counts the attributes whose status is BREACHING or WARNING. A null wrapper or a null
        /// attribute list gives 0.
        /// </summary>
        private int issuesCount(SmartInfoWrapper siw) {
            int cnt = 0;
            if (siw == null || siw.smartAttributes() == null)
                return cnt;
            foreach (var attribute in siw.smartAttributes()) {
                if (attribute.Status == SmartStatus.BREACHING || attribute.Status == SmartStatus.WARNING)
                    cnt++;
            }
            return cnt;
        }

        public int ChildrenCount
        {
            get
            {
                return dInfo.allChildren.Count();
            }
        }

        /// <summary>
        /// Sort weight: the group enum's integer value plus PhysicalNumber.
        /// </summary>
        public int order 
        {
            get
            {
                return (int)this.GroupOrder + this.PhysicalNumber;
            }
        }

        /// <summary>
        /// Exposes the wrapper itself to bindings that need the item object.
        /// </summary>
        public object RepresentedObject
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Set from outside to show or hide this item's group caption.
        /// </summary>
        public Visibility GroupVisible {
            get;
            set;
        }

        public Visibility isNewPartition {
            get {
                return Visibility.Collapsed;
            }

        }

        public DiskType DiskType
        {
            get
            {
                return dInfo.diskType;
            }
        }

        /// <summary>
        /// Requires smartInfo to be non-null. The raw health status value is cast directly to
        /// SmartStatus.
        /// </summary>
        public SmartStatus SmartSSDHealthStatus
        {
            get
            {
                return (SmartStatus)dInfo.smartInfo.ssdHealthStatus();
            }
        }

        public SmartStatus SmartTempStatus
        {
            get
            {
                return dInfo.smartInfo.temperatureStatus();
            }
        }

        public bool IsSSD
        {
            get
            {
                // The "ExtraInfoSSDKey" entry, when present, must hold a Boolean; any other type
                // makes the cast throw.
                return dInfo.extraInfo.ContainsKey("ExtraInfoSSDKey") && (Boolean)dInfo.extraInfo["ExtraInfoSSDKey"];
            }
        }

        public bool IsOverHeating
        {
            get
            {
                return SmartTempStatus == SmartStatus.BREACHING;
            }
        }

        public bool HasIssue
        {
            get
            {
                // Counts as an issue when any SMART attribute is flagged or when the record is a
                // corrupted RAID.
                return IssuesCount > 0 || dInfo.isCorruptedRaid;
            }
        }

        public bool SmartEnabled
        {
            get
            {
                return IssuesCount > 0;
            }
        }

        public bool IsCurruptedRaid
        {
            get
            {
                return dInfo.isCorruptedRaid;
            }
        }

        public bool IsActiveVC
        {
            get
            {
                return VC.isActive;
            }
        }

        public bool IsReadOnly
        {
            get 
            {
                return dInfo.isReadOnly;
            }
        }

        public bool IsProtected
        {
            get
            {
                return dInfo.isProtected;
            }
        }

        public bool IsEncrypted
        {
            get
            {
                return dInfo.isEncrypted;
            }
        }

        public bool CanProtected
        {
            get
            {
                // Protection can be offered only where the record allows it and the volume is
                // writable.
                return dInfo.canProtected && !dInfo.isReadOnly;
            }
        }

        public bool HaveDatabase
        {
            get
            {
                return dInfo.haveDataBase();
            }
        }

        public bool CanQuickScan
        {
            get
            {
                return dInfo.canQuickScan;
            }
        }

        public bool IsWindows7
        {
            get
            {
                // Windows 7 reports OS version 6.1. The result selects the BitLocker unlock
                // executable.
                return (Environment.OSVersion.Version.Major == 6) & (Environment.OSVersion.Version.Minor == 1);
            }
        }

        public String IssueString {
            get
            {
                // Overheating takes precedence over the issue count in the message.
                if (!IsOverHeating)
                {
                    return Tools.sprintf(LocalizeString.Invoke("msg3437"), IssuesCount);
                }
                return Default_aspx.msg3438;
            }
        }

        public String IssueTooltip
        {
            get
            {
                if (!IsCurruptedRaid)
                {
                    return Default_aspx.msg3288;
                }
                return Default_aspx.msg3634;
            }
        }

        public String SmartUptime
        {
            get
            {
                // The SMART properties below require smartInfo to be non-null. In "# ##0" the
                // space is a fixed literal rather than the culture's group separator, so 12345
                // shows as "12 345".
                return dInfo.smartInfo.diskUptime().ToString("# ##0") + " " + Default_aspx.msg0917;
            }
        }

        public String SmartPowerCycleCount
        {
            get
            {
                return dInfo.smartInfo.diskPowerCycles().ToString("# ##0");
            }
        }

        public String SmartSSDHealth {
            get
            {
                // A negative health level means the drive reported none, and "--" is shown.
                if (dInfo.smartInfo.ssdHealthLevel() < 0)
                {
                    return "--";
                }
                return dInfo.smartInfo.ssdHealthLevel().ToString() + "%";
            }
        }

        public String SmartFirmware
        {
            get
            {
                return dInfo.smartInfo.diskFirmwareRev();
            }
        }


        public String SizeLabel
        {

            get
            {
                // Combines the singular group name and the total size through localized message
                // msg3505.
                return Tools.sprintf(LocalizeString.Invoke("msg3505"),GroupName, DiskSizeStr);
            }
        }

        public String SmartDetails
        {

            get
            {
                return Tools.sprintf(LocalizeString.Invoke("msg3436"), dInfo.allChildren.Count(), dInfo.size.StringFromSize());
            }
        }

        public String FreeSizeStr
        {

            get
            {
                return dInfo.freeSize.StringFromSize();
            }
        }

        public String rawLabel
        {

            get
            {
                return dInfo.label;
            }
        }

        public String DiskSizeStr
        {

            get
            {
                return dInfo.size.StringFromSize();
            }
        }

        public String Serial
        {

            get
            {
                return dInfo.serial;
            }
        }

        public String SortString {
            get {
                // RAID groups sort by label even when a volume path exists. All other groups sort
                // by path when one is available.
                if (dInfo.VolumeDosPath != null && this.GroupOrder != DiskTypeGroup.DTGRaids) {
                    return dInfo.VolumeDosPath;
                }
                return dInfo.label;
            }
        }

        public String SizeString {
            get {
                return dInfo.size.StringFromSize();
            }
        }

        public String SizeInfo {
            get {
                // An entirely free volume shows only its total size. Otherwise both the size and
                // the free space are formatted through msg3443.
                if (dInfo.size == dInfo.freeSize) {
                    return DiskSizeStr;
                }
                return Tools.sprintf(LocalizeString.Invoke("msg3443"), DiskSizeStr, FreeSizeStr);
            }
        }


        public String VaultStatsLabel {
            get
            {
                // Each access to vaultStats copies the tuple again. The fourth item, a byte count,
                // is formatted as a size string through UInt64.
                return Tools.sprintf(LocalizeString.Invoke("msg0673"), vaultStats.Item1,vaultStats.Item2,vaultStats.Item3,((UInt64)vaultStats.Item4).StringFromSize());
            }
        }
    }
}
