/*
 * Shows a file list in a grid view, fed from one of two sources: a stack of processed items passed
 * to SetData(stack) and sorted in memory when RemoverLog is true, or a virtualized provider over
 * the session's selected-files folder that re-sorts when refreshed. Header clicks turn a column
 * tag and a direction into a FolderObjectSort value and update the sort arrows in the headers.
 * Resize handlers keep column 0 filling the leftover width and enforce minimum widths while a
 * header splitter is dragged, using the ColumnState column to take up or give back space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DD.classes;
using DDCore;
using File = System.IO.File;
using DataVirtualization;

namespace DD
{
    /// <summary>
    /// Interaction logic for RecoveryLogWindow.xaml
    /// </summary>
    public partial class RecoveryLogWindow : Window
    {
        /// <summary>
        /// Prefix joined directly to each item's recoveredFileName when opening the file's folder.
        /// No separator is added between them.
        /// </summary>
        public string RecoveryPath { get; set; }
        /// <summary>
        /// Selects the sorting path. When true, sorts are applied in memory to ProcessedFiles; when
        /// false, the sort is set on the session folder and the provider is refreshed.
        /// </summary>
        public bool RemoverLog { get; set; } = false;

        public RecoveryLogWindow()
        {
            InitializeComponent();

            // Passing true as the last argument means the handler still runs for drag events that
            // the header's own handlers have already marked as handled.
            lvLog.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Toggled when the same header is clicked twice. Reset to Ascending when a different
        /// header is clicked.
        /// </summary>
        private ListSortDirection _sortDirection;
        /// <summary>
        /// Must be set by a header click before SetCurrentSort runs, because that method reads its
        /// Tag.
        /// </summary>
        private GridViewColumnHeader _sortColumn;

        /// <summary>
        /// Width set aside for the vertical scroll bar, plus an 8-pixel margin.
        /// </summary>
        int VerticalScrollBarWidth() => (int)SystemParameters.VerticalScrollBarWidth + 8;

        /// <summary>
        /// Gives column 0 whatever width the other columns and the scroll bar leave, with a floor
        /// of 120. For example, a list 800 wide with four other columns of 100 and a 17-pixel
        /// scroll bar gives 800 - (400 + 25) = 375. Each column width is rounded to an integer
        /// before it is summed.
        /// </summary>
        private void lvLog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            float spacewidth = 0;
            if (sender is ListView && lvLog.ActualWidth > 0)
            {
                for (int i = 0; i < gvFileList.Columns.Count; i++) {
                    spacewidth += Convert.ToInt32(gvFileList.Columns[i].ActualWidth);
                }
                // The loop above included column 0, so its width is taken back out here.
                spacewidth -= Convert.ToInt32(gvFileList.Columns[0].ActualWidth);
                spacewidth += VerticalScrollBarWidth();
                double namecolumnwidth = Math.Abs((lvLog.ActualWidth - spacewidth));
                if(namecolumnwidth < 120)
                    namecolumnwidth = 120;
                gvFileList.Columns[0].Width = namecolumnwidth;
            }
        }

        private void lvLog_Loaded(object sender, RoutedEventArgs e)
        {
            // Sizes the columns once at load. The handler never reads its event args, so passing
            // null is fine, and passing lvLog as sender satisfies the ListView check.
            lvLog_SizeChanged(lvLog, null);
        }

        private void imgPreview_Click(object sender, RoutedEventArgs e)
        {
            var eo = sender as Button;
            // Finds the row that holds the clicked button and selects it, so that SelectedItem is
            // that row's file.
            var item = (ListViewItem)lvLog.ContainerFromElement(eo);
            item.IsSelected = true;        
            var item11 = (AbstractFile)lvLog.SelectedItem;
            try
            {
                string destinationPath = RecoveryPath + item11.recoveredFileName;
                ProcessStartHelper.OpenFolderAndSelectItem(Path.GetDirectoryName(destinationPath), destinationPath);
            }
            catch (Exception exception)
            {
                Console.WriteLine("show in explorer: " + item11.Name);
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Runs on every splitter drag. The header's Tag is its column index. Columns 0 and 4 only
        /// get a minimum width of 60. When another column shrinks, column 1 keeps at least 120 and
        /// the rest keep at least 60, and any freed space goes to ColumnState. When a column grows,
        /// ColumnState gives up the width that now overflows the list.
        /// </summary>
        private void Thumb_DragDelta(object sender, RoutedEventArgs e)
        {
            var thumb = e.OriginalSource as Thumb;
            var ee = e as DragDeltaEventArgs;
            // Skips routed events that reach this handler with any other args type.
            if (ee is null)
            {
                return;
            }
            if (thumb.TemplatedParent is not GridViewColumnHeader header)
            {
                return;
            }
            double fullwidth = lvLog.ActualWidth - VerticalScrollBarWidth();
            double widthSum = 0;

            int columnindex = Convert.ToInt32(header.Tag);
            if (columnindex == 0 || columnindex == 4)
            {
                if (header.Column.ActualWidth < 60)
                    header.Column.Width = 60;
                return;
            }
            if (ee.HorizontalChange < 0)
            {
                if (header.Column.ActualWidth < 120 && columnindex == 1)
                {
                    header.Column.Width = 120;
                    return;
                }
                else if (header.Column.ActualWidth < 60 && columnindex > 1)
                {
                    header.Column.Width = 60;
                    return;
                }
                // Sum of all column widths after the shrink, compared with the usable width. For
                // example, usable 775 and sum 750 adds 25 - 8 = 17 to ColumnState. With no spare
                // room, it grows by only 1.
                widthSum = (lvLog.View as GridView).Columns.Sum(i => i.ActualWidth);
                if (fullwidth - widthSum >= 0)
                {
                    ColumnState.Width += (fullwidth - widthSum)- 8;
                }
                else
                {
                    ColumnState.Width += 1;
                }
                return;
            }

            widthSum = (lvLog.View as GridView).Columns.Sum(i => i.ActualWidth);

            // How far the columns now run past the usable width, less 8. For example, sum 800 and
            // usable 775 gives 17, which ColumnState then loses.
            double maxrightaddwidth = (widthSum- fullwidth)- 8;

                // Stops the widening if it would push ColumnState below 60.
                if (ColumnState.ActualWidth - maxrightaddwidth < 60)
                {
                    return;
                }

                double maxWidth = header.MaxWidth;

                // A header with a finite MaxWidth is clamped to that limit and the slack is
                // redistributed, instead of taking width from ColumnState.
                if (!double.IsInfinity(maxWidth))
                {
                    if (header.Column.ActualWidth > maxWidth)
                    {

                        header.Column.Width = maxWidth;

                        if (!double.IsInfinity(maxWidth))
                        {
                            if (header.Column.ActualWidth > maxWidth)
                            {
                                header.Column.Width = maxWidth;
                                widthSum = (lvLog.View as GridView).Columns.Sum(i => i.ActualWidth);
                                if (fullwidth - widthSum >= 0)
                                {
                                    ColumnState.Width += (fullwidth - widthSum) - 8;
                                }
                                else
                                {
                                    ColumnState.Width += 1;
                                }
                            }
                        }
                    }
                }
                else
                {

                    ColumnState.Width -= maxrightaddwidth;
                }

        }

        /// <summary>
        /// The stack passed to SetData. It is kept unsorted so that every in-memory sort starts
        /// from the original order.
        /// </summary>
        private Stack<AbstractFSObject> ProcessedFiles { get; set; }

        public void SetData(Stack<AbstractFSObject> processedFiles)
        {
            ProcessedFiles = processedFiles;
            // Binds the stack itself, so rows appear in pop order, most recently pushed first.
            lvLog.ItemsSource = ProcessedFiles;
        }

        private FSObjectProvider ItemsProvider;

        private AbstractFolder ObjectWrapper;

        public void SetData()
        {
            Refresh();
        }

        /// <summary>
        /// Takes the folder from the session on the first call only. DeferRefresh holds back view
        /// updates until it is disposed. The first call creates the virtualizing provider and binds
        /// it. Later calls hold the provider's SyncRoot while they swap its folder and reload it,
        /// so the data isn't read halfway through a change.
        /// </summary>
        public void Refresh() {
            if (ObjectWrapper == null)
                ObjectWrapper = SessionManager.shared.selectedFilesFolder();
            var defer = lvLog.Items.DeferRefresh();
            if (ItemsProvider is null)
            {
                ItemsProvider = new FSObjectProvider(ObjectWrapper);
                lvLog.ItemsSource = ItemsProvider;
                ItemsProvider.Refresh();
                defer.Dispose();

                // ItemCollection will force loading only the pages of data needed to fill the view
            }
            else
            {
                lock (ItemsProvider.SyncRoot) // Data contents could be changed during refresh
                {
                    ItemsProvider.Folder = ObjectWrapper;
                    ItemsProvider.Refresh();
                    defer.Dispose();
                }
            }
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e) {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null)
                return;

            if (_sortColumn == header)
                _sortDirection = _sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            else
            {
                _sortColumn = header;
                _sortDirection = ListSortDirection.Ascending;
            }
            // Ascending values use the column tag as it is. Descending values are offset by
            // SortCount, so tag 2 in descending order maps to 2 + SortCount.
            int sortIndex = Convert.ToInt32(header.Tag);
            if (_sortDirection == ListSortDirection.Descending)
            {
                sortIndex += DD.classes.UserPreferences.SortCount;
            }
            var newSort = (FolderObjectSort)sortIndex;
            SetCurrentSort(newSort);
        }

        /// <summary>
        /// Shows the sort arrow only on the header whose tag matches _sortColumn and hides it on
        /// every other header. The arrow's direction comes from _sortDirection, not from the sort
        /// argument. It then applies the sort through either the in-memory path or the session
        /// path.
        /// </summary>
        public void SetCurrentSort(FolderObjectSort sort)
        {
            int sortColumnIndex = Convert.ToInt32(_sortColumn.Tag);
            foreach (GridViewColumn gvColumn in gvFileList.Columns)
            {
                // Skips columns whose header isn't a GridViewColumnHeader, and headers whose
                // template has no SortIndicator image.
                if (!(gvColumn.Header is GridViewColumnHeader))
                    continue;
                GridViewColumnHeader columnHeader = (GridViewColumnHeader)gvColumn.Header;

                var image = (Image)columnHeader.Template.FindName("SortIndicator", columnHeader);
                if (image == null)
                    continue;
                if (Convert.ToInt32(columnHeader.Tag) == sortColumnIndex)
                {
                    _sortColumn = columnHeader;
                    image.Visibility = Visibility.Visible;
                    if (_sortDirection == ListSortDirection.Ascending)
                        image.Source = Utils.FindImageByName("SortIconAsc");
                    else
                        image.Source = Utils.FindImageByName("SortIconDesc");
                }
                else
                {
                    image.Visibility = Visibility.Collapsed;
                }
            }
            if (RemoverLog)
                SortRemoveResults(sort);
            else
            {
                SessionManager.shared.selectedFilesFolder().sort = sort;
                Refresh();
            }
        }

        /// <summary>
        /// Builds a lazily evaluated ordering of ProcessedFiles for the given sort and binds it.
        /// Any sort value not listed leaves sortedList null, and that null becomes the ItemsSource.
        /// </summary>
        private void SortRemoveResults(FolderObjectSort sort) {
            IEnumerable<AbstractFSObject> sortedList = null;
            switch (sort)
            {
                case FolderObjectSort.nameAsc:
                {
                    sortedList = ProcessedFiles.OrderBy(i => i.fileName);
                    break;
                }
                case FolderObjectSort.nameDesc:
                {
                    sortedList = ProcessedFiles.OrderByDescending(i => i.fileName);
                    break;
                }
                case FolderObjectSort.sizeAsc:
                {
                    sortedList = ProcessedFiles.OrderBy(i => i.size);
                    break;
                }
                case FolderObjectSort.sizeDesc:
                {
                    sortedList = ProcessedFiles.OrderByDescending(i => i.size);
                    break;
                }
                case FolderObjectSort.typeAsc:
                {
                    sortedList = ProcessedFiles.OrderBy(i => i.StringType);
                    break;
                }
                case FolderObjectSort.typeDesc:
                {
                    sortedList = ProcessedFiles.OrderByDescending(i => i.StringType);
                    break;
                }
                case FolderObjectSort.fileStatusAsc:
                {
                    sortedList = ProcessedFiles.OrderBy(i => i.Error);
                    break;
                }
                case FolderObjectSort.fileStatusDesc:
                {
                    sortedList = ProcessedFiles.OrderByDescending(i => i.Error);
                    break;
                }
                default:
                {
                    break;
                }
            }

            lvLog.ItemsSource = sortedList;
        }
        
        /// <summary>
        /// Hides the sort arrow on every header that has one. It leaves _sortColumn and
        /// _sortDirection unchanged.
        /// </summary>
        private void ClearSelection()
        {
            foreach (GridViewColumn gvColumn in gvFileList.Columns)
            {
                if (!(gvColumn.Header is GridViewColumnHeader))
                    continue;
                GridViewColumnHeader columnHeader = (GridViewColumnHeader)gvColumn.Header;

                var image = (Image)columnHeader.Template.FindName("SortIndicator", columnHeader);
                if (image == null)
                    continue;

                image.Visibility = Visibility.Collapsed;
            }
        }
    }
}
