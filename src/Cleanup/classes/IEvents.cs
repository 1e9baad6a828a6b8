/*
 * Plain data carriers for scan progress, scan completion and filter-reset notifications.
 */
namespace DD.Cleanup.classes;

public class ProgressChangedInfo
{
    public float ProgressPercentage { get; set; }
}

public class ScanCompletedInfo
{
    public double TimeElapsed { get; set; }
    public bool IsCanceled { get; set; }
}

public class FilterResetInfo
{
    public long FilterBySize { get; set; }
    public bool ShowFilteredObjects { get; set; }
    public bool ShowHiddenFiles { get; set; }
    public bool ShowSystemFiles { get; set; }
    public Enums.FileType FileType { get; set; }
    public Enums.DisplayBy DisplayBy { get; set; }
}
