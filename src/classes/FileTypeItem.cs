using System.Windows;
using System.Windows.Media;
using DDCore;

namespace DD.classes
{
    /// <summary>
    /// A tile of the results dashboard: a file group with its count, or a lost partition with its
    /// size and file system.
    /// </summary>
    public class FileTypeItem : DependencyObject
    {
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(ulong), typeof(FileTypeItem), new PropertyMetadata(0UL));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(FileTypeItem));
        public static readonly DependencyProperty SizeLabelProperty = DependencyProperty.Register("SizeLabel", typeof(string), typeof(FileTypeItem));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(FileTypeItem), new PropertyMetadata(true));
        public static readonly DependencyProperty IsLastProperty = DependencyProperty.Register("IsLast", typeof(bool), typeof(FileTypeItem));
        public static readonly DependencyProperty BigIconProperty = DependencyProperty.Register("BigIcon", typeof(ImageSource), typeof(FileTypeItem));

        public FileTypeItem()
        {
        }

        public FileTypeItem(FileGroupType type, int count)
        {
            FileType = type;
            Label = Caption;
            BigIcon = BigIconPath;
            Count = (ulong)count;
        }

        public FileGroupType FileType { get; set; }

        public int FileTypeValue => (int)FileType;

        /// <summary>
        /// An empty group is shown disabled.
        /// </summary>
        public virtual ulong Count
        {
            get { return (ulong)GetValue(CountProperty); }
            set
            {
                SetValue(CountProperty, value);
                IsEnabled = value != 0;
            }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public string SizeLabel
        {
            get { return (string)GetValue(SizeLabelProperty); }
            set { SetValue(SizeLabelProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Set on the last lost-partition tile when it stands for the partitions not shown.
        /// </summary>
        public bool IsLast
        {
            get { return (bool)GetValue(IsLastProperty); }
            set { SetValue(IsLastProperty, value); }
        }

        public ImageSource BigIcon
        {
            get { return (ImageSource)GetValue(BigIconProperty); }
            set { SetValue(BigIconProperty, value); }
        }

        public string Title { get; set; }
        public string SubLabel { get; set; }
        public string ToolTip { get; set; }
        public string FolderPath { get; set; }
        public bool IsLostPartition { get; set; }
        public bool IsGroup { get; set; }

        public virtual string Caption => Utils.FileGroupTypeToString(FileType);

        public virtual ImageSource Icon
        {
            get
            {
                switch (FileType)
                {
                    case FileGroupType.fgPicture: return Utils.FindImageByName("FileIconPictures");
                    case FileGroupType.fgVideo: return Utils.FindImageByName("FileIconVideo");
                    case FileGroupType.fgAudio: return Utils.FindImageByName("FileIconAudio");
                    case FileGroupType.fgDocument: return Utils.FindImageByName("FileIconDocument");
                    case FileGroupType.fgArchive: return Utils.FindImageByName("FileIconArchive");
                    case FileGroupType.fgOther: return Utils.FindImageByName("FileIconOther");
                    default: return Utils.FindImageByName(IsLostPartition ? "SideBarLostPartitionIcon" : "SideBarStorageIcon");
                }
            }
        }

        public virtual ImageSource BigIconPath => Icon;
    }
}
