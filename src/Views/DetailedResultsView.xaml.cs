/*
 * Drives the results screen for a scan: it shows the found file objects either in a tree list or
 * in an icon/table list, with a preview panel, five filter buttons and a context menu. The
 * StorageResultViewModel is taken lazily from DataContext and given a reference back to this view.
 * The Loaded handlers then plug this view's methods into the view model's delegate slots (sort,
 * folder reset, selection change, preview, filters), so the view model triggers reloads and
 * previews through them. The preview is either docked in the panel or detached into a
 * PreviewWindow; while that window exists, selection changes and arrow keys are routed to it.
 * Context-menu items are enabled again on every opening from their integer tags and the current
 * selection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;

using System.Windows.Shapes;
using AT.MIN;
using DDCore;
using DD.classes;
using DD.ViewModels;
using DD.UserControls;
using System.Timers;
using DiskDrill.GA;

namespace DD.Views
{
    public partial class DetailedResultsView : BaseView
    {
        #region vars
        /// <summary>
        /// Filled on the first read of ViewModel and never reassigned afterwards in this class.
        /// </summary>
        private StorageResultViewModel _viewModel;
        #endregion
		
		public DetailedResultsView()
        {
            this.InitializeComponent();

			// Both file controls share one opening handler, which checks the menu of whichever
			// control is visible at that moment.
			FileIconControl.ContextMenuOpening += new ContextMenuEventHandler(ListView_ContextMenuOpening);
            FileListControl.ContextMenuOpening += new ContextMenuEventHandler(ListView_ContextMenuOpening);
        }

        /// <summary>
        /// Passes straight through to the icon control; the tree list has no matching setting here.
        /// </summary>
        public bool ResetScroll
        {
            get { return this.FileIconControl.ResetScroll; } 
            set { this.FileIconControl.ResetScroll = value; }
        }

        /// <summary>
        /// Casts DataContext on first read, so DataContext must already hold a
        /// StorageResultViewModel: a null context makes the back-reference assignment throw, and
        /// another type makes the cast throw.
        /// </summary>
        private StorageResultViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = (StorageResultViewModel)DataContext;
                    _viewModel.DetailedResultsView = this;
                }
                return _viewModel;
            }
        }

        /// <summary>
        /// Non-null only while the preview is detached into its own window; set in
        /// PreviewPanel_OnUnfastenButtonClick and cleared in ClosePreview and OnUnfastenClosing.
        /// </summary>
        private PreviewWindow previewWindow
        {
            get;
            set;
        }

        public void ReloadData()
        {
            // Same as ReloadData(true): both controls sort as they reload.
            this.ReloadData(true);
        }

        /// <summary>
        /// Rebuilds both file controls from the view model. Only the visible control is reloaded or
        /// refreshed; the hidden one just receives its new root or path. The selection handler is
        /// kept off for the whole rebuild.
        /// </summary>
        public void ReloadData(bool sort)
        {
            // Remembered so that, if the rebuild leaves nothing selected, the preview can still be
            // told once the handler is back.
            AbstractFSObject selectedObject = ViewModel.SelectedItem;
			// Assigning null drops every subscriber, so selection changes raised while the
			// controls rebuild do not reach SelectedItemChanged.
			ViewModel.SelectedItemChanged = null;
			// RootFolder is cleared and then read back on the next line, so the tree list gets
			// whatever the view model's RootFolder yields after the reset.
			ViewModel.RootFolder = null;
            
			this.FileListControl.RootNode = ViewModel.RootFolder;
            this.FileListControl.isNeedSort = sort;
            if (this.FileListControl.IsVisible)
                this.FileListControl.ReloadData();
            
			// Plain (flat) mode is read from the toolbar singleton, not from the view model.
			this.FileIconControl.PlainFiles = MainToolbar.Instance.PlainViewButtonChecked;
            this.FileIconControl.SetCurrentPath(ViewModel.CurrentPath);
            if (this.FileIconControl.IsVisible)
                this.FileIconControl.Refresh(sort);
            
			// Breadcrumb root shows the main folder group's title with the drive icon.
			this.FileIconControl.bcCurrentPath.RootFolderTitle = ViewModel.MainFolderGroup.Title;
			this.FileIconControl.bcCurrentPath.RootFolderIcon = Properties.Resources.DriveIcon.ImageSourceFromBitmap();                      
            
            ViewModel.SelectedItemChanged += SelectedItemChanged;

            // A selection existed before and the rebuild cleared it: calling the handler by hand
            // lets the preview follow, for example showing the empty-selection title in a detached
            // window.
            if (selectedObject != null && ViewModel.SelectedItem == null)
            {
                SelectedItemChanged();
            }

            // Expands one named folder automatically, only in the structured tree view, only when
            // the scanner is idle and the root has children, and only while ExpandDeleted is
            // false; ExpandFolder's result is stored there, so after a successful expand this is
            // not repeated.
            if (ViewModel.RootFolder != null && this.FileListControl.IsVisible && !ViewModel.ExpandDeleted
                && ViewModel.StructViewButtonChecked && !Scanner.shared.isBusy && ViewModel.RootFolder.childrenCount > 0)
            {     
                ViewModel.ExpandDeleted = this.ExpandFolder(DD.Resources.Strings.Default_aspx.msg3506);
            }
        }

        /// <summary>
        /// Detaches both controls from the folder tree; bound to the view model's ResetFolders slot
        /// in FileListControl_Loaded.
        /// </summary>
        public void ResetFolders()
        {
            this.FileListControl.RootNode = null;
            this.FileIconControl.RootNode = null;            
        }

        private void ApplySort()
        {
            FolderObjectSort sort = FSObjectBase.CurrentSort;
            // Direction comes from the sort value's numeric position: values up to the one
            // numbered UserPreferences.SortCount count as ascending, higher ones as descending. If
            // SortCount were 5, a sort numbered 7 would be descending.
            ListSortDirection direction = (sort <= (FolderObjectSort)UserPreferences.SortCount) ? ListSortDirection.Ascending : ListSortDirection.Descending;

            ViewModel.Sort = sort;
            ViewModel.SortDirection = (direction == ListSortDirection.Ascending);
            this.FileListControl.SetCurrentSort(sort, direction);
            this.FileIconControl.SetCurrentSort(sort, direction);
            // Makes the tree list sort on its next reload; ReloadData() also passes true to the
            // icon control.
            this.FileListControl.isNeedSort = true;
            this.ReloadData();

            // Telemetry is sent only for the two accuracy sorts, in either direction.
            if (sort == FolderObjectSort.byAccuracy || sort == FolderObjectSort.byAccuracyAsc)
            {
                Telemetry.SendRecoveryChancesSortUsed();
            }
        }

        /// <summary>
        /// Checks run in order: an offline session always gets an empty preview, a detached window
        /// comes before the docked panel, and the docked panel is updated only while it is visible.
        /// </summary>
        private void SelectedItemChanged()
        {
            if (ViewModel.IsOffline)
            {
                ResetPreview();
                return;
            }

            if (previewWindow != null)
            {
                UpdatePreviewWindow();
                return;
            }

            if (ViewModel.PreviewVisible)
            {
                    PreviewPanel.ShowPreviewItem();
            }
        }

        /// <summary>
        /// Each slot is set to null before += so that a repeated Loaded event, which WPF raises
        /// again when an element re-enters the visual tree, leaves one handler rather than stacking
        /// duplicates. An exception at any step stops the steps after it and is swallowed.
        /// </summary>
        private void FileListControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.FileListControl.isNeedSort = true;
                this.UpdateSelectedLabels();
                ViewModel.ResetFolders = null;
                ViewModel.ResetFolders += ResetFolders;
                ViewModel.ApplySort = null;
                ViewModel.ApplySort += ApplySort;

                ViewModel.SelectedItemChanged = null;
                ViewModel.SelectedItemChanged += SelectedItemChanged;

                ViewModel.ResetFiltersAction = null;
                ViewModel.ResetFiltersAction += ResetFiltersAction;
                ViewModel.SetFilterControl = null;
                ViewModel.SetFilterControl += SetFilterControl;                                                         

                // The icon control's preview event is bound here too, not in
                // FileIconControl_Loaded.
                this.FileListControl.OnShowPreview = null;
                this.FileListControl.OnShowPreview += OnShowPreview;

                this.FileIconControl.OnShowPreview = null;
                this.FileIconControl.OnShowPreview += OnShowPreview;

                this.FileListControl.OnColumnChanged = null;
                this.FileListControl.OnColumnChanged += OnColumnChanged;

                // For scans of type stTimeMachine the first tree level gets a different style;
                // ValidateMenu reads this flag to relabel the explorer item for top-level nodes.
                this.FileListControl.lvFileList.ChangeFirstLevelStyle = (SessionManager.shared.scanType == ScanType.stTimeMachine);

                this.FileListControl.ShowChances = ViewModel.IsRecoveryChancesVisible;

                // Runs after every slot above is bound, so anything it calls back into this view
                // finds its handlers in place.
                ViewModel.ResultsViewModeChange(false);
            }
            catch (Exception ex)
            {
            }
        }


        private void FileIconControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription across repeated Loaded events.
            this.FileIconControl.OnColumnChanged -= OnColumnChanged;
            this.FileIconControl.OnColumnChanged += OnColumnChanged;
            
            this.FileIconControl.ShowChances = ViewModel.IsRecoveryChancesVisible;
        }

        /// <summary>
        /// Reacts to a change in marks: the visible control redraws, the labels are updated and a
        /// detached preview window refreshes its mark display.
        /// </summary>
        public void MarkChanged()
        {
            if (this.FileListControl.IsVisible)
                this.FileListControl.MarkChanged();
            
            if (this.FileIconControl.IsVisible)
                this.FileIconControl.Refresh(true);

            this.UpdateSelectedLabels();

            if (previewWindow != null)
            {
                previewWindow.panPreview.UpdateMark();
            }
        }

        public void UpdateSelectedLabels()
        {
            try
            {
                if (DisksEnumerator.shared.selected == null) { return; }

                if (FileListControl.RootNode != null)
                {
                    ulong v = SessionManager.shared.selectedFiles;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// sender is either a TreeListItem from the tree list, whose node Tag holds the object, or
        /// the object itself, as MenuPreview_Click passes it; any other sender leaves Node null.
        /// </summary>
        private void OnShowPreview(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            AbstractFSObject Node = null;
            if (sender is TreeListItem)
            {
                TreeListItem item = (TreeListItem)sender;
                // Selecting the row first makes the clicked item the current selection before the
                // preview is toggled.
                item.IsSelected = true;
                Node = (AbstractFSObject)item.Node.Tag;
            }

            if (sender is AbstractFSObject)
            {
                Node = (AbstractFSObject)sender;
            }

            // Acts only for the docked panel and a resolved node: with a detached window open, or
            // no node found, nothing happens.
            if (!(previewWindow == null && Node != null))
            {
                return;
            }

            // Asking again for the item already on show while the preview button is on closes the
            // preview instead of reopening it.
            if (PreviewPanel.CurrentItem == Node && ViewModel.PreviewButtonChecked)
            {
                ViewModel.ClosePreviewAction(sender, new System.ComponentModel.HandledEventArgs());
                return;
            }

            ViewModel.ShowPreviewAction(sender, new System.ComponentModel.HandledEventArgs());
        }

        /// <summary>
        /// Marks the whole tree through its root: true keeps (fmKeep), false skips (fmSkip). A root
        /// folder must be present, since the mark is set on it without a null check.
        /// </summary>
        public void CheckAll(bool chk)
        {           
            AbstractFolder mnode = ViewModel.RootFolder; 
            FSObjectMark mark = FSObjectMark.fmKeep;
            if (!chk) 
            {
                mark = FSObjectMark.fmSkip;
            }

            mnode.mark = mark;
        }

        public void ChangeViewMode(ResultsViewMode mode)
        {
            this.FileIconControl.ChangeListViewStyle(mode);
            // The structured table view re-applies its current sort when switched to.
            if (mode == ResultsViewMode.rmStructTableView)
            {
                this.FileListControl.SetCurrentSort();
            }

            // In the plain modes the View filter button shows inactive exactly when system files
            // are hidden and duplicates are not, and active for any other combination.
            if (mode == ResultsViewMode.rmPlainIconView || mode == ResultsViewMode.rmPlainTableView)
            {
                if (ViewFilter.CustomContent.FilterProperties.isHideSystem && !ViewFilter.CustomContent.FilterProperties.isHideDuplicates)
                {
                    ViewFilter.IsActive = false;
                }
                else
                {
                    ViewFilter.IsActive = true;
                }
            }
            else
            {
                // In the structured modes a set object value forces the stored flag on, and the
                // button then mirrors that flag.
                if (ViewFilter.CustomContent.FilterProperties.ObjectValue != null)
                    ViewFilter.CustomContent.FilterProperties.isActive = true;
                ViewFilter.IsActive = ViewFilter.CustomContent.FilterProperties.isActive;
            }
        }

		public bool ExpandFolder(string folderName)
		{
			// Returns the tree list's own result, which ReloadData stores in ExpandDeleted.
			return FileListControl.lvFileList.ExpandFolder(folderName);
		}

        /// <summary>
        /// Shows the current selection in the detached window and titles it with the item name, or
        /// with a resource title when nothing is selected.
        /// </summary>
        private void UpdatePreviewWindow()
        {
            previewWindow.panPreview.ShowPreviewItem(ViewModel.SelectedItem);
            if (ViewModel.SelectedItem != null)
            {
                previewWindow.Title = ViewModel.SelectedItem.Name;
            }
            else
            {
                previewWindow.Title = DD.Resources.Strings.Default_aspx.msg0067;
            }
        }

        private void ClosePreview()
        {
            if (previewWindow != null)
            {
                // Handlers are removed before Close so that, if closing raises OnUnfastenClosing,
                // this view does not re-dock and reopen the preview.
                previewWindow.OnUnfastenClosing -= OnUnfastenClosing;
                previewWindow.OnNavigationKeyEvent -= OnPreviewNavigationKeyEvent;
                previewWindow.Close();
                previewWindow = null;
            }
            else
            {
                // No detached window: only a visible docked panel is emptied and hidden.
                if (ViewModel.PreviewVisible)
                {
                    ResetPreview();
                    ViewModel.PreviewVisible = false;
                }
            }
        }

        /// <summary>
        /// Empties the docked panel: clears its item, closes the inner preview control and shows
        /// the empty placeholder.
        /// </summary>
        private void ResetPreview()
        {
            PreviewPanel.ResetPreview();
            PreviewPanel.PreviewControl.ClosePreview();
            PreviewPanel.ShowEmptyPreview(true);
        }

        private void ShowPreview()
        {
            // The docked panel is made visible first, even when the session is offline or a
            // detached window exists.
            if (!ViewModel.PreviewVisible)
                ViewModel.PreviewVisible = true;

            if (ViewModel.IsOffline)
            {
                ResetPreview();
                return;
            }

            if (previewWindow != null)
            {
                UpdatePreviewWindow();
                return;
            }
           
            PreviewPanel.ShowPreviewItem();
        }

        private void PreviewPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Binds the view model's show, close and reset preview slots to this view; any
                // exception while binding is swallowed.
                ViewModel.ShowPreview += ShowPreview;
                ViewModel.ClosePreview += ClosePreview;
                ViewModel.ResetPreview += ResetPreview;
            }
            catch (Exception ex)
            {
            }
        }

        private void PreviewPanel_OnCloseButtonClick(object sender, EventArgs e)
        {
            // The close button clears the tree list's preview item, hides the panel and leaves the
            // placeholder showing.
            FileListControl.ResetPreviewItem();
            ViewModel.PreviewVisible = false;
            PreviewPanel.ShowEmptyPreview(true);
        }

        private void PreviewPanel_OnUnfastenButtonClick(object sender, EventArgs e)
        {
            // The docked panel is hidden before the separate window takes over.
            ViewModel.PreviewVisible = false;

            if (previewWindow == null)
            {
                ClosePreview();
                // The new window is owned by the main window, hides its info part, and is wired so
                // that closing it re-docks the preview and its arrow keys move the selection here;
                // its content is filled only after it is shown and pinned.
                previewWindow = new PreviewWindow();
                previewWindow.Owner = Global.Instance.MainWindow;
                previewWindow.panPreview.IsInfoVisible = false;
                previewWindow.panPreview.IsSeparateWindow = true;
                previewWindow.OnUnfastenClosing += OnUnfastenClosing;
                previewWindow.OnNavigationKeyEvent += OnPreviewNavigationKeyEvent;
                previewWindow.ShowWindow();
                previewWindow.ChangePinWindow();
                UpdatePreviewWindow();
            }
        }

        private void PreviewPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			// A visible panel gets a 270-wide minimum and starts at exactly that width; hiding it
			// collapses the column to 0.
			PreviewColumn.MinWidth = (bool)e.NewValue ? 270 : 0;
            PreviewColumn.Width = new GridLength(PreviewColumn.MinWidth);
        }

        private void OnUnfastenClosing(object sender, EventArgs e)
        {
            // Closes the detached window if it still exists, then makes the docked panel visible
            // and shows the current selection in it.
            Action action = delegate ()
            {
                // ClosePreview may already have closed the window and cleared the field by the
                // time this runs.
                if (previewWindow != null)
                {
                    previewWindow.OnUnfastenClosing -= OnUnfastenClosing;
                    previewWindow.OnNavigationKeyEvent -= OnPreviewNavigationKeyEvent;
                    previewWindow.Close();
                    previewWindow = null;
                }
                ViewModel.PreviewVisible = true;
                ShowPreview();
            };

            // Queued on the dispatcher so the window finishes handling its own event before it is
            // closed and the preview re-docked.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Arrow keys pressed in the detached window are replayed on whichever list is visible
        /// here, moving the selection without focusing the main window. If both controls were
        /// visible, both blocks would run.
        /// </summary>
        private void OnPreviewNavigationKeyEvent(object sender, EventArgs e)
        {
            if (e is System.Windows.Input.KeyEventArgs)
            {
                System.Windows.Input.KeyEventArgs k = (System.Windows.Input.KeyEventArgs)e;

                if (this.FileListControl.IsVisible)
                {
                    int count = this.FileListControl.lvFileList.Items.Count;

                    TreeNode item = this.FileListControl.lvFileList.SelectedNode;

                    switch (k.Key)
                    {
                        case System.Windows.Input.Key.Left:
                            {

                                // With no selection, item is null and the key does nothing.
                                if (item != null && item.IsExpandable == true)
                                {
                                    item.IsExpanded = false;
                                }
                                break;
                            }
                        case System.Windows.Input.Key.Right:
                            {

                                if (item != null && item.IsExpandable == true)
                                {
                                    item.IsExpanded = true;
                                }
                                break;
                            }
                        case System.Windows.Input.Key.Down:
                            {

                                // Down stops at the last row and Up at the first. With nothing
                                // selected SelectedIndex is -1, so Down selects row 0 while Up
                                // does nothing.
                                if (this.FileListControl.lvFileList.SelectedIndex < count - 1)
                                {
                                    this.FileListControl.lvFileList.SelectedIndex = this.FileListControl.lvFileList.SelectedIndex + 1;
                                    // Keeps the new row on screen.
                                    this.FileListControl.lvFileList.ScrollIntoView(this.FileListControl.lvFileList.SelectedItem);
                                }
                                break;
                            }
                        case System.Windows.Input.Key.Up:
                            {

                                if (this.FileListControl.lvFileList.SelectedIndex > 0)
                                {
                                    this.FileListControl.lvFileList.SelectedIndex = this.FileListControl.lvFileList.SelectedIndex - 1;
                                    this.FileListControl.lvFileList.ScrollIntoView(this.FileListControl.lvFileList.SelectedItem);
                                }
                                break;
                            }
                    }
                }
                if (this.FileIconControl.IsVisible)
                {
                    if (this.FileIconControl.lvFileListIcons.IsVisible)
                    {
                        // Icon grid: Up and Down move by one row of ChildrensPerRow items and are
                        // clamped into range, Left and Right move by one. With 4 per row and 9
                        // items, index 6 goes Up to 2 and Down to 10, clamped to 8; with no
                        // selection (-1), Down gives 3.
                        int colcount = this.FileIconControl.WrapPanel.ChildrensPerRow;
                        int iconIndex = this.FileIconControl.lvFileListIcons.SelectedIndex;
                        int count = this.FileIconControl.lvFileListIcons.Items.Count;

                        switch (k.Key)
                        {
                            case System.Windows.Input.Key.Up:
                                {
                                    iconIndex -= colcount;
                                    if (iconIndex < 0)
                                    {
                                        iconIndex = 0;
                                    }
                                    if (this.FileIconControl.WrapPanel != null)
                                    {
                                        // The wrap panel scrolls one line for Up or Down even when
                                        // the clamped index did not change.
                                        this.FileIconControl.WrapPanel.LineUp();
                                    }
                                    break;
                                }
                            case System.Windows.Input.Key.Down:
                                {
                                    iconIndex += colcount;
                                    if (iconIndex >= count)
                                    {
                                        iconIndex = count - 1;
                                    }
                                    if (this.FileIconControl.WrapPanel != null)
                                    {
                                        this.FileIconControl.WrapPanel.LineDown();
                                    }
                                    break;
                                }
                            case System.Windows.Input.Key.Right:
                                {
                                    if (iconIndex < count - 1)
                                    {
                                        iconIndex += 1;
                                    }
                                    break;
                                }
                            case System.Windows.Input.Key.Left:
                                {
                                    if (iconIndex > 0)
                                    {
                                        iconIndex -= 1;
                                    }
                                    break;
                                }
                        }

                        // Written back for every key; keys not handled above leave the index
                        // unchanged.
                        this.FileIconControl.lvFileListIcons.SelectedIndex = iconIndex;
                    }
                    else
                    {
                        // Table layout of the icon control: only Up and Down are handled, with the
                        // same bounds and scrolling as the tree list.
                        switch (k.Key)
                        {
                            case System.Windows.Input.Key.Up:
                                {
                                    if (this.FileIconControl.lvFileListTable.SelectedIndex > 0)
                                    {
                                        this.FileIconControl.lvFileListTable.SelectedIndex = this.FileIconControl.lvFileListTable.SelectedIndex - 1;
                                        this.FileIconControl.lvFileListTable.ScrollIntoView(this.FileIconControl.lvFileListTable.SelectedItem);
                                    }
                                    break;
                                }
                            case System.Windows.Input.Key.Down:
                                {
                                    if (this.FileIconControl.lvFileListTable.SelectedIndex < this.FileIconControl.lvFileListTable.Items.Count - 1)
                                    {
                                        this.FileIconControl.lvFileListTable.SelectedIndex = this.FileIconControl.lvFileListTable.SelectedIndex + 1;
                                        this.FileIconControl.lvFileListTable.ScrollIntoView(this.FileIconControl.lvFileListTable.SelectedItem);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }
              
        private void ApplyFiltersAction(object sender, EventArgs e)
        {
            Console.WriteLine("ApplyFiltersAction");
        }

        /// <summary>
        /// Bound to the view model's ResetFiltersAction slot; resets all five filter controls.
        /// </summary>
        private void ResetFiltersAction()
        {
            this.ViewFilter.ResetFilter();
            this.TypeFilter.ResetFilter();
            this.SizeFilter.ResetFilter();
            this.DateFilter.ResetFilter();
            this.ChancesFilter.ResetFilter();
        }

        private void CloseFiltersAction(object sender, EventArgs e)
        {
            // Turns the filters toggle off in the view model.
            this.ViewModel.FiltersButtonChecked = false;
        }

        /// <summary>
        /// sender must be a FilterBaseView, or the cast throws. The button's active look and title
        /// are copied from the filter's properties before the view model applies them.
        /// </summary>
        public void ApplyFilterAction(object sender, EventArgs e)
        {
            FilterBaseView sndr = (FilterBaseView)sender;
            sndr.FilterControl.IsActive = sndr.FilterProperties.isActive;
            sndr.FilterControl.Title = sndr.FilterProperties.FilterTitle;
            this.ViewModel.ApplyFilter(sndr.FilterProperties);
        }

        public void CancelFilterAction(object sender, EventArgs e)
        {
            FilterBaseView sndr = (FilterBaseView)sender;
            // Hands the filter's properties back to the view model to be cancelled.
            this.ViewModel.CancelFilter(sndr.FilterProperties);
        }

        public void ResetFilterAction(object sender, EventArgs e)
        {
            FilterBaseView sndr = (FilterBaseView)sender;
            // The filter's own content is reset before the view model resets its properties.
            sndr.FilterControl.CustomContent.ResetAction(sender, e);
            this.ViewModel.ResetFilter(sndr.FilterProperties);
        }

        private void ViewFilter_Loaded(object sender, RoutedEventArgs e)
        {
            // Content is rebuilt on every Loaded from the view model's properties object; handlers
            // are removed before being added so repeated loads leave one of each. Only this filter
            // shows a drop arrow.
            ViewFilter.CustomContent = new FilterShow(ViewModel.FilterViewProperties);
            ViewFilter.CustomContent.FilterControl = ViewFilter;
            ViewFilter.CustomContent.Init();

            ViewFilter.ApplyFilterAction -= ApplyFilterAction;
            ViewFilter.CancelFilterAction -= CancelFilterAction;
            ViewFilter.ResetFilterAction -= ResetFilterAction;
            ViewFilter.ApplyFilterAction += ApplyFilterAction;
            ViewFilter.CancelFilterAction += CancelFilterAction;
            ViewFilter.ResetFilterAction += ResetFilterAction;
            ViewFilter.ShowDropArrow = true;
        }

        private void TypeFilter_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern as the View filter, using the file-type properties; SetFilterControl
            // re-runs this content's Init later.
            TypeFilter.CustomContent = new FilterType(ViewModel.FilterTypeProperties);
            TypeFilter.CustomContent.FilterControl = TypeFilter;
            TypeFilter.CustomContent.Init();
            TypeFilter.ApplyFilterAction -= ApplyFilterAction;
            TypeFilter.CancelFilterAction -= CancelFilterAction;
            TypeFilter.ResetFilterAction -= ResetFilterAction;
            TypeFilter.ApplyFilterAction += ApplyFilterAction;
            TypeFilter.CancelFilterAction += CancelFilterAction;
            TypeFilter.ResetFilterAction += ResetFilterAction;
        }

        private void SizeFilter_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the size filter properties.
            SizeFilter.CustomContent = new FilterSize(ViewModel.FilterSizeProperties);
            SizeFilter.CustomContent.FilterControl = SizeFilter;
            SizeFilter.CustomContent.Init();
            SizeFilter.ApplyFilterAction -= ApplyFilterAction;
            SizeFilter.ApplyFilterAction += ApplyFilterAction;
            SizeFilter.CancelFilterAction  -= CancelFilterAction;
            SizeFilter.CancelFilterAction += CancelFilterAction;
            SizeFilter.ResetFilterAction -= ResetFilterAction;
            SizeFilter.ResetFilterAction += ResetFilterAction;
        }

        private void DateFilter_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the date filter properties.
            DateFilter.CustomContent = new FilterDate(ViewModel.FilterDateProperties);
            DateFilter.CustomContent.FilterControl = DateFilter;
            DateFilter.CustomContent.Init();
            DateFilter.ApplyFilterAction -= ApplyFilterAction;
            DateFilter.ApplyFilterAction += ApplyFilterAction;
            DateFilter.CancelFilterAction -= CancelFilterAction;
            DateFilter.CancelFilterAction += CancelFilterAction;
            DateFilter.ResetFilterAction -= ResetFilterAction;
            DateFilter.ResetFilterAction += ResetFilterAction;
        }

        private void ChancesFilter_Loaded(object sender, RoutedEventArgs e)
        {
            // Same pattern, using the recovery-chances filter properties.
            ChancesFilter.CustomContent = new FilterChances(ViewModel.FilterChanceProperties);
            ChancesFilter.CustomContent.FilterControl = ChancesFilter;
            ChancesFilter.CustomContent.Init();
            ChancesFilter.ApplyFilterAction -= ApplyFilterAction;
            ChancesFilter.CancelFilterAction -= CancelFilterAction;
            ChancesFilter.ResetFilterAction -= ResetFilterAction;
            ChancesFilter.ApplyFilterAction += ApplyFilterAction;
            ChancesFilter.CancelFilterAction += CancelFilterAction;
            ChancesFilter.ResetFilterAction += ResetFilterAction;
        }

        /// <summary>
        /// sender must be a FilterObject. Only a file-type filter change re-initialises the type
        /// filter's content; any other mode is ignored.
        /// </summary>
        private void SetFilterControl(object sender, EventArgs e)
        {
            if (((FilterObject)sender).mode == FilterMode.fmFileType)
            {
                TypeFilter.CustomContent.Init();
            }
        }

        private void MenuMarkGroup_Click(object sender, RoutedEventArgs e)
        {
            // Marks only the selected item; nothing happens with no selection.
            if (ViewModel.SelectedItem == null) { return; }

            ViewModel.SelectedItem.Mark = true;
        }

        private void MenuMarkAll_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RootFolder != null)
            {
                // Marks the whole tree through its root; the handler for clearing is the same call
                // with false.
                ViewModel.RootFolder.Mark = true;
            }
        }

        private void MenuMarkNotRecovered_Click(object sender, RoutedEventArgs e)
        {
            // Marking of not-yet-recovered items is left to the session manager.
            SessionManager.shared.checkOnlyUnrecovered();
        }

        private void MenuClearAll_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RootFolder != null)
            {
                ViewModel.RootFolder.Mark = false;
            }
        }

        private void MenuRecover_Click(object sender, RoutedEventArgs e)
        {
            // When nothing is marked yet, the selected item is marked so the recover command has
            // something to act on; with existing marks the selection is left as it is.
            if (ViewModel.SelectedItem != null && SessionManager.shared.selectedFiles == 0)
            {
                ViewModel.SelectedItem.Mark = true;
            }

            Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdMain);
        }

        private void MenuExplorer_Click(object sender, RoutedEventArgs e)
        {
            // Without activation the limit alert is shown and nothing is opened.
            if (!ActivationHelper.IsActivated)
            {
                (App.Current as App).ShowLimitAlert(Commands.MainCommands.cmdNone);
                return;
            }

            var mountPath = Mounter.shared.sessionMountPath;
            // Already mounted: the item is shown at once. Otherwise the item is parked in
            // showInExplorerObject, the mount button is disabled with a changed title, and the
            // mount finishes through SessionMountCompleteCallback.
            if (mountPath != null)
            {
                ShowInExplorer(ViewModel.SelectedItem);
            }
            else
            {
                showInExplorerObject = ViewModel.SelectedItem;
                Mounter.shared.sessionMountCompleteCallback = SessionMountCompleteCallback;
                ViewModel.MountResultsButtonEnable = false;
                ViewModel.MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2961;
                Mounter.shared.mountSession();
            }
            
        }

        private void ShowInExplorer(AbstractFSObject item)
        {
            var mountPath = Mounter.shared.sessionMountPath;
            if (item == null) { return; }
            // Leading separators are trimmed because Path.Combine returns its second argument
            // alone when that argument is rooted. A mount path of M:\ and a fileName of
            // \docs\a.txt give M:\docs\a.txt.
            string mountFilePath = item.fileName.TrimStart(System.IO.Path.DirectorySeparatorChar);
            mountFilePath = System.IO.Path.Combine(mountPath, mountFilePath);
            Utils.SelectInExplorer(mountFilePath);
        }

        /// <summary>
        /// Item waiting for the session mount to finish; set in MenuExplorer_Click and cleared by
        /// the callback.
        /// </summary>
        private AbstractFSObject showInExplorerObject = null;

        private void SessionMountCompleteCallback() {
            // The mount button is restored and the unmount button shown only if it was left
            // disabled by the mount request.
            if (!ViewModel.MountResultsButtonEnable)
            {
                ViewModel.MountResultsButtonEnable = true;
                ViewModel.MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2960;
                ViewModel.UnmountResultsButtonVisible = true;
            }
            ShowInExplorer(showInExplorerObject);
            // Clearing the callback and the parked item keeps a later mount from showing the same
            // item again.
            Mounter.shared.sessionMountCompleteCallback = null;
            showInExplorerObject = null;
        }

        private void MenuPreview_Click(object sender, RoutedEventArgs e)
        {
            // Passes the selected object itself as sender, which OnShowPreview takes through its
            // AbstractFSObject branch.
            OnShowPreview(ViewModel.SelectedItem, e);
        }

        private void MenuHexview_Click(object sender, RoutedEventArgs e)
        {
            AbstractFSObject item = ViewModel.SelectedItem;
            // Only files open the hex viewer; a folder or no selection does nothing.
            AbstractFile file = item as AbstractFile;
            if (file != null)
            {
                try
                {
                    DDIOStream stream = new DDIOStream(file);
                    HexViewerWindow hv = new HexViewerWindow();

                    hv.Owner = (App.Current as App).MainWindow;                    
                    hv.HexEdit.ReadOnlyMode = true;
                    // Built-in copy and the context menu are allowed only when the product is
                    // activated; the viewer is always read-only.
                    hv.HexEdit.AllowBuildinCtrlc = ActivationHelper.IsActivated;
                    hv.HexEdit.AllowContextMenu = ActivationHelper.IsActivated;
                    hv.Title = DD.Resources.Strings.Default_aspx.msg0903 + " - " + item.Name;
                    hv.Show();

                    // The stream is assigned after the window is shown and read through a
                    // 65536-byte buffer.
                    hv.HexEdit.Stream = new System.IO.BufferedStream(stream, 65536);
                }
                catch (System.Runtime.CompilerServices.RuntimeWrappedException rundexp)
                {
                    var error = rundexp.WrappedException as string;
                    if (error != null)
                    {
                       Console.WriteLine(error);                       
                    }
                }                
                catch(Exception ex)
                {
                    Console.WriteLine("OnShow_HexView");
                    Console.WriteLine(ex.Message);
                }
            }
        }

        #region ContextMenu
        /// <summary>
        /// Re-checks the menu every time it opens, for the visible control; the icon control passes
        /// whichever of its two list views is showing.
        /// </summary>
        private void ListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (FileListControl.Visibility == System.Windows.Visibility.Visible)
            {
                ValidateMenu(FileListControl.ContextMenu, FileListControl.lvFileList);
            }

            if (FileIconControl.Visibility == System.Windows.Visibility.Visible)
            {
                System.Windows.Controls.ListView lstview = FileIconControl.lvFileListIcons.IsVisible ? FileIconControl.lvFileListIcons : FileIconControl.lvFileListTable;
                ValidateMenu(FileIconControl.ContextMenu, lstview);
            }
        }

        /// <summary>
        /// Every MenuItem starts disabled and is re-enabled rule by rule from its Tag, read as a
        /// MenuCommand number; later rules override earlier ones. An offline session or an empty
        /// result set leaves all items disabled, and the last check disables everything when no
        /// disk is selected.
        /// </summary>
        private void ValidateMenu(System.Windows.Controls.ContextMenu menu, System.Windows.Controls.ListView sender)
        {
            foreach (var item in menu.Items)
            {
                System.Windows.Controls.MenuItem m = item as System.Windows.Controls.MenuItem;
                if (m != null)
                {
                    m.IsEnabled = false;

                    if (ViewModel.IsOffline || ViewModel.RootFolder.allCount == 0)
                        continue;

                    int tag = Convert.ToInt32(m.Tag);

                    if (tag == (int)MenuCommand.MarkFile)
                    {
                        m.IsEnabled = true;
                    }

                    if (tag == (int)MenuCommand.Recover && SessionManager.shared.selectedFiles > 0)
                    {
                        m.IsEnabled = true;
                    }

                    if (tag == (int)MenuCommand.ClearAll)
                    {
                        m.IsEnabled = true;
                    }

                    // Commands at or above Preview in MenuCommand's numeric order need a selected
                    // row. The row may be the object itself or a TreeNode carrying it in its Tag.
                    if (tag >= (int)MenuCommand.Preview && sender.SelectedIndex >= 0)
                    {
                        AbstractFSObject node = null;
                        if (sender.SelectedItem is AbstractFSObject)
                        {
                            node = (sender.SelectedItem as AbstractFSObject);
                        }
                        if (sender.SelectedItem is TreeNode)
                        {
                            node = (AbstractFSObject)(sender.SelectedItem as TreeNode).Tag;
                        }

                        // A folder or unresolved row disables the item; a file enables it, with
                        // the hex view item further limited to AllowHexView.
                        if (node == null || node.IsFolder)
                        {
                            m.IsEnabled = false;
                        }
                        else
                        {
                            m.IsEnabled = true;
                            if (tag == (int)MenuCommand.Hexview && !node.IsFolder)
                            {
                                m.IsEnabled = node.AllowHexView;
                            }
                        }

                        // The rules below override the folder rule: Preview follows AllowPreview,
                        // while Properties and the explorer item are enabled for folders too.
                        if (tag == (int)MenuCommand.Preview && node != null)
                        {
                            m.IsEnabled = node.AllowPreview;
                        }

                        if (tag == (int)MenuCommand.Properties && node != null)
                        {
                            m.IsEnabled = true;
                        }

                        if (tag == (int)MenuCommand.ShowInExplorer && node != null)
                        {
                            m.Visibility = System.Windows.Visibility.Visible;
                            m.IsEnabled = true;
                            
                            string label = Localizer.LocalizeString("msg0297");
                            // The default label is replaced by a formatted one that includes the
                            // node's label, only for top-level nodes in the tree list when the
                            // first-level style is on.
                            if (node != null && sender == FileListControl.lvFileList && FileListControl.lvFileList.ChangeFirstLevelStyle && node.Level == 0)
                            {
                                label = Tools.sprintf(Localizer.LocalizeString("msg2964"), node.Label);
                            }
                            m.Header = label;
                        }
                    }

                    // The report item is enabled whenever there are results, with or without a
                    // selection.
                    if (tag == (int)MenuCommand.RecoverReport)
                    {
                        m.IsEnabled = true;
                    }

                    if (DisksEnumerator.shared.selected == null)
                    {
                        m.IsEnabled = false;
                    }
                }
            }
        }
        #endregion

        private void GridSplitter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Copies column widths from the control that changed to the other, keeping the tree list
        /// and the icon control's table in step.
        /// </summary>
        private void OnColumnChanged(object sender, EventArgs e)
        {
            if (sender is ucTreeListView)
            {
                FileIconControl.lvFileListTable.SetColumnsSize((sender as ucTreeListView).gvFileList, FileIconControl.gvFileList);
            }
            if (sender is ucIconsListView)
            {
                FileListControl.lvFileList.SetColumnsSize((sender as ucIconsListView).gvFileList, FileListControl.gvFileList);
            }
        }

		private void MenuShowInExp_Click(object sender, RoutedEventArgs e)
		{
            
		}

        #region Layout
		/// <summary>
		/// Size changes from the hidden control are ignored. While the preview is shown, a list
		/// narrowing to 500 or less with a preview column wider than 270 shrinks that column;
		/// widening past 500 lifts the column's cap back to 600.
		/// </summary>
		private void FileListControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is ucIconsListView && !this.FileIconControl.IsVisible)
                return;
            else
            if (sender is ucTreeListView && !this.FileListControl.IsVisible)
                return;
            
			if (e.WidthChanged)
            {
				if (MainToolbar.Instance.PreviewVisible)
				{
					if (e.NewSize.Width <= 500 && PreviewColumn.ActualWidth > 270)
					{
						// At exactly 450 the preview takes the rest of the view (view width 1000
						// gives 550); otherwise it shrinks by how far the list fell below 500
						// (list 480 and preview 400 give 380).
						double width = e.NewSize.Width == 450 ? ActualWidth - e.NewSize.Width : (PreviewColumn.ActualWidth - (500 - e.NewSize.Width));
						PreviewColumn.Width = new GridLength(width);
						PreviewPanel.MaxWidth = PreviewColumn.MaxWidth = width;
					}
					else if (e.NewSize.Width > 500 && PreviewColumn.MaxWidth < 600)
					{
						PreviewPanel.MaxWidth = PreviewColumn.MaxWidth = 600;
					}
				}
            }


            // Forwarded to the view model for every size change, including height-only ones.
            ViewModel.FileListControl_SizeChanged(this, e);
        }

		private void BaseView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #endregion
    }
}
