/*
 * Hosts a sortable, resizable tree list of disk items and passes its selection, sort and
 * custom-folder clicks to the parent through events. Assigning RootNode rebuilds the tree model
 * and tries to reselect the node that was selected before. Sorting is stored in the registry as
 * one integer: the clicked header's Tag for ascending, or the Tag plus 4 for descending.
 * SetCurrentSort reads that value back to show the sort arrow and to set the view model's
 * direction. Column widths are kept fitted to the list width by the SizeChanged and thumb-drag
 * handlers.
 */
using DD.classes;
using DD.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucCleanupDriveTreeView.xaml
    /// </summary>
    public partial class ucCleanupDriveTreeView : UserControl
    {
        #region Grid
        public event EventHandler OnSortChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler AddCustomFolderClick;
        public event EventHandler RemoveCustomFolderClick;

        /// <summary>
        /// Cached on first read of ViewModel, so a DataContext assigned later is not picked up; the
        /// cast throws if the DataContext is not a CleanUpStartViewModel.
        /// </summary>
        private CleanUpStartViewModel _viewModel;
        private CleanUpStartViewModel ViewModel {
            get
            {
                if(_viewModel == null)
                {
                    _viewModel = (CleanUpStartViewModel)DataContext;
                }
                return _viewModel;
            }
        }

        private object selectedObject;
        private ListSortDirection _sortDirection;
        private GridViewColumnHeader _sortColumn;
        /// <summary>
        /// Holds the encoded sort value, header Tag 0 to 3 plus 4 when descending.
        /// </summary>
        private int Sort;

        #endregion

        public ucCleanupDriveTreeView()
        {
            InitializeComponent();
            // The last argument true registers the handler for handled events too, so column
            // resizing is seen even after the header's thumb has handled the drag.
            lvDriveList.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.Thumb_DragDelta), true);
        }
        private DiskInfoTreeItem _rootNode;
        public DiskInfoTreeItem RootNode
        {
            get { return _rootNode; }
            set
            {
                // Remembers the Tag of the selected node, because ReloadTree replaces the nodes
                // and would lose the selection.
                selectedObject = null;
                if (this.lvDriveList.SelectedIndex != -1)
                {
                    TreeNode item = (TreeNode)this.lvDriveList.SelectedItem;
                    selectedObject = item.Tag;
                }

                _rootNode = value;
                this.lvDriveList.Model = new DriveItemModel(RootNode);
                this.lvDriveList.ReloadTree();

                if (selectedObject != null)
                {
                    // Finds the node carrying the remembered Tag in the new tree; if it is gone,
                    // nothing is selected.
                    TreeNode n = lvDriveList.FindNode(lvDriveList.Root,selectedObject);
                    if(n != null)
                    {
                        this.lvDriveList.SelectedItem = n;
                        this.lvDriveList.PendingFocusNode = n;

                    }
                }
            }
        }



        public object SelectedItem()
        {
            TreeNode item = (TreeNode)this.lvDriveList.SelectedItem;
            if(item == null)
            {
                return null;
            }

            // Prefers the DIWrapper and falls back to Folder, which may itself be null.
            if ((item.Tag as DiskInfoTreeItem).DIWrapper != null)
            {
                return (item.Tag as DiskInfoTreeItem).DIWrapper;
            }
            return (item.Tag as DiskInfoTreeItem).Folder;
        }

        public DiskInfoTreeItem SelectedDiskInfoItem()
        {
            TreeNode item = (TreeNode)this.lvDriveList.SelectedItem;
            if (item == null)
            {
                return null;
            }

            return item.Tag as DiskInfoTreeItem;
        }


        private void lvDriveList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Get the clicked ListView object
            TreeList lw = (TreeList)sender;

            // Make sure this is the only place we handle this event, 
            // so it doesn't bubble up and fire again (higher up the chain) 
            e.Handled = true;

            // Get the DataContext object from that line 
            ListViewItem lvi = ucCleanupDriveTreeView.TryFindParent<ListViewItem>(e.OriginalSource as DependencyObject);
            if (lvi == null)
            {
                return;
            }

            TreeNode item = lvi.DataContext as TreeNode;
            if (item == null)
            {
                return;
            }

            // Make sure this item really has children
            if (!item.IsExpandable)
            {
                return;
            }

            // Toggles the expansion, so one double click opens a folder and the next one closes
            // it.
            lw.SetIsExpanded(item, !item.IsExpanded);
        }

        private void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling event handled also marks the bubbling double click handled,
            // so double-clicking a header does not expand or collapse a row.
            e.Handled = true;
        }

        private void lvDriveList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first column takes whatever width the other columns, the scrollbar and 18 pixels
            // of padding leave. For example, with a list width of 800, other columns totalling 400
            // and a 17-pixel scrollbar, it gets 800 - 435 = 365.
            float totalWidths = 0;
            if ((sender is ListView) && (lvDriveList.ActualWidth > 0))
            {
                for (int i = 0; i < gvFileList.Columns.Count; ++i)
                {
                    // Each width is rounded to a whole number before it is added.
                    totalWidths += Convert.ToInt32(gvFileList.Columns[i].ActualWidth);

                }
                totalWidths -= Convert.ToInt32(gvFileList.Columns[0].ActualWidth);
                totalWidths += (float)SystemParameters.VerticalScrollBarWidth + 18f;
                double newcol = Math.Abs(lvDriveList.ActualWidth - totalWidths);
                // Stops the first column from shrinking below 120 on narrow lists.
                if (newcol < 120)
                {
                    newcol = 120;
                }

                gvFileList.Columns[0].Width = newcol;
            }
        }

        private void lvDriveList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1)
            {
                TreeNode node = e.AddedItems[0] as TreeNode;
                // Selecting an expandable node (a folder row) clears the selection, so only items
                // without children stay selected; SelectionChanged is still raised for the
                // original change.
                if (node != null && node.IsExpandable)
                {
                    e.Handled = false;
                    this.lvDriveList.SelectedIndex = -1;
                }
            }

            SelectionChanged?.Invoke(sender, e);
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            if (column == null)
            {
                return;
            }

            // A second click on the same header reverses the direction; a click on a new header
            // starts ascending.
            if (_sortColumn == column)
            {
                _sortDirection = _sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                _sortColumn = column;
                _sortDirection = ListSortDirection.Ascending;
            }

            // Example: header Tag 2 clicked while descending gives 6.
            int sortID = Convert.ToInt32(column.Tag);
            if (_sortDirection == ListSortDirection.Descending)
            {
                sortID += 4;
            }

            Sort = sortID;
            // The value is saved before SetCurrentSort, because that method reads it back from the
            // registry, not from Sort.
            RegistryHelper.SaveIntValue(sortID, "LastCleanupDiskSort");
            SetCurrentSort();

            if (OnSortChanged != null)
            {
                OnSortChanged(this, EventArgs.Empty);
            }
        }

        public void SetCurrentSort()
        {
            int sortval = RegistryHelper.GetIntValue("LastCleanupDiskSort",0);
            // Decodes the stored value: 6 becomes column 2 descending, 1 stays column 1 ascending;
            // with no stored value the default 0 means column 0 ascending.
            if(sortval > 3)
            {
                sortval -= 4;
                _sortDirection = ListSortDirection.Descending;
            }
            else
            {
                _sortDirection = ListSortDirection.Ascending;
            }


            foreach (var v in gvFileList.Columns)
            {
                if (v.Header is GridViewColumnHeader)
                {
                    GridViewColumnHeader gh = (GridViewColumnHeader)v.Header;
                    // The arrow image comes from the header template, so it is found only once the
                    // template has been applied; headers without it are skipped.
                    Image image = (Image)gh.Template.FindName("SortIndicator", gh);
                    if (image != null)
                    {
                        if(Convert.ToInt32(gh.Tag) == sortval)
                        {
                            _sortColumn = gh;
                            image.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            image.Visibility = Visibility.Hidden;

                        }
                    }
                }
            }

            // True means ascending.
            ViewModel.SortDirection = _sortDirection == ListSortDirection.Ascending ? true : false;
        }

        private void addCustomFolder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AddCustomFolderClick != null)
            {
                AddCustomFolderClick(sender, e);
            }
        }

        private void removeCustomFolder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (RemoveCustomFolderClick != null)
            {
                RemoveCustomFolderClick(sender, e);
            }
        }

        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Thumb_DragDelta(object sender, RoutedEventArgs e)
        {
            Thumb t = e.OriginalSource as Thumb;
            if (t == null)
            {
                return;
            }

            DragDeltaEventArgs ee = e as DragDeltaEventArgs;
            if (ee == null)
            {
                return;
            }

            // Only thumbs inside a column header template are handled; other thumbs, such as
            // scrollbar parts, return early.
            GridViewColumnHeader gvch = t.TemplatedParent as GridViewColumnHeader;
            if (gvch == null)
            {
                return;
            }

            int index = Convert.ToInt32(gvch.Tag);
            _ = gvch.MinWidth;
            double max = gvch.MaxWidth;

            // Width available to the columns: the list width minus the scrollbar and 8 pixels.
            double width = lvDriveList.ActualWidth - SystemParameters.VerticalScrollBarWidth - 8;
            double sum = 0;

            // When a column shrinks, the first column is held at 210 or more and the others at 60
            // or more, and ColumnSize grows by the freed space. For example, with 600 available
            // and columns summing to 580, ColumnSize gains 20.
            if (ee.HorizontalChange < 0)
            {
                if (gvch.Column.ActualWidth < 210 && index == 0)
                {
                    gvch.Column.Width = 210;
                }
                if (gvch.Column.ActualWidth < 60 && index > 0)
                {
                    gvch.Column.Width = 60;
                }
                sum = (lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth);
                ColumnSize.Width = ColumnSize.Width + width - sum;
                return;
            }

            // When a column grows, diff is how far the columns now extend past the available
            // width.
            sum = (lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth);
            double diff = sum - width;
            // If taking diff from ColumnSize would leave it under 80, the dragged column gives the
            // extra width back instead.
            if ((ColumnSize.ActualWidth - diff) < 80)
            {
                gvch.Column.Width -= diff;
                return;
            }

            // A column dragged past its MaxWidth is set back to MaxWidth.
            if (!Double.IsInfinity(max) && (gvch.Column.ActualWidth > max))
            {
                gvch.Column.Width = max;
                if (!Double.IsInfinity(max) && (gvch.Column.ActualWidth > max))
                {
                    gvch.Column.Width = max;
                    sum = (lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth);
                    ColumnSize.Width = ColumnSize.Width + width - sum;
                    return;
                }
            }
            else
            {
                // Otherwise ColumnSize shrinks by the overflow, so the total width stays equal to
                // the available width.
                ColumnSize.Width -= diff;
            }
        }

        public void SetSelectedItem(object item)
        {
            // Searches from the root for the node carrying the given object; if none is found, the
            // current selection is kept.
            TreeNode node = lvDriveList.FindNode(lvDriveList.Root, item);
            if (node == null)
            {
                return;
            }

            this.lvDriveList.SelectedItem = node;
        }

        private void lvDriveList_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs at load time, when header templates exist, so the saved sort arrow and
            // direction show from the start.
            SetCurrentSort();
        }

        /// <summary>
        /// Recursive search up the visual tree that starts at the parent, so current itself is
        /// never returned; it returns null when it reaches the root without a match.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject current) where T : class
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(current);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            if (parentObject is T parent)
                return parent;
            else
                //use recursion to go up the tree
                return TryFindParent<T>(parentObject);
        }
    }
}
