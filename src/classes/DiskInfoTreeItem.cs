using System.Collections.Generic;
using System.ComponentModel;
using DDCore;

namespace DD.classes
{
    /// <summary>
    /// A node of the disk lists: a disk or volume, a cleanup folder, or the invisible root that
    /// holds the top rows.
    /// </summary>
    public class DiskInfoTreeItem : INotifyPropertyChanged
    {
        private bool calcIsProgress;
        private string sizeString;

        public DiskInfoTreeItem()
        {
        }

        public DiskInfoTreeItem(DiskInfoWrapper wrapper)
        {
            DIWrapper = wrapper;
        }

        public DiskInfoTreeItem(CustomFolder folder)
        {
            Folder = folder;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<DiskInfoTreeItem> Children { get; } = new List<DiskInfoTreeItem>();

        public DiskInfoWrapper DIWrapper { get; }
        public DiskInfo DInfo => DIWrapper?.dInfo;
        public CustomFolder Folder { get; }
        public bool IsFolder => Folder != null;
        public bool IsCommandItem { get; set; }
        public bool IsExpanded => DIWrapper != null && DIWrapper.IsExpanded;

        public string FullPath => IsFolder ? Folder.FullPath : (DInfo?.VolumeDosPath ?? DInfo?.DevicePath);
        public string GroupName => DIWrapper?.GroupName ?? "";
        public string FileSystemString => DIWrapper?.FileSystemString ?? "";
        public string SortString => IsFolder ? Folder.Label : DIWrapper?.SortString ?? "";
        public ulong size => IsFolder ? Folder.Size : DInfo?.size ?? 0;
        public string DiskSizeStr => StringExtension.StringFromSize(size);

        public string SizeString
        {
            get => sizeString ?? DiskSizeStr;
            set { sizeString = value; OnPropertyChanged(nameof(SizeString)); }
        }

        public bool CalcIsProgress
        {
            get => calcIsProgress;
            set { calcIsProgress = value; OnPropertyChanged(nameof(CalcIsProgress)); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
