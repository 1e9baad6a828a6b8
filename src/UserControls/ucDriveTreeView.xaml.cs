/*
 * Shows disks in a multi-column tree list and runs commands on the selected disk, sending them to
 * the global main command, the disk enumerator, Utils or the hosting view model. Setting RootNode
 * builds a new model, expands the nodes whose items are marked expanded, reloads the tree and
 * selects the previously selected object again by its tag. lvDriveList_Loaded picks ViewModel from
 * DataContext and restores the saved sort, so handlers that use ViewModel need that step to have
 * run first. Each time a context menu opens, the view model validates it first, and the local
 * ValidateContextMenu runs only if the view model did not mark it handled. Size and column-drag
 * handlers resize the first column and ColumnSize so the columns keep filling the visible width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DDCore;
using AT.MIN;
using System.Windows.Controls.Primitives;
using DD.classes;
using DD.Commands;
using DD.ViewModels;
using DD.Views;
using DD.Resources.Strings;
using System.ComponentModel;
using System.Windows.Input;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucDriveTreeView.xaml
    /// </summary>
    public partial class ucDriveTreeView : BaseView
    {
        /// <summary>
        /// When true and the control is visible, an expansion scrolls to the node and looks for its
        /// first protectable child instead of recording the expanded state; it is cleared only once
        /// that child's row and its btnProtect button exist.
        /// </summary>
        public bool isFirstExpand { get; set; }
        /// <summary>
        /// Backing field for RootNode; stays null until the setter first runs.
        /// </summary>
        private DiskInfoTreeItem _rootNode = null;
        /// <summary>
        /// Holds the Tag of the selected node while RootNode swaps models, so the same object can
        /// be found and selected in the rebuilt tree.
        /// </summary>
        object selectedObject = null;
        /// <summary>
        /// Raised after a column-header click has applied the new sort and saved it.
        /// </summary>
        public event EventHandler OnSortChanged;
        public ucDriveTreeView()
        {
            InitializeComponent();
            // handledEventsToo is true, so column-resize thumb drags reach Thumb_DragDelta even
            // when the header has already handled them.
            lvDriveList.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            // Expand and collapse events from the tree list write the expanded state back into
            // each item's DIWrapper.
            lvDriveList.OnExpandNode += OnExpandNode;
            lvDriveList.OnCollapseNode += OnCollapseNode;
            lvDriveList.PreviewMouseRightButtonUp += LvDriveList_PreviewMouseRightButtonUp;
        }

        private void LvDriveList_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A right-button release with no selected row is marked handled, so no later handler
            // acts on it.
            TreeList t = sender as TreeList;
            if (t.SelectedItem == null)
            {
                e.Handled = true;
                return;
            }

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (t.SelectedItem == null)
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void OnCollapseNode(object sender, EventArgs e)
        {
            // Every TreeNode Tag is expected to be a DiskInfoTreeItem; the cast fails on any other
            // tag type.
            TreeNode n = (TreeNode)sender;
            if (n != null)
            {
                DiskInfoTreeItem obj = (DiskInfoTreeItem)n.Tag;
                obj.DIWrapper.IsExpanded = false;
            }
        }

        private void OnExpandNode(object sender, EventArgs e)
        {
            // While isFirstExpand is set, this branch does not write IsExpanded into the wrapper;
            // the else branch handles ordinary expansions.
            if (isFirstExpand && IsVisible)
            {
                try
                {
                    TreeNode n = (TreeNode)sender;
                    if (n != null)
                    {
                        // UpdateLayout makes the rows just added by the expansion exist, so
                        // ScrollIntoView and FindNode can see them.
                        lvDriveList.UpdateLayout();
                        lvDriveList.ScrollIntoView(n);
                        DiskInfoTreeItem obj = (DiskInfoTreeItem)n.Tag;
                        TreeNode cn = null;
                        // Only the first child with canProtected is tried; if its node is not
                        // loaded yet, the method returns with isFirstExpand still true, so a later
                        // expansion tries again.
                        foreach (DiskInfoTreeItem item in obj.Children)
                        {
                            if (item != null && item.DInfo.canProtected)
                            {
                                cn = lvDriveList.FindNode(n, item);
                                if (cn == null)// this node not load
                                    break;

                                n = cn;
                                break;
                            }
                        }
                        // find node with its container
                        if (cn == null)//wait for node loaded
                            return;

                        // The node's index in Items is mapped to its generated row; if that row is
                        // not realized yet, the method returns and keeps the flag.
                        int x = lvDriveList.Items.IndexOf(n);
                        var item1 = (UIElement)lvDriveList.ItemContainerGenerator.ContainerFromIndex(x);
                        if (item1 == null)
                            return;

                        // The flag is cleared only after the protect button has been found inside
                        // that row, so the search repeats until the row is fully built.
                        var mybutton = ucBreadCrumbs.TryFindChild<Button>(item1, "btnProtect");
                        if (mybutton == null)
                            return;

                        isFirstExpand = false;
                    }
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
            else
            {
                // Ordinary expansion: the new state is recorded in the item's wrapper.
                TreeNode n = (TreeNode)sender;
                if (n != null)
                {
                    DiskInfoTreeItem obj = (DiskInfoTreeItem)n.Tag;
                    obj.DIWrapper.IsExpanded = true;
                }
            }
        }

        public DiskInfoTreeItem RootNode
        {
            get
            {
                return _rootNode;
            }
            set
            {
                // The selection is read before the model is replaced, because the old TreeNode
                // objects are not valid in the new tree.
                selectedObject = null;
                if ((lvDriveList.SelectedIndex != -1) && lvDriveList.SelectedItem != null)
                {
                    TreeNode n1 = (TreeNode)lvDriveList.SelectedItem;
                    selectedObject = n1.Tag;
                }

                _rootNode = value;
                // ExpandAll runs on the new Root before ReloadTree, so the marked nodes are
                // already expanded when the tree is drawn.
                lvDriveList.Model = new DriveItemModel(RootNode);
                ExpandAll(lvDriveList.Root);
                lvDriveList.ReloadTree();

                if (selectedObject != null)
                {
                    // The new tree is searched from its root for the node whose tag matches the
                    // saved object; PendingFocusNode is set as well so that node also gets focus.
                    TreeNode t = lvDriveList.FindNode(lvDriveList.Root, selectedObject);
                    if (t != null)
                    {
                        lvDriveList.SelectedItem = t;
                        lvDriveList.PendingFocusNode = t;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first; a node is expanded only if it can expand and its
        /// DiskInfoTreeItem tag has IsExpanded set, and a tag of another type gives null and is
        /// skipped. Children are visited whether or not their parent was expanded.
        /// </summary>
        public void ExpandAll(TreeNode node)
        {
            if (node.IsExpandable && (node.Tag as DiskInfoTreeItem)?.IsExpanded == true)
            {
                lvDriveList.SetIsExpanded(node, true);
            }
            foreach (TreeNode n in node.Children)
            {
                ExpandAll(n);
            }
        }

        /// <summary>
        /// Assigned in lvDriveList_Loaded from DataContext; it stays null if DataContext is none of
        /// the three handled view-model types.
        /// </summary>
        BaseViewModel ViewModel { get; set; }

        private void lvDriveList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the double-click does nothing else; an expandable selected node
            // toggles open or closed.
            e.Handled = true;
            TreeList lView = (TreeList)sender;
            TreeNode n = lView.SelectedNode;
            if (n == null) return;
            if (!n.IsExpandable) return;
            lView.SetIsExpanded(n, !n.IsExpanded);
        }

        private void lvDriveList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first column gets whatever width the other columns leave, with a floor of 120.
            // Example: list width 800, columns 200+150+100+100 give 550, minus the first column's
            // 200 gives 350; adding a scroll bar width of 17 and 18 gives 385, so the first column
            // becomes 800-385 = 415.
            float sizewidth = 0;
            if (sender is ListView && lvDriveList.ActualWidth > 0)
            {
                for (int i = 0; i < gvFileList.Columns.Count; i++)
                    sizewidth = sizewidth + Convert.ToInt32(gvFileList.Columns[i].ActualWidth);
                sizewidth = sizewidth - Convert.ToInt32(gvFileList.Columns[0].ActualWidth);
                sizewidth = sizewidth + (float)SystemParameters.VerticalScrollBarWidth /*Vertical Scroll Width*/ + 18 /*Vertical Scratch Width*/;
                double NameWidthsize = Math.Abs(lvDriveList.ActualWidth - sizewidth);
                if (NameWidthsize < 120)
                    NameWidthsize = 120;
                gvFileList.Columns[(int)0].Width = NameWidthsize;
            }
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)  //SORT
        {
            if (!(e.OriginalSource is GridViewColumnHeader headerClicked))
                return;
            int sort;
            // The tree list works out the sort index from the clicked header; the value is saved
            // as LastDiskSort before it is applied and the event is raised.
            sort = lvDriveList.GridViewColumnHeaderClick(headerClicked, 4);
            RegistryHelper.SaveIntValue(sort, "LastDiskSort");
            SetCurrentSort(sort, lvDriveList.SortDirection);

            OnSortChanged?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Restores the sort from the saved LastDiskSort, with 0 when nothing is saved, and takes
        /// the direction from ViewModel.SortDirection: true means Ascending. ViewModel must already
        /// be set.
        /// </summary>
        public void SetCurrentSort()
        {
            int sort = RegistryHelper.GetIntValue("LastDiskSort", 0);
            ListSortDirection sortDirection = (ViewModel.SortDirection) ? ListSortDirection.Ascending : ListSortDirection.Descending;
            SetCurrentSort(sort, sortDirection);
        }

        /// <summary>
        /// A sort value above 3 is reduced by 4 before it is applied: 5 becomes 1 and 4 becomes 0,
        /// while 0 to 3 stay unchanged.
        /// </summary>
        public void SetCurrentSort(int sort, ListSortDirection direct)
        {
            if (sort > 3)
                sort -= 4;
            lvDriveList.SetSort(gvFileList, sort);
            lvDriveList.SortDirection = direct;
        }

        private void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on column headers are swallowed, so they do nothing further.
            e.Handled = true;
        }

        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Thumb_DragDelta(object sender, RoutedEventArgs e)
        {
            // Keeps the columns filling the list during a drag. When a column shrinks, each column
            // is held at its floor and any freed space goes to ColumnSize. When a column grows,
            // ColumnSize gives up the overflow; if that would leave ColumnSize below 80, the
            // dragged column is shrunk back instead.
            Thumb s = e.OriginalSource as System.Windows.Controls.Primitives.Thumb;
            DragDeltaEventArgs ee = e as DragDeltaEventArgs;
            if (ee == null)
                return;

            System.Windows.Controls.GridViewColumnHeader tb = s.TemplatedParent as GridViewColumnHeader;
            if (tb == null)
                return;

            int tag = Convert.ToInt32(tb.Tag);
            double minWidth = tb.MinWidth;
            double maxWidth = tb.MaxWidth;

            // Usable width is the list width minus the vertical scroll bar and the fixed 18.
            // Example: 817 - 17 - 18 = 782.
            double listViewWidth = lvDriveList.ActualWidth - SystemParameters.VerticalScrollBarWidth /*Vertical Scroll Width*/ - 18 /*Vertical Scratch Width*/;

            double gridColumnAllWidth = 0;
            if (ee.HorizontalChange < 0)
            {
                // Floors while shrinking: the column tagged 0 cannot go below 210; any other
                // column cannot go below its MinWidth, or 70 when it has no MinWidth.
                if (tb.Column.ActualWidth < 210 && tag == 0)
                    tb.Column.Width = 210;

                if (tb.MinWidth > 0)
                {
                    if (tb.Column.ActualWidth < tb.MinWidth && tag > 0)
                        tb.Column.Width = tb.MinWidth;
                }
                // the column is decreasing
                else
                {
                    if (tb.Column.ActualWidth < 70 && tag > 0)
                        tb.Column.Width = 70; // fixed size for remove flick

                }

                gridColumnAllWidth = ((GridView)lvDriveList.View).Columns.Sum(i => i.ActualWidth);
                // Any gap left after shrinking is added to ColumnSize, so the total width again
                // equals the usable width.
                if (listViewWidth - gridColumnAllWidth > 0)
                {
                    ColumnSize.Width += (listViewWidth - gridColumnAllWidth);
                }
            }

            else
            {

                gridColumnAllWidth = ((GridView)lvDriveList.View).Columns.Sum(i => i.ActualWidth);
                // sumWidth is how far the columns now run past the usable width. Example: columns
                // totalling 900 against 782 give 118.
                double sumWidth = gridColumnAllWidth - listViewWidth;

                // Example: with ColumnSize at 150, 150 - 118 = 32 is below 80, so the dragged
                // column loses the 118 instead and ColumnSize is left unchanged.
                if (ColumnSize.ActualWidth - sumWidth < 80)
                {
                    // restore old size of current
                    tb.Column.Width = tb.Column.Width - sumWidth;
                    // no need to other process
                    return;
                }
                // A column dragged past its finite MaxWidth is clamped back to that width, and
                // ColumnSize is adjusted by the space this frees.
                if ((!double.IsInfinity(maxWidth)) && tb.Column.ActualWidth > maxWidth)
                {
                    tb.Column.Width = maxWidth;
                    if ((!double.IsInfinity(maxWidth)) && tb.Column.ActualWidth > maxWidth)
                    {
                        tb.Column.Width = maxWidth;
                        gridColumnAllWidth = ((GridView)lvDriveList.View).Columns.Sum(i => i.ActualWidth);
                        double spaceToFill = ColumnSize.Width + (listViewWidth - gridColumnAllWidth);
                        if (spaceToFill < 0)
                            spaceToFill = ColumnSize.Width;
                        ColumnSize.Width += spaceToFill;
                    }
                }
                else
                {
                    // Otherwise ColumnSize absorbs the whole overflow. Example: overflow 30 takes
                    // ColumnSize from 200 to 170.
                    ColumnSize.Width -= sumWidth;
                }
            }
        }

        private void CbOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ImageComboBox cb = (ImageComboBox)sender;
            // Resetting SelectedIndex to -1 at the end fires this handler again; this check ends
            // that second call.
            if (cb.SelectedIndex < 0) return;
            int i = Convert.ToInt32(((ComboBoxItem)cb.SelectedItem).Tag);
            DiskInfoTreeItem obj = (DiskInfoTreeItem)cb.RepresentedObject;
            // The combo's disk is selected first, so commands that act on the current selection,
            // such as the main command, work on this row.
            SetSelectedItem(obj.DIWrapper);
            switch (i)
            {
                // The item Tag picks the action. Cases 3 and 7 do something only under a
                // StorageStartViewModel, the 200 to 600 tags start scans, and any other tag does
                // nothing.
                case 0:
                    Global.Instance.MainCommand.Execute(MainCommands.cmdMain);
                    break;
                case 1:
                    ChangeProtectionState(obj.DIWrapper);
                    break;
                case 3:
                    if (ViewModel is StorageStartViewModel)
                    {
                        ((StorageStartViewModel)ViewModel).ConfigureProtect();
                    }
                    break;
                case 5:
                    DisksEnumerator.shared.DetachDisk(obj.DInfo);
                    break;
                case 6:
                    Global.Instance.MainCommand.Execute(MainCommands.cmdLoadSession);
                    break;
                case 7:
                    if (ViewModel is StorageStartViewModel)
                    {
                        ((StorageStartViewModel)ViewModel).BackupDevice();
                    }
                    break;
                case 8:
                    Utils.SetReadOnlyDisk(obj.DIWrapper);
                    break;
                case 200:
                    RunSpecificScan(ScanType.Photo);
                    break;
                case 300:
                    RunSpecificScan(ScanType.SessionScan);
                    break;
                case 400:
                    RunSpecificScan(ScanType.DeepScan);
                    break;
                case 500:
                    RunSpecificScan(ScanType.FullScan);
                    break;
                case 600:
                    RunSpecificScan(ScanType.FastScan);
                    break;
            }
            // Clearing the selection lets the same option be picked again next time.
            cb.SelectedIndex = -1;
        }

        private void CbOptions_Loaded(object sender, RoutedEventArgs e)
        {
            ImageComboBox cb = (ImageComboBox)sender;
            Popup myPopup = (Popup)cb.Template.FindName("Popup", cb);
            // The callback is attached only when the popup has none yet, so repeated Loaded events
            // do not stack handlers.
            if ((myPopup != null) && (myPopup.CustomPopupPlacementCallback == null))
            {
                myPopup.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(popupFix);
            }
        }
        /// <summary>
        /// Aligns the popup's right edge with the target's right edge and places it below the
        /// target. Example: target 30×20 and popup 200 wide give the point (-170, 20).
        /// </summary>
        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            p.Y = targetSize.Height;
            p.X = popupSize.Width * -1;
            p.X += targetSize.Width;
            return new CustomPopupPlacement[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }

        public string LastSessionCaption(DiskInfoWrapper obj)
        {
            // An empty string from SessionAgo means no session exists; ValidateContextMenu then
            // hides the last-session item.
            string ago = obj.SessionAgo();
            if (ago.Length == 0)
                return "";
            return Tools.sprintf(Localizer.LocalizeString.Invoke("msg0659"), ago);
        }

        public void RunSpecificScan(ScanType st)
        {
            // Every scan type starts through cmdMain, with the scan type passed as the command
            // parameter.
            Global.Instance.MainCommand.Execute(MainCommands.cmdMain, st);
        }

        public void ChangeProtectionState(DiskInfoWrapper data)
        {
            // Nothing is changed unless Utils.CheckServiceVailtActivity returns true.
            if (!Utils.CheckServiceVailtActivity())
                return;

            // The flag is flipped first and then written; if write reports failure, the flag is
            // flipped back to its earlier value and an error dialog is shown.
            data.VC.isActive = !data.VC.isActive;
            var r = data.VC.write();
            if (!r)// update service failed
            {
                data.VC.isActive = !data.VC.isActive;
                CustomMessageBoxWindow cw = new CustomMessageBoxWindow(Default_aspx.msg2981, Default_aspx.msg2980, MessageBoxButton.OK, MessageBoxImage.Error);
                cw.OkButtonText = Default_aspx.msgok;
                cw.ShowDialog();
            }
            // Items are refreshed in both cases, so the rows rebind to the current protection
            // state.
            lvDriveList.Items.Refresh();
        }

        private void btnProtect_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the row's DiskInfoTreeItem.
            DiskInfoTreeItem obj = ((Button)sender).Tag as DiskInfoTreeItem;
            ChangeProtectionState(obj.DIWrapper);
        }

        public void SetSelectedItem(DiskInfoWrapper item)
        {
            // Does nothing when the wrapper has no node in the current tree.
            TreeNode t = lvDriveList.FindNode(lvDriveList.Root, item);
            if (t == null)
                return;
            lvDriveList.SelectedItem = t;
        }

        private void lvDriveList_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked in order, so if DataContext matched more than one type, the last match would
            // win; any other DataContext leaves ViewModel unchanged.
            if (this.DataContext is StorageStartViewModel)
            {
                ViewModel = (StorageStartViewModel)this.DataContext;
            }
            if (this.DataContext is GPRStartViewModel)
            {
                ViewModel = (GPRStartViewModel)this.DataContext;
            }
            if (this.DataContext is BackupStartViewModel)
            {
                ViewModel = (BackupStartViewModel)this.DataContext;
            }

            // Runs after ViewModel is set, because SetCurrentSort reads ViewModel.SortDirection.
            SetCurrentSort();
        }

        private void miSearchLostData_Click(object sender, RoutedEventArgs e)
        {
            // Under a GPRStartViewModel the view model's MainAction handles the click, and the
            // menu tag is ignored.
            if (ViewModel is GPRStartViewModel)
            {
                ViewModel.MainAction(sender, new HandledEventArgs(false));
                return;
            }

            MenuItem menuitem = e.Source as MenuItem;
            if (menuitem != null)
            {
                // The menu Tag picks the scan; tags 104 and 106 do nothing.
                int i = Convert.ToInt32(menuitem.Tag);
                switch (i)
                {
                    case 101:
                        RunSpecificScan(ScanType.Photo);
                        break;
                    case 102:
                        RunSpecificScan(ScanType.FastScan);
                        break;
                    case 103:
                        RunSpecificScan(ScanType.SessionScan);
                        break;
                    case 104:
                        break;
                    case 105:
                        RunSpecificScan(ScanType.stLost);
                        break;
                    case 106:
                        break;
                    case 107:
                        RunSpecificScan(ScanType.FullScan);
                        break;
                    case 108:
                        RunSpecificScan(ScanType.DeepScan);
                        break;
                }
            }
        }

        private void miLoadLastSession_Click(object sender, RoutedEventArgs e)
        {
            Global.Instance.MainCommand.Execute(MainCommands.cmdLoadSession);
        }

        private void miBackup_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel is StorageStartViewModel)
            {
                ((StorageStartViewModel)ViewModel).BackupDevice();
            }
        }

        private void miReadOnly_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected row; the Tag of the selected node gives the disk.
            DiskInfoTreeItem obj = (DiskInfoTreeItem)((TreeNode)lvDriveList.SelectedItem).Tag;
            Utils.SetReadOnlyDisk(obj.DIWrapper);
        }

        private void miProtection_Click(object sender, RoutedEventArgs e)
        {
            DiskInfoTreeItem obj = (DiskInfoTreeItem)((TreeNode)lvDriveList.SelectedItem).Tag;
            ChangeProtectionState(obj.DIWrapper);
        }
        private void miConfigProtection_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel is StorageStartViewModel)
            {
                ((StorageStartViewModel)ViewModel).ConfigureProtect();
            }
        }
        private void miEject_Click(object sender, RoutedEventArgs e)
        {
            DiskInfoTreeItem obj = (DiskInfoTreeItem)((TreeNode)lvDriveList.SelectedItem).Tag;
            // Detaches the selected row's disk through the shared disk enumerator.
            DisksEnumerator.shared.DetachDisk(obj.DInfo);
        }

        private void lvDriveList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // With no context menu present, the opening is cancelled.
            if (lvDriveList.ContextMenu == null)
            {
                e.Handled = true;
                return;
            }
            try
            {
                // Any failure, including no selected row, is caught; it is logged only in verbose
                // mode, and the menu opens unchanged.
                DiskInfoWrapper obj = ((DiskInfoTreeItem)((TreeNode)((TreeList)sender).SelectedItem).Tag).DIWrapper;
                HandledEventArgs myargs = new HandledEventArgs();
                // The view model adjusts the menu first; if it sets Handled, the local rules below
                // are skipped.
                ViewModel.ValidateContextMenu(lvDriveList.ContextMenu, obj, myargs);

                if (myargs.Handled)
                    return;

                ValidateContextMenu(lvDriveList.ContextMenu, obj);
            }
            catch (Exception ee)
            {
                if (Logger.IsVerbose)
                    Logger.Info("ContextMenuOpening: {0}", ee.Message);
                return;
            }
        }

        private void ValidateScanMethod(MenuItem mItem, List<ScanType> st)
        {

            // The menu Tag minus 100 is cast to ScanType (tag 107 gives the enum value 7). This
            // method only ever shows an item, so the caller hides it first.
            ScanType type = (ScanType)(Convert.ToInt32(mItem.Tag) - 100);
            if (st.Contains(type))
                mItem.Visibility = Visibility.Visible;

        }

        private void ValidateContextMenu(ContextMenu menu, DiskInfoWrapper obj)
        {
            // A null list of scan methods is the older-agent case; it hides item 11 and every scan
            // item.
            ScanType[] methods = obj.dInfo.availableScanMethods();
            List<ScanType> st = methods == null ? null : methods.ToList<ScanType>();
            // vs starts as Collapsed for SSH disks and Visible otherwise. It is one variable for
            // the whole loop, so the backup case's changes also reach items visited after it.
            Visibility vs = obj.dInfo.isSSH ? Visibility.Collapsed : Visibility.Visible;

            Utils.MenuItemWithTag(menu, 11).Visibility = vs;
            Utils.MenuItemWithTag(menu, 12).Visibility = vs;
            Utils.MenuItemWithTag(menu, 13).Visibility = vs;

            if (st == null) // older agent
            {
                Utils.MenuItemWithTag(menu, 11).Visibility = Visibility.Collapsed;
            }

            // Items are visited in menu order. Later cases overwrite the visibility of tags 10, 11
            // and 12, and the backup case reads item 6's visibility, so the order of items in the
            // menu changes the result.
            foreach (var item in menu.Items)
            {
                if (item is MenuItem)
                {
                    MenuItem mItem = (MenuItem)item;
                    int i = Convert.ToInt32(mItem.Tag);
                    switch (i)
                    {
                        case 0: // open
                            mItem.IsEnabled = true;
                            // Opening is disabled while BitLocker reports the volume as locked.
                            if (obj.BitLocker == BitLockerState.Locked)
                            {
                                mItem.IsEnabled = false;
                            }
                            break;
                        case 1: // protected
                            mItem.Visibility = vs;
                            mItem.IsEnabled = obj.CanProtected;
                            // The header shows the command that turns protection on or off,
                            // depending on the current state.
                            if (obj.IsProtected)
                            {
                                mItem.Header = Default_aspx.msg0850; // disable 
                            }
                            else
                            {
                                mItem.Header = Default_aspx.msg0849;
                            }
                            break;
                        case 2: // label
                            mItem.Header = obj.Label;
                            mItem.IsEnabled = false;
                            break;
                        case 3: // config
                            mItem.IsEnabled = obj.CanProtected;
                            mItem.Visibility = vs;
                            break;
                        case 5: // detach
                            // Detach is enabled for mounted images, or when extraInfo has
                            // ExtraInfoIsRemovableKey and its stored bool is true.
                            mItem.IsEnabled = (obj.GroupOrder == DiskTypeGroup.DTGMountedImages || (obj.dInfo.extraInfo.ContainsKey("ExtraInfoIsRemovableKey") && ((bool)obj.dInfo.extraInfo["ExtraInfoIsRemovableKey"])));
                            break;
                        case 6: // last scan
                            string ss1 = LastSessionCaption(obj);
                            if (ss1.Length == 0)
                            {
                                mItem.Visibility = Visibility.Collapsed; // no session
                            }
                            else
                            {
                                mItem.Visibility = Visibility.Visible; // session found
                            }
                            mItem.Header = ss1;
                            mItem.IsEnabled = true;
                            break;
                        case 7: // backup
                            // Backup is hidden for mounted disks, NAS-masked or SSH disks, and
                            // disks under 256 MB; it is disabled for the iOS group.
                            if (obj.IsMounted)
                                vs = Visibility.Collapsed;
                            mItem.IsEnabled = true;
                            if (obj.GroupOrder == DiskTypeGroup.DTGIOS)
                                mItem.IsEnabled = false;
                            // for SMB not backup
                            if (BaseDiskListView.diskMask(obj.dInfo) == BaseDiskListView.NAS_MASK || obj.DiskType == DiskType.DTSSH)
                                vs = Visibility.Collapsed;
                            // backup is smaller than 256 MB
                            if (obj.dInfo.size < 1024 * 1024 * 256)
                                vs = Visibility.Collapsed;
                            // Items 11 and 12 are hidden only when backup is hidden and the
                            // last-session item is not visible; otherwise both are shown.
                            if (vs == Visibility.Collapsed && Utils.MenuItemWithTag(menu, 6).Visibility != Visibility.Visible)
                            {
                                Utils.MenuItemWithTag(menu, 12).Visibility = Visibility.Collapsed;
                                Utils.MenuItemWithTag(menu, 11).Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                Utils.MenuItemWithTag(menu, 11).Visibility = Visibility.Visible;
                                Utils.MenuItemWithTag(menu, 12).Visibility = Visibility.Visible;
                            }
                            mItem.Visibility = vs;
                            break;
                        case 8: // read only
                            // Shown only when the disk can be made read-only; the header depends
                            // on whether it is read-only now.
                            if (obj.dInfo.canMakeReadOnly)
                            {
                                mItem.Visibility = Visibility.Visible;
                                if (obj.IsReadOnly)
                                    mItem.Header = Default_aspx.msg0684;
                                else
                                    mItem.Header = Default_aspx.msg0683;
                            }
                            else
                                mItem.Visibility = Visibility.Collapsed;
                            break;
                        case 101: // restore photo
                        case 102: // fast scan
                        case 103: // session scan
                        case 105: // find formatted
                        case 107: // full scan
                        case 108: // deep scan
                            {
                                // Each scan item is hidden first and shown again only if its type
                                // is available and the volume is not BitLocker-locked. Items 10
                                // and 11 are set again on every scan item, so the last scan item
                                // visited decides them.
                                mItem.Visibility = Visibility.Collapsed;
                                bool asd = obj.BitLocker == BitLockerState.Locked;
                                if ((methods != null) && !asd)
                                {
                                    ValidateScanMethod(mItem, st);
                                    Utils.MenuItemWithTag(menu, 10).Visibility = Visibility.Visible;
                                    Utils.MenuItemWithTag(menu, 11).Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    Utils.MenuItemWithTag(menu, 10).Visibility = Visibility.Collapsed;
                                    Utils.MenuItemWithTag(menu, 11).Visibility = Visibility.Collapsed;
                                }

                                break;
                            }
                    }
                }
            }
        }
        private void Button_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Only writes a trace line to the console.
            Console.WriteLine("Button_ContextMenuOpening");
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Selects the first row and builds the button's menu for that disk.
            lvDriveList.SelectedIndex = 0;
            DiskInfoWrapper obj = ((DiskInfoTreeItem)((TreeNode)lvDriveList.SelectedItem).Tag).DIWrapper;
            Button b = (Button)sender;
            ValidateContextMenu(b.ContextMenu, obj);
            b.ContextMenu.Placement = PlacementMode.Custom;
            b.ContextMenu.PlacementTarget = b;
            // The menu is placed below the button. Example: button width 40 and menu width 200
            // give x = 40 - 200 + 20 = -140.
            b.ContextMenu.CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
            {
                var pop = new CustomPopupPlacement
                {
                    Point = new Point(targetSize.Width - popupSize.Width + targetSize.Width / 2, targetSize.Height)
                };
                return new[] { pop };
            };

            // open
            b.ContextMenu.IsOpen = true;
        }
        private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            // Attaches the same placement callback as the Loaded handler, with the same guard
            // against stacking.
            ComboBox cb = (ComboBox)sender;
            Popup myPopup = (Popup)cb.Template.FindName("Popup", cb);
            if ((myPopup != null) && (myPopup.CustomPopupPlacementCallback == null))
            {
                myPopup.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(popupFix);
            }
        }

        private void GridViewColumnHeader_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-button presses on headers are swallowed, so they have no further effect.
            e.Handled = true;
        }

        /// <summary>
        /// Under a StorageStartViewModel this mounts an image; under a GPRStartViewModel it runs
        /// the attach command; under any other view model it does nothing.
        /// </summary>
        private void btnMountImage_Click(object sender, RoutedEventArgs e)
        {
            // add image and refresh
            if (ViewModel is StorageStartViewModel)
            {
                ((StorageStartViewModel)ViewModel).MountImage();
            }

            if (ViewModel is GPRStartViewModel)
            {
                Global.Instance.MainCommand.Execute(MainMenuCommands.mmAttach);
            }
        }
    }
}
