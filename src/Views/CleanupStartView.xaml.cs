/*
 * Code-behind for the cleanup start screen, a ListView with a GridView of drives and folders. The
 * sort is stored under "LastCleanupDiskSort" as a code from which the column index is recovered,
 * and it is reapplied on load before the view model reloads its items. The first (name) column is
 * sized to fill leftover width, and column-splitter drags are constrained, with an element named
 * ColumnSize absorbing the width difference. Buttons, selection and folder removal are forwarded
 * to CleanUpStartViewModel, which is resolved lazily from DataContext and given a reference back
 * to this view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DD.classes;
using DD.ViewModels;
using DDCore;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for CleanUpStartView.xaml
    /// </summary>
    public partial class CleanUpStartView : BaseView
    {
        private CleanUpStartViewModel _viewModel;

        public CleanUpStartView()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so drags on the header splitters reach
            // Thumb_DragDelta even after the header has marked the event handled.
            this.lvDriveList.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                 new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.Thumb_DragDelta), true);
        }

        private CleanUpStartViewModel ViewModel
        {
            get
            {
                if (this._viewModel == null)
                {
                    this._viewModel = this.DataContext as CleanUpStartViewModel;
                    // The back-reference is set only once, at the same moment the view model is
                    // first cached.
                    this._viewModel.View = this;
                }
                return this._viewModel;
            }
        }

        public void SetCurrentSort()
        {
            int sort = classes.RegistryHelper.GetIntValue("LastCleanupDiskSort");
            // The view model's flag maps true to Ascending and false to Descending.
            System.ComponentModel.ListSortDirection direct = ViewModel.SortDirection ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending;
            SetCurrentSort(sort, direct);
        }

        public void SetCurrentSort(int sort, System.ComponentModel.ListSortDirection direct)
        {

            // Codes 4 and above encode the same column with the other direction, so a stored 6
            // sorts column 2.
            if (sort > 3)
                sort -= 4;
            this.lvDriveList.SetSort(this.gvFileList, sort);
            this.lvDriveList.SortDirection = direct;
        }

        void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            if (header == null)
                return;
            // The returned code is saved before the sort is applied and before the view model is
            // notified.
            var direct = this.lvDriveList.GridViewColumnHeaderClick(header, 4);
            classes.RegistryHelper.SaveIntValue(direct, "LastCleanupDiskSort");
            this.SetCurrentSort(direct, this.lvDriveList.SortDirection);
            ViewModel.OnSortChanged();
        }
        void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Header double-clicks are swallowed so they trigger nothing further.
            e.Handled = true;
        }

        private void removeCustomFolder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var imageGrid = sender as Image;
            if (imageGrid == null)
            {
                return;
            }

            var selectedItem = imageGrid.DataContext as DiskInfoTreeItem;
            // Plain items and command items are ignored; a null DataContext is not filtered here
            // and reaches RemoveCustomFolder as null.
            if (selectedItem != null && (!selectedItem.IsFolder || selectedItem.IsCommandItem))
            {
                return;
            }
            // The info panel's item is cleared before the folder is removed.
            StorageInfo.CurrentItem = null;
            ViewModel.RemoveCustomFolder(selectedItem);

        }

        private void lvDriveList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            float columnWids = 0;
            if (sender is ListView && this.lvDriveList.ActualWidth > 0)
            {
                for (int i = 0; i < this.gvFileList.Columns.Count; i++)
                {
                    // Each width is rounded to a whole number before it is summed.
                    columnWids += System.Convert.ToInt32(this.gvFileList.Columns[i].ActualWidth);
                }

                // Example: a list 800 wide with columns 300, 150 and 100 gives 250 for the
                // non-name columns; adding a 17-wide scrollbar plus 18 gives 285, so the name
                // column becomes 515.
                columnWids -= System.Convert.ToInt32(this.gvFileList.Columns[0].ActualWidth);
                columnWids += (float)(SystemParameters.VerticalScrollBarWidth+18);
                // Math.Abs turns a negative remainder positive, and the result is never allowed
                // below 120.
                double NameWidths = Math.Abs(this.lvDriveList.ActualWidth - columnWids);
                if (NameWidths < 120) NameWidths = 120;
                this.gvFileList.Columns[0].Width = NameWidths;
            }

        }

        private void lvDriveList_Loaded(object sender, RoutedEventArgs e)
        {
            // The sort is applied first so the reloaded items appear already in the saved order.
            SetCurrentSort();
            ViewModel.ReloadItems();
        }

        private void Thumb_DragDelta(object sender, RoutedEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            if (thumb == null || !(e is DragDeltaEventArgs _e))
                return;

            var gridViewColumnHeader = thumb.TemplatedParent as GridViewColumnHeader;
            if (gridViewColumnHeader == null)
                return;

            // The header's Tag holds the column index, and index 0 is the name column.
            int index = Convert.ToInt32(gridViewColumnHeader.Tag);

            double columnMinWidth = gridViewColumnHeader.MinWidth;
            double columnMaxWidth = gridViewColumnHeader.MaxWidth;

            // Width available to the columns: the list width minus the scrollbar and 8.
            double customWidth = this.lvDriveList.ActualWidth - SystemParameters.VerticalScrollBarWidth - 8;

            double width = 0;
            // When shrinking, the name column is held to at least 210 and other columns to at
            // least 60. ColumnSize then takes the freed space: with 700 available and columns
            // totalling 650, it grows by 50.
            if (_e.HorizontalChange < 0) //change to small
            {
                if (gridViewColumnHeader.Column.ActualWidth < 210 && index == 0)//min
                {
                    gridViewColumnHeader.Column.Width = 210;
                }
                if (gridViewColumnHeader.Column.ActualWidth < 60 && index > 0)//min
                {
                    gridViewColumnHeader.Column.Width = 60;
                }

                width = (lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth);
                ColumnSize.Width = ColumnSize.Width + (customWidth - width);
            }
            else //change to large
            {
                width = (lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth);
                // When growing, totalWidDelta is how far the columns overrun the available width.
                var totalWidDelta = width - customWidth;
                // If ColumnSize would drop below 80, the dragged column gives the overrun back and
                // ColumnSize is left unchanged.
                if (ColumnSize.ActualWidth - totalWidDelta < 80)
                {
                    gridViewColumnHeader.Column.Width = (gridViewColumnHeader.Column.Width - totalWidDelta);
                    return;
                }

                // A column dragged past a finite MaxWidth is clamped, and ColumnSize is recomputed
                // from the new column total.
                if (!double.IsInfinity(columnMaxWidth) && gridViewColumnHeader.Column.ActualWidth > columnMaxWidth)
                {
                    gridViewColumnHeader.Column.Width = columnMaxWidth;
                    if (!double.IsInfinity(columnMaxWidth) && gridViewColumnHeader.Column.ActualWidth > columnMaxWidth)
                    {
                        gridViewColumnHeader.Column.Width = columnMaxWidth;
                        width = (lvDriveList.View as GridView).Columns.Sum(i => i.ActualWidth);
                        ColumnSize.Width = ColumnSize.Width + (customWidth - width);
                        return;
                    }
                }
                else
                {
                    // Within limits, ColumnSize shrinks by exactly the overrun, keeping the row
                    // width equal to the available width.
                    ColumnSize.Width = ColumnSize.Width - totalWidDelta;
                }
            }
        }

        private void lvDriveList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view model sees the new selection before the info panel is cleared.
            ViewModel.SelectedItemChanged(sender, e);            
            // The info panel derives CurrentItem from the new SelectedItem only once it is cleared.
            StorageInfo.CurrentItem = null;
        }

        private void btnMountImage_Click(object sender, RoutedEventArgs e)
        {
            // Each button handler passes a new HandledEventArgs to the view model and does not
            // read it afterwards.
            ViewModel.OpenFileAction(sender, new System.ComponentModel.HandledEventArgs());
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ResetAction(sender, new System.ComponentModel.HandledEventArgs());
        }

        private void StorageInfo_MainButtonClicked(object sender, EventArgs e)
        {
            ViewModel.MainAction(sender, new System.ComponentModel.HandledEventArgs());
        }
    }
}
