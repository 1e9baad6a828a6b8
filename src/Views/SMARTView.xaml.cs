/*
 * Code-behind for a view that shows SMART attributes in a sortable, resizable ListView and keeps
 * one related option in the registry. The constructor wires column-drag, list-resize and Ctrl+C
 * handlers, fills a description text containing a hyperlink, and loads the checkbox state. Sorting
 * state (header and direction) lives here, and SetCurrentSort pushes it to the view model. The
 * view model is read lazily from DataContext, so nothing may use ViewModel before DataContext is
 * set. Column widths are balanced so that the ColumnStatus column takes up or gives back whatever
 * width the other columns leave.
 */
#nullable enable
using DD.classes;
using DD.Resources.Strings;
using DD.ViewModels;
using HtmlTextBlock;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for SMARTView.xaml
    /// </summary>
    public partial class SMARTView : BaseView
    {
        private SMARTViewModel _viewModel;
        private SMARTViewModel ViewModel
        {
            // Cached on first read, so a DataContext assigned later is not picked up.
            get => _viewModel ??= (SMARTViewModel)DataContext;
        }

        private ListSortDirection sortDirection { set; get; }
        private GridViewColumnHeader sortColumn { set; get; }
        public SMARTView()
        {
            InitializeComponent();
            // Passing true makes the handler run even when the header thumb has already marked the
            // drag event handled.
            lvSmartAttrs.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            lvSmartAttrs.SizeChanged += lvSmartAttrs_SizeChanged;
            lvSmartAttrs.KeyUp += lvSmartAttrs_KeyUp;

            // The default sort is on the second column, ascending; that header's Tag supplies the
            // sort index.
            sortColumn = (GridViewColumnHeader)gvAttrs.Columns[1].Header;
            sortDirection = ListSortDirection.Ascending;

            // Hyperlink clicks inside the HTML message bubble up to this block as a routed event.
            HtmlTextBlock_Message.AddHandler(System.Windows.Documents.Hyperlink.ClickEvent, new RoutedEventHandler(Hyperlink_Click));
            setHyperLinkText();

            // The stored value 1 means checked. The handlers are attached after this assignment,
            // so the initial state neither writes back to the registry nor shows a toast.
            chkExtendedOpt.IsChecked = RegistryHelper.GetIntValue("SMART_JMICRON_USB_RAID_SUPPORT", 0) == 1;
            chkExtendedOpt.Checked += chkExtendedOpt_Checked;
            chkExtendedOpt.Unchecked += chkExtendedOpt_Checked;
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = e.OriginalSource as GridViewColumnHeader;

            // Clicks whose original source is not a header are ignored.
            if (column == null)
                return;

            // Clicking the current header flips the direction, for example Ascending to
            // Descending. A different header starts again at Ascending.
            if (sortColumn == column)
            {
                // Toggle sorting direction
                sortDirection = sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            else
            {
                sortColumn = column;
                sortDirection = ListSortDirection.Ascending;

            }

            SetCurrentSort();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Documents.Hyperlink && sender is HtmlTextBlock.HtmlTextBlock)
            {
                var tb = (HtmlTextBlock.HtmlTextBlock)sender;
                // The URL is taken from the block's Html text, not from the clicked Hyperlink. The
                // greedy group runs from the first href=" to the last quote on that line.
                var regex = "href=\"(.*)\"";
                Match m = Regex.Match(tb.Html, regex);
                if (m.Success)
                {
                    Utils.OpenUrl(m.Groups[1].Value);
                }
                // Handled is set only when both the source and the sender have the expected types.
                e.Handled = true;
            }
        }

        public void SetCurrentSort()
        {
            // Each header's Tag holds its column index; a null Tag converts to 0.
            var tagNum = Convert.ToInt32(sortColumn.Tag);

            lvSmartAttrs.SetSort((GridView)lvSmartAttrs.View, tagNum);

            // The view model gets the direction as a bool, with true meaning ascending, and then
            // sorts by that column index.
            ViewModel.SortDirection = sortDirection == ListSortDirection.Ascending;
            ViewModel.Sort(tagNum, sortDirection);
        }

        void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview double click handled stops it from reaching the header.
            e.Handled = true;
        }

        private void Thumb_DragDelta(object sender, RoutedEventArgs e)
        {
            Thumb? thumb = e.OriginalSource as Thumb;

            DragDeltaEventArgs? dragDirt = e as DragDeltaEventArgs;

            if (dragDirt == null)
                return;

            GridViewColumnHeader? column = thumb.TemplatedParent as GridViewColumnHeader;

            if (column == null)
                return;

            var ind = Convert.ToInt32(column.Tag);


            double minWidth = column.MinWidth;
            double maxWidth = column.MaxWidth;

            // The available width is the list width minus the vertical scrollbar and a further 8.
            double gridViewWidth = lvSmartAttrs.ActualWidth - SystemParameters.VerticalScrollBarWidth - 8;
            double totalOtherWidth = 0;

            // When shrinking, columns are held at their minimums: index 0 at 50, index 1 at 130
            // and the rest at 70. ColumnStatus then grows by whatever free width remains.
            if (dragDirt.HorizontalChange < 0)
            {
                if (column.Column.ActualWidth < 50 && ind == 0)
                {
                    column.Column.Width = 50;
                }
                if (column.Column.ActualWidth < 130 && ind == 1)
                {
                    column.Column.Width = 130;
                }
                if (column.Column.ActualWidth < 70 && ind > 1)
                {
                    column.Column.Width = 70;
                }

                totalOtherWidth = gvAttrs.Columns.Sum(i => i.ActualWidth);
                ColumnStatus.Width += gridViewWidth - totalOtherWidth;
                return;
            }
            else if (column.Column.ActualWidth > 70 && ind == 0)
            {
                column.Column.Width = 70;
            }

            totalOtherWidth = ((GridView)lvSmartAttrs.View).Columns.Sum(i => i.ActualWidth);

            // delta is how far the columns overrun the available width. For example, 630 against
            // 600 gives 30.
            var delta = totalOtherWidth - gridViewWidth;
            // so last column has min width of 70
            if (ColumnStatus.ActualWidth - delta < 70)
            {
                // If ColumnStatus would drop below 70, the dragged column gives back the overrun
                // instead. With ColumnStatus at 90 and delta 30, the dragged column shrinks by 30.
                column.Column.Width = column.Column.Width - delta;
                return;
            }

            if (!double.IsInfinity(maxWidth) && column.Column.ActualWidth > maxWidth)
            {
                column.Column.Width = maxWidth;
                if (!double.IsInfinity(maxWidth) && column.Column.ActualWidth > maxWidth)
                {
                    column.Column.Width = maxWidth;
                    // After clamping to MaxWidth, the total is recomputed and ColumnStatus is
                    // given the width that was freed.
                    totalOtherWidth = ((GridView)lvSmartAttrs.View).Columns.Sum(i => i.ActualWidth);
                    ColumnStatus.Width += gridViewWidth - totalOtherWidth;
                }
            }
            else
            {
                // Otherwise ColumnStatus absorbs the overrun, so the total matches the available
                // width again. With ColumnStatus at 120 and delta 30, it becomes 90.
                ColumnStatus.Width -= delta;
            }
        }

        private void lvSmartAttrs_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            float totalOtherWidth = 0;
            if (sender is ListView && lvSmartAttrs.ActualWidth > 0)
            {
                for (int i = 0; i < gvAttrs.Columns.Count; i++)
                {
                    totalOtherWidth += Convert.ToInt32(gvAttrs.Columns[i].ActualWidth);
                }
                // Column 1 is the stretching column: the sum of all widths, minus column 1, plus
                // the scrollbar and 8. Example: list 800, total 700 with column 1 at 200, giving
                // 500 + 17 + 8 = 525.
                totalOtherWidth = totalOtherWidth - Convert.ToInt32(gvAttrs.Columns[1].ActualWidth) + (float)SystemParameters.VerticalScrollBarWidth + 8;

                // In that example the width is 800 − 525 = 275. Math.Abs turns a negative
                // remainder positive before the 120 floor is applied.
                var width = Math.Abs(lvSmartAttrs.ActualWidth - totalOtherWidth);

                if (width < 120)
                {
                    width = 120;
                }

                gvAttrs.Columns[1].Width = width;
            }

        }

        private void lvSmartAttrs_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    // The copied row comes from ViewModel.SelectedAttribute, even when only the
                    // list's SelectedItem is set.
                    if (lvSmartAttrs.SelectedItem == null && ViewModel.SelectedAttribute == null)
                        return;
                    // Builds one tab-separated line of id, name, flag, current value, value,
                    // threshold and status text, ready to paste into a spreadsheet row.
                    var sb = new StringBuilder();
                    var item = ViewModel.SelectedAttribute;
                    sb.Append(item.Id);
                    sb.Append("\t");
                    sb.Append(item.AttributeName);
                    sb.Append("\t");
                    sb.Append(item.Flag);
                    sb.Append("\t");
                    sb.Append(item.CurrentValue.ToString());
                    sb.Append("\t");
                    sb.Append(item.Value);
                    sb.Append("\t");
                    sb.Append(item.ThresholdValue.ToString());
                    sb.Append("\t");
                    sb.Append(item.StatusFlagsStrValue);

                    System.Windows.Clipboard.SetText(sb.ToString());
                }
            }


        }

        private void lvSmartAttrs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When a selection is cleared, the removed item is selected again, so once anything is
            // selected the list keeps a selection.
            if (lvSmartAttrs.SelectedItem == null && e.RemovedItems.Count > 0)
                lvSmartAttrs.SelectedItem = e.RemovedItems[0];
        }


        /// <summary>
        /// The menu item has already stored the disk's new monitoring state through its binding.
        /// </summary>
        private void MenuSmartMonitoring_Click(object sender, RoutedEventArgs e)
        {
            // Tells the main window that SMART settings changed, so it can react.
            Global.Instance.MainWindow.SmartChanged();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Utils.OpenUrl(e.Uri.ToString());
        }

        private void setHyperLinkText()
        {
            txtExtendedOptDescr.Inlines.Clear();
            System.Windows.Documents.Hyperlink? link = null;
            var linkText = Default_aspx.msg3695;
            // Splits the localized string into the text before the anchor, the href and the anchor
            // text. Text after the final closing tag is not added, and if nothing matches the
            // block stays empty.
            Regex r = new Regex("(?<text1>.*?)\\<a\\s+href=\"(?<link>.*?)\"\\>(?<text2>.*)<\\/a>");
            Match m = r.Match(linkText);
            if (m.Success)
            {
                // Groups are visited by number: group 0, then text1, link and text2. Group 0's
                // name does not start with "text", so it is skipped. link is therefore built
                // before text2 becomes its content.
                foreach (var grName in m.Groups.Cast<Group>())
                {
                    if (grName.Name == "link")
                    {
                        link = new System.Windows.Documents.Hyperlink
                        {
                            NavigateUri = new Uri(grName.Value)
                        };
                    }
                    else if (link != null && grName.Name == "text2")
                    {
                        link.Inlines.Add(grName.Value);
                        link.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(Hyperlink_RequestNavigate);

                        txtExtendedOptDescr.Inlines.Add(link);
                        link = null;
                    }
                    else if (grName.Name.StartsWith("text"))
                    {
                        txtExtendedOptDescr.Inlines.Add(grName.Value);
                    }
                }
            }
        }

        private void chkExtendedOpt_Checked(object sender, RoutedEventArgs e)
        {
            // Serves both Checked and Unchecked: it stores 1 or 0 under the same key that the
            // constructor reads, then shows a toast.
            RegistryHelper.SaveIntValue(Convert.ToInt32(chkExtendedOpt.IsChecked), "SMART_JMICRON_USB_RAID_SUPPORT");
            ((Global)DD.Global.Instance).ShowToastNotification(Default_aspx.msg3277, "");
        }
    }
}
