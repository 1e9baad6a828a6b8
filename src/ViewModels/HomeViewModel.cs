/*
 * Builds a fixed side menu of group headings and tool items and keeps the screen of the picked
 * tool in SelectedViewModel. Selection always runs through Select, which hands the item to the
 * side view command and then reads SelectedViewModel back to decide which menu item stays
 * highlighted. Side tree notices, SwitchToExtras and the constructor all end in Select. Nearly
 * every toolbar, disk, scan and notification callback is passed on to the selected screen. For
 * those with a base version, the base handles the call when no screen is selected.
 */
using DD.classes;
using DD.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DD.ViewModels
{
    /// <summary>
    /// The home screen: owns the side menu of tools and the tool screen picked in it, and hands
    /// the toolbar and disk events to that screen.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared by every selection; it receives the menu item and sets up the tool screen for it.
        /// </summary>
        private readonly SideViewCommand sideViewCommand;
        /// <summary>
        /// The menu item last accepted by Select, used to ignore repeated notices and to restore
        /// the highlight when a switch is refused.
        /// </summary>
        private SideMenuItem selectedItem;
        private BaseViewModel selectedViewModel;
        /// <summary>
        /// Backs RetrivingProgressVisible; the flag is only changed by the two show and hide
        /// methods below or by the property setter.
        /// </summary>
        private bool retrivingProgressVisible;

        public HomeViewModel()
        {
            sideViewCommand = new SideViewCommand(this);
            // Headings and tools share one flat list, and the order matters: Select in the
            // constructor picks by index.
            SideMenuCollection = new ObservableCollection<SideMenuItem>
            {
                Group("Storage devices"),
                Item("All storage", MainViewMode.mStorage, "SideBarStorageIcon"),
                Item("Hardware disks", MainViewMode.mStorageHW, "SideBarStorageIcon"),
                Item("Logical volumes", MainViewMode.mStorageLV, "SideBarStorageIcon"),
                Item("RAID", MainViewMode.mStorageRaids, "SideBarStorageIcon"),
                Item("Network (SSH)", MainViewMode.mStorageSSH, "SideBarStorageIcon"),
                Group("Extras"),
                Item("Recent sessions", MainViewMode.mSession, "SideBarSessionIcon"),
                Item("Byte-to-byte backup", MainViewMode.mBackup, "SideBarBackupIcon"),
                Item("Data protection", MainViewMode.mProtect, "SideBarProtectIcon"),
                Item("Disk health (S.M.A.R.T.)", MainViewMode.mSMART, "SideBarSmartIcon"),
                Item("Clean up", MainViewMode.mCleaner, "SideBarCleanupIcon"),
                Item("Find duplicates", MainViewMode.mDuplicates, "SideBarDuplicatesIcon"),
                Item("Video reconstruction", MainViewMode.mGPRecovery, "SideBarGPRIcon"),
            };
            // Index 0 is the "Storage devices" heading, so index 1, "All storage", is the first
            // screen shown; force makes the command run even though nothing is selected yet.
            Select(SideMenuCollection[1], true);
        }

        /// <summary>
        /// Headings have type None and are disabled, and Select is never reached for them from the
        /// side tree because group items are skipped there.
        /// </summary>
        static SideMenuItem Group(string title) => new SideMenuItem { Title = title, Type = MainViewMode.None, IsGroupItem = true, IsBoldItem = true, IsEnabled = false };

        /// <summary>
        /// The icon is looked up once when the menu is built, by the same key kept in IconKey.
        /// </summary>
        static SideMenuItem Item(string title, MainViewMode mode, string iconKey) =>
            new SideMenuItem { Title = title, Type = mode, IsEnabled = true, IconKey = iconKey, Icon = Utils.FindImageByName(iconKey) };

        /// <summary>
        /// The tool screen shown beside the side menu. The screen being replaced is told it is
        /// closing, the new one sets up the shared toolbar.
        /// </summary>
        public BaseViewModel SelectedViewModel
        {
            get => selectedViewModel;
            set
            {
                // The old screen is told it is closing even when the same screen is assigned
                // again; it then gets UpdateControls as well.
                selectedViewModel?.WillClosingView();
                selectedViewModel = value;
                // A screen that already has a parent keeps it; only a screen without one is
                // attached to the home model.
                if (selectedViewModel != null && selectedViewModel.ParentModel == null)
                {
                    selectedViewModel.ParentModel = this;
                }
                OnPropertyChanged("SelectedViewModel");
                // The new screen sets up the toolbar and navigation buttons only after it is
                // stored and announced, so its updates apply to the screen now shown.
                selectedViewModel?.UpdateControls();
                selectedViewModel?.UpdateNaviControls();
            }
        }

        public bool RetrivingProgressVisible
        {
            get => retrivingProgressVisible;
            // The notice is raised on every assignment, even when the value does not change.
            set { retrivingProgressVisible = value; OnPropertyChanged("RetrivingProgressVisible"); }
        }

        public void ShowRetrivingProgress() => RetrivingProgressVisible = true;

        public void HideRetrivingProgress() => RetrivingProgressVisible = false;

        /// <summary>
        /// Opens the tool of the given mode with an object to work on (a disk or a session path);
        /// the side command takes the object from the menu item once.
        /// </summary>
        public void SwitchToExtras(MainViewMode mode, object representedObject)
        {
            // The first menu item whose Type is a MainViewMode equal to mode; headings have type
            // None.
            var item = SideMenuCollection.FirstOrDefault(x => x.Type is MainViewMode m && m == mode);
            // An unknown mode leaves the menu and the shown screen unchanged.
            if (item == null) return;
            // Stored on the item before Select, so the side command finds it when it builds the
            // screen.
            item.RepresentedObject = representedObject;
            // force is set so the tool is opened again with the new object even if it is already
            // the selected item.
            Select(item, true);
        }

        /// <summary>
        /// Called by the side tree when its selection changes; a repeated notice for the item
        /// already shown is ignored.
        /// </summary>
        public override void SideMenuSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Headings are ignored, and so is the item already selected, which breaks the loop
            // where updating IsSelected raises the same notice again.
            if (sender is SideMenuItem item && item != selectedItem && !item.IsGroupItem)
            {
                Select(item, false);
            }
        }

        void Select(SideMenuItem item, bool force)
        {
            // Without force, picking the item already shown does nothing.
            if (item == selectedItem && !force) return;
            // Remembered to tell whether the command actually replaced the screen.
            var shown = SelectedViewModel;
            // The command gets the item itself and is expected to set SelectedViewModel when the
            // switch goes ahead.
            sideViewCommand.Execute(item);
            // A refused protection prompt leaves the shown tool; the menu goes back to its item.
            if (item.Type is MainViewMode m && m == MainViewMode.mProtect && SelectedViewModel == shown)
                item = selectedItem;
            // After the check above, item may be the previous selection, so a refused switch keeps
            // the old item marked.
            selectedItem = item;
            foreach (var i in SideMenuCollection)
            {
                // Every other item is cleared, so at most one menu item shows as selected.
                i.IsSelected = i == item;
            }
            // The screen receives the accepted item with no event arguments, so its handler must
            // allow a null e.
            SelectedViewModel?.SideMenuSelectedItemChanged(item, null);
        }

        /// <summary>
        /// Closing the home view closes only the screen currently shown.
        /// </summary>
        public override void WillClosingView() => SelectedViewModel?.WillClosingView();
        public override void UpdateControls() => SelectedViewModel?.UpdateControls();
        public override void UpdateNaviControls() => SelectedViewModel?.UpdateNaviControls();
        public override void ReloadDiskListAction() => SelectedViewModel?.ReloadDiskListAction();
        public override void DiskAdded(DiskInfoWrapper diw) => SelectedViewModel?.DiskAdded(diw);
        public override void DiskRemoved(DiskInfoWrapper diw) => SelectedViewModel?.DiskRemoved(diw);
        public override void DiskChanged(DiskInfoWrapper diw) => SelectedViewModel?.DiskChanged(diw);
        public override void DiskEnumStart() => SelectedViewModel?.DiskEnumStart();
        public override void DiskEnumEnd() => SelectedViewModel?.DiskEnumEnd();
        /// <summary>
        /// With no screen selected this returns true.
        /// </summary>
        public override bool OnScanProgress(DDCore.Range range) => SelectedViewModel?.OnScanProgress(range) ?? true;
        public override void OnScanComplete(string error) => SelectedViewModel?.OnScanComplete(error);
        /// <summary>
        /// Notification buttons go to the shown screen; with none, the base handles them.
        /// </summary>
        public override void NotificationMainAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.NotificationMainAction(sender, args); else base.NotificationMainAction(sender, args); }
        public override void NotificationCloseAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.NotificationCloseAction(sender, args); else base.NotificationCloseAction(sender, args); }
        /// <summary>
        /// These calls have no base fallback and do nothing when no screen is selected.
        /// </summary>
        public override void MainSegmentedControlSelectionChanged(int selectedIndex, HandledEventArgs args) => SelectedViewModel?.MainSegmentedControlSelectionChanged(selectedIndex, args);
        public override void ValidateContextMenu(ContextMenu menu, DiskInfoWrapper obj, HandledEventArgs args) => SelectedViewModel?.ValidateContextMenu(menu, obj, args);
        /// <summary>
        /// From here on every toolbar action follows the same rule: the selected screen handles it,
        /// or the base version runs when there is none.
        /// </summary>
        public override void HomeAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.HomeAction(sender, args); else base.HomeAction(sender, args); }
        /// <summary>
        /// Back and forward navigation belong to the screen shown, not to the side menu.
        /// </summary>
        public override void BackAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.BackAction(sender, args); else base.BackAction(sender, args); }
        public override void ForwardAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ForwardAction(sender, args); else base.ForwardAction(sender, args); }
        /// <summary>
        /// Start, stop, pause and resume reach only the shown tool, so a tool being closed gets
        /// them only until SelectedViewModel changes.
        /// </summary>
        public override void StartAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.StartAction(sender, args); else base.StartAction(sender, args); }
        public override void StopAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.StopAction(sender, args); else base.StopAction(sender, args); }
        public override void LoadSessionAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.LoadSessionAction(sender, args); else base.LoadSessionAction(sender, args); }
        public override void PauseAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.PauseAction(sender, args); else base.PauseAction(sender, args); }
        public override void ResumeAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ResumeAction(sender, args); else base.ResumeAction(sender, args); }
        public override void SkipAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.SkipAction(sender, args); else base.SkipAction(sender, args); }
        public override void RestartAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.RestartAction(sender, args); else base.RestartAction(sender, args); }
        /// <summary>
        /// Dialog answers go to the shown screen; args lets it mark the action as handled.
        /// </summary>
        public override void OKAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.OKAction(sender, args); else base.OKAction(sender, args); }
        public override void CancelAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.CancelAction(sender, args); else base.CancelAction(sender, args); }
        public override void YESAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.YESAction(sender, args); else base.YESAction(sender, args); }
        public override void NOAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.NOAction(sender, args); else base.NOAction(sender, args); }
        /// <summary>
        /// Saving is done by whichever tool is shown.
        /// </summary>
        public override void SaveAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.SaveAction(sender, args); else base.SaveAction(sender, args); }
        public override void MainAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.MainAction(sender, args); else base.MainAction(sender, args); }
        public override void ViewLogAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ViewLogAction(sender, args); else base.ViewLogAction(sender, args); }
        public override void SecondaryAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.SecondaryAction(sender, args); else base.SecondaryAction(sender, args); }
        public override void PreviewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.PreviewAction(sender, args); else base.PreviewAction(sender, args); }
        public override void HexAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.HexAction(sender, args); else base.HexAction(sender, args); }
        /// <summary>
        /// Sort and search use the shown screen's own data.
        /// </summary>
        public override void SortAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.SortAction(sender, args); else base.SortAction(sender, args); }
        public override void SearchAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.SearchAction(sender, args); else base.SearchAction(sender, args); }
        /// <summary>
        /// View style switches apply to the shown screen's result lists.
        /// </summary>
        public override void TableViewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.TableViewAction(sender, args); else base.TableViewAction(sender, args); }
        public override void IconViewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.IconViewAction(sender, args); else base.IconViewAction(sender, args); }
        public override void ResetAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ResetAction(sender, args); else base.ResetAction(sender, args); }
        public override void ReloadAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ReloadAction(sender, args); else base.ReloadAction(sender, args); }
        public override void OpenSessionAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.OpenSessionAction(sender, args); else base.OpenSessionAction(sender, args); }
        public override void OpenFileAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.OpenFileAction(sender, args); else base.OpenFileAction(sender, args); }
        /// <summary>
        /// Quit also goes to the shown screen first, so it can handle its own work before the base
        /// is reached.
        /// </summary>
        public override void QuitAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.QuitAction(sender, args); else base.QuitAction(sender, args); }
        /// <summary>
        /// Interrupting stops the current operation of the shown tool only.
        /// </summary>
        public override void InterruptCurrentOperation(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.InterruptCurrentOperation(sender, args); else base.InterruptCurrentOperation(sender, args); }
        public override void MountResultsAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.MountResultsAction(sender, args); else base.MountResultsAction(sender, args); }
        public override void PlainViewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.PlainViewAction(sender, args); else base.PlainViewAction(sender, args); }
        public override void StructViewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.StructViewAction(sender, args); else base.StructViewAction(sender, args); }
        public override void ReloadSmartInfoAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ReloadSmartInfoAction(sender, args); else base.ReloadSmartInfoAction(sender, args); }
        /// <summary>
        /// A source that disconnects is reported to the shown screen only; other tools are not
        /// told.
        /// </summary>
        public override void SourceDisconnectedAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.SourceDisconnectedAction(sender, args); else base.SourceDisconnectedAction(sender, args); }
        public override void ShowPreviewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ShowPreviewAction(sender, args); else base.ShowPreviewAction(sender, args); }
        public override void ClosePreviewAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ClosePreviewAction(sender, args); else base.ClosePreviewAction(sender, args); }
        /// <summary>
        /// Preview and hex requests are passed on the same way; with no screen, the base handles
        /// them.
        /// </summary>
        public override void ShowHexAction(object sender, HandledEventArgs args) { if (SelectedViewModel != null) SelectedViewModel.ShowHexAction(sender, args); else base.ShowHexAction(sender, args); }
    }
}
