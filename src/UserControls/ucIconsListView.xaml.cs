using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DataVirtualization;
using DD.classes;
using DD.Commands;
using DD.ViewModels;
using DD.Views;
using DDCore;

namespace DD.UserControls
{
    /// <summary>
    /// The results as icons or as a flat table. In the structured views it shows one folder at a
    /// time, entered by double click and left through the bread crumbs.
    /// </summary>
    public partial class ucIconsListView : BaseView
    {
        public System.EventHandler OnShowPreview;
        public System.EventHandler OnColumnChanged;

        private string currentPath = "\\";
        private AbstractFSObject _rootNode;
        private FSObjectProvider provider;

        public ucIconsListView()
        {
            InitializeComponent();
            bcCurrentPath.OnBreadCrumbClicked += BreadCrumbClicked;
            lvFileListTable.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(Thumb_DragCompleted), true);
        }

        /// <summary>
        /// A flat list of all found files instead of one folder.
        /// </summary>
        public bool PlainFiles { get; set; }

        /// <summary>
        /// When set, the next Refresh starts at the top of the list.
        /// </summary>
        public bool ResetScroll { get; set; }

        public bool ShowChances
        {
            get { return gvFileList.Columns.Contains(ColumnChance); }
            set
            {
                if (!value && gvFileList.Columns.Contains(ColumnChance))
                    gvFileList.Columns.Remove(ColumnChance);
                else if (value && !gvFileList.Columns.Contains(ColumnChance))
                    gvFileList.Columns.Insert(2, ColumnChance);
            }
        }

        /// <summary>
        /// The folder the view starts from; the view model's RootFolder until set.
        /// </summary>
        public AbstractFSObject RootNode
        {
            get
            {
                if (_rootNode == null && DataContext is StorageResultViewModel)
                    _rootNode = ((StorageResultViewModel)DataContext).RootFolder;
                return _rootNode;
            }
            set { _rootNode = value; }
        }

        public IconsWrapPanel WrapPanel => ucBreadCrumbs.TryFindChild<IconsWrapPanel>(lvFileListIcons, string.Empty);

        public void SetCurrentPath(string path)
        {
            currentPath = string.IsNullOrEmpty(path) ? "\\" : path;
        }

        /// <summary>
        /// Lists the children of the current folder again, first sorting them by the current sort
        /// when resort is set.
        /// </summary>
        public void Refresh(bool resort)
        {
            _rootNode = null;
            AbstractFolder folder = PlainFiles ? RootNode as AbstractFolder : FindFolder(RootNode as AbstractFolder, currentPath);
            if (folder == null)
            {
                lvFileListIcons.ItemsSource = lvFileListTable.ItemsSource = null;
                return;
            }
            if (resort)
                folder.sort = FSObjectBase.CurrentSort;

            object selected = lvFileListIcons.IsVisible ? lvFileListIcons.SelectedItem : lvFileListTable.SelectedItem;
            provider = new FSObjectProvider(folder);
            lvFileListIcons.ItemsSource = provider;
            lvFileListTable.ItemsSource = provider;
            if (selected != null && provider.Contains(selected))
            {
                lvFileListIcons.SelectedItem = selected;
                lvFileListTable.SelectedItem = selected;
            }

            if (!PlainFiles)
                bcCurrentPath.SelectedItem = folder == RootNode ? "\\" : folder.fileName;

            if (ResetScroll)
            {
                ResetScroll = false;
                WrapPanel?.SetVerticalOffset(0);
                lvFileListTable.scrollViewer?.ScrollToTop();
            }
        }

