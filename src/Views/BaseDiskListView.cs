using System.Collections.Generic;
using System.Linq;
using DD.classes;
using DD.ViewModels;
using DDCore;

namespace DD.Views
{
    /// <summary>
    /// Base of the screens that list disks: picks the disks a screen shows, nests partitions and
    /// volumes under their disks and sorts the rows by the column stored in the registry.
    /// </summary>
    public abstract class BaseDiskListView : BaseView
    {
        public static DiskTypeMask RAID_MASK => DiskTypeMask.DTSystemRaidMask | DiskTypeMask.DTSystemRaidMemberMask | DiskTypeMask.DTVirtualRaidMask | DiskTypeMask.DTSSHRaidMask;

        public static DiskTypeMask NAS_MASK => DiskTypeMask.DTSSHMask | DiskTypeMask.DTSSHDiskMask | DiskTypeMask.DTSSHPartitionMask | DiskTypeMask.DTSSHRaidMask |
            DiskTypeMask.DTSSHPhysicalVolumeMask | DiskTypeMask.DTSSHLogicalVolumeMask | DiskTypeMask.DTSSHDisconnectedMask | DiskTypeMask.DTSSHPlaceholderMask | DiskTypeMask.DTNetworkMask;

        public static DiskTypeMask AllMask => System.Enum.GetValues(typeof(DiskTypeMask)).Cast<DiskTypeMask>().Aggregate((a, b) => a | b);

        public bool ShowHidden { get; set; }

        public abstract DiskTypeMask VisibleDisksMask { get; }

        /// <summary>
        /// The one mask bit of a disk, taken from its list group.
        /// </summary>
        public static DiskTypeMask diskMask(DiskInfo disk)
        {
            switch (new DiskInfoWrapper(disk).GroupOrder)
            {
                case DiskTypeGroup.DTGHardwareDisks:
                    return disk.extraInfo.TryGetValue("ExtraInfoIsRemovableKey", out object r) && r is bool b && b ? DiskTypeMask.DTExternalDiskMask : DiskTypeMask.DTInternalDiskMask;
                case DiskTypeGroup.DTGMountedImages:
                    return DiskTypeMask.DTMountedImageMask;
                case DiskTypeGroup.DTGLogicalVolumes:
                    return DiskTypeMask.DTVolumeMask;
                case DiskTypeGroup.DTGPartitions:
                    return DiskTypeMask.DTPartitionMask;
                case DiskTypeGroup.DTGRaids:
                    return DiskTypeMask.DTSystemRaidMask;
                case DiskTypeGroup.DTGIOS:
                    return DiskTypeMask.DTIOSMask;
                case DiskTypeGroup.DTGSSH:
                    return DiskTypeMask.DTSSHMask;
                default:
                    return DiskTypeMask.DTUnknowMask;
            }
        }

        /// <summary>
        /// Disks of no known group carry no mask bit; they are listed with every disk type and
        /// in the screen that asks for the unknown mask.
        /// </summary>
        public virtual bool shouldDisplayDisk(DiskInfo disk)
        {
            DiskTypeMask mask = diskMask(disk);
            bool byType = mask == DiskTypeMask.DTUnknowMask ? VisibleDisksMask == AllMask || VisibleDisksMask == mask : VisibleDisksMask.HasFlag(mask);
            return byType && (ShowHidden || !disk.isHidden);
        }

        protected void UpdateVisibleDisks(DiskInfoTreeItem root)
        {
            List<DiskInfoWrapper> all = Global.Instance.DisksList;
            List<DiskInfoWrapper> shown = all.Where(w => w.dInfo != null && shouldDisplayDisk(w.dInfo)).ToList();
            foreach (DiskInfoWrapper w in shown.Where(w => ShownParent(w, shown) == null))
                root.Children.Add(CreateItem(w, shown));

            if (DataContext is StorageStartBaseViewModel vm)
            {
                vm.RaidsCount = shown.Count(w => w.GroupOrder == DiskTypeGroup.DTGRaids);
                vm.HiddenStorageCount = all.Count(w => w.dInfo != null && w.dInfo.isHidden);
            }
        }

        static DiskInfo ShownParent(DiskInfoWrapper w, List<DiskInfoWrapper> shown)
        {
            return w.dInfo.parents?.FirstOrDefault(p => shown.Any(s => s.dInfo == p));
        }

        static DiskInfoTreeItem CreateItem(DiskInfoWrapper w, List<DiskInfoWrapper> shown)
        {
            var item = new DiskInfoTreeItem(w);
            foreach (DiskInfoWrapper c in shown.Where(c => ShownParent(c, shown) == w.dInfo))
                item.Children.Add(CreateItem(c, shown));
            return item;
        }

        /// <summary>
        /// Sort codes 0-3 are the name, type, file system and size columns; 4 and up are the same
        /// columns descending.
        /// </summary>
        protected void Sort(DiskInfoTreeItem root, string registryKey)
        {
            int sort = RegistryHelper.GetIntValue(registryKey, 0);
            int sign = sort > 3 ? -1 : 1;
            root.Children.Sort((x, y) =>
            {
                switch (sort % 4)
                {
                    case 1: return sign * string.Compare(x.GroupName, y.GroupName);
                    case 2: return sign * string.Compare(x.FileSystemString, y.FileSystemString);
                    case 3: return sign * x.size.CompareTo(y.size);
                    default: return sign * string.Compare(x.SortString, y.SortString);
                }
            });
            foreach (DiskInfoTreeItem child in root.Children)
                Sort(child, registryKey);
        }
    }
}
