/*
 * Updates the cleanup view's WPF controls from the state in _nodesTree: the filter and files-found
 * captions, the size column templates, the process-info panel template, the sort arrows, the wait
 * cursor and the rows of the flat lvFileSystemTree list. Most methods wrap their work in a
 * callback. The callback runs at once when lvFileSystemTree's dispatcher has access to the calling
 * thread; otherwise it goes to the application dispatcher, where Invoke blocks the caller until it
 * has run and BeginInvoke queues it and returns. A method called from inside another's callback is
 * already on the UI thread, so its own callback runs inline. ViewCollapseFolderInHierarchy removes
 * a folder's descendant rows from the flat list, picks one of three rebuild strategies by
 * estimated cost, and yields to rendering during large jobs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DD.classes;

namespace DD.UserControls
{
    public partial class ucCleanupView
    {
        private void ViewSetFilterCaption()
        {
            Action callback = () =>
            {
                // Clearing the inlines first means repeated calls replace the caption rather than
                // append to it.
                this.txtblkFilterName.Inlines.Clear();

                DD.Cleanup.classes.CleanupFileTypeItem filteredFileTypeItem = null;
                // Picks the caption source by priority: a size filter when either size bound is
                // nonzero, else a modified-date filter when that value is nonzero, else the type
                // entry whose FileType equals FilteredFileType. For example, bounds (0, 0) with
                // FilterByModifiedDate 0 fall through to the type lookup.
                if (this._nodesTree.BuilderParameters.FilterBySize.Item1 != 0 || this._nodesTree.BuilderParameters.FilterBySize.Item2 != 0)
                {
                    // The entry must match both size bounds exactly; First throws
                    // InvalidOperationException if FileTypeListAndFilters holds no such item.
                    filteredFileTypeItem = this._nodesTree.FileTypeListAndFilters.First(x => x.Role == Cleanup.classes.CleanupFileTypeItemRole.SizeFilter && x.FilterMinMaxValue.Item1 == this._nodesTree.BuilderParameters.FilterBySize.Item1 && x.FilterMinMaxValue.Item2 == this._nodesTree.BuilderParameters.FilterBySize.Item2);
                }
                else if (this._nodesTree.BuilderParameters.FilterByModifiedDate != 0)
                {
                    // Only Item2 of the entry's min/max pair is compared with the modified-date
                    // filter value.
                    filteredFileTypeItem = this._nodesTree.FileTypeListAndFilters.First(x => x.Role == Cleanup.classes.CleanupFileTypeItemRole.ModifiedDateFilter && x.FilterMinMaxValue.Item2 == this._nodesTree.BuilderParameters.FilterByModifiedDate);
                }
                else
                {
                    filteredFileTypeItem = this._nodesTree.FileTypeListAndFilters.First(x => x.Role == Cleanup.classes.CleanupFileTypeItemRole.Type && x.FileType == this._nodesTree.BuilderParameters.FilteredFileType);
                }
                this.txtblkFilterName.Inlines.Add(new System.Windows.Documents.Run(filteredFileTypeItem.Caption));
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                // Invoke blocks the calling thread until the caption is set, so callers see the
                // new text on return.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        internal void ViewSetFilesFoundCaption()
        {
            Action callback = () =>
            {
                ulong totalFileLength = (ulong)this._nodesTree.Root._length;
                // Formats the localized message with the root's file count and its total length
                // rendered by StringFromSize; _length is cast to ulong first.
                var str = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString("msg2637"), this._nodesTree.Root.FileCount, totalFileLength.StringFromSize());
                // When the root also carries length excluded by the current filter, that amount is
                // appended in parentheses after a plus sign.
                if (this._nodesTree.Root._notFilteredLength > 0)
                {
                    str += string.Format(" (+{0})", ((ulong)this._nodesTree.Root._notFilteredLength).StringFromSize());
                }
                this.txtblkFilesFound.Text = str;
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                // BeginInvoke queues the update and returns at once, so the text may change after
                // this method has returned.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewSetColumnCellTempalate()
        {
            Action callback = () =>
            {
                // Each DisplayBy mode swaps in its own pair of templates for the length and
                // size-bar columns; a mode other than these three leaves the current templates in
                // place.
                if (this._nodesTree.BuilderParameters.DisplayBy == Cleanup.classes.Enums.DisplayBy.DisplayBySpace)
                {
                    // FindResource throws if the key is not found on the control's resource path,
                    // and the as cast gives null when the resource is not a DataTemplate.
                    var cellTempateSize = FindResource("myCellTemplateSize") as DataTemplate;
                    this.columnLength.CellTemplate = cellTempateSize;

                    var cellTempateGraphSize = FindResource("myCellTemplateSizeBar") as DataTemplate;
                    this.columnSizeBar.CellTemplate = cellTempateGraphSize;
                    return;
                }
                if (this._nodesTree.BuilderParameters.DisplayBy == Cleanup.classes.Enums.DisplayBy.DisplayByPercentage)
                {
                    var cellTempateSize = FindResource("myCellTemplateSizePercentage") as DataTemplate;
                    this.columnLength.CellTemplate = cellTempateSize;

                    var cellTempateGraphSize = FindResource("myCellTemplateSizeBarPercentage") as DataTemplate;
                    this.columnSizeBar.CellTemplate = cellTempateGraphSize;
                    return;
                }
                if (this._nodesTree.BuilderParameters.DisplayBy == Cleanup.classes.Enums.DisplayBy.DisplayByFileCount)
                {
                    var cellTempateSize = FindResource("myCellTemplateSizeFileCount") as DataTemplate;
                    this.columnLength.CellTemplate = cellTempateSize;

                    var cellTempateGraphSize = FindResource("myCellTemplateSizeBarFileCount") as DataTemplate;
                    this.columnSizeBar.CellTemplate = cellTempateGraphSize;
                    return;
                }
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewResetProgress()
        {
            Action callback = () => { return; };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewSetListViewVerticalOffset(double offset)
        {
            Action callback = () =>
            {
                // Locates the ScrollViewer inside the list view through ucBreadCrumbs.TryFindChild
                // and scrolls it; with Invoke, the offset is applied before this method returns
                // even when it is called from another thread.
                var scrollViewer = ucBreadCrumbs.TryFindChild<ScrollViewer>(this.lvFileSystemTree, string.Empty);
                scrollViewer.ScrollToVerticalOffset(offset);
            };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        public void ViewSetReadOnlyMode(bool ro)
        {
            Action callback = () => { return; };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        internal void ViewEnableUserControls(bool enable)
        {
            Action callback = () => { return; };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        internal void ViewSetWaitingStateWithOverlay(bool enable)
        {
            // The cursor change runs on the UI thread, queued when needed, while the overlay flag
            // below is set on the calling thread without waiting for that callback.
            Action callback = () => { ChangeOverlayVisibilityAndCursor(enable); };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }

            // The flag is skipped when no _nodesTree is assigned.
            if (this._nodesTree != null)
            {
                this._nodesTree.OverlayCanvasVisibility = enable;
            }
        }

        internal void ViewSetWaitingState(bool enable)
        {
            Action callback = () => 
            { 
                ChangeWaitingCursor(enable); 
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        internal void ChangeOverlayVisibilityAndCursor(bool enable)
        {
            // Delegates entirely to ChangeWaitingCursor.
            ChangeWaitingCursor(enable);
        }

        internal void ChangeWaitingCursor(bool enable)
        {
            // Mouse.OverrideCursor applies to the whole application; assigning null removes the
            // override so each element's own cursor shows again.
            Mouse.OverrideCursor = enable ? Cursors.Wait : null;
        }

        internal void ViewSetUIForWaitingToScanCancel()
        {
            Action callback = () =>
            {
                // Runs on the UI thread, so ViewSetCancelledProcessInfo's dispatcher check passes
                // and its template swap happens before the wait cursor is set.
                this.ViewSetCancelledProcessInfo();
                this.ChangeOverlayVisibilityAndCursor(true);
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                // Invoke makes the caller wait until the cancelled state is shown.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        internal void ViewSetUIAfterScanCompleteOrCanceled()
        {
            Action callback = () =>
            {
                ChangeOverlayVisibilityAndCursor(false);
                // Unlike ViewSetFilesFoundCaption, this text omits the appended not-filtered
                // length.
                this.txtblkFilesFound.Text = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString("msg2637"), this._nodesTree.Root.FileCount, ((ulong)this._nodesTree.Root._length).StringFromSize());
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewCleearProcessInfo()
        {
            Action callback = () =>
            {
                // The panel's first child must be a Control; its Template decides which status it
                // shows, and null leaves it with no template.
                var control = this.panelProcessInfo.Children[0] as Control;
                control.Template = null;
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewSetProgressProcessInfo()
        {
            Action callback = () =>
            {
                var control = this.panelProcessInfo.Children[0] as Control;
                // AnalyzingInProgress is looked up from panelProcessInfo's resource path; the
                // cancelled and remove variants below follow the same pattern with other keys.
                control.Template = this.panelProcessInfo.FindResource("AnalyzingInProgress") as ControlTemplate;
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewSetCancelledProcessInfo()
        {
            Action callback = () =>
            {
                var control = this.panelProcessInfo.Children[0] as Control;
                control.Template = this.panelProcessInfo.FindResource("AnalyzingCancelled") as ControlTemplate;
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewSetRemoveProcessInfo()
        {
            Action callback = () =>
            {
                var control = this.panelProcessInfo.Children[0] as Control;
                control.Template = this.panelProcessInfo.FindResource("RemovInProgress") as ControlTemplate;
            };

            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewSetFocusOnSearchTextCtrlIfNeeded()
        {
            Action callback = () => { return; };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewClearListViewItemsAndAddRoot(DD.Cleanup.classes.TreeFolderItem root, bool showRoot = false)
        {
            Action callback = () =>
            {
                // Items is filled directly, which WPF allows only while ItemsSource is not set on
                // the list view.
                this.lvFileSystemTree.Items.Clear();

                // With showRoot false the list is left empty and root is not added.
                if (showRoot)
                {
                    this.lvFileSystemTree.Items.Add(root);
                }
            };
            if (this.lvFileSystemTree.Dispatcher.CheckAccess())
            {
                callback();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
            }
        }

        private void ViewToggleSortArrow(DD.Cleanup.classes.TreeComparer comparer)
        {
            // Always queued with BeginInvoke, even when already on the UI thread, so the arrows
            // change after this method returns.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                var nameHeader = this.columnName.Header as GridViewColumnHeader;
                var sizeHeader = this.columnLength.Header as GridViewColumnHeader;

                // SortIndicator is looked up by name inside each column header's template;
                // FindName returns null when the template has no such element.
                var nameArrow = nameHeader.Template.FindName("SortIndicator", nameHeader) as Image;
                var sizeArrow = sizeHeader.Template.FindName("SortIndicator", sizeHeader) as Image;

                if (nameArrow == null && sizeArrow == null)
                {
                    return;
                }

                // A Name sort shows the name arrow and hides the size arrow; Length and FileCount
                // both use the length column's arrow; any other sort name leaves both arrows as
                // they were.
                if (comparer.GetSortName() == "Name")
                {
                    nameArrow.Visibility = Visibility.Visible;
                    sizeArrow.Visibility = Visibility.Hidden;
                    // Descending picks the SortIconDesc image; any other direction picks
                    // SortIconAsc.
                    if (comparer.SortDirection == ListSortDirection.Descending)
                    {
                        nameArrow.Source = classes.Utils.FindImageByName("SortIconDesc");
                    }
                    else
                    {
                        nameArrow.Source = classes.Utils.FindImageByName("SortIconAsc");
                    }
                }

                if (comparer.GetSortName() == "Length" || comparer.GetSortName() == "FileCount")
                {
                    nameArrow.Visibility = Visibility.Hidden;
                    sizeArrow.Visibility = Visibility.Visible;
                    if (comparer.SortDirection == ListSortDirection.Descending)
                    {
                        sizeArrow.Source = classes.Utils.FindImageByName("SortIconDesc");
                    }
                    else
                    {
                        sizeArrow.Source = classes.Utils.FindImageByName("SortIconAsc");
                    }
                }
            }));
        }

        private void ViewCollapseFolderInHierarchy(DD.Cleanup.classes.TreeItem parentNode, Action nodeCollapseCallback = null)
        {
            // parentIndex holds the current item count, which is the exclusive end of the list,
            // not the parent's position; the parent's position is parentNodeIndex.
            int parentIndex = this.lvFileSystemTree.Items.Count;
            int parentNodeIndex = this.lvFileSystemTree.Items.IndexOf(parentNode);
            int firstChildIndex = parentNodeIndex + 1;
            int endChildRangeIndex = -1;
            int currentLevel = parentNode.Level;

            // Descendants sit directly after the parent with a greater Level, and the first
            // following row at the parent's level or higher ends the range. Example: with a count
            // of 10, the parent at index 2 with Level 1, rows 3 to 6 deeper and row 7 at Level 1,
            // endChildRangeIndex is 7.
            for (int i = firstChildIndex; i < parentIndex; ++i)
            {
                if ((this.lvFileSystemTree.Items[i] as DD.Cleanup.classes.TreeItem).Level <= currentLevel)
                {
                    endChildRangeIndex = i;
                    break;
                }
            }

            // When no ending row is found, the descendants run to the end of the list. In the
            // example removeChildCount is 7 - 3 = 4.
            var removeChildCount = endChildRangeIndex != -1 ? (endChildRangeIndex - firstChildIndex) : (parentIndex - firstChildIndex);

            // Three cost estimates in item operations. Case 1 removes every row after the parent
            // and re-adds the trailing rows. Case 2 clears the list and re-adds the head and
            // trailing rows. Case 3 removes only the descendants, plus 0.0001 per removed row per
            // trailing row. The example gives 7 + 3 = 10, 10 - 4 = 6 and 4 + (int)0.0012 = 4.
            var timeCase1 = (parentIndex - firstChildIndex) + (parentIndex - firstChildIndex - removeChildCount);
            var timeCase2 = parentIndex - removeChildCount;
            var timeCase3 = removeChildCount + (int)(removeChildCount * 0.0001 * (parentIndex - firstChildIndex - removeChildCount));

            // The cheapest estimate picks the strategy, and ties go to case 1 and then case 2
            // because the checks below run in that order. In the example case 3 wins with 4.
            var minTime = Math.Min(timeCase1, Math.Min(timeCase2, timeCase3));

            bool showProgress = false;
            // As an Action, the async lambda runs as async void. Its dispatcher operation ends at
            // the first await, and the rest continues in later dispatcher callbacks.
            Action callback = async () =>
            {
                // Above 50000 estimated operations the overlay and wait cursor are shown, and
                // yielding at Render priority lets them draw before the rebuild starts.
                if (minTime > 50000)
                {
                    ViewSetWaitingStateWithOverlay(true);
                    showProgress = true;
                    await Dispatcher.Yield(DispatcherPriority.Render);
                }

                // Cast requires every row to be a TreeItem; folders in the removed range are
                // marked collapsed without raising a property change while their rows are still
                // listed.
                foreach (var item in this.lvFileSystemTree.Items.Cast<DD.Cleanup.classes.TreeItem>().Skip(firstChildIndex).Take(removeChildCount))
                {
                    if (item is DD.Cleanup.classes.TreeFolderItem folder)
                    {
                        folder.SetExpandedWithOutPropertyChanged(false);
                    }
                }

                if (timeCase1 == minTime)
                {
                    // Trailing rows are copied to an array first because the loop below removes
                    // them from Items before they are re-added.
                    var trailingItems = this.lvFileSystemTree.Items.Cast<DD.Cleanup.classes.TreeItem>().Skip(firstChildIndex + removeChildCount).ToArray();

                    var totalOperations = parentIndex - 1 + trailingItems.Count();

                    float progressCurrent = 0;
                    float lastProgressReported = 0;
                    float progressIncrement = 100.0f / totalOperations;

                    // Above 10000 operations, case1 is a batch size of 7 percent. Because yieldCnt
                    // is compared before it increments, a yield follows every case1 + 1 items. For
                    // 20000 operations, case1 is 1400 and the dispatcher gets to render and handle
                    // input after every 1401 items.
                    var case1 = totalOperations > 10000 ? (int)(totalOperations * 0.07) : 0;

                    var yieldCnt = 0;
                    // Removing from the end backwards keeps lower indices valid, and the loop
                    // stops just after the parent row.
                    for (int i = parentIndex - 1; i > parentNodeIndex; --i)
                    {
                        this.lvFileSystemTree.Items.RemoveAt(i);
                        if (case1 > 0)
                        {
                            if (yieldCnt++ == case1)
                            {
                                yieldCnt = 0;
                                await Dispatcher.Yield(DispatcherPriority.Render);
                            }
                        }
                        if (showProgress)
                        {
                            progressCurrent += progressIncrement;
                            if ((lastProgressReported + 1) < progressCurrent)
                            {
                                lastProgressReported = progressCurrent;
                            }
                        }
                    }

                    yieldCnt = 0;
                    foreach (var item in trailingItems)
                    {
                        this.lvFileSystemTree.Items.Add(item);
                        if (case1 > 0)
                        {
                            if (yieldCnt++ == case1)
                            {
                                yieldCnt = 0;
                                await Dispatcher.Yield(DispatcherPriority.Render);
                            }
                        }
                        if (showProgress)
                        {
                            progressCurrent += progressIncrement;
                            if ((lastProgressReported + 1) < progressCurrent)
                            {
                                lastProgressReported = progressCurrent;
                            }
                        }
                    }
                }
                else if (timeCase2 == minTime)
                {
                    // The head includes the parent row, since Take(firstChildIndex) covers indices
                    // 0 through parentNodeIndex.
                    var headItems = this.lvFileSystemTree.Items.Cast<DD.Cleanup.classes.TreeItem>().Take(firstChildIndex).ToArray();
                    var trailingItems = this.lvFileSystemTree.Items.Cast<DD.Cleanup.classes.TreeItem>().Skip(firstChildIndex + removeChildCount).ToArray();

                    var totalOperations = headItems.Count() + trailingItems.Count();

                    float progressCurrent = 0;
                    float lastProgressReported = 0;
                    float progressIncrement = 100.0f / totalOperations;

                    var case1 = totalOperations > 10000 ? (int)(totalOperations * 0.07) : 0;

                    // Both arrays are snapshots taken before Clear, so the list is rebuilt from
                    // them without the descendants.
                    this.lvFileSystemTree.Items.Clear();
                    var yieldCnt = 0;
                    foreach (var item in headItems)
                    {
                        this.lvFileSystemTree.Items.Add(item);
                        if (case1 > 0)
                        {
                            if (yieldCnt++ == case1)
                            {
                                yieldCnt = 0;
                                await Dispatcher.Yield(DispatcherPriority.Render);
                            }
                        }
                        if (showProgress)
                        {
                            progressCurrent += progressIncrement;
                            if ((lastProgressReported + 1) < progressCurrent)
                            {
                                lastProgressReported = progressCurrent;
                            }
                        }
                    }

                    yieldCnt = 0;
                    foreach (var item in trailingItems)
                    {
                        this.lvFileSystemTree.Items.Add(item);
                        if (case1 > 0)
                        {
                            if (yieldCnt++ == case1)
                            {
                                yieldCnt = 0;
                                await Dispatcher.Yield(DispatcherPriority.Render);
                            }
                        }
                        if (showProgress)
                        {
                            progressCurrent += progressIncrement;
                            if ((lastProgressReported + 1) < progressCurrent)
                            {
                                lastProgressReported = progressCurrent;
                            }
                        }
                    }
                }
                else
                {
                    var totalOperations = firstChildIndex + removeChildCount;

                    float progressCurrent = 0;
                    float lastProgressReported = 0;
                    float progressIncrement = 100.0f / totalOperations;

                    var case1 = totalOperations > 10000 ? (int)(totalOperations * 0.07) : 0;

                    var yieldCnt = 0;
                    // Only the descendant range is removed, from its last index down to
                    // firstChildIndex, so the head and trailing rows stay in place.
                    for (int i = firstChildIndex + removeChildCount - 1; i > parentNodeIndex; --i)
                    {
                        this.lvFileSystemTree.Items.RemoveAt(i);
                        if (case1 > 0)
                        {
                            if (yieldCnt++ == case1)
                            {
                                yieldCnt = 0;
                                await Dispatcher.Yield(DispatcherPriority.Render);
                            }
                        }
                        if (showProgress)
                        {
                            progressCurrent += progressIncrement;
                            if ((lastProgressReported + 1) < progressCurrent)
                            {
                                lastProgressReported = progressCurrent;
                            }
                        }
                    }
                }

                // The overlay is hidden only if this run showed it.
                if (showProgress)
                {
                    ViewSetWaitingStateWithOverlay(false);
                }

                // The optional callback runs on the UI thread after the list has been updated.
                if (nodeCollapseCallback != null)
                {
                    nodeCollapseCallback();
                }

                // _treeListViewItemsCount is refreshed from the final list.
                this._treeListViewItemsCount = this.lvFileSystemTree.Items.Count;
            };
            // The work is queued even on the UI thread, so the rows are removed after this method
            // returns.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, callback);
        }
    }
}