        /// <summary>
        /// The folder under root whose fileName is path; root itself for "\" or a path not found.
        /// </summary>
        private static AbstractFolder FindFolder(AbstractFolder root, string path)
        {
            AbstractFolder folder = root;
            while (folder != null && path != "\\" && folder.fileName != path)
            {
                AbstractFolder next = null;
                for (long i = 0; i < folder.childrenCount; i++)
                {
                    AbstractFolder child = folder.childAtIndex(i) as AbstractFolder;
                    if (child != null && (child.fileName == path || path.StartsWith(child.fileName + "\\")))
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return root;
                folder = next;
            }
            return folder;
        }

        private void Navigate(string path)
        {
            SetCurrentPath(path);
            if (DataContext is StorageResultViewModel)
                ((StorageResultViewModel)DataContext).CurrentPath = currentPath;
            ResetScroll = true;
            Refresh(false);
        }

        private void BreadCrumbClicked(object sender, EventArgs e)
        {
            string path = sender as string;
            if (path == null)
                return;
            if (path.Length > 1)
                path = path.TrimEnd('\\');
            Navigate(path);
        }

        /// <summary>
        /// The structured icon view shows the crumbs and the icons, the plain views the icons or
        /// the table alone.
        /// </summary>
        public void ChangeListViewStyle(ResultsViewMode mode)
        {
            bool table = mode == ResultsViewMode.rmPlainTableView || mode == ResultsViewMode.rmStructTableView;
            lvFileListIcons.Visibility = table ? Visibility.Collapsed : Visibility.Visible;
            lvFileListTable.Visibility = table ? Visibility.Visible : Visibility.Collapsed;
            bcCurrentPath.Visibility = mode == ResultsViewMode.rmStructIconView ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetCurrentSort(FolderObjectSort sort, ListSortDirection direct)
        {
            int isort = (int)sort > UserPreferences.SortCount ? (int)sort - UserPreferences.SortCount : (int)sort;
            lvFileListTable.SortDirection = direct;
            lvFileListTable.SetSort(gvFileList, isort);
        }

        /// <summary>
        /// A folder opens in the structured view; a file opens its preview.
        /// </summary>
        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement) || ((FrameworkElement)e.OriginalSource).DataContext is not AbstractFSObject)
                return;
            AbstractFSObject item = (AbstractFSObject)((FrameworkElement)e.OriginalSource).DataContext;
            e.Handled = true;
            if (item.IsFolder)
            {
                if (!PlainFiles)
                    Navigate(item.fileName);
            }
            else
            {
                OnShowPreview?.Invoke(item, e);
            }
        }

        /// <summary>
        /// The selection of the list in view becomes the view model's selected item.
        /// </summary>
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListView)sender).IsVisible && DataContext is StorageResultViewModel)
                ((StorageResultViewModel)DataContext).SelectedItem = ((ListView)sender).SelectedItem as AbstractFSObject;
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Tag == null)
                return;
            RegistryHelper.SaveIntValue(lvFileListTable.GridViewColumnHeaderClick(header), "LastSort");
            Global.Instance.MainCommand.Execute(MainCommands.cmdSort);
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            OnColumnChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// The preview picture of a file object, or with the parameter "icon" its small shell icon,
    /// kept per extension.
    /// </summary>
    public class FSObjectPreviewConverter : IValueConverter
    {
        private static readonly System.Collections.Generic.Dictionary<string, System.Windows.Media.ImageSource> icons = new System.Collections.Generic.Dictionary<string, System.Windows.Media.ImageSource>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AbstractFSObject item = value as AbstractFSObject;
            if (item == null)
                return null;
            if ((parameter as string) != "icon")
            {
                bool isFileIcon;
                return item.GetPreview(out isFileIcon);
            }
            string key = item.IsFolder ? "\\" : System.IO.Path.GetExtension(item.Name ?? "").ToLowerInvariant();
            System.Windows.Media.ImageSource icon;
            if (!icons.TryGetValue(key, out icon))
            {
                System.Drawing.Icon i = item.IsFolder
                    ? IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Closed, false)
                    : IconReader.GetFileIcon(key, IconReader.IconSize.Small, false);
                icon = i?.Icon2ImageSource();
                icons[key] = icon;
            }
            return icon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The size text of a file object, or with the parameter "chance" its recovery chance text.
    /// </summary>
    public class FSObjectTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AbstractFSObject item = value as AbstractFSObject;
            if (item == null)
                return "";
            return (parameter as string) == "chance" ? item.StringChance() : item.StringSize();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
