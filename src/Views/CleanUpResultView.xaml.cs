/*
 * Keeps the treemap tiles, the side list and the view model's SelectedItems in step, and carries
 * the marked items into the caddy held by the global CleanupScanner. Each change of selection ends
 * in SelectionUpdated, which picks the preview folder and then recounts the caddy through
 * UpdateCaddyInfo. Drags are wired per tile as the treemap creates them, and a completed drop adds
 * the whole selection. Remove_Click runs the removal dialog modally and hands its choices to the
 * main command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using AT.MIN;
using DD.classes;
using DD.classes.Cleanup;
using DD.Resources.Strings;
using DD.ViewModels;
using DD.Windows;
using DDCore;
using static DDCore.Localizer;

namespace DD.Views
{
    /// <summary>
    /// Result screen of a clean-up scan: the treemap of the current folder or of the large files,
    /// the list of its items and the removal panel. Tiles dragged onto the panel, or marked when
    /// Remove is pressed, go to the scanner's caddy; Remove then asks how to remove them and starts
    /// the removal.
    /// </summary>
    public partial class CleanUpResultView : BaseView
    {
        /// <summary>
        /// One preview control is shared by every tile; each tile sets itself as its data context,
        /// and its ViewModel is set when the view's data context changes.
        /// </summary>
        readonly DragPreview dragPreview = new DragPreview
        {
            // The drop animations address the scale at index 0 and the translation at index 3.
            RenderTransformOrigin = new Point(0.5, 0.5),
            RenderTransform = new TransformGroup { Children = { new ScaleTransform(), new SkewTransform(), new RotateTransform(), new TranslateTransform() } }
        };
        /// <summary>
        /// Held only while the removal dialog is open, so CloseRemoveSelectorWindow can close it
        /// from outside.
        /// </summary>
        RemoveSelectorWindow removeWindow;
        /// <summary>
        /// Cleared by the window's own Closed handler, so at most one disk info window is tracked.
        /// </summary>
        SourceInfoWindow diskInfoWindow;

        /// <summary>
        /// Read from the global each time; it may be null, which UpdateCaddyInfo checks for.
        /// </summary>
        CleanupScanner scanner => Global.Instance.CleanupScanner;
        CleanUpResultViewModel ViewModel => DataContext as CleanUpResultViewModel;

        public CleanUpResultView()
        {
            InitializeComponent();
            // Subscribed once, so every tile the treemap builds, now or after a rebuild, passes
            // through OnTileCreated.
            TreeMap.TileCreated += OnTileCreated;
        }

        void BaseView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other kind of data context leaves the view unwired.
            var vm = ViewModel;
            if (vm == null)
                return;
            dragPreview.ViewModel = vm;
            ((ContextMenu)Resources["TileMenu"]).DataContext = vm;
            btnDiskInfo.Visibility = vm.RootDisk != null ? Visibility.Visible : Visibility.Collapsed;
            if (vm.RootDisk != null)
                btnDiskInfo.Content = Tools.sprintf(LocalizeString("msg2778"), vm.RootDisk.Label);
            // Lets the view model call back into this view.
            vm.ResultView = this;
            // The caddy belongs to the scanner, not to the view model, so its totals are shown
            // again for the new view model.
            UpdateCaddyInfo();
        }

        public void Reset()
        {
            TreeMap.Children.Clear();
            ClosePreviewSidbarAnimation();
        }

        public void SwitchToFolder(object sender, ExistingFolder folder)
        {
            ViewModel.RootFolder = folder;
            ViewModel.UpdateNavButtons();
            SelectionUpdated();
        }

        void OpenFolder(object sender, AbstractFSObject item)
        {
            // Files, and any view mode other than 0, are ignored.
            if (!(item is ExistingFolder folder) || ViewModel.viewMode != 0)
                return;
            // Browser-style history: the folder being left goes to the front of the backward list
            // and any forward steps are dropped.
            ViewModel.BackwardFolders.Insert(0, ViewModel.RootFolder);
            ViewModel.ResetForwardStack();
            SwitchToFolder(sender, folder);
        }

        public void ClosePreviewSidbarAnimation()
        {
            PreviewPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Names the large-file categories and shows only those with files, unless all is asked for,
        /// then shows the chosen category's files; an empty choice gives way to the first category
        /// with files.
        /// </summary>
        public void UpdateVisibilityLargeFolders(bool all)
        {
            var vm = ViewModel;
            // Null slots are skipped, and the names are set again on every call.
            var folders = vm.LargeFolders.Where(f => f != null).ToList();
            folders.ForEach(f => f.Name = f.FolderGroupName());
            // A null filter shows every category; otherwise only categories with at least one
            // child remain.
            lbLargeFolders.Items.Filter = all ? null : o => ((ExistingFolder)o).children.Count > 0;
            lbLargeFolders.Items.Refresh();
            // For example, categories holding 3, 0 and 5 files show two rows and turn on the
            // "more" button for the hidden one.
            vm.MoreLargeVisibility = !all && folders.Any(f => f.children.Count == 0);
            var first = folders.FirstOrDefault(f => f.children.Count > 0);
            // The tiles are updated here only when the selected category is not replaced.
            if (!all && (vm.SelectedLargeFolder == null || vm.SelectedLargeFolder.children.Count == 0) && first != null)
                vm.SelectedLargeFolder = first;
            else
                TreeMap.UpdateTiles();
        }

        void MoreLarge_Click(object sender, RoutedEventArgs e) => UpdateVisibilityLargeFolders(true);

        public bool IsParentInTrash(ExistingFolder folder) => TreeMapCanvas.InTrash(folder);

        public void CloseDiskInfoWindow() => diskInfoWindow?.Close();

        public void CloseRemoveSelectorWindow() => removeWindow?.Close();

        void OnTileCreated(TileView tile)
        {
            tile.SelectionItemChangedEvent += (sender, e) =>
            {
                ViewModel.SelectedItem = ((TileView)sender).DataObject;
                SelectionUpdated();
            };
            tile.ResetSelectionEvent += (sender, e) => ViewModel.ResetSelectedItems();
            tile.MouseDoubleClickEvent += (sender, e) => OpenFolder(sender, ((TileView)sender).DataObject);
            tile.DragBeginEvent += Tile_DragBegin;
            tile.DragCompleteEvent += (sender, e) =>
            {
                ViewModel.DropPanelActive = false;
                // The drop counts only when the dragged tile ended over the panel, and then the
                // whole selection goes in, not just that tile.
                if (((TileView)sender).DropState == DropState.CanDrop)
                    AddToCaddy(ViewModel.SelectedItems);
            };
            // Here the sender is the new DropState value itself, not the tile.
            tile.DropStateChangeEvent += (sender, e) => ViewModel.DropPanelActive = (DropState)sender == DropState.CanDrop;
            tile.ContextMenu = (ContextMenu)Resources["TileMenu"];
            DD.classes.DragDrop.SetIsDragSource(tile, true);
            DD.classes.DragDrop.SetDragDropContainer(tile, DragLayer);
            DD.classes.DragDrop.SetDragDropPreviewControl(tile, dragPreview);
            DD.classes.DragDrop.SetDragDropPreviewControlDataContext(tile, tile);
            DD.classes.DragDrop.SetDropTarget(tile, DropPanel);
            // A tile rebuilt for an object that is still selected keeps its mark.
            if (ViewModel != null && ViewModel.SelectedItems.Contains(tile.DataObject))
                tile.Mark = true;
        }

        /// <summary>
        /// A tile dragged without being marked is dragged alone. The drag layer is moved to the
        /// window's corner, since the drag places its preview in window coordinates.
        /// </summary>
        void Tile_DragBegin(object sender, EventArgs e)
        {
            var tile = (TileView)sender;
            if (!tile.Mark)
            {
                ViewModel.ResetSelectedItems();
                tile.Mark = true;
                ViewModel.SelectedItem = tile.DataObject;
                SelectionUpdated();
            }
            // For example, a view placed at (200, 50) in its window gets a margin of (-200, -50),
            // so the layer's origin meets the window's.
            var origin = TranslatePoint(new Point(0, 0), Window.GetWindow(this));
            DragLayer.Margin = new Thickness(-origin.X, -origin.Y, 0, 0);
        }

        void TreeMap_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click on the bare treemap background clears the selection; clicks on tiles
            // arrive with another original source.
            if (e.OriginalSource != TreeMap)
                return;
            SideBarListView.SelectedItems.Clear();
            ViewModel.ResetSelectedItems();
            SelectionUpdated();
        }

        /// <summary>
        /// Mirrors the list's selection on the tiles and in the view model's selection.
        /// </summary>
        public void SideBarListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null)
                return;
            foreach (AbstractFSObject item in e.RemovedItems)
            {
                vm.SelectedItems.Remove(item);
                var tile = TreeMapCanvas.GetViewForFSObject(item);
                if (tile != null)
                    tile.Mark = false;
            }
            foreach (AbstractFSObject item in e.AddedItems)
            {
                // The check keeps an item from being listed twice when the tile has already added
                // it.
                if (!vm.SelectedItems.Contains(item))
                    vm.SelectedItems.Add(item);
                var tile = TreeMapCanvas.GetViewForFSObject(item);
                if (tile != null && !tile.Mark)
                    tile.Mark = true;
            }
            SelectionUpdated();
        }

        void SideBarListView_MouseDoubleClick(object sender, MouseButtonEventArgs e) => OpenFolder(sender, SideBarListView.SelectedItem as AbstractFSObject);

        /// <summary>
        /// A single selected folder is shown in the preview panel.
        /// </summary>
        void SelectionUpdated()
        {
            var vm = ViewModel;
            // Two selected items, or one file, give null, since the cast to ExistingFolder fails
            // for files.
            vm.PreviewFolder = vm.SelectedItems.Count == 1 ? vm.SelectedItems[0] as ExistingFolder : null;
            // The panel is only shown here; hiding it is left to ClosePreviewSidbarAnimation.
            if (vm.PreviewFolder != null)
                PreviewPanel.Visibility = Visibility.Visible;
            UpdateCaddyInfo();
        }

        /// <summary>
        /// Puts items in the caddy, leaving out those that may not be removed and those already in
        /// it or inside a folder in it; a folder replaces the items of its own that were in it.
        /// </summary>
        void AddToCaddy(IEnumerable<AbstractFSObject> items)
        {
            foreach (var item in items.ToList())
            {
                var tile = TreeMapCanvas.GetViewForFSObject(item);
                // A missing tile does not block an item; only a tile that reports it may not be
                // removed does.
                if (TreeMapCanvas.InTrash(item) || tile != null && !tile.IsRemovable)
                    continue;
                // For example, with a file inside folder A already in the caddy, adding A removes
                // that file and adds A in its place.
                scanner.Caddy.RemoveAll(c => IsInside(c, item));
                scanner.Caddy.Add(item);
                // A folder going to the caddy is also dropped from the navigation history.
                if (item is ExistingFolder folder)
                    ViewModel.RemoveFolderFromHistory(folder);
            }
            SideBarListView.SelectedItems.Clear();
            ViewModel.ResetSelectedItems();
            TreeMap.UpdateTrashState();
            SelectionUpdated();
        }

        static bool IsInside(AbstractFSObject item, AbstractFSObject folder)
        {
            // Starts at the parent, so an item is never inside itself.
            for (var p = item.parent; p != null; p = p.parent)
                if (p == folder)
                    return true;
            return false;
        }

        /// <summary>
        /// A folder counts as all the objects under it, a file as one.
        /// </summary>
        static ulong CountOf(AbstractFSObject item) => item is ExistingFolder folder ? (ulong)folder.allCount : 1;

        /// <summary>
        /// Counts the caddy again and shows its totals on the removal panel.
        /// </summary>
        void UpdateCaddyInfo()
        {
            var vm = ViewModel;
            if (vm == null || scanner == null)
                return;
            // The totals are zeroed and summed again from the caddy, not adjusted.
            scanner.SizeForRemove = scanner.CountForRemove = 0;
            foreach (var item in scanner.Caddy)
            {
                scanner.SizeForRemove += item.size;
                scanner.CountForRemove += CountOf(item);
            }
            vm.DragDropTargetLabel = Default_aspx.msg3665;
            vm.SelectedInfoString = Tools.sprintf(LocalizeString("msg3615"), scanner.SizeForRemove.StringFromSize(), scanner.CountForRemove);
            // The share of the scanned size as 0 to 1, e.g. 2 GB of 8 GB gives 0.25; a root size
            // of 0 gives 0 rather than a division by zero.
            vm.SelectedProgressValue = vm.RootSize > 0 ? (double)scanner.SizeForRemove / vm.RootSize : 0;
            vm.RemoveTitle = Default_aspx.msg2040;
            // Marks alone enable Remove, because Remove_Click first moves them into the caddy.
            vm.RemoveEnabled = scanner.Caddy.Count > 0 || vm.SelectedItems.Count > 0;
            vm.MenuShowInExplorerEnabled = vm.MenuMoveToTrashEnabled = vm.SelectedItems.Count > 0;
        }

        void AddToCaddy_Click(object sender, RoutedEventArgs e) => AddToCaddy(ViewModel.SelectedItems);

        void ShowInExplorer_Click(object sender, RoutedEventArgs e)
        {
            var item = ViewModel.SelectedItems.FirstOrDefault();
            if (item != null)
                Utils.SelectInExplorer(item.fileName);
        }

        /// <summary>
        /// Marked items join the caddy; the chosen way of removal then starts the removal of the
        /// whole caddy.
        /// </summary>
        void Remove_Click(object sender, RoutedEventArgs e)
        {
            // Marked items join first, so Remove works without an explicit drop; an empty caddy
            // ends here.
            AddToCaddy(ViewModel.SelectedItems);
            if (scanner.Caddy.Count == 0)
                return;
            removeWindow = new RemoveSelectorWindow { Owner = Window.GetWindow(this) };
            // Items taken out in the dialog lower the totals at once, while it is still open.
            removeWindow.RemoveItemEvent += (item, args) =>
            {
                scanner.SizeForRemove -= ((AbstractFSObject)item).size;
                scanner.CountForRemove -= CountOf((AbstractFSObject)item);
            };
            removeWindow.ResetAllEvent += (o, args) =>
            {
                scanner.Caddy.Clear();
                scanner.SizeForRemove = scanner.CountForRemove = 0;
            };
            // The dialog blocks; its choices are read after it closes, before the reference is
            // dropped.
            bool ok = removeWindow.ShowDialog() == true;
            var removeParams = new RemoveParams { RemoveType = removeWindow.removeType, MovePath = removeWindow.movePath, ScanPath = scanner.scannedPath };
            removeWindow = null;
            TreeMap.UpdateTrashState();
            // Recounts from the caddy, replacing the totals the dialog's events adjusted.
            UpdateCaddyInfo();
            // The removal starts only when the dialog was confirmed, a removal type was chosen and
            // items remain in the caddy.
            if (ok && removeParams.RemoveType != RmType.rmNone && scanner.Caddy.Count > 0)
                Global.Instance.MainCommand.StartProcessWithView(new CleanUpProcessViewModel(removeParams));
        }

        void DiskInfo_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.RootDisk == null)
                return;
            // A disk info window already open is closed first, so only one is shown.
            diskInfoWindow?.Close();
            diskInfoWindow = new SourceInfoWindow { Owner = Window.GetWindow(this) };
            diskInfoWindow.Disk = ViewModel.RootDisk;
            diskInfoWindow.Closed += (o, args) => diskInfoWindow = null;
            diskInfoWindow.Show();
        }
    }

    /// <summary>
    /// Shows a byte count as a readable size.
    /// </summary>
    public class SizeStringConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not a ulong, null or a long included, gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ulong size ? size.StringFromSize() : "";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
