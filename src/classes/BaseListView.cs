// ListView with the sorting and column-width helpers shared by the disk, file and SMART lists.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DD.classes
{
    public class BaseListView : ListView
    {
        private GridView _sortView;
        private int _sortColumn = -1;
        private ListSortDirection _sortDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Setting it redraws the sort arrow of the current column.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return _sortDirection; }
            set
            {
                _sortDirection = value;
                if (_sortView != null)
                    SetSort(_sortView, _sortColumn);
            }
        }

        private ScrollViewer _scrollViewer;
        /// <summary>
        /// The scroll viewer of the list template; null until the template is applied.
        /// </summary>
        public ScrollViewer scrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                    _scrollViewer = FindScrollViewer(this);
                return _scrollViewer;
            }
        }

        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer result = child as ScrollViewer ?? FindScrollViewer(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Shows the SortIndicator of the header template whose Tag equals column, pointing up or
        /// down by SortDirection, and hides it in the other headers.
        /// </summary>
        public void SetSort(GridView view, int column)
        {
            _sortView = view;
            _sortColumn = column;
            foreach (GridViewColumn c in view.Columns)
            {
                GridViewColumnHeader header = c.Header as GridViewColumnHeader;
                if (header == null || header.Template == null)
                    continue;
                Image image = header.Template.FindName("SortIndicator", header) as Image;
                if (image == null)
                    continue;
                if (header.Tag != null && Convert.ToInt32(header.Tag) == column)
                {
                    image.Source = Utils.FindImageByName(_sortDirection == ListSortDirection.Ascending ? "SortIconAsc" : "SortIconDesc");
                    image.Visibility = Visibility.Visible;
                }
                else
                {
                    image.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// A click on the current column flips the direction, a click on another column starts
        /// ascending. Returns the header Tag, plus descendingOffset (by default
        /// UserPreferences.SortCount) when descending.
        /// </summary>
        public int GridViewColumnHeaderClick(GridViewColumnHeader header, int descendingOffset = -1)
        {
            if (descendingOffset < 0)
                descendingOffset = UserPreferences.SortCount;
            int column = Convert.ToInt32(header.Tag);
            if (column == _sortColumn)
                _sortDirection = _sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            else
                _sortDirection = ListSortDirection.Ascending;
            _sortColumn = column;
            return _sortDirection == ListSortDirection.Descending ? column + descendingOffset : column;
        }

        /// <summary>
        /// Copies the column widths of source into target, column by column.
        /// </summary>
        public void SetColumnsSize(GridView source, GridView target)
        {
            for (int i = 0; i < source.Columns.Count && i < target.Columns.Count; i++)
            {
                target.Columns[i].Width = source.Columns[i].ActualWidth;
            }
        }

        private double FreeWidth(GridView view, GridViewColumn fill)
        {
            double used = view.Columns.Where(c => c != fill).Sum(c => c.ActualWidth);
            return ActualWidth - used - SystemParameters.VerticalScrollBarWidth - 8;
        }

        /// <summary>
        /// Column 1, the name column next to the check box column, takes the width the other
        /// columns leave free, but no less than 120.
        /// </summary>
        public void OnSizeChanged(object sender, SizeChangedEventArgs e, GridView view)
        {
            if (view.Columns.Count < 2)
                return;
            view.Columns[1].Width = Math.Max(120, FreeWidth(view, view.Columns[1]));
        }

        /// <summary>
        /// While a column is dragged wider or narrower, column fill gives back or takes the
        /// difference so that the columns keep fitting the list.
        /// </summary>
        public void Thumb_DragDelta(object sender, RoutedEventArgs e, GridViewColumn fill)
        {
            GridView view = View as GridView;
            Thumb thumb = e.OriginalSource as Thumb;
            if (view == null || thumb == null || !view.Columns.Contains(fill) || (thumb.TemplatedParent as GridViewColumnHeader)?.Column == fill)
                return;
            fill.Width = Math.Max(40, FreeWidth(view, fill));
        }
    }
}
