/*
 * Shows a summary of the source disk in five rows: capacity, used, free, bytes marked for cleanup,
 * and estimated free space after cleanup. Each disk figure comes from Disk.dInfo when it exists,
 * and otherwise from the cleanup scanner's source-disk counters. Assigning Disk rebuilds the rows
 * and rebinds the list immediately.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DD.classes;
using DD.Resources.Strings;
using File = System.IO.File;

namespace DD
{
    /// <summary>
    /// Interaction logic for SourceInfoWindow.xaml
    /// </summary>
    public partial class SourceInfoWindow : Window
    {
        List<InfoDataItem> InfoItems { get; set; }
        private DiskInfoWrapper _disk;

        /// <summary>
        /// Falls back to the scanner's byte totals when the wrapper has no dInfo.
        /// </summary>
        private string DiskSize => (Disk.dInfo != null) ? Disk.DiskSizeStr : Global.Instance.CleanupScanner.SourceDiskTotalNumberOfBytes.StringFromSize();
        private string DiskFreeSize => (Disk.dInfo != null) ? Disk.FreeSizeStr : Global.Instance.CleanupScanner.SourceDiskFreeNumberOfBytes.StringFromSize();
        private string DiskUsedSize => (Disk.dInfo != null) ? (Disk.dInfo.size - Disk.dInfo.freeSize).StringFromSize() : (Global.Instance.CleanupScanner.SourceDiskTotalNumberOfBytes - Global.Instance.CleanupScanner.SourceDiskFreeNumberOfBytes).StringFromSize();
        /// <summary>
        /// Free space plus the bytes marked for removal. For example, 10 GB free and 2 GB marked
        /// gives an estimate of 12 GB.
        /// </summary>
        private string DiskEstimatedSize => (Disk.dInfo != null) ? (Global.Instance.CleanupScanner.SizeForRemove + Disk.dInfo.freeSize).StringFromSize() : (Global.Instance.CleanupScanner.SizeForRemove + Global.Instance.CleanupScanner.SourceDiskFreeNumberOfBytes).StringFromSize();

        public DiskInfoWrapper Disk
        {
            get => _disk;
            // UpdateData reads Disk.ImageJumbo and Label right away, so the value assigned must
            // not be null.
            set
            {
                _disk = value;
                UpdateData();
            }
        }

        public SourceInfoWindow()
        {
            InitializeComponent();
        }

        public void UpdateData()
        {
            imgDiskIcon.Source = Disk.ImageJumbo;
            txtDiskLabel.Text = Disk.Label;

            InfoItems = new List<InfoDataItem>();

            InfoDataItem item = new InfoDataItem
            {
                Image = Utils.FindImageByName("CapacityIcon"),
                PropertyName = Default_aspx.msg3541,
                Size = DiskSize
            };
            InfoItems.Add(item);

            item = new InfoDataItem
            {
                Image = Utils.FindImageByName("UsedIcon"),
                PropertyName = Default_aspx.msg3661,
                Size = DiskUsedSize
            };
            InfoItems.Add(item);

            item = new InfoDataItem
            {
                Image = Utils.FindImageByName("FreeIcon"),
                PropertyName = Default_aspx.msg3664,
                Size = DiskFreeSize
            };
            InfoItems.Add(item);

            item = new InfoDataItem
            {
                Image = Utils.FindImageByName("AddedUnselectIcon"),
                PropertyName = Default_aspx.msg3665,
                Size = Global.Instance.CleanupScanner.SizeForRemove.StringFromSize()
            };
            // With nothing marked, the size reads "Zero KB" and the row keeps its unselected icon.
            // Otherwise the row switches to the added icon, is flagged AddedToClean, and drops its
            // border.
            if (Global.Instance.CleanupScanner.SizeForRemove == 0)
            {
                item.Size = "Zero KB";
                item.IsZero = true;
            }
            else
            {
                item.Image = Utils.FindImageByName("AddedIcon");
                item.AddedToClean = true;
                item.ShowBorder = false;
            }
            InfoItems.Add(item);

            item = new InfoDataItem
            {
                Image = Utils.FindImageByName("EstimatedFreeUnselectIcon"),
                PropertyName = Default_aspx.msg3666,
                Size = DiskEstimatedSize,
                IsLast = true,
                ShowBorder = false
            };
            // With nothing marked, the estimate is simply the current free size.
            if (Global.Instance.CleanupScanner.SizeForRemove == 0)
            {
                item.Size = DiskFreeSize;
                item.IsZero = true;
            }
            else
            {
                item.Image = Utils.FindImageByName("EstimatedFreeIcon");
                item.AddedToClean = true;
            }
            InfoItems.Add(item);

            lvData.ItemsSource = InfoItems;
        }
    }

    /// <summary>
    /// One row of the summary list, bound through lvData's ItemsSource. ShowBorder defaults to true
    /// unless a row turns it off.
    /// </summary>
    public class InfoDataItem
    {
        public string PropertyName { get; set; }
        public string Size { get; set; }
        public ImageSource Image { get; set; }
        public bool IsLast { get; set; }
        public bool AddedToClean { get; set; }
        public bool IsZero { get; set; }
        public bool ShowBorder { get; set; } = true;
    }
}
