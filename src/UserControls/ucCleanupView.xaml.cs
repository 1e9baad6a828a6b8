/*
 * Hosts the scan, sort, expand/collapse and check-state logic of a file-system cleanup view that
 * shows a folder tree as a flat ListView. Scan walks the root folder with a cancellation token and
 * hooks this control's methods into the tree's callbacks. The tree then calls back into those
 * methods to refresh progress, the size bar and the rows. Expand, collapse and sort flatten the
 * visible part of the tree into an ordered list on a worker task, pausing enumeration until the
 * rows are rebuilt. Check-state changes keep the selected file, folder and byte counters in step
 * with parent check states.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DD.Cleanup.classes;
using DD.Cleanup.classes.Enums;
using DDCore;
using Microsoft.Toolkit.Uwp.Notifications;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucCleanupView.xaml
    /// </summary>
    public partial class ucCleanupView : UserControl
    {
        /// <summary>Function performs a physical disk scan</summary>
        private void Scan()
        {
            // Each flag is captured before SingleScanThreadWait and ViewInitViewForNewScan run, so
            // the choice between continuing, rescanning or starting fresh uses the state the
            // previous scan left behind.
            bool isContinueScan = _nodesTree.IsScanPaused;
            bool isReScan = _nodesTree.IsSynced;
            int currentTreeListViewItemsCount = _nodesTree.Root.ChildrenCollection.Count;

            //if there was one scanning thread, wait for its completion and replace the cancellation token
            SingleScanThreadWait();

            //reset ListView for update on new scan
            ViewInitViewForNewScan();

            // check whether to continue after cancellation or not
            if (isContinueScan && !_isTreeNeedUpdateFilter)
            {
                // check that the selected path is on the disk
                if (IsOffline(_nodesTree.Root.Path))
                {
                    // Continuing a paused scan needs the root path to still exist; if it does not,
                    // the view and tree are cleared and completion is reported with zero elapsed
                    // time.
                    MessageBox.Show("The selected path is not available for scanning!", "Selected path not found!", MessageBoxButton.OK, MessageBoxImage.Warning); // if the selected path is not on the disk, then do not continue, but exit with a warning
                    ViewClearView();
                    ClearTree();
                    OnScanCompleted?.Invoke(new ScanCompletedInfo() { TimeElapsed = 0 });
                    SingleScanThreadClose();
                    return;
                }

                // Both flags are cleared so the resumed enumeration is not treated as cancelled or
                // paused.
                _nodesTree.IsScanCanceled = false;
                _nodesTree.IsScanPaused = false;
            }
            else if (isReScan && !_isTreeNeedUpdateFilter)
            {
                //fixing targetchanged if we start rescanning right after a scan is over without reselecting target
                _nodesTree.IsSynced = false;

                // Hard-link bookkeeping from the finished scan is dropped so that links found
                // again are not counted as already processed.
                _nodesTree.HardLinkNodes.Clear();
                _nodesTree.HardLinkProcessedNodes.Clear();

                //we need to rescan the drive, so reset things
                _nodesTree.Root.ResetForRescan();
                //this is needed sometimes (based on Windows 7 testing) to free up memory held by these datastructures.
                DisksEnumerator.GCCollect();

                // A rescan measures its own duration instead of adding to the previous scan's
                // elapsed time.
                _nodesTree.BuilderParameters.Stopwatch.Restart();
            }

            // The handlers are attached only for a fresh, empty tree that is not being rescanned;
            // attaching them again with += would run each handler once per subscription.
            if (currentTreeListViewItemsCount == 0 && !isReScan)
            {
                // The sort arrow is shown for whichever comparer the tree already holds before any
                // rows arrive.
                ViewToggleSortArrow(_nodesTree.SortParameters.CurrentComparer);

                #region Subscribe on tree events

                // Fired when the scan of the root finishes; RootNodeSynced finalizes the view.
                _nodesTree.OnRootNodeSynced += RootNodeSynced;
                // Fired when the root's first-level children are found; RootNodeFound fills the
                // first rows.
                _nodesTree.OnRootChildNodesFound += RootNodeFound;
                _nodesTree.RecalculateSizeBar = RecalculateSizeBar;
                _nodesTree.ProgressLocalUpdate += ProgressLocalUpdate;

                //Set the tree event handling methods
                _nodesTree.treeNeedToSort.SortTree = SortTree;
                // The tree calls these delegates when it needs a folder expanded, collapsed,
                // checked or re-displayed, so those requests reach the UI-side methods below.
                _nodesTree.folderNeedToExpand.ExpandFolder = ExpandFolder;
                _nodesTree.folderNeedToCollapse.CollapseFolder = CollapseFolder;
                _nodesTree.itemNeedToCheck.CheckItem = CheckItem;
                _nodesTree.treeNeedToChangeDisplayBy.ChangeDisplayBy = ChangeDisplayBy;
                _nodesTree.treeNeedToChangeShowFilteredObjects.ChangeShowFilteredObjects = ChangeShowFilteredObjects;

                // Row-level edits made by the tree during a scan go through these three methods,
                // each of which waits for other tree processing first.
                _nodesTree.RemoveItemFromListView = RemoveListViewItem;
                _nodesTree.InsertItemToListView = InsertListViewItem;
                _nodesTree.MoveListViewItem = MoveListViewItem;

                #endregion
            }

            //if the file type was changed
            _nodesTree.BuilderParameters.FilteredFileType = _selectedByUserFileType;
            // Filters are copied into the builder parameters on every scan so a changed file type,
            // size or date filter applies to this enumeration.
            _nodesTree.BuilderParameters.FilterBySize = _filterBySize;
            _nodesTree.BuilderParameters.FilterByModifiedDate = _filterByModifiedDate;

            //Select clear the previous selection before scanning
            if (_nodesTree.Target != null && _nodesTree.Target != _nodesTree.Root)
            {
                // The previous target folder is collapsed before the target is reset to the root,
                // so its children are not left expanded.
                _nodesTree.Target.IsExpanded = false;
            }

            _nodesTree.SetTargetRoot(_nodesTree.Root);

            // The loop repeats the enumeration only when it was cancelled because a filter
            // changed; a normal finish breaks out after one pass.
            while (true)
            {
                // Each pass re-enables controls and refreshes the file type list and filters,
                // since a filter restart may have changed them.
                ViewEnableUserControls(true);  // turn the remove and settings controls back on

                ViewUpdateFileTypeListAndFilters(true);

                //Set base focus to search textbox
                ViewSetFocusOnSearchTextCtrlIfNeeded();

                // A restart caused by a filter change resets the stopwatch so the reported time
                // covers only the filtered pass.
                if (_isTreeNeedUpdateFilter)
                {
                    _nodesTree.BuilderParameters.Stopwatch.Restart();
                    _isTreeNeedUpdateFilter = false;
                }

                // Selection counters start at zero for each pass because the rows are rebuilt from
                // the new enumeration.
                _nodesTree.SelectedFileNodesCount = 0;
                _nodesTree.SelectedDirNodesCount = 0;
                _nodesTree.SelectedNodesLength = 0;

                TreeProcessing = false;
                _nodesTree.IsScanInProgress = true;
                _nodesTree.IsScanCanceled = false;

                //start the scan!
                _nodesTree.BuilderParameters.Stopwatch.Start();
                _nodesTree.BuilderParameters.UiUpdateWatch.Start();

                try
                {
                    // The handle-closing task runs only for the duration of the Win32 enumeration
                    // and is cancelled on both the normal and the cancelled path.
                    _nodesTree.StartTaskForCloseFindFileOpenedHandlers();
                    // Runs synchronously on the calling thread; cancellation through
                    // _tokenCancelScan surfaces here as OperationCanceledException.
                    _nodesTree.Root.EnumerateChildrenWin32(_tokenCancelScan.Token);

                    _nodesTree.CancelTaskForCloseFindFileOpenedHandlers();
                }
                catch (OperationCanceledException e)
                {
                    // A cancellation not caused by a filter change ends the scan: the handle task
                    // and scan thread are closed and the exception is rethrown to the caller.
                    if (!_isTreeNeedUpdateFilter)
                    {
                        _nodesTree.CancelTaskForCloseFindFileOpenedHandlers();
                        SingleScanThreadClose();
                        throw e;
                    }
                    else
                    {
                        // A filter change cancelled the old token, so it is replaced with a fresh
                        // one before the enumeration is restarted.
                        _tokenCancelScan.Dispose();
                        _tokenCancelScan = new CancellationTokenSource();

                        ViewSetWaitingStateWithOverlay(false);
                        continue;
                    }
                }

                // Reached only when the enumeration returned without being cancelled.
                break;
            }

            // The UI update watch is stopped and zeroed, while the main stopwatch keeps the
            // elapsed time reported below.
            _nodesTree.BuilderParameters.UiUpdateWatch.Reset();

            // IsCanceled reports the paused state, so a scan stopped for a later continue is
            // reported as cancelled.
            OnScanCompleted?.Invoke(new ScanCompletedInfo()
            {
                TimeElapsed = _nodesTree.BuilderParameters.Stopwatch.ElapsedMilliseconds,
                IsCanceled = _nodesTree.IsScanPaused
            });

            // The processing flag and in-progress flag are cleared before the scan thread slot is
            // released.
            TreeProcessing = false;

            _nodesTree.IsScanInProgress = false;

            SingleScanThreadClose();
        }


        /// <summary>Function clears the filter and sets the default state along all filter control elements</summary>
        public void ResetFilters()
        {
            // Delegates to the overload with true.
            ResetFilters(true);
        }


        /// <summary>
        /// Rebuilds the ListView from root downward: root is expanded as requested, the rows are
        /// cleared, and the whole tree is sorted and flattened before ViewExpandTreeAsList adds the
        /// rows and runs callback.
        /// </summary>
        private void FillTreeFromFirstLevelNodes(TreeFolderItem root, bool expandRoot = true, bool showRoot = false, Action callback = null)
        {
            root.IsExpanded = expandRoot;

            ViewClearListViewItemsAndAddRoot(root, showRoot);
            // Clearing the root's comparer forces SortTreeInHierarchyAndGetAsList to fully sort
            // the root's children again instead of skipping or only reversing them.
            root.CurrentComparer = null;

            //Get treeItems hidden in folders and mandatory
            List<TreeItem> sortedTreeItemList = new((int)root.FileCount);

            // Called with onlyExpanded and setExpanded true, so only expanded branches are walked
            // and each visited folder is marked expanded without change notifications.
            SortTreeInHierarchyAndGetAsList(root, sortedTreeItemList, root.Tree.SortParameters.CurrentComparer, true, true);

            ViewExpandTreeAsList(sortedTreeItemList, callback);
        }


        /// <summary>Collapses a tree node and shows as ListView item selected node dependents</summary>
        /// <param name="nodeToCollapse"></param>
        /// <param name="toggle"></param>
        /// <param name="nodeCollapseСallback"></param>
        public void CollapseFolder(TreeItem nodeToCollapse, ToggleButton toggle = null, Action nodeCollapseСallback = null)
        {
            // Enumeration stays suspended until the collapse callback calls ProceedEnumerating, so
            // the tree does not change rows while they are removed.
            SuspendEnumerating();
            Task.Run(() =>
            {
                // Runs after the collapse finishes: it hides the overlay, resumes enumeration and
                // only then calls the caller's callback.
                Action collapseFolderCallback = new Action(() =>
                {
                    ViewSetWaitingStateWithOverlay(false);

                    ProceedEnumerating();

                    nodeCollapseСallback?.Invoke();
                });

                ViewCollapseFolderInHierarchy(nodeToCollapse, collapseFolderCallback);
            });
        }


        /// <summary>Expands a tree node and shows as ListView item selected node dependents</summary>
        /// <param name="nodeToExpand"></param>
        public void ExpandFolder(TreeFolderItem nodeToExpand, ToggleButton toggle = null, bool expandAll = false, Action nodeExpandCallback = null)
        {
            // Every call path reaches ProceedEnumerating inside enumerateFolderCallback once the
            // rows are rebuilt.
            SuspendEnumerating();
            if (!_nodesTree.IsScanInProgress)
            {
                // The expected row count is FileCount when expanding all, the direct child count
                // when toggled, and -1 when there is no toggle, as in a sort rebuild.
                long expandTargetFilesCount = toggle != null ? expandAll ? nodeToExpand.FileCount : nodeToExpand.ChildrenCollection.Count() : -1;

                // The overlay is shown for more than 100000 expected rows, or, with no toggle,
                // when the list already holds more than 100000 rows. For example, a sort on a
                // 150000-row list gives -1 and 150000, so the overlay is shown; during a scan it
                // is never shown here.
                if ((expandTargetFilesCount > 100000) || (expandTargetFilesCount == -1) && (_treeListViewItemsCount > 100000))
                {
                    ViewSetWaitingStateWithOverlay(true);
                }
            }

            Task.Run(delegate
            {
                // The capacity is the folder's FileCount cast to int, so the list is sized for the
                // whole subtree up front.
                List<TreeItem> sortedTreeItemList = new List<TreeItem>((int)nodeToExpand.FileCount);
                // With expandAll the whole subtree is walked and hidden-filter folders are not
                // descended into; otherwise only already expanded branches are walked.
                SortTreeInHierarchyAndGetAsList(nodeToExpand, sortedTreeItemList, nodeToExpand.Tree.SortParameters.CurrentComparer, !expandAll, true, expandAll);

                if (!_nodesTree.IsScanInProgress)
                {
                    // Progress is reset only outside a scan, where the scan itself is not driving
                    // the progress display.
                    ViewResetProgress();
                }

                // Hides the overlay and calls the caller's callback before resuming enumeration,
                // so SortTree can clear TreeProcessing first.
                Action enumerateFolderCallback = new Action(() =>
                {
                    ViewSetWaitingStateWithOverlay(false);

                    nodeExpandCallback?.Invoke();

                    ProceedEnumerating();
                });

                // Without a toggle, as in a sort rebuild, the parent's existing rows are collapsed
                // and replaced; a toggled expand keeps them.
                ViewExpandTreeAsList(sortedTreeItemList, enumerateFolderCallback, collapseParent: toggle == null);
            });
        }


        /// <summary>
        /// Updates the counters and parent states first, then refreshes the selected caption, the
        /// select-all checkbox and the remove button from those counters.
        /// </summary>
        public void CheckItem(TreeItem nodeToCheck, bool IsChecked, bool fromIndeterminatState = false)
        {
            #region change item ckeck state            

            ChangeItemCheckState(nodeToCheck, IsChecked, fromIndeterminatState);

            #endregion

            ViewSetFilesSelectedCaption();
            ViewSetSelectAllChkbxStateByNodesState();
            ViewSetRemoveBtnState();
        }


        /// <summary>Function that sorts the tree, taking into account folders and nested subfolders</summary>
        /// <param name="columnName"></param>
        public void SortTree(string columnName)
        {
            // Every exit path, including the two early returns and the rebuild callback, clears
            // TreeProcessing and calls ProceedEnumerating.
            SuspendEnumerating();
            if (columnName == null)
            {
                TreeProcessing = false;
                ProceedEnumerating();
                return;
            }

            TreeComparer treeComparer = null;
            switch (columnName)
            {
                // Clicking Name again flips the direction of the current name comparer; switching
                // from another comparer starts in ascending order.
                case "Name":
                    if (_nodesTree.SortParameters.CurrentComparer is TreeComparerByName compareByName)
                    {
                        compareByName.SortDirection = compareByName.SortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    }
                    else
                        _nodesTree.SortParameters.CurrentComparer = new TreeComparerByName(ListSortDirection.Ascending);
                    break;
                // The Length column sorts by byte size in space and percentage modes and by file
                // count in file count mode; a repeated click flips the direction, a new comparer
                // starts descending.
                case "Length":
                    TreeComparer compareByLength = null;
                    if (_nodesTree.BuilderParameters.DisplayBy == DisplayBy.DisplayBySpace ||
                        _nodesTree.BuilderParameters.DisplayBy == DisplayBy.DisplayByPercentage)
                    {
                        compareByLength = _nodesTree.SortParameters.CurrentComparer as TreeComparerByLength;
                    }
                    else if (_nodesTree.BuilderParameters.DisplayBy == DisplayBy.DisplayByFileCount)
                    {
                        compareByLength = _nodesTree.SortParameters.CurrentComparer as TreeComparerByFilesCount;
                    }
                    ;
                    if (compareByLength != null)
                    {
                        compareByLength.SortDirection = compareByLength.SortDirection == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    }
                    else
                        if (_nodesTree.BuilderParameters.DisplayBy == DisplayBy.DisplayBySpace ||
                        _nodesTree.BuilderParameters.DisplayBy == DisplayBy.DisplayByPercentage)
                    {
                        _nodesTree.SortParameters.CurrentComparer = new TreeComparerByLength(ListSortDirection.Descending);
                    }
                    else if (_nodesTree.BuilderParameters.DisplayBy == DisplayBy.DisplayByFileCount)
                    {
                        _nodesTree.SortParameters.CurrentComparer = new TreeComparerByFilesCount(ListSortDirection.Descending);
                    }
                    ;
                    break;
                // An unknown column leaves the current comparer in place, so the tree is rebuilt
                // with the sort it already had.
                default:
                    break;
            }
            treeComparer = _nodesTree.SortParameters.CurrentComparer;
            // The chosen comparer is also kept in currentTreeComparer.
            currentTreeComparer = treeComparer;
            // A tree that has never had a comparer has nothing to sort by, so the method only
            // resumes enumeration.
            if (treeComparer == null)
            {
                TreeProcessing = false;
                ProceedEnumerating();
                return;
            }

            //change sort direction arrow
            try { ViewToggleSortArrow(treeComparer); } catch { }

            //rebuild tree with new sort
            ExpandFolder(_nodesTree.Target, null, false, () =>
            {
                TreeProcessing = false;
                ProceedEnumerating();
            });
        }


        /// <summary>'Downward' recursion function for rebuilding a tree by given properties</summary>
        /// <param name="rootItem"></param>
        /// <param name="propertyName"></param>
        /// <param name="onlyExpanded"></param>
        private void ChangeFolderPropertyInHierarchy(TreeFolderItem rootItem, string propertyName, bool onlyExpanded)
        {
            // Notifies root and each of its direct children; deeper folders are visited only when
            // onlyExpanded is true and the child folder is expanded, so with onlyExpanded false
            // the walk stops after the first level.
            rootItem.RaisePropertyChanged(propertyName);

            foreach (TreeItem child in rootItem.ChildrenCollection)
            {
                child.RaisePropertyChanged(propertyName);
                if (child is TreeFolderItem childAsFolder && childAsFolder.HasChildren && ((childAsFolder.IsExpanded && onlyExpanded)))
                {
                    ChangeFolderPropertyInHierarchy(childAsFolder, propertyName, onlyExpanded);
                }
            }
        }


        /// <summary>'Downward' recursion function that sorts folder children and collects the tree as a flat list</summary>
        /// <param name="rootItem"></param>
        /// <param name="treeAsList"></param>
        /// <param name="comparer"></param>
        /// <param name="onlyExpanded"></param>
        /// <param name="setExpanded"></param>
        /// <param name="onlyFiltered"></param>
        private void SortTreeInHierarchyAndGetAsList(TreeFolderItem rootItem, List<TreeItem> treeAsList, TreeComparer comparer, bool onlyExpanded, bool setExpanded, bool onlyFiltered = false)
        {
            // A folder is re-sorted only if it has no comparer or a comparer that differs from the
            // requested one; a folder already in the requested order is left untouched.
            if (rootItem.CurrentComparer == null || !TreeComparer.IsEquals(rootItem.CurrentComparer, comparer))
            {
                // A like comparer means the same sort name with a possibly different direction;
                // then the existing order only needs reversing, which avoids a full sort.
                bool hasLikeComparer = rootItem.CurrentComparer != null && rootItem.CurrentComparer.GetSortName() == comparer.GetSortName() && rootItem.ChildrenCollection.Count > 0;
                // A clone is stored so later direction flips on the shared comparer make this
                // folder's comparer differ again.
                rootItem.CurrentComparer = comparer.Clone() as TreeComparer;
                if (hasLikeComparer)
                {
                    // A trailing IsNotFilteredNode child stays last. For example, [A, B, C, F]
                    // becomes [C, B, A, F] and not [F, C, B, A].
                    TreeItem filteredObjectItem = rootItem.ChildrenCollection.Last();
                    if (filteredObjectItem.IsNotFilteredNode)
                    {
                        rootItem.ChildrenCollection.RemoveAt(rootItem.ChildrenCollection.Count - 1);
                        rootItem.ChildrenCollection.Reverse();
                        rootItem.ChildrenCollection.Add(filteredObjectItem);
                    }
                    else
                    {
                        rootItem.ChildrenCollection.Reverse();
                    }

                }
                else
                {
                    // A different sort key, or a folder that had no comparer, gets a full sort
                    // with the requested comparer.
                    rootItem.ChildrenCollection.Sort(comparer);
                }
            }

            // The list is built in pre-order: each folder comes before its children, matching the
            // row order of the flattened view.
            treeAsList.Add(rootItem);
            // A collapsed folder contributes only its own row when only expanded branches are
            // wanted.
            if (!rootItem.IsExpanded && onlyExpanded)
                return;

            foreach (TreeItem child in rootItem.ChildrenCollection)
            {
                // A child folder is descended into only when it has children, passes the
                // onlyFiltered test, and is expanded when onlyExpanded is set; any other child,
                // including a hidden-filter folder under onlyFiltered, is added as a single row.
                if (child is TreeFolderItem childAsFolder 
                    && childAsFolder.HasChildren 
                    && ((!onlyFiltered || (onlyFiltered && !childAsFolder.IsNotFilteredNode)) 
                    && ((!onlyExpanded || (childAsFolder.IsExpanded && onlyExpanded)))))
                {
                    // With setExpanded, each descended folder is marked expanded without raising
                    // change notifications.
                    if (setExpanded)
                        childAsFolder.SetExpandedWithOutPropertyChanged(isExpanded: true);

                    SortTreeInHierarchyAndGetAsList(childAsFolder, treeAsList, comparer, onlyExpanded, setExpanded, onlyFiltered);
                }
                else
                {
                    treeAsList.Add(child);
                }
            }
        }


        /// <summary>'Downward' recursion function for Expand/Collapse folder with all subfolder</summary>
        /// <param name="rootItem"></param>
        /// <param name="isExpanded"></param>
        private void SetFolderExpandedInHierarchy(TreeFolderItem rootItem, bool isExpanded)
        {
            // Sets the flag without change notifications on rootItem and every folder below it,
            // skipping hidden-filter folders and their subtrees.
            rootItem.SetExpandedWithOutPropertyChanged(isExpanded);
            foreach (TreeItem child in rootItem.ChildrenCollection)
            {
                if (child is TreeFolderItem childAsFolder && !childAsFolder.IsNotFilteredNode)
                {
                    childAsFolder.SetExpandedWithOutPropertyChanged(isExpanded);
                    if (childAsFolder.HasChildren)
                        SetFolderExpandedInHierarchy(childAsFolder, isExpanded);
                }
            }
        }


        /// <summary>
        /// Returns null as soon as one child is indeterminate, true when every child is checked and
        /// false when none is; mixed children give null. For example, 2 of 3 checked gives null. A
        /// folder with no children gives true because 0 equals the count.
        /// </summary>
        protected bool? GetParentCheckStateByChildren(TreeFolderItem parent)
        {
            int selected = 0;
            bool hasIndeterminate = false;
            foreach (TreeItem tvi in parent._childrenCollection)
            {
                if (tvi._isChecked == true) ++selected;
                else if (tvi._isChecked == null)
                {
                    hasIndeterminate = true;
                    break;
                }
            }

            var tviCount = parent._childrenCollection.Count;

            if (hasIndeterminate) return null;


            return selected == tviCount ? (bool?)true :
                   (selected == 0 ? (bool?)false : null);
        }

        /// <summary>
        /// Walks from child upward, stopping before the tree root, and sets each parent from its
        /// children. SelectedDirNodesCount changes only for ordinary folders leaving or entering
        /// the checked state; for example, an unchecked parent whose children all become checked
        /// adds one.
        /// </summary>
        protected void SetParentsCheckState(TreeItem child)
        {
            while (child._parent != null)
            {
                // The root is never given a derived check state, so the walk ends at its direct
                // children.
                if (child._parent == _nodesTree.Root)
                    break;

                bool? curParentState = GetParentCheckStateByChildren(child._parent);
                if (curParentState == null)
                {
                    if (!child._parent.IsNotFilteredNode && child._parent._isChecked == true)
                        --_nodesTree.SelectedDirNodesCount;
                    child._parent.IsChecked = null;
                }
                else if (curParentState == true)
                {
                    if (!child._parent.IsNotFilteredNode && (child._parent._isChecked != true || child._parent._isChecked == null))
                        ++_nodesTree.SelectedDirNodesCount;
                    child._parent.IsChecked = true;
                }
                else if (curParentState == false)
                {
                    if (!child._parent.IsNotFilteredNode && child._parent._isChecked == true)
                        --_nodesTree.SelectedDirNodesCount;
                    child._parent.IsChecked = false;
                }
                child = child._parent;
            }
        }

        /// <summary>Changes the check state of a tree item, updates the selection counters and the check state of its parents</summary>
        /// <param name="nodeToCheck"></param>
        /// <param name="IsChecked"></param>
        /// <param name="fromIndeterminatState"></param>
        private void ChangeItemCheckState(TreeItem nodeToCheck, bool IsChecked, bool fromIndeterminatState = false)
        {
            #region change item ckeck state            

            // The recheck list is filled by ChangeItemCheckStateInHierarchy during this call, so
            // it must start empty.
            _nodesTree.itemsForRecheckParentsState.Clear();

            TreeFolderItem nodeToCheckAsFolder = nodeToCheck as TreeFolderItem;

            // Checking an item under the recycle bin path is refused: the item, or for the root
            // the select-all checkbox, is set back to unchecked and no counters change.
            if (!nodeToCheck.IsNotFilteredNode && !string.IsNullOrEmpty(_nodesTree.BuilderParameters.RecycleBinPath))
            {
                if (IsChecked && nodeToCheck.Path.StartsWith(_nodesTree.BuilderParameters.RecycleBinPath, StringComparison.OrdinalIgnoreCase))
                {
                    if (nodeToCheck.IsTreeRoot)
                    {
                        ViewSetSelectAllChkbxState(false);
                    }
                    else
                    {
                        nodeToCheck.IsChecked = false;
                    }

                    return;
                }
            }

            if (nodeToCheckAsFolder == null)
            {
                // A file changes the file count by one and the selected length by its own length
                // in the matching direction.
                _nodesTree.SelectedFileNodesCount += IsChecked ? 1 : -1;
                _nodesTree.SelectedNodesLength += IsChecked ? nodeToCheck._length : 0 - nodeToCheck._length;
            }
            else if (!fromIndeterminatState && nodeToCheckAsFolder != _nodesTree.Root && !nodeToCheckAsFolder.IsNotFilteredNode)
            {
                // A folder counts as one selected directory unless it is the root, a hidden-filter
                // node, or it is leaving the indeterminate state.
                _nodesTree.SelectedDirNodesCount += IsChecked ? 1 : -1;
            }


            //change all children
            if (nodeToCheckAsFolder != null && nodeToCheckAsFolder.HasChildren)
            {
                // Children are updated before the parent states are recomputed, so parent walks
                // below see the new child states.
                ChangeItemCheckStateInHierarchy(nodeToCheckAsFolder, IsChecked);
            }

            //change the current if it is a target folder
            if (nodeToCheckAsFolder == _nodesTree.Target)
            {
                // The target keeps its current backing value but it is assigned through the
                // IsChecked property.
                nodeToCheckAsFolder.IsChecked = _nodesTree.Target._isChecked;
            }

            // Items that the hierarchy walk skipped are used as starting points so their parents
            // get rechecked as well.
            foreach (TreeItem treeItem in _nodesTree.itemsForRecheckParentsState)
            {
                SetParentsCheckState(treeItem);
            }

            // The node's own ancestors are recomputed last.
            SetParentsCheckState(nodeToCheck);

            #endregion
        }


        /// <summary>Recursive function change IsChecked for tree nodes</summary>
        /// <param name="itemToChecked"></param>
        /// <param name="IsChecked"></param>
        private void ChangeItemCheckStateInHierarchy(TreeFolderItem itemToChecked, bool IsChecked)
        {
            // The recycle bin check repeats here so a checked folder above the bin leaves the
            // bin's folder unchecked, adjusting the directory count if it had been checked.
            if (!itemToChecked.IsNotFilteredNode)
            {
                if (!string.IsNullOrEmpty(_nodesTree.BuilderParameters.RecycleBinPath) && itemToChecked.Path.StartsWith(_nodesTree.BuilderParameters.RecycleBinPath, StringComparison.OrdinalIgnoreCase))
                {
                    if (itemToChecked.IsTreeRoot)
                    {
                        ViewSetSelectAllChkbxState(false);
                    }
                    else
                    {
                        if (itemToChecked.IsDirectory && itemToChecked._isChecked == true)
                            _nodesTree.SelectedDirNodesCount--;
                        itemToChecked.IsChecked = false;
                    }

                    return;
                }
            }

            foreach (TreeItem tvi in itemToChecked.ChildrenCollection)
            {
                TreeFolderItem tviAsFolder = tvi as TreeFolderItem;

                // While checking, errored items and hidden-filter folders, when filtered objects
                // are not shown, are skipped and the folder's first child is queued so its parent
                // chain is rechecked.
                if (tvi.HasError || (tviAsFolder != null && tviAsFolder.IsNotFilteredNode && !_nodesTree.BuilderParameters.ShowFilteredObjects))
                {
                    if (IsChecked)
                    {
                        _nodesTree.itemsForRecheckParentsState.Add(itemToChecked.ChildrenCollection.First());
                        continue;
                    }
                }

                // Children already in the target state are skipped, which keeps each counter from
                // changing twice.
                if (tvi._isChecked == IsChecked)
                    continue;

                if (tviAsFolder == null)
                {
                    // Past the equality check, a check increments when the old state was null or
                    // false, and an uncheck decrements only from true; unchecking an indeterminate
                    // item changes no counter.
                    if (tvi._isChecked == null && IsChecked || tvi._isChecked == false)
                    {
                        _nodesTree.SelectedFileNodesCount++;
                        _nodesTree.SelectedNodesLength += tvi._length;
                    }
                    else if (tvi._isChecked == true)
                    {
                        _nodesTree.SelectedFileNodesCount--;
                        _nodesTree.SelectedNodesLength -= tvi._length;
                    }
                    tvi.IsChecked = IsChecked;
                }
                else if (!tviAsFolder.HasChildren)
                {
                    // Empty folders count as directories only when they are ordinary nodes, but
                    // their check state is set either way.
                    if (!tviAsFolder.IsNotFilteredNode)
                    {
                        if (tvi._isChecked == null && IsChecked || tvi._isChecked == false)
                        {
                            _nodesTree.SelectedDirNodesCount++;
                        }
                        else if (tvi._isChecked == true)
                        {
                            _nodesTree.SelectedDirNodesCount--;
                        }
                    }
                    tvi.IsChecked = IsChecked;
                }
                else if (!tviAsFolder.IsNotFilteredNode || _nodesTree.BuilderParameters.ShowFilteredObjects)
                {
                    if (!tviAsFolder.IsNotFilteredNode)
                    {
                        if (tvi._isChecked == null && IsChecked || tvi._isChecked == false)
                        {
                            _nodesTree.SelectedDirNodesCount++;
                        }
                        else if (tvi._isChecked == true)
                        {
                            _nodesTree.SelectedDirNodesCount--;
                        }
                    }
                    tvi.IsChecked = IsChecked;
                    ChangeItemCheckStateInHierarchy(tviAsFolder, IsChecked);
                }
            }
        }

        /// <summary>Finalizes the tree view after scanning is complete: fills the tree from the first level if needed, updates the size bar, process info and controls
        /// </summary>
        /// <param name="sender"></param>
        private void RootNodeSynced(object sender)
        {
            // Called when the scan of the root completes, or stops because it is paused.
            TreeProcessing = false;

            ViewUpdateFileTypeListAndFilters(false);

            // A list holding only one row with a collapsed target gets its first level filled now;
            // otherwise the visible expanded rows are told that IsSynced changed.
            if (_treeListViewItemsCount == 1 && !_nodesTree.Target.IsExpanded)
            {
                FillTreeFromFirstLevelNodes(_nodesTree.Target);
            }
            else
            {
                ChangeFolderPropertyInHierarchy(_nodesTree.Target, "IsSynced", onlyExpanded: true);
            }

            RecalculateSizeBar(sender);

            // A paused scan shows cancelled process info and leaves the select-all checkbox,
            // remove button and IsSynced untouched, so the next Scan call takes the continue path.
            if (!_nodesTree.IsScanPaused)
            {
                ViewCleearProcessInfo();
            }
            else
            {
                ViewSetCancelledProcessInfo();
            }

            if (!_nodesTree.IsScanPaused)
            {
                ViewSetSelectAllChkbxVisibility(true);
            }

            if (!_nodesTree.IsScanPaused)
            {
                ViewSetRemoveBtnState();
            }

            if (!_nodesTree.IsScanPaused)
            {
                _nodesTree.IsSynced = true;
            }

            // The scan's token source is disposed and cleared here.
            if (_tokenCancelScan != null)
            {
                _tokenCancelScan.Dispose();
                _tokenCancelScan = null;
            }

            _nodesTree.BuilderParameters.Stopwatch.Stop();
        }

        /// <summary>Get selected folder info and load first level folders</summary>
        /// <param name="sender"></param>
        /// <param name="recalculate"></param>
        /// <param name="isUpdateTreeUI"></param>
        private void RootNodeFound(object sender, bool recalculate = false, bool isUpdateTreeUI = true)
        {
            // Does nothing when the caller asks for no UI update.
            if (!isUpdateTreeUI) return;

            ViewSetColumnCellTempalate();

            ViewSetProgressProcessInfo();

            // When the root's visible plus hidden-filter children exceed MaxChildNodeForExpand,
            // the root is left collapsed and shown as a single row instead of listing every child.
            if (_nodesTree.Root.ChildrenCollection.Count + (_nodesTree.Root.NotFilteredCollection != null ? _nodesTree.Root.NotFilteredCollection.Count : 0) > _nodesTree.BuilderParameters.MaxChildNodeForExpand)
            {
                _nodesTree.Root.IsExpanded = false;
                FillTreeFromFirstLevelNodes(_nodesTree.Target, false, true);
            }
            else
            {
                FillTreeFromFirstLevelNodes(_nodesTree.Target);
            }

            ViewSetTargetPath();

            // Without a disk drive the progress is passed as -1; with one it starts at 0.
            ChangeScanProgress(((_nodesTree.BuilderParameters.DiskDrive == null) ? -1 : 0));
        }


        /// <summary>Calculate the scan progress percentage, taking into account the size of the item being processed</summary>
        private void ProgressLocalUpdate(long processedItemSize)
        {
            // The percent compares bytes seen so far, including the item in progress and
            // hidden-filter bytes, with the approximate total. For example, 40 allocated, 10 in
            // progress, 0 hidden and a total of 200 give (50 * 100) / 200 = 25.
            long percent = -1;
            // With no approximate total, or a result above 100, -1 is passed on instead of a
            // percentage.
            if (_nodesTree.BuilderParameters.ApproximatelyTotalRootSize > 0)
            {
                //disk mode must be done in overall length because that is what is displayed in dialog
                if (_nodesTree.BuilderParameters.IsAllocatedDetected || _nodesTree.BuilderParameters.IsHardLinkDetected)
                {
                    // Allocated sizes are used when allocation or hard links were detected, so
                    // shared or rounded-up data is compared on the same basis as the total.
                    percent = ((_nodesTree.Root._allocated + processedItemSize + _nodesTree.Root.NotFilteredAllocated) * 100) / _nodesTree.BuilderParameters.ApproximatelyTotalRootSize;
                }
                else
                {
                    percent = ((_nodesTree.Root._length + processedItemSize + _nodesTree.Root.NotFilteredLength) * 100) / _nodesTree.BuilderParameters.ApproximatelyTotalRootSize;
                }
                if (percent > 100)
                    percent = -1;
            }
            ChangeScanProgress(percent == -1 ? -1 : Math.Min(percent, 100));
        }



        /// <summary>Calculate the selected root node size bar percentage and update SizeBar in the TreeView</summary>
        private void RecalculateSizeBar(object sender, bool isUpdateTreeUI = true)
        {
            // Same calculation as ProgressLocalUpdate without an item in progress; for example,
            // 150 bytes found with 0 hidden and a total of 300 give 50.
            long percent = -1;
            if (_nodesTree.BuilderParameters.ApproximatelyTotalRootSize > 0)
            {
                //disk mode must be done in overall length because that is what is displayed in dialog
                if (_nodesTree.BuilderParameters.IsAllocatedDetected || _nodesTree.BuilderParameters.IsHardLinkDetected)
                {
                    percent = ((_nodesTree.Root._allocated + _nodesTree.Root.NotFilteredAllocated) * 100) / _nodesTree.BuilderParameters.ApproximatelyTotalRootSize;
                }
                else
                {
                    percent = ((_nodesTree.Root._length + _nodesTree.Root.NotFilteredLength) * 100) / _nodesTree.BuilderParameters.ApproximatelyTotalRootSize;
                }
                if (percent > 100)
                    percent = -1;
            }

            // The size bars and found caption are refreshed before the progress value is passed
            // on.
            if (isUpdateTreeUI)
                View_LvFileSystemTree_UpdateSizeBarForVisibleItems();

            ViewSetFilesFoundCaption();

            ChangeScanProgress(percent == -1 ? -1 : Math.Min(percent, 100));
        }


        /// <summary>Triggered when the user changes the display mode via the dialog menu</summary>
        private void ChangeDisplayBy()
        {
            // Enumeration is suspended before the display mode change runs.
            SuspendEnumerating();

            Action changeTreeDisplayBy = new Action(() =>
            {
                UserChangeDisplayBy();
            });

            // Runs the change directly when already on the list's dispatcher thread; otherwise
            // Dispatcher.Invoke blocks the calling thread until the UI thread has run it.
            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                changeTreeDisplayBy();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, changeTreeDisplayBy);
            }
        }

        /// <summary>Triggered when the user changes the FilterByShowFilteredObjects flag via the dialog menu</summary>
        private void ChangeShowFilteredObjects()
        {
            // Same dispatch pattern as ChangeDisplayBy, for the filtered-objects flag.
            SuspendEnumerating();

            Action changeTreeShowFilteredObjects = new Action(() =>
            {
                UserChangeShowFilteredObject();
            });

            if (lvFileSystemTree.Dispatcher.CheckAccess())
            {
                changeTreeShowFilteredObjects();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, changeTreeShowFilteredObjects);
            }
        }


        /// <summary>Remove item from ListView</summary>
        /// <param name="sender"></param>
        private void RemoveListViewItem(object sender)
        {
            //Wait while tree is updating (expand/collapse folder or other. not measurable result)
            WaitWhileTreeProcessing(100);
            
            // TreeProcessing is cleared after the row is removed so other row edits waiting on it
            // can proceed.
            ViewRemoveListViewItem(sender);

            TreeProcessing = false;
        }


        /// <summary>Insert item to ListView</summary>
        /// <param name="sender"></param>
        private void InsertListViewItem(object sender)
        {
            //Wait while tree is updating (expand/collapse folder or other. not measurable result)
            WaitWhileTreeProcessing(100);

            // sender is treated as a folder; an expanded folder also gets its expanded subtree
            // re-listed below it.
            TreeFolderItem folderItem = sender as TreeFolderItem;

            ViewInsertListViewItem(folderItem);

            if (folderItem.IsExpanded)
            {
                // The list capacity comes from the current target's file count, not from
                // folderItem's.
                List<TreeItem> sortedTreeItemList = new((int)_nodesTree.Target.FileCount);

                SortTreeInHierarchyAndGetAsList(folderItem, sortedTreeItemList, folderItem.Tree.SortParameters.CurrentComparer, true, true);

                // TreeProcessing stays set until the subtree rows are added and this callback
                // runs.
                Action expandParentFolderCallback = new Action(() =>
                {
                    ViewSetWaitingStateWithOverlay(false);
                    TreeProcessing = false;
                });

                ViewExpandTreeAsList(sortedTreeItemList, expandParentFolderCallback, collapseParent: false);
            }
            else
            {
                TreeProcessing = false;
            }
        }


        /// <summary>Move item in ListView</summary>
        /// <param name="sender"></param>
        /// <param name="curComparer"></param>
        /// <param name="nodeIndex"></param>
        private void MoveListViewItem(object sender, TreeComparer curComparer, int nodeIndex)
        {
            //Wait while tree is updating (expand/collapse folder or other. not measurable result)
            WaitWhileTreeProcessing(100);

            //Skip moving if node exist in tree for sort process while expanded
            TreeItem itemToMove = sender as TreeItem;
            // While an expand is requested, moves of items that still have a parent are skipped,
            // because the expand rebuild re-lists those rows in sorted order.
            if (itemToMove._parent != null && _nodesTree.IsExpandRequested)
            {
                TreeProcessing = false;
                return;
            }

            ViewMoveListViewItem(sender, curComparer, nodeIndex);

            TreeProcessing = false;
        }
    }
}
