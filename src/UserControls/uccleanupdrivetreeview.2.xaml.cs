/*
 * Shows a drive and folder tree in a multi-column TreeList and keeps that view consistent across
 * rebuilds, sorting and column resizing. Replacing RootNode builds a new DriveItemModel and then
 * reselects the node whose Tag matches the one selected before the rebuild. A header click turns
 * the column Tag and direction into one integer, stores it in the registry, and SetCurrentSort
 * reads it back to show the sort indicator and set the view model's direction. Host code reacts
 * through the sort, selection and custom-folder events. The DataContext must already be a
 * CleanUpStartViewModel when SetCurrentSort first runs on Loaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucCleanupDriveTreeView.xaml
    /// </summary>
    public partial class ucCleanupDriveTreeView : UserControl
    {
        public ucCleanupDriveTreeView()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so DragDelta events from the column
            // header thumbs reach Thumb_DragDelta even after the header has marked them handled.
            lvDriveList.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent, new System.Windows.Controls.Primitives.DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        private ViewModels.CleanUpStartViewModel _viewModel = null;
        private ViewModels.CleanUpStartViewModel ViewModel
        {
            get
            {
                // Caches the first non-null DataContext, so a later change of DataContext is not
                // picked up by this property.
                _viewModel ??= (ViewModels.CleanUpStartViewModel)this.DataContext;
                return _viewModel;
            }
        }

        public event EventHandler OnSortChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler AddCustomFolderClick;
        public event EventHandler RemoveCustomFolderClick;

        private classes.DiskInfoTreeItem _rootNode;
        public classes.DiskInfoTreeItem RootNode
        {
            get
            {
                return this._rootNode;
            }

            set
            {

                    // Saves the Tag of the selected node before the model is replaced, because the
                    // old TreeNode objects are discarded by ReloadTree and only the underlying
                    // object can be matched in the new tree.
                    this.selectedObject = null;
                    if (this.lvDriveList.SelectedIndex != -1)
                    {
                        var t = (TreeNode)this.lvDriveList.SelectedItem;
                        this.selectedObject = t.Tag;
                    }
                    this._rootNode = value;
                    this.lvDriveList.Model = new DriveItemModel(this.RootNode);
                    this.lvDriveList.ReloadTree();
                // The selection is restored only if FindNode locates the saved Tag in the rebuilt
                // tree; otherwise nothing stays selected.
                if (selectedObject != null)
                {
                    var selItem = this.lvDriveList.FindNode(this.lvDriveList.Root, this.selectedObject);
                    if (selItem != null)
                    {
                        this.lvDriveList.SelectedItem = selItem;
                        this.lvDriveList.PendingFocusNode = selItem;
                    }
                }
            }
        }

        object selectedObject;
        public object SelectedItem()
        {
            var t = (TreeNode)this.lvDriveList.SelectedItem;
            if (t == null)
                return null;
            // Prefers the DIWrapper of the selected item and falls back to its Folder, so callers
            // receive whichever of the two the item carries.
            if ((t.Tag as classes.DiskInfoTreeItem).DIWrapper != null)
            {
                return (t.Tag as classes.DiskInfoTreeItem).DIWrapper;
            }

            return (t.Tag as classes.DiskInfoTreeItem).Folder;
        }

        public classes.DiskInfoTreeItem SelectedDiskInfoItem()
        {
            var t = (TreeNode)this.lvDriveList.SelectedItem;
            if (t == null)
                return null;
          
            return t.Tag as classes.DiskInfoTreeItem;
        }

        private void lvDriveList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            var tl = (TreeList)sender;

            ((RoutedEventArgs)e).Handled = true;
            // Walks up the visual tree from the clicked element to its row; a double-click on
            // empty space or outside a row returns here without toggling anything.
            var clickedItem = TryFindParent<ListViewItem>(e.OriginalSource as System.Windows.DependencyObject);
            if (clickedItem == null) return; // didn't click on a node

            var node = clickedItem.DataContext as TreeNode;
            if (node == null) return; // weird, but no node => no expansion
            if (!node.IsExpandable) return; // can't expand leaf nodes
            tl.SetIsExpanded(node, !node.IsExpanded); // expand on click

        }

        /// <summary>
        /// Marking the header double-click handled stops it from also toggling expansion through
        /// the list's double-click handler.
        /// </summary>
        private void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((RoutedEventArgs)e).Handled = true;
        }

        /// <summary>
        /// Gives column 0 the width left over after the other columns, the scrollbar and 18 pixels
        /// of padding, with a minimum of 120. For example, with a list 800 wide, other columns
        /// totalling 400 and a scrollbar 17 wide, w is 435 and column 0 becomes 365.
        /// </summary>
        private void lvDriveList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (((sender is ListView)) && (lvDriveList.ActualWidth > 0))
            {
                float w = 0;
                for (int i = 0; i < this.gvFileList.Columns.Count; i++)
                {
                    w += Convert.ToInt32(this.gvFileList.Columns[i].ActualWidth);
                }
                w -= Convert.ToInt32(this.gvFileList.Columns[0].ActualWidth);
                w += (float)SystemParameters.VerticalScrollBarWidth + 18;
                double ackWidth = Math.Abs(lvDriveList.ActualWidth - w);
                if (ackWidth < 120)
                    ackWidth = 120;
                this.gvFileList.Columns[0].Width = ackWidth;
            }

        }

        private void lvDriveList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a single expandable node clears the selection, so only leaf nodes stay
            // selected. Setting SelectedIndex to -1 raises this handler again with no added items,
            // so SelectionChanged fires for both passes.
            if (e.AddedItems.Count == 1)
            {
                var node = e.AddedItems[0] as TreeNode;
                if (node != null && node.IsExpandable)
                {
                    e.Handled=false;
                    this.lvDriveList.SelectedIndex = -1;
                }

            }

            if (SelectionChanged != null)
                SelectionChanged.Invoke(sender, e as EventArgs);
        }

        GridViewColumnHeader _sortColumn = null;
        ListSortDirection _sortDirection;
        /// <summary>
        /// Sort code: the column Tag (0 to 3) for ascending, or that Tag plus 4 for descending.
        /// </summary>
        int Sort;


        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            if (column == null) return;

            // Clicking the current sort column again flips its direction, while a different column
            // always starts ascending.
            if (this._sortColumn == column)
            {
                _sortDirection = (_sortDirection == System.ComponentModel.ListSortDirection.Descending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }
            else
            {
                this._sortColumn = column;
                this._sortDirection = System.ComponentModel.ListSortDirection.Ascending;
            }

            // For example, Tag 2 sorted descending gives 6, which is what gets stored.
            int newSortValue = Convert.ToInt32(column.Tag);
            if (_sortDirection == System.ComponentModel.ListSortDirection.Descending)
            {
                newSortValue += 4;
            }
            this.Sort = newSortValue;
            classes.RegistryHelper.SaveIntValue(newSortValue, "LastCleanupDiskSort");
            // SetCurrentSort re-reads the value just saved, so the indicators and view model
            // follow the registry rather than the local fields.
            SetCurrentSort();
            if (OnSortChanged != null)
            {
                OnSortChanged.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetCurrentSort()
        {
            int lastSortValue = classes.RegistryHelper.GetIntValue("LastCleanupDiskSort", 0);
            // Decodes the stored value, so 6 becomes column Tag 2 with descending order; the
            // default of 0 means the Tag 0 column ascending.
            if (lastSortValue > 3)
            {
                lastSortValue -= 4;
                this._sortDirection = System.ComponentModel.ListSortDirection.Descending;
            }
            else
            {
                this._sortDirection = System.ComponentModel.ListSortDirection.Ascending;
            }
            foreach (var item in this.gvFileList.Columns)
            {
                var header = item.Header;
                if (header is GridViewColumnHeader)
                {
                    GridViewColumnHeader column = (GridViewColumnHeader)header;
                    // The indicator comes from the header template, so it is only found once
                    // templates are applied, which is why this also runs from lvDriveList_Loaded.
                    // Headers without a SortIndicator image are skipped.
                    var sortIndicator = (Image)column.Template.FindName("SortIndicator", column);
                    if (sortIndicator != null)
                    {
                        if (Convert.ToInt32(column.Tag) == lastSortValue)
                        {
                            _sortColumn = column;
                            sortIndicator.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            sortIndicator.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            // True means ascending.
            ViewModel.SortDirection = _sortDirection == ListSortDirection.Ascending;
        }


        private void addCustomFolder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (AddCustomFolderClick != null)
                AddCustomFolderClick.Invoke(sender, e as EventArgs);
        }


        private void removeCustomFolder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (RemoveCustomFolderClick != null)
                RemoveCustomFolderClick.Invoke(sender, e as EventArgs);

        }

        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Thumb_DragDelta(object sender, RoutedEventArgs e)
        {
            var thumb = e.OriginalSource as System.Windows.Controls.Primitives.Thumb;
            var t = (e as System.Windows.Controls.Primitives.DragDeltaEventArgs);
            if (t == null)
                return;

            GridViewColumnHeader col = thumb.TemplatedParent as GridViewColumnHeader;
            if (col == null)
                return;
            int colTag = Convert.ToInt32(col.Tag);
            var maxWidth = col.MaxWidth;
            // The usable width is the list width minus the scrollbar width and an 8-pixel margin,
            // and the column sums below are compared against it.
            double controlWidth = this.lvDriveList.ActualWidth - System.Windows.SystemParameters.VerticalScrollBarWidth - 8;
            double newWith = 0;

            // sum of all width
            if (t.HorizontalChange < 0)
            {
                if ((col.Column.ActualWidth < 210) && colTag == 0)
                {
                    col.Column.Width = 210;
                }
                if ((col.Column.ActualWidth < 60) && colTag > 0 )
                {
                    col.Column.Width = 60;
                }
                newWith = ((this.lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth));
                this.ColumnSize.Width += (controlWidth - newWith);
                return;
            }
            newWith = ((this.lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth));
            // wd is how far the columns now overflow the usable width. For example, with a usable
            // width of 700 and a column total of 750, wd is 50.
            var wd = newWith - controlWidth;
            // If taking the overflow from the ColumnSize column would leave it under 80 pixels,
            // the dragged column gives the overflow back instead. With wd at 50 and ColumnSize at
            // 100, 50 is under 80, so the dragged column shrinks by 50.
            if (this.ColumnSize.ActualWidth - wd < 80 )
                {
                  
                col.Column.Width = col.Column.Width - wd;
                return;
                    
            }
            // A dragged column beyond its MaxWidth is clamped back, and the ColumnSize column then
            // absorbs the width that is left over.
            if (!(Double.IsInfinity(maxWidth)) && (col.Column.ActualWidth > maxWidth))
            {
                col.Column.Width = maxWidth;

                if (!(Double.IsInfinity(maxWidth)) && (col.Column.ActualWidth > maxWidth))
                {
                    col.Column.Width = maxWidth;
                    newWith = ((this.lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth));
                    this.ColumnSize.Width += (controlWidth - newWith);
                    return;
                }
            }
            else
            {
                // Otherwise the ColumnSize column shrinks by the overflow so the total stays at
                // the usable width.
                this.ColumnSize.Width -= wd;
            }

        }
        public void SetSelectedItem(object item)
        {
            // Leaves the current selection unchanged when the item is not found in the tree.
            var selItem = this.lvDriveList.FindNode(this.lvDriveList.Root, item);
            if (selItem == null)
                return;
            this.lvDriveList.SelectedItem = selItem;
        }

        private void lvDriveList_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentSort();
        }

        /// <summary>
        /// Returns the nearest visual ancestor of type T, starting at the parent rather than at
        /// current itself, and returns null when the root is reached without a match.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject current) where T : class
        {
            DependencyObject parent = VisualTreeHelper.GetParent(current);
            if (parent == null)
            {
                return null;
            }
            if (parent is T)
            {
                return (parent as T);
            }
            return TryFindParent<T>(parent);
        }
    }
}
