/*
 * Shows drive items in a WPF tree list bound to a BackupStartViewModel. Assigning RootNode
 * rebuilds the tree model, re-expands items flagged as expanded and restores the previous
 * selection by matching node tags. Column widths are kept within the list's visible width: the
 * first column fills leftover space on resize, and header thumb drags are balanced against the
 * ColumnSize column. A header click saves the chosen sort index under the registry key
 * LastBackupDiskSort, applies it and raises OnSortChanged; on load, the saved index is read back
 * together with the view model's direction.
 */
using DD.classes;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DD.ViewModels;
using DD.Views;

namespace DD.UserControls {
    public partial class ucBackupDriveTreeView : BaseView {

        public event EventHandler OnSortChanged;
        BackupStartViewModel _viewModel;
        /// <summary>
        /// The DataContext cast runs on first read and is cached, so a later DataContext change is
        /// not seen; a null DataContext is not cached and is read again next time.
        /// </summary>
        BackupStartViewModel ViewModel { get { if (_viewModel == null) { _viewModel = (BackupStartViewModel)DataContext; } return _viewModel; } }

        public ucBackupDriveTreeView() {
            InitializeComponent();
            // Passing true registers for DragDelta events even after another handler marks them
            // handled, so header thumb drags always reach Thumb_DragDelta.
            lvDriveList.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        DiskInfoTreeItem _rootNode;
        public DiskInfoTreeItem RootNode {
            get { return _rootNode; }
            set {
                // The selected node's Tag is captured before the model is replaced, then looked up
                // again with FindNode; if the object is absent from the new tree, no selection is
                // restored.
                selectedObject = null;
                if (lvDriveList.SelectedIndex != -1) {
                    TreeNode t = (TreeNode)lvDriveList.SelectedItem;
                    selectedObject = t.Tag;
                }

                _rootNode = value;
                this.lvDriveList.Model = new DriveItemModel(this.RootNode);
                ExpandAll(lvDriveList.Root);
                this.lvDriveList.ReloadTree();
                if (selectedObject != null) {
                    TreeNode n = lvDriveList.FindNode(lvDriveList.Root, selectedObject);
                    if (n != null) {
                        lvDriveList.SelectedItem = n;
                        lvDriveList.PendingFocusNode = n;
                    }
                }
            }
        }

        object selectedObject;


        public void ExpandAll(TreeNode node) {
            // Only items whose IsExpanded is true are expanded, but recursion visits every child
            // whether or not its parent was expanded.
            if (node.IsExpandable && (node.Tag as DiskInfoTreeItem)?.IsExpanded == true) {
                lvDriveList.SetIsExpanded(node, true);
            }

            foreach (TreeNode n in node.Children) {
                ExpandAll(n);
            }


        }

        /// <summary>
        /// Example: columns 300, 100, 100, 100 with a 17-pixel scrollbar give 300 + 17 + 8 = 325
        /// for the other columns; an 800-wide list sets the first column to 475. Results under 120
        /// are raised to 120.
        /// </summary>
        private void lvDriveList_SizeChanged(object sender, SizeChangedEventArgs e) {
            float sum = 0f;
            if (sender is ListView && lvDriveList.ActualWidth > 0) {
                for (int i = 0; i < gvFileList.Columns.Count; i++) {
                    sum += Convert.ToInt32(gvFileList.Columns[i].ActualWidth);
                }
                sum -= Convert.ToInt32(gvFileList.Columns[0].ActualWidth);
                sum += (float)SystemParameters.VerticalScrollBarWidth + 8f;
                var newWidth = Math.Abs(lvDriveList.ActualWidth - sum);
                if (newWidth < 120) { newWidth = 120; }
                gvFileList.Columns[0].Width = newWidth;
            }
        }

        private void GridViewColumnHeader_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true; // Kill the event completely
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e) {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked == null) return;
            // GridViewColumnHeaderClick returns the new sort index, which is stored so
            // SetCurrentSort() can restore it on the next load.
            int sort = lvDriveList.GridViewColumnHeaderClick(headerClicked, gvFileList.Columns.Count);
            RegistryHelper.SaveIntValue(sort, "LastBackupDiskSort");
            SetCurrentSort(sort, lvDriveList.SortDirection);

            OnSortChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetCurrentSort() {
            int sort = RegistryHelper.GetIntValue("LastBackupDiskSort", 0);
            ListSortDirection direct = ViewModel.SortDirection ? ListSortDirection.Ascending : ListSortDirection.Descending;
            SetCurrentSort(sort, direct);
        }

        public void SetCurrentSort(int sort, ListSortDirection direct) {
            // An index of 4 to 7 is reduced by 4, e.g. 6 becomes 2; 8 or more stays above 3.
            if (sort > 3) {
                sort -= 4;
            }
            lvDriveList.SetSort(gvFileList, sort);
            lvDriveList.SortDirection = direct;
        }

        private void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            e.Handled = true; // Kill the event completely
        }

        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e) {
        }

        /// <summary>
        /// The header's Tag holds the column index used for minimum widths; a missing Tag converts
        /// to 0.
        /// </summary>
        private void Thumb_DragDelta(object sender, RoutedEventArgs e) {
            Thumb thumb = e.OriginalSource as Thumb;
            DragDeltaEventArgs dde = e as DragDeltaEventArgs;
            if (dde == null) return;
            var header = thumb.TemplatedParent as GridViewColumnHeader;
            if (header == null) return;
            var thumbIndex = Convert.ToInt32(header.Tag);
            var minWidth = header.MinWidth;
            var maxWidth = header.MaxWidth;

            // Uses the same scrollbar-plus-8 margin as lvDriveList_SizeChanged so both handlers
            // aim at the same total width.
            double mixAgeTotalWidth = lvDriveList.ActualWidth - SystemParameters.VerticalScrollBarWidth - 8;
            double width = 0;
            // When shrinking, the first column is held at 210 or more and the others at 130 or
            // more, and ColumnSize takes up the gap so the columns fill the width.
            if (dde.HorizontalChange < 0) {
                if (header.Column.ActualWidth < 210 && thumbIndex == 0) {
                    header.Column.Width = 210;
                }
                if (header.Column.ActualWidth < 130 && thumbIndex > 0) {
                    header.Column.Width = 130;
                }
                width = ((lvDriveList.View as GridView).Columns).Sum(i => i.ActualWidth);
                ColumnSize.Width = ColumnSize.Width + (mixAgeTotalWidth - width);
                return;
            }

            width = ((lvDriveList.View as GridView).Columns).Sum(i => i.ActualWidth);

            // cutOff is how far the columns overrun the width. Example: width 700, total 760 gives
            // 60; if ColumnSize is 120, 60 is under 80, so the dragged column gives up the 60
            // instead.
            var cutOff = width - mixAgeTotalWidth;

            if (ColumnSize.ActualWidth - cutOff < 80) {
                header.Column.Width = header.Column.Width - cutOff;
                return;
            }


            // A column past its MaxWidth is set back to it; otherwise ColumnSize shrinks by
            // cutOff.
            if (!double.IsInfinity(maxWidth) && header.Column.ActualWidth > maxWidth) {
                header.Column.Width = maxWidth;
                if (!double.IsInfinity(maxWidth) && header.Column.ActualWidth > maxWidth) {
                    header.Column.Width = maxWidth;
                    width = ((lvDriveList.View as GridView).Columns).Sum(i => i.ActualWidth);
                    ColumnSize.Width = ColumnSize.Width + (mixAgeTotalWidth - width);
                    return;
                }
            } else {
                ColumnSize.Width = ColumnSize.Width - cutOff;
            }
        }


        /// <summary>
        /// Finds the node whose tag matches item; nothing changes if no node matches.
        /// </summary>
        public void SetSelectedItem(DiskInfoWrapper item) {
            var node = lvDriveList.FindNode(lvDriveList.Root, item);
            if (node == null) return;
            lvDriveList.SelectedItem = node;
            lvDriveList.ScrollToSelectedNode();
        }

        private void lvDriveList_Loaded(object sender, RoutedEventArgs e) {
            // Sorting is applied once the list has loaded, when ViewModel can be read from
            // DataContext.
            SetCurrentSort();
        }

        private void lvDriveList_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            TreeList list = (TreeList)sender;
            // Marked handled before the null and expandability checks, so a double-click never
            // passes on to other handlers even when nothing is toggled.
            e.Handled = true;
            TreeNode item = list.SelectedNode;
            if (item == null) return;
            if (!item.IsExpandable) return;
            list.SetIsExpanded(item, !item.IsExpanded);
        }
    }
}
