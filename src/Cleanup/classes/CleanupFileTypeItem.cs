/*
 * Models one entry of the cleanup side list, and the constructor used sets its role: a file-type
 * group, a caption header, a size filter or a modified-date filter. The file-type constructor
 * copies the extension set for its group from the shared session. The filter constructors store
 * their own caption and a (min, max) range. Every assignment to Count rebuilds the visible Label
 * and enables the item only when the value is non-zero. For filter items, Caption and both icon
 * getters return filter-specific values instead of the base ones.
 */
using System.Collections.Generic;
using System.Windows.Media;
using DD.classes;
using DDCore;
using static DD.classes.Utils;
using static DD.classes.StringExtension;

using static DD.Resources.Strings.Default_aspx;

namespace DD.Cleanup.classes;

public class CleanupFileTypeItem : FileTypeItem
{
    private string filterCaption { get; set; }

    public bool IsDateTimeFilter { get; set; }

    public bool IsSizeFilter { get; set; }

    public ulong FileSize { get; set; }

    public (long, long) FilterMinMaxValue { get; set; }

    public CleanupFileTypeItemRole Role { get; set; }

    public HashSet<string> FileExtensionsHash { get; set; }


    public CleanupFileTypeItem(FileGroupType ft, ulong cnt)
    {
        FileType = ft;
        BigIcon = BigIconPath;
        Count = cnt;
        // Both values start as the file count. SyncCountWithFileSize later copies FileSize back
        // into Count, which also refreshes the label.
        FileSize = cnt;
        Role = CleanupFileTypeItemRole.Type;

        HashSet<string> extensions = null;
        switch (ft)
        {
            case FileGroupType.enPictures:
                extensions = SessionManager.shared.EXT_PICTURE;
                break;
            case FileGroupType.enVideo:
                extensions = SessionManager.shared.EXT_VIDEO;
                break;
            case FileGroupType.enSound:
                extensions = SessionManager.shared.EXT_SOUND;
                break;
            case FileGroupType.enText:
                extensions = SessionManager.shared.EXT_TEXT;
                break;
            case FileGroupType.enArch:
                extensions = SessionManager.shared.EXT_ARCH;
                break;
        }


        // Group types not listed in the switch leave FileExtensionsHash null. The new HashSet is a
        // separate copy, so editing it does not change the session's set.
        if (extensions != null)
            FileExtensionsHash = new HashSet<string>(extensions);
    }

    public CleanupFileTypeItem(string name)
    {
        Label = name;
        IsGroup = true;
        Role = CleanupFileTypeItemRole.Caption;
    }

    /// <summary>
    /// Размерный фильтр
    /// </summary>
    public CleanupFileTypeItem(string caption, long filterMinVal, long filterMaxVal)
    {
        // The flag and filterCaption must be set before Count, because the Count setter reads
        // Caption and so needs them to produce the filter label.
        IsSizeFilter = true;
        filterCaption = caption;
        FilterMinMaxValue = (filterMinVal, filterMaxVal);
        Count = 0;
        FileSize = 0;
        Role = CleanupFileTypeItemRole.SizeFilter;
    }

    /// <summary>
    /// фильтр даты изменения
    /// </summary>
    public CleanupFileTypeItem(string caption, DateTime filterMaxVal)
    {
        IsDateTimeFilter = true;
        filterCaption = caption;
        // The minimum is fixed at 0 and the maximum is a Windows file time (100-ns ticks since
        // 1601 UTC). ToFileTime converts a local DateTime to UTC first.
        FilterMinMaxValue = (0, filterMaxVal.ToFileTime());
        Count = 0;
        FileSize = 0;
        Role = CleanupFileTypeItemRole.ModifiedDateFilter;
    }

    public void SyncCountWithFileSize()
    {
        Count = FileSize;
    }

    public override ulong Count
    {
        get => (ulong)GetValue(CountProperty);
        // Each write rebuilds the label from Caption. For example, a size filter given Count = 0
        // shows "caption (" + StringFromSize(0) + ")" and is disabled. Group captions get no size
        // suffix.
        set
        {
            SetValue(CountProperty, value);
            BigIcon = BigIconPath;

            Label = Caption;
            if (!IsGroup)
                Label += " (" + StringFromSize(Count) + ")";

            IsEnabled = value != 0;
        }
    }

    public override string Caption => IsDateTimeFilter || IsSizeFilter ? filterCaption : base.Caption;

    public override ImageSource Icon => IsDateTimeFilter || IsSizeFilter ? FindImageByName("SideBarLostPartitionIcon") : base.Icon;

    public override ImageSource BigIconPath => (IsDateTimeFilter || IsSizeFilter) ? FindImageByName("SideBarLostPartitionIcon") : base.BigIconPath;


}
