/*
 * A mutable bag of settings and running counters used while the folder tree is built. It holds the
 * volume description, the display mode, the accumulation thresholds, the filters, and two
 * stopwatches for timing the scan and UI refreshes. The filter defaults come from static members
 * of ucCleanupView.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using DDCore;
using static DD.UserControls.ucCleanupView;

namespace DD.Cleanup.classes;

public class TreeBuilderParameters
{

    #region Поля
    public DriveInfo DiskDrive;
    public string FileSystemName = string.Empty;
    public bool IsReadOnly { get; set; }
    public bool IsUNC;

    public long BytesPerCluster;
    public bool IsVolumeCompressionSupported;
    public bool IsVolumeHardLinksSupported;
    public bool IsAllocatedDetected;
    public bool IsHardLinkDetected;

    public Enums.DisplayBy DisplayBy = Enums.DisplayBy.DisplayByFileCount;

    public long ApproximatelyTotalRootSize = 0;
    public long CurrentАccumulatedSize = 0;
    public long CurrentАccumulatedFileCount = 0;

    /// <summary>
    /// 100 * 1000 * 1000 is 100,000,000, a decimal figure rather than a power of two. It is the
    /// size step paired with the 4,000-file step below.
    /// </summary>
    public long AccumulatedSizeForRecalculate = 100 * 1000 * 1000;
    public long AccumulatedFilesCountForRecalculate = 4_000;
    public long MinIncrementSizeBarWidthForUI = 1;

    public bool ShowHiddenFiles { get; set; } = defaultFilterShowHiddenFiles;
    public bool ShowSystemFiles { get; set; } = defaultFilterShowSystemFiles;
    public bool ShowFilteredObjects { get; set; } = defaultFilterShowFilteredObjects;
    public string RecycleBinPath { get; set; } = string.Empty;
    public FileGroupType FilteredFileType = defaultFileType;
    public long FilterByModifiedDate = defaultFilterByModifiedDate;
    /// <summary>
    /// A (min, max) pair in the same shape as CleanupFileTypeItem.FilterMinMaxValue.
    /// </summary>
    public (long, long) FilterBySize = defaultFilterBySize;
    public string FilterFileName = string.Empty;
    /// <summary>
    /// Kept next to FilterFileName. It is not built from that string anywhere in this class.
    /// </summary>
    public Regex FilterFileNameRegex;
    public int MaxChildNodeForExpand = 500;
    public long SizeBarColumnWidth = 0;

    public Stopwatch Stopwatch = new();
    public Stopwatch UiUpdateWatch = new();

    public bool KeepStateOfExpanding = true;

    #endregion Поля
}
