/*
 * Handles the cleanup view's navigation, column sizing and filter list. A click on a root icon or
 * a breadcrumb makes a folder the target: its sorted hierarchy is flattened into a list and passed
 * to ViewExpandTreeAsList with a callback that refreshes the path, the select-all checkbox and the
 * scroll position. Column handlers keep the GridView columns filling the list width minus the
 * scrollbar and an 8-pixel margin, with the SizeBar column taking up the slack. The helpers run UI
 * updates directly on the UI thread and marshal them through the dispatcher otherwise, and they
 * share the _nodesTree state, TreeProcessing and _isFileRemoveInProgress.
 */
using AT.MIN;
using DD.Cleanup.classes;
using DD.Resources.Strings;
using DDCore;
using DDCore.Localizer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DD.classes;
using DD.UserControls;

namespace DD.UserControls
{
    /// <summary>
    /// Логика взаимодействия для ucCleanupView.xaml
    /// </summary>
    public partial class ucCleanupView : UserControl
    {
        #region UI EventHandler
        /// <summary>
        /// Makes the clicked folder the new target root. The event is marked handled before any
        /// guard, so the click stops here even when it is ignored during a file removal or while
        /// the tree root is not synced.
        /// </summary>
        private void RootTarget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if(_isFileRemoveInProgress)
            {
                return;
            }
            // The handler is expected on an Image whose DataContext is a TreeFolderItem. Any other
            // data context ends the handler without changes.
            TreeFolderItem item = (sender as Image).DataContext as TreeFolderItem;
            if (item == null)
                return;
            // The sync check is made on the whole tree's root, not on the clicked item, so nothing
            // can be retargeted until the whole tree is synced.
            if (!item.Tree.Root.IsSynced)
            {
                return;
            } 
            // TreeProcessing stays true across the asynchronous expansion and is cleared only in
            // the final callback below.
            TreeProcessing = true;
            _nodesTree.SetTargetRoot(item);

            // The list is cleared before the new target's rows are built, so rows of the old
            // target cannot remain alongside the new ones.
            lvFileSystemTree.Items.Clear();

