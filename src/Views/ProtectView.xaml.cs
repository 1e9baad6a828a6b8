/*
 * Code-behind for a settings view with two tabs: tab 0 lists folder paths and tab 1 edits pattern
 * rows in a DataGrid. Button clicks pass the selected tab index and row indexes to the view
 * model's add, remove, reset and defaults actions, then restore a sensible selection in the
 * affected list. The Delete key in the pattern grid is routed through the same delete handler.
 * Helper methods find a possibly virtualized row, cell or visual child so a newly added pattern
 * can be focused and opened for editing. The drive combo box's dropdown is repositioned through a
 * custom popup placement callback.
 */
using Microsoft.VisualBasic;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DD.Views
{
    public partial class ProtectView : BaseView
    {
        private ViewModels.ProtectViewModel viewModel;

        public ProtectView()
        {
            InitializeComponent();

            cbProtectDrives.MouseEnter += cbProtectDrives_MouseEnter;
        }
        /// <summary>
        /// Casts DataContext on first access and caches it, so a DataContext assigned after that
        /// first use is not picked up.
        /// </summary>
        private ViewModels.ProtectViewModel ViewModel => viewModel ??= (ViewModels.ProtectViewModel)DataContext;


        /// <summary>
        /// Intercepts the grid's built-in Delete command so the view model performs the removal;
        /// marking it handled stops the grid from deleting rows itself.
        /// </summary>
        private void lvPatterns_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            if (e.Command == DataGrid.DeleteCommand)
            {
                // Passes null event args, which btnDel_Click never reads; it chooses the list from
                // the selected tab.
                btnDel_Click(sender, null);
                e.Handled = true;
            }
        }

        private void lvPatterns_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            ViewModel.EditEnding();
        }



        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ResetAction();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Null is passed as the value to add; on the pattern tab the new row is then opened
            // for editing so the user can fill it in.
            ViewModel.AddAction(tabSettings.SelectedIndex, null);

            if (tabSettings.SelectedIndex == 1)
            {
                // Commits any edit still in progress so it is not lost before the selection moves.
                lvPatterns.CommitEdit();
                int newIndex = lvPatterns.Items.Count - 1;

                // Guards the empty grid, where newIndex would be -1.
                if (newIndex < 0 || newIndex >= lvPatterns.Items.Count) return;

                lvPatterns.SelectedIndex = newIndex;
                // Column 0 is the cell that receives focus, so BeginEdit starts editing that cell
                // of the new last row.
                DataGridCell cell = GetCell(lvPatterns.SelectedIndex, 0, lvPatterns);
                if (cell != null)
                {
                    cell.Focus();
                    lvPatterns.BeginEdit();
                }
            }
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if(tabSettings.SelectedIndex == 0)
            {
                // Nothing selected means nothing to delete.
                if (lvFolders.SelectedIndex < 0) return;

                if (lvFolders.SelectedItems.Count == 1)
                {
                    int index = lvFolders.SelectedIndex;
                    ViewModel.RemoveAction(0, index);
                    // After a single removal the same index now holds the next item; if the last
                    // item was removed, selection moves to the new last item, or to -1 when the
                    // list is empty.
                    if (index < lvFolders.Items.Count)
                    {
                        lvFolders.SelectedIndex = index;
                    }
                    else
                    {
                        lvFolders.SelectedIndex = lvFolders.Items.Count - 1;
                    }

                }
                if (lvFolders.SelectedItems.Count > 1)
                {
                    var indexes = new List<int>();

                    // Scans from the end, so indexes arrive in descending order, for example
                    // selected items at 1 and 3 give [3, 1].
                    for (int i = lvFolders.Items.Count - 1; i >= 0; i--)
                    {
                        var item = (string)lvFolders.Items[i];

                        if (lvFolders.SelectedItems.Contains(item))
                        {
                            indexes.Add(i);
                        }
                    }


                    if (indexes.Count > 0)
                    {
                        ViewModel.RemoveAction(0, indexes);
                        // Selection is cleared after a multi-item removal instead of being moved
                        // to a neighbour.
                        lvFolders.SelectedIndex = -1;
                    }
                }
            }
            else
            {
                if (lvPatterns.SelectedIndex < 0) return;

                if (lvPatterns.SelectedItems.Count == 1)
                {
                    int index = lvPatterns.SelectedIndex;
                    ViewModel.RemoveAction(1, index);
                    if (index < lvPatterns.Items.Count)
                    {
                        lvPatterns.SelectedIndex = index;
                    }
                    else
                    {
                        lvPatterns.SelectedIndex = lvPatterns.Items.Count - 1;
                    }

                }
                if (lvPatterns.SelectedItems.Count > 1)
                {
                    var indexes = new List<int>();

                    for (int i = lvPatterns.Items.Count - 1; i >= 0; i--)
                    {
                        var item = (DD.classes.VaultPattern)lvPatterns.Items[i];

                        if (lvPatterns.SelectedItems.Contains(item))
                        {
                            indexes.Add(i);
                        }
                    }


                    if (indexes.Count > 0)
                    {
                        ViewModel.RemoveAction(1, indexes);
                        lvPatterns.SelectedIndex = -1;
                    }
                }
            }
        }

        private void btnResetToDefaults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.DefaultsAction(tabSettings.SelectedIndex);
        }

        private void cbProtectDrives_MouseEnter(object sender, MouseEventArgs e)
        {
            // The dropdown popup is a template part, so it can only be looked up once the template
            // is applied; doing it on mouse enter means it exists before the user opens the list.
            System.Windows.Controls.Primitives.Popup popup = (System.Windows.Controls.Primitives.Popup)cbProtectDrives.Template.FindName("Popup", cbProtectDrives);
            // The null check keeps the callback from being attached more than once across repeated
            // mouse enters.
            if (popup != null && popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback += popupFix;
            }
        }

        private System.Windows.Controls.Primitives.CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            // Places the popup's top edge at the bottom of the combo box while keeping the
            // suggested horizontal offset; with a 24-pixel-high box, Y becomes 24.
            p.Y = targetSize.Height;
            return new System.Windows.Controls.Primitives.CustomPopupPlacement[] { new System.Windows.Controls.Primitives.CustomPopupPlacement(p, System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal) };
        }





        private DataGridRow GetRow(int index, DataGrid grid)
        {
            if (index < 0)
                return null;
            // Returns null for a row that is virtualized and has no container yet.
            DataGridRow row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                grid.ScrollIntoView(grid.Items[index]);
                row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            }
            return row;
        }

        private DataGridCell GetCell(int row, int column, DataGrid grid)
        {
            DataGridRow rowContainer = GetRow(row, grid);
            if (rowContainer != null)
            {
                // The cells live under the row's DataGridCellsPresenter, found by a depth-first
                // search of the row's visual tree.
                System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                    return null;
                // try to get the cell but it may possibly be virtualized
                DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    grid.ScrollIntoView(rowContainer, grid.Columns[column]);
                    cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                }

                return cell;
            }
            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of type T, or null when
        /// none exists; it does not check the parent itself.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default;
            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }

            return child;
        }
    }
}