            // The target's earlier expanded state is saved so that breadcrumb navigation away from
            // it can restore it. The target is then forced open without raising a property change.
            _nodesTree.TargetPreviousExpandedState = _nodesTree.Target.IsExpanded;
            _nodesTree.Target.SetExpandedWithOutPropertyChanged(true);
            // FileCount is used only as a capacity hint for the flattened node list.
            List<TreeItem> PreparedNodes = new List<TreeItem>((int)_nodesTree.Target.FileCount);
            // Fills PreparedNodes with the target's hierarchy, ordered by the tree's current
            // comparer.
            SortTreeInHierarchyAndGetAsList(_nodesTree.Target, PreparedNodes
                                    , _nodesTree.Target.Tree.SortParameters.CurrentComparer, true, true);
            // viewFunc is the completion callback for ViewExpandTreeAsList. It pushes the final UI
            // work onto the application dispatcher with a synchronous Invoke, so it can be called
            // from a non-UI thread.
            Action viewFunc = () =>
            {
                Action viewFinalFunc = () =>
                {
                    // Clears any cursor override so the normal cursor returns once the list is
                    // ready.
                    Mouse.OverrideCursor = null;
                    ViewSetTargetPath();
                    ViewSetSelectAllChkbxStateByNodesState();
                    // Layout is updated before the first item is made current and scrolled into
                    // view, so the list's rows have been laid out when ScrollIntoView runs.
                    lvFileSystemTree.UpdateLayout();
                    lvFileSystemTree.Items.MoveCurrentToFirst();
                    lvFileSystemTree.ScrollIntoView(lvFileSystemTree.Items.CurrentItem);
                    TreeProcessing = false;
                };
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal
                                                    , (Delegate)viewFinalFunc);
            };
            this.ViewExpandTreeAsList(PreparedNodes, viewFunc);
        }
        /// <summary>
        /// Breadcrumb navigation: selecting a path segment makes that folder the target and
        /// rebuilds the list in the same way as a root-icon click.
        /// </summary>
        private void View_LstbxPathToTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lstbxPathToTarget = sender as ListBox;
            if (lstbxPathToTarget.Items.Count == 0) //Необходимо для того чтобы закрасить вновь добавленные в список items.
            {
                return;
            }
            Object anonTreeItem = lstbxPathToTarget.SelectedValue;
            // The selected value is an object whose type exposes a Node property. That property is
            // read by reflection to get the folder, and a non-folder value ends the handler.
            TreeFolderItem item = anonTreeItem.GetType().GetProperty("Node").GetValue(anonTreeItem) as TreeFolderItem;
            if (item == null)
                return;

            // The event is marked handled only once a folder node has been found.
            e.Handled = true;

            // Selecting the segment that is already the target does nothing, and TreeProcessing is
            // left untouched.
            if (_nodesTree.Target == item)
            {
                return;
            }
            TreeProcessing = true;


            // The expanded state saved on entry is put back on the folder being left. The root is
            // skipped, so it is not collapsed by this step.
            if (_nodesTree.Target != _nodesTree.Root)
            {
                _nodesTree.Target.SetExpandedWithOutPropertyChanged(_nodesTree.TargetPreviousExpandedState);
            }

            // Before leaving, parent check states are recalculated from the first child, when the
            // current target has one.
            if (_nodesTree.Target.ChildrenCollection.Count > 0)
                SetParentsCheckState(_nodesTree.Target.ChildrenCollection[0]);

            // The target is then switched and forced open without a property change, as in the
            // root-icon handler.
            _nodesTree.SetTargetRoot(item);
            _nodesTree.Target.SetExpandedWithOutPropertyChanged(true);

            List<TreeItem> PreparedNodes = new List<TreeItem>((int)_nodesTree.Target.FileCount);

            SortTreeInHierarchyAndGetAsList(_nodesTree.Target, PreparedNodes
                                                , _nodesTree.Target.Tree.SortParameters.CurrentComparer, true, true);
            // Unlike the root-icon handler, this callback runs on whatever thread
            // ViewExpandTreeAsList calls it from. It also removes the waiting overlay instead of
            // resetting the cursor.
            Action viewFunc = () =>
            {
                ViewSetWaitingStateWithOverlay(false);
                ViewSetTargetPath();
                ViewSetSelectAllChkbxStateByNodesState();
                lvFileSystemTree.UpdateLayout();
                lvFileSystemTree.Items.MoveCurrentToFirst();
                lvFileSystemTree.ScrollIntoView(lvFileSystemTree.Items.CurrentItem);
                TreeProcessing = false;
            };
            this.ViewExpandTreeAsList(PreparedNodes, viewFunc);

        }
        /// <summary>
        /// On hover, a breadcrumb's name widens to its full width. Tag holds that width as a
        /// double, and the animation runs only when the text is currently narrower, ending one
        /// pixel past Tag over 0.2 s with deceleration.
        /// </summary>
        private void View_PathToTarget_ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock txtName = ucBreadCrumbs.TryFindChild<TextBlock>(sender as ListBoxItem, "txtName");
            if (txtName.Tag is double && (double)txtName.Tag > txtName.ActualWidth)
            {
                DoubleAnimation animation = new DoubleAnimation();
                animation.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                animation.To = (double)txtName.Tag + 1.00;
                animation.DecelerationRatio = 0.6f;
                txtName.BeginAnimation(FrameworkElement.WidthProperty, animation);
            }
        }
        /// <summary>
        /// On leave, the name shrinks back to MinWidth. This happens only when both MinWidth and
        /// Width have been set and the text is wider than MinWidth, so untouched items are not
        /// animated.
        /// </summary>
        private void View_PathToTarget_ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock txtName = ucBreadCrumbs.TryFindChild<TextBlock>(sender as ListBoxItem, "txtName");
            if (!double.IsNaN(txtName.MinWidth) && !double.IsNaN(txtName.Width) && txtName.MinWidth < txtName.ActualWidth)
            {
                DoubleAnimation animation = new DoubleAnimation();
                animation.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                animation.To = txtName.MinWidth;
                animation.DecelerationRatio = 0.6f;
                txtName.BeginAnimation(FrameworkElement.WidthProperty, animation);
            }
        }
        #endregion
        #region EventHandler
        /// <summary>
        /// Double-clicks on column headers are swallowed in the preview phase, so no default header
        /// double-click handling runs.
        /// </summary>
        private void View_GridViewColumnHeader_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void View_Thumb_DragStart(object sender, RoutedEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            var anonThumb = thumb.TemplatedParent as GridViewColumnHeader;
        }
        private void View_Thumb_DragCompleted(object sender, RoutedEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            var anonThumb = thumb.TemplatedParent as GridViewColumnHeader;
        }
        /// <summary>
        /// Drag on a header gripper. The header's Tag picks the rule: SizeBar resizes itself, and
        /// any other tagged column resizes while the SizeBar column absorbs the difference so the
        /// total fits the list.
        /// </summary>
        private void View_Thumb_DragDelta(object sender, RoutedEventArgs e)
        {

            Thumb thumb = e.OriginalSource as Thumb;
            DragDeltaEventArgs ddEventArgs = e as DragDeltaEventArgs;
            if (ddEventArgs == null)
            {
                return;
            }
            var anonThumb = thumb.TemplatedParent as GridViewColumnHeader;
            if (anonThumb == null) //Скорее всего выполняется перетаскивания разделителя между заголовками
            {
                return;
            }
            // A header without a string Tag is ignored after this point.
            string columnTag = string.Empty;
            columnTag = anonThumb.Tag as string;

            double minWidth = anonThumb.MinWidth;
            double maxWidth = anonThumb.MaxWidth;
            if (columnTag == null)
            {
                return;
            }
            // The SizeBar column moves opposite to the drag. For example, ActualWidth 120 with a
            // change of +10 gives a width of 110.
            if (columnTag == "SizeBar")
            {
                anonThumb.Column.Width = anonThumb.Column.ActualWidth - ddEventArgs.HorizontalChange;
            }
            else
            {
                // Width available to columns is the list width minus the vertical scrollbar and an
                // 8-pixel margin. For example, 800 − 17 − 8 = 775.
                double horizontalOffset = lvFileSystemTree.ActualWidth - SystemParameters.VerticalScrollBarWidth - 8d;
                double sizeBarMinWidth = ((GridViewColumnHeader)this.columnSizeBar.Header).MinWidth;
                double actualGridWidthWithOutWidthScroll = 0d;
                // Shrinking drag, where the horizontal change is negative.
                if (ddEventArgs.HorizontalChange < 0)
                {

                    // A drag on the Root gripper pins the Root column at its own MinWidth. The
                    // drag is redirected to the Name column, which shrinks but never below its
                    // MinWidth, and whose limits are then used by the steps below.
                    if (columnTag == "Root")
                    {
                        anonThumb.Column.Width = minWidth;
                        GridViewColumnHeader nameColumnHeader = this.columnName.Header as GridViewColumnHeader;
                        minWidth = nameColumnHeader.MinWidth;
                        maxWidth = nameColumnHeader.MaxWidth;
                        anonThumb = nameColumnHeader;
                        anonThumb.Column.Width = Math.Max(anonThumb.Column.Width + ddEventArgs.HorizontalChange, minWidth);
                    }
                    // A column whose actual width fell under a finite MinWidth is raised back to
                    // it.
                    if (!Double.IsInfinity(minWidth) && anonThumb.Column.ActualWidth < minWidth)
                    {
                        anonThumb.Column.Width = minWidth;
                    }

                    // The width freed by shrinking is handed to SizeBar. For example, with columns
                    // summing to 760 and 775 available, SizeBar grows by 15.
                    actualGridWidthWithOutWidthScroll = (this.lvFileSystemTree.View as GridView).Columns.Sum(i => i.ActualWidth);
                    this.columnSizeBar.Width += horizontalOffset - actualGridWidthWithOutWidthScroll;
                }
                else
                {
                    // Growing drag, where the horizontal change is zero or positive. The Root
                    // gripper again redirects the growth to the Name column.
                    if (columnTag == "Root")
                    {
                        anonThumb.Column.Width = minWidth;
                        GridViewColumnHeader nameColumnHeader = this.columnName.Header as GridViewColumnHeader;
                        minWidth = nameColumnHeader.MinWidth;
                        maxWidth = nameColumnHeader.MaxWidth;
                        anonThumb = nameColumnHeader;
                        anonThumb.Column.Width = anonThumb.Column.Width += ddEventArgs.HorizontalChange;
                    }

                    actualGridWidthWithOutWidthScroll = (this.lvFileSystemTree.View as GridView).Columns.Sum(i => i.ActualWidth);
                    // extraWidth is how far the columns now overrun the available width. For
                    // example, a sum of 800 against 775 gives 25.
                    double extraWidth = actualGridWidthWithOutWidthScroll - horizontalOffset;
                    // If SizeBar cannot give up extraWidth without going below its MinWidth, the
                    // dragged column is pulled back by extraWidth instead. For example, SizeBar 60
                    // with MinWidth 50 gives 35 < 50, so the dragged column loses 25.
                    if ((this.columnSizeBar.ActualWidth - extraWidth) < sizeBarMinWidth)
                    {
                        anonThumb.Column.Width = anonThumb.Column.Width - extraWidth;
                    }
                    else
                    {
                        // A column that passes a finite MaxWidth is clamped to it. SizeBar is then
                        // resized to cover the gap left by the clamp.
                        if (!Double.IsInfinity(maxWidth) && anonThumb.Column.ActualWidth > maxWidth)
                        {
                            anonThumb.Column.Width = maxWidth;
                            if (!Double.IsInfinity(maxWidth) && anonThumb.Column.ActualWidth > maxWidth)
                            {
                                anonThumb.Column.Width = maxWidth;
                                actualGridWidthWithOutWidthScroll = (this.lvFileSystemTree.View as GridView).Columns.Sum(i => i.ActualWidth);
                                this.columnSizeBar.Width += horizontalOffset - actualGridWidthWithOutWidthScroll;
                            }
                        }
                        else
                        {
                            // Otherwise SizeBar gives up exactly the overrun, for example 25.
                            this.columnSizeBar.Width -= extraWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Обработка изменения ширины lvFileSystemTree.
        /// Разница между доступной шириной и суммарной шириной столбцов распределяется по столбцам:
        /// сначала изменяется столбец SizeBar, затем столбец Length, затем столбец Name,
        /// при этом ни один из них не становится меньше своего MinWidth.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void View_LvFileSystemTree_SizeChangedHandler(object sender, RoutedEventArgs e)
        {
            // changeWidth is available width minus the current column sum. For example, 800 − 17 −
            // 8 − 700 = 75, which all goes to SizeBar because it stays above its minimum.
            double actualGridWidthWithOutWidthScroll = (this.lvFileSystemTree.View as GridView).Columns.Sum(i => i.ActualWidth);
            double changeWidth = lvFileSystemTree.ActualWidth - SystemParameters.VerticalScrollBarWidth - 8d - actualGridWidthWithOutWidthScroll;
            double sizeBarMinWidth = ((GridViewColumnHeader)this.columnSizeBar.Header).MinWidth;
            double lengthColumnMinWidth = ((GridViewColumnHeader)this.columnLength.Header).MinWidth;
            double nameColumnMinWidth = ((GridViewColumnHeader)this.columnName.Header).MinWidth;
            if (columnSizeBar.Width + changeWidth >= sizeBarMinWidth)
            {
                columnSizeBar.Width += changeWidth;
            }
            else
            {
                // Worked shrink: changeWidth −100 with SizeBar 80 (min 50) pins SizeBar at 50 and
                // leaves −70. Length 100 (min 60) then pins at 60 and leaves −30, and Name 200
                // ends at 170.
                double realChangedValue = columnSizeBar.Width - sizeBarMinWidth;
                changeWidth += realChangedValue;
                columnSizeBar.Width = sizeBarMinWidth;
                if (columnLength.Width + changeWidth >= lengthColumnMinWidth)
                {
                    columnLength.Width += changeWidth;
                }
                else
                {
                    realChangedValue = columnLength.Width - lengthColumnMinWidth;
                    changeWidth += realChangedValue;
                    columnLength.Width = lengthColumnMinWidth;
                    if (columnName.Width + changeWidth >= nameColumnMinWidth)
                    {
                        columnName.Width += changeWidth;
                    }
                    else
                    {
                        // When even Name would drop below its minimum, it is pinned there, and the
                        // rest of the shortfall is left unabsorbed.
                        columnName.Width = nameColumnMinWidth;
                    }                       
                }
            }
            // The target path display is rebuilt after every resize of the list.
            ViewSetTargetPath();
        }
        private void View_LvFileSystemTree_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Removes the padding of the Border named "Bd" in the ListBox template. This runs in
        /// Loaded so the template is applied, and it does nothing if the template has no such
        /// border.
        /// </summary>
        private void View_LstbxDocumentTypes_Loaded(object sender, RoutedEventArgs e)
        {
            ListBox lstbx = sender as ListBox;
            if (lstbx == null)
                return;
            Border targetBorder = lstbx.Template.FindName("Bd", lstbx) as Border;
            if (targetBorder == null)
                return;
            targetBorder.Padding = new Thickness(0d);
        }

        #endregion 

        #region Helpers method
        /// <summary>
        /// Builds the selection caption: a folder count, then a file part joined with " / ". The
        /// sprintf format uses positional arguments: 1 is selected files, 2 is the total (root
        /// _fileCount plus _notFilteredFileCount), and 3 is the selected size as text.
        /// </summary>
        private void ViewSetFilesSelectedCaption()
        {
            StringBuilder selectedFilesCaption = new StringBuilder(256);
            if (_nodesTree.SelectedDirNodesCount > 0)
            {
                selectedFilesCaption.AppendFormat("{0} folders", _nodesTree.SelectedDirNodesCount);
            }
            if (_nodesTree.SelectedFileNodesCount > 0)
            {
                if (selectedFilesCaption.Length > 0)
                {
                    selectedFilesCaption.Append(" / ");
                }
                string messageFormat = "%1$llu files (%3$s) selected, %2$llu files total";
                selectedFilesCaption.Append(Tools.sprintf(messageFormat
                                , (ulong)_nodesTree.SelectedFileNodesCount, (ulong)(_nodesTree.Root._fileCount + _nodesTree.Root._notFilteredFileCount)
                                , ((ulong)_nodesTree.SelectedNodesLength).StringFromSize()));
            }
            Action viewFunc = () =>
            {
                txtblkSelectedInfo.Text = selectedFilesCaption.ToString();
            };
            // On the UI thread the text is set at once. From other threads it is queued with
            // BeginInvoke, so unlike the other helpers it does not wait for the update.
            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                viewFunc();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Delegate)viewFunc);
            }
        }
        /// <summary>
        /// The target's check state is computed from its children on the calling thread, and only
        /// the assignment is marshaled. A null result leaves the select-all checkbox in the
        /// indeterminate state.
        /// </summary>
        private void ViewSetSelectAllChkbxStateByNodesState()
        {
            TreeFolderItem rootItem = _nodesTree.Target;
            Nullable<bool> rootState = GetParentCheckStateByChildren(rootItem);

            Action viewFunc = () =>
            {
                chkbxSelectAll.IsChecked = rootState;
            };
            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                viewFunc();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate)viewFunc);
            }
        }
        /// <summary>
        /// Sets the select-all checkbox directly, using the same thread check and synchronous
        /// Invoke as the helper above.
        /// </summary>
        private void ViewSetSelectAllChkbxState(Nullable<bool> state)
        {
            Action viewFunc = () =>
            {
                chkbxSelectAll.IsChecked = state;
            };
            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                viewFunc();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate)viewFunc);
            }
        }
        /// <summary>
        /// Collapsed is used rather than Hidden, so a hidden checkbox takes no space.
        /// </summary>
        private void ViewSetSelectAllChkbxVisibility(bool visible)
        {
            Action viewFunc = () =>
            {
                chkbxSelectAll.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            };
            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                viewFunc();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate)viewFunc);
            }
        }
        /// <summary>
        /// Rebuilds the filter list: a heading, the file-type entries, then size and modified-date
        /// groups, each opened by a localized heading. ItemsSource is detached while the list is
        /// refilled and reassigned at the end so the ListBox shows the new contents.
        /// </summary>
        private void ViewInitFileTypesAndFilters()
        {
            lbCleanupFileTypesAndFilters.ItemsSource = null;
            _nodesTree.FileTypeListAndFilters.Clear();
            _nodesTree.FileTypeListAndFilters.Add(new CleanupFileTypeItem(LocalizeString.Invoke("msg2633")));
            _nodesTree.FileTypeListAndFilters.AddRange(new List<CleanupFileTypeItem>()
            {
                    new CleanupFileTypeItem(FileGroupType.Archive, 0)
                    , new CleanupFileTypeItem(FileGroupType.AudioFiles, 0)
                    , new CleanupFileTypeItem(FileGroupType.DocumentFiles, 0)
                    , new CleanupFileTypeItem(FileGroupType.ImageFiles, 0)
                    , new CleanupFileTypeItem(FileGroupType.HTMLFiles, 0)
                    , new CleanupFileTypeItem(FileGroupType.VideoFiles, 0)
                    , new CleanupFileTypeItem(FileGroupType.Other, 0)
            });
            // The size bounds chain together: each constant that ends one range's upper bound
            // starts the next, so adjacent size entries share their edges.
            _nodesTree.FileTypeListAndFilters.AddRange(new List<CleanupFileTypeItem>()
            {
                    new CleanupFileTypeItem(LocalizeString.Invoke("msg3182"))
                    , new CleanupFileTypeItem(Default_aspx.msg3215, 104857600, 0)
                    , new CleanupFileTypeItem(Default_aspx.msg3216, 52428800, 104857600)
                    , new CleanupFileTypeItem(Default_aspx.msg3217, 0, 52428800)
            });
            // Date cut-offs are computed from DateTime.Now when the list is built and do not move
            // until it is rebuilt.
            _nodesTree.FileTypeListAndFilters.AddRange(new List<CleanupFileTypeItem>()
            {
                    new CleanupFileTypeItem(LocalizeString.Invoke("msg3283"))
                    , new CleanupFileTypeItem(Default_aspx.msg1105, DateTime.Now.AddDays(-7))
                    , new CleanupFileTypeItem(Default_aspx.msg1107, DateTime.Now.AddMonths(-1))
                    , new CleanupFileTypeItem(Default_aspx.msg1111, DateTime.Now.AddYears(-1))
            });
            lbCleanupFileTypesAndFilters.ItemsSource = _nodesTree.FileTypeListAndFilters;
            // Type entries are indexed by FileType. A duplicate type would overwrite the earlier
            // entry.
            _nodesTree.fileTypesGroups = new Dictionary<FileGroupType, CleanupFileTypeItem>();
            foreach (var item in _nodesTree.FileTypeListAndFilters.Where(x => x.Role == CleanupFileTypeItemRole.Type))
            {
                _nodesTree.fileTypesGroups[item.FileType] = item;
            }
            // Size and date filter arrays keep the list's order.
            _nodesTree.fileSizeGroups = _nodesTree.FileTypeListAndFilters.Where(x => x.Role == CleanupFileTypeItemRole.SizeFilter).ToArray();
            _nodesTree.fileModifiedDateGroups = _nodesTree.FileTypeListAndFilters.Where(x => x.Role == CleanupFileTypeItemRole.ModifiedDateFilter).ToArray();
            // The handler is detached while SelectedIndex is set to 1, the first entry after the
            // heading, so the initial selection does not run the selection handler.
            lbCleanupFileTypesAndFilters.SelectionChanged -= View_FileTypesAndFilters_SelectionChanged;
            lbCleanupFileTypesAndFilters.SelectedIndex = 1;
            lbCleanupFileTypesAndFilters.SelectionChanged += View_FileTypesAndFilters_SelectionChanged;
        }
        /// <summary>
        /// Updates the counters of non-group entries with a positive FileSize. With reset, their
        /// size and count are zeroed; otherwise the count is resynced with the size. Entries at
        /// zero size are left alone, and Items.Refresh then redraws the list.
        /// </summary>
        public void ViewUpdateFileTypeListAndFilters(bool reset = false)
        {
            Action viewFunc = () =>
            {
                _nodesTree.FileTypeListAndFilters.ForEach(x =>
                {
                    if (x.IsGroup)
                    {
                        return;
                    }
                    if (x.FileSize > 0)
                    {
                        if (reset)
                        {
                            x.FileSize = 0;
                            x.Count = 0;
                            return;
                        }
                        x.SyncCountWithFileSize();
                    }
                });
                lbCleanupFileTypesAndFilters.Items.Refresh();
            };
            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                viewFunc();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate)viewFunc);
            }
        }
        private void View_FileTypesAndFilters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }
            CleanupFileTypeItem selectedItem = e.AddedItems[0] as CleanupFileTypeItem;
            if (e.RemovedItems.Count > 0)
            {
                CleanupFileTypeItem removedItem = e.RemovedItems[0] as CleanupFileTypeItem;
            }
        }
        private void View_LstbxDocumentTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }
            TreeFileTypeViewItem selectedItem = e.AddedItems[0] as TreeFileTypeViewItem;
            if (e.RemovedItems.Count > 0)
            {
                TreeFileTypeViewItem removedItem = e.RemovedItems[0] as TreeFileTypeViewItem;
            }
        }
        /// <summary>
        /// Column resizes redraw the size bars of visible rows, except when the list is empty.
        /// </summary>
        private void View_column_SizeChangedHandler(object sender, SizeChangedEventArgs e)
        {
            if (lvFileSystemTree.Items.Count == 0)
            {
                return;
            }
            View_LvFileSystemTree_UpdateSizeBarForVisibleItems();
        }

        #endregion
        #region Events for ribbon
        /// <summary>
        /// Double-click on a row toggles the folder's expansion. It only applies to the icon or
        /// name inside the row's DockPanel, and every other source is marked handled and ignored.
        /// </summary>
        private void View_LvFileSystemTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((VisualTreeHelper.GetParent(e.OriginalSource as DependencyObject) is DockPanel) == false)
            {
                e.Handled = true;//Не срабатывать если нажатие не вблизи значка и текста имени
                return;
            }
            if (!(e.OriginalSource is Image) && !(e.OriginalSource is TextBlock))//Не срабатывать при нажатии на чекбокс
            {
                e.Handled = true;
                return;
            }
            // The ListViewItem is found by walking up from the clicked element. Nothing happens
            // during a file removal.
            ListViewItem listViewItem = TryFindParent<ListViewItem>(e.OriginalSource as DependencyObject);
            if (listViewItem != null)
            {
                e.Handled = true;
                if (_isFileRemoveInProgress)
                {
                    return;
                }
                // In the guard below, && binds tighter than ||. So the pending expand/collapse
                // check blocks only folders with fewer children than MaxChildNodeForExpand, while
                // null or unsynced items are always rejected.
                TreeFolderItem item = listViewItem.DataContext as TreeFolderItem;

                //В случае если переход в подкаталог(Folder) потребует трансформации данных ItemsSource элемента управления, то События 
                //могут вызываться непоследовательно, и через базовую проверку IsSynced ветка в которую осущетсвлен переход может ока-
                //заться неопределенной, в связи с этим проверяется обработка дерева folderNeedToExpand, _folderNeedToCollapse, если
                //хоть одно  из деревьев не находится в состоянии обработки, то переход считается невозможным.
                if (item == null || !item.IsSynced
                    || item.ChildrenCollection.Count < _nodesTree.BuilderParameters.MaxChildNodeForExpand && (_nodesTree.folderNeedToExpand.IsRequested
                    || _nodesTree.folderNeedToCollapse.IsRequested))
                    return;
                // Expansion is toggled by setting the row's tbNodeCheckBox to the inverse of
                // IsExpanded, rather than by changing the item directly.
                if (item.IsExpandable)
                {
                    var checkBox = ucBreadCrumbs.TryFindChild<ToggleButton>(listViewItem, "tbNodeCheckBox");
                    checkBox.IsChecked = (!item.IsExpanded);
                }
            }
        }
        #endregion
    }
}
