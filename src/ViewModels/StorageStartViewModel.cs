/*
 * Drives the storage start screen that lists disks. Selection changes set the scan button, its
 * label and the BitLocker panel, and MainAction routes the chosen disk. An SSH entry connects, a
 * volume shadow refreshes, a lost-partition scan runs in a modal window, and any other scan opens
 * a StorageResultViewModel. Settings such as sort order and hidden devices come from
 * RegistryHelper. The side-menu mode decides whether the normal disk list or the NAS-via-SSH view
 * is shown.
 */
using AT.MIN;
using DD.classes;
using DD.Commands;
using DD.Resources.Strings;
using DD.Views;
using DD.Windows;
using DiskDrill.GA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using DDCore;
using System.Windows.Threading;

namespace DD.ViewModels
{
    public class StorageStartViewModel : StorageStartBaseViewModel
    {
        public StorageStartViewModel(HomeViewModel home)
        {
            homeViewModel = home;

            DiskListCmd = new StorageCommand(this);

            ScanMethods = new List<StorageScanMethod>();

            AttachButtonLabel = Default_aspx.msg2775;

            // A stored value below 4 makes SortDirection true, so the default 0 gives true and 5
            // gives false.
            int sortdir = RegistryHelper.GetIntValue("LastDiskSort", 0);
            SortDirection = sortdir < 4;

            ShowHiddenStoragesVisible = true;
            ShowHiddenStorages = RegistryHelper.GetIntValue("ShowHiddenDevices", 0) == 1;
        }

        public override void WillClosingView()
        {
            base.WillClosingView();
            // The selection is kept in CurrentItem before the view closes, and the notification
            // shown by UpdateNaviControls is closed with it.
            CurrentItem = SelectedItem;

            if (AppstatNotification != null)
            {
                Global.Instance.CloseNotification(AppstatNotification);
            }
        }

        public override void UpdateNaviControls()
        {
            base.UpdateNaviControls();

            // This is re-read on every navigation so a change written to the registry elsewhere
            // shows up here.
            ShowHiddenStorages = RegistryHelper.GetIntValue("ShowHiddenDevices", 0) == 1;
            if (AppstatNotification != null)
            {
                // The offset is set before showing so the notification appears in the right place.
                Global.Instance.NotificationsOffset = new Thickness(80, 0, 0, 63);
                Global.Instance.ShowNotification(AppstatNotification);
            }
        }

        /// <summary>
        /// Order matters: a locked BitLocker disk hides the scan button and stops here before the
        /// SSH check. CheckSSH also sets the button label. Otherwise the button shows only when the
        /// disk's scan method list is not null.
        /// </summary>
        public override void SelectionChanged()
        {
            base.SelectionChanged();

            UpdateControls();
            CheckShowedInSeparateWindow();

            if (CheckBitLocker())
            {
                ScanButtonVisible = false;
                return;
            }

            if (CheckSSH())
            {
                ScanButtonVisible = true;
                return;
            }

            if (SelectedItem != null)
                ScanButtonVisible = SelectedItem.dInfo.availableScanMethods() != null;
        }

        public override void UpdateControls()
        {
            base.UpdateControls();

            if (SelectedItem == null)
                return;

            UpdateLastSessionLabel();
        }

        /// <summary>
        /// DetailInfoWindow instances owned by the main window are compared by dInfo reference; a
        /// match hides the inline disk info so the same disk is not shown twice.
        /// </summary>
        void CheckShowedInSeparateWindow()
        {
            if (SelectedItem != null && DiskInfoVisibility)
            {
                foreach (var window in Global.Instance.MainWindow.OwnedWindows)
                {
                    if (window is DetailInfoWindow)
                        if ((window as DetailInfoWindow).CurrentItem.dInfo ==
                            SelectedItem.dInfo)
                            DiskInfoVisibility = false;
                }
            }
        }

        public override void MainAction(object sender, HandledEventArgs args)
        {
            ScanObject so;
            ScanType type;
            StorageResultViewModel VM;

            // When isDokanInstalled is false and the app is not portable, a warning is shown. A
            // None result, from dismissing the dialog, or a No result cancels, and No also opens a
            // mail link. Any other answer continues.
            if (!Mounter.isDokanInstalled && !Global.Instance.IsPortable)
            {
                MessageBoxResult res = CustomMessageBox.ShowHtmlYesNo(Default_aspx.msg3325, Default_aspx.msg3327,
                    Default_aspx.msgok, Default_aspx.msg0258, MessageBoxImage.Warning);

                if (res == MessageBoxResult.None)
                {
                    args.Handled = true;
                    return;
                }
                else if (res == MessageBoxResult.No)
                {
                    args.Handled = true;
                    Utils.OpenUrl("mailto:help@support.example");

                    return;
                }
            }

            // "Add new" placeholder entries start nothing here.
            if (SelectedItem != null && SelectedItem.DiskType == DiskType.AddNew)
                return;

            // SSH entries connect instead of scanning; the outcome arrives in
            // OnSSHConnectComplete.
            if (SelectedItem != null && SelectedItem.DiskType == DiskType.SSH)
            {
                SelectedItem.dInfo.connectSSH(OnSSHConnectComplete);
                return;
            }
            if (SelectedItem != null && SelectedItem.DiskType == DiskType.VolumeShadow)
            {
                DisksEnumerator.shared.refreshDisks(SelectedItem.dInfo, (string error, DiskInfo disk) =>
                {
                    Utils.ExecuteActionInMainThread(() => { });
                });
                return;
            }

            base.MainAction(sender, args);

            // The sender may be a ready ScanObject, a bare ScanType, or anything else. The latter
            // two start a QuickScan object for SelectedItem, and a ScanType then overrides Args.
            // For example, sender FindLostPartition gives Args FindLostPartition, which leads to
            // ScanLostPartition below.
            if (sender is ScanObject)
                so = (ScanObject)sender as ScanObject;
            else
                so = new ScanObject() { Args = ScanType.QuickScan, Item = SelectedItem };

            if (sender is ScanType)
            {
                type = (ScanType)sender;
                so.Args = type;
            }

            if (so == null || so.Item == null || so.Item.dInfo == null)
            {
                Logger.Info("oops, StorageStartViewModel error: ScanObject is null");
                return;
            }

            // A false result means the user declined to scan a disk with BitLocker partitions.
            if (!CheckForBitlocker(so))
                return;

            try
            {
                // If the disk belongs to a RAID other than itself, the user may switch the scan to
                // that RAID. Yes replaces both the scan item and the selection. Any exception
                // abandons the action and is logged only in verbose mode.
                var parentRaid = so.Item.dInfo.lastChildRaid;
                if (parentRaid != null && parentRaid != so.Item.dInfo)
                {
                    if (CustomMessageBox.ShowYesNo(Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3688"), parentRaid.label), Default_aspx.msg3689,
                        Default_aspx.msg3690, Default_aspx.msgyes, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        so.Item = new DiskInfoWrapper(parentRaid);
                        SelectedItem = so.Item;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsVerbose)
                    Logger.Info(ex.Message);
                return;
            }

            if ((ScanType)so.Args == ScanType.FindLostPartition)
            {
                ScanLostPartition(so);
                return;
            }

            if (so.Item == null && SelectedItem == null)
                return;
            // The result view is shown before StartAction so that the new view model is already on
            // screen when the scan begins.
            CurrentItem = SelectedItem;

            VM = new StorageResultViewModel();
            Global.Instance.MainCommand.ShowResultsWithView(VM);
            VM.StartAction(so, args);
        }
        public override void LoadSessionAction(object sender, HandledEventArgs args)
        {
            // The event is marked handled before the last session is loaded.
            args.Handled = true;

            base.LoadLastSession();
            base.LoadSessionAction(sender, args);
        }

        public override void SideMenuSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            base.SideMenuSelectedItemChanged(sender, e);

            // Storage modes show the normal list and sidebar. SSH mode hands visibility to
            // ShowNASviaSSH and changes the attach label. Other MainViewMode values change neither
            // but still reload. Non-MainViewMode types skip the reload.
            if (sender is SideMenuItem)
            {
                SelectedSideMenuItem = (SideMenuItem)sender;

                if (SelectedSideMenuItem.Type is MainViewMode)
                {
                    switch ((MainViewMode)SelectedSideMenuItem.Type)
                    {
                        case MainViewMode.mStorage:
                        case MainViewMode.mStorageHW:
                        case MainViewMode.mStorageLV:
                        case MainViewMode.mStorageO:
                        case MainViewMode.mStorageRaids:

                            DiskListVisible = SideBarInfoVisible = true;

                            SSHEmptyPlaceholderVisible = false;
                            AttachButtonLabel = Default_aspx.msg2775;
                            break;

                        case MainViewMode.mStorageSSH:

                            ShowNASviaSSH();
                            AttachButtonLabel = Default_aspx.msg3675;
                            break;
                    }

                    ReloadData();
                }
            }
        }

        public override void UpdateLastSessionLabel()
        {
            base.UpdateLastSessionLabel();
        }
        public override void ReloadDiskListAction()
        {
            base.ReloadDiskListAction();

            // The direct cast requires SelectedSideMenuItem to be set and its Type to be a
            // MainViewMode.
            if ((MainViewMode)SelectedSideMenuItem.Type == MainViewMode.mStorageSSH)
                ShowNASviaSSH();

            ReloadData();
            OnPropertyChanged("StorageCountString");
        }

        public override void DiskEnumStart()
        {
            base.DiskEnumStart();
            // When no disks exist yet, a one-shot timer (due 1000 ms, period Infinite) checks
            // again after a second. It disposes itself and posts the check to the UI dispatcher. A
            // list that is still empty hides the empty placeholder and shows tips.
            if (Global.Instance.DisksList.Count() == 0)
            {
                Timer timer = null;
                timer = new Timer((obj) => {
                    timer.Dispose();
                    var like = new Action(() =>
                    {
                        if (Global.Instance.DisksList.Count() == 0)
                        {
                            EmptyPlaceHolderVisible = false;
                            TipsVisible = true;
                        }
                        else
                        {
                            TipsVisible = false;
                        }
                    });
                    Application.Current?.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, like);
                }, null, 1000, Timeout.Infinite);
            }
            else
            {
                TipsVisible = false;
            }
        }
        /// <summary>
        /// Defaults to false; the setter also raises OnPropertyChanged alongside the dependency
        /// property change.
        /// </summary>
        public static DependencyProperty SSHEmptyPlaceholderVisibleProperty = DependencyProperty.Register("SSHEmptyPlaceholderVisible", typeof(bool), typeof(StorageStartViewModel), new PropertyMetadata(false));
        public bool SSHEmptyPlaceholderVisible
        {
            get { return (bool)GetValue(SSHEmptyPlaceholderVisibleProperty); }
            set
            {
                SetValue(SSHEmptyPlaceholderVisibleProperty, value);
                OnPropertyChanged("SSHEmptyPlaceholderVisible");
            }
        }

        /// <summary>
        /// Returns true only for a disk in the NAS mask whose type is SSH, AddNew or VolumeShadow,
        /// with a label chosen for volume shadows or for the other two. Any other selected disk
        /// gets the normal scan label and false. With no selection the label is left unchanged.
        /// </summary>
        bool CheckSSH()
        {
            if (SelectedItem != null)
            {
                if (BaseDiskListView.NAS_MASK.HasFlag(BaseDiskListView.diskMask(SelectedItem.dInfo)))
                {
                    if (SelectedItem.DiskType == DiskType.SSH || SelectedItem.DiskType == DiskType.AddNew || SelectedItem.DiskType == DiskType.VolumeShadow)
                    {
                        ScanButtonLabel = SelectedItem.DiskType == DiskType.VolumeShadow ? Default_aspx.msg3699 : Default_aspx.msg3682;
                        return true;
                    }
                }

                ScanButtonLabel = Default_aspx.msg2706;
            }
            return false;
        }

        void OnSSHConnectComplete(string error)
        {
            // The callback is marshalled to the main thread before any UI is touched. A null or
            // empty error shows nothing.
            Utils.ExecuteActionInMainThread(() => {
                if (!string.IsNullOrEmpty(error))
                {
                    var t = "Connect failed.";
                    CustomMessageBox.Show($"Error: {error}", t, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } );
        }

        void ShowNASviaSSH()
        {
            // With no disks in the SSH group, the list and sidebar are hidden, the SSH placeholder
            // is shown and the count is zeroed. StorageCountString is raised by hand so its
            // binding refreshes.
            if (Global.Instance.DisksList.FindAll(x => x.GroupOrder == DiskTypeGroup.DTGSSH).Count == 0)
            {
                SideBarInfoVisible = false;
                EmptyPlaceHolderVisible = false;
                SSHEmptyPlaceholderVisible = true;
                DiskListVisible = false;
                StorageCount = 0;
                OnPropertyChanged("StorageCountString");
                return;
            }

            SSHEmptyPlaceholderVisible = false;
            SideBarInfoVisible = true;
            DiskListVisible = true;
        }

        public void NewNetworkConnection()
        {
            // The overlay covers the main window while the modal dialog runs; ShowDialog blocks
            // until the dialog closes.
            OverlayVisible = true;
            var form = new NewConnectionWindow();
            form.Owner = Global.Instance.MainWindow;
            form.ShowDialog();
            OverlayVisible = false;
        }

        public void MountImage()
        {
            // In SSH mode the attach button opens a new network connection. In every other case it
            // runs the main attach command.
            if (SelectedSideMenuItem.Type is MainViewMode)
            {
                MainViewMode mode = (MainViewMode)SelectedSideMenuItem.Type;

                if (mode == MainViewMode.mStorageSSH)
                {
                    NewNetworkConnection();
                    return;
                }
            }

            Global.Instance.MainCommand.Execute(MainMenuCommands.mmAttach);
        }

        void ScanLostPartition(ScanObject so)
        {
            FindLostPartitionWindow FLPWmd = null;

            try
            {
                if (so == null || so.Item == null || so.Item.dInfo == null)
                {
                    return;
                }

                // The scanner works from DisksEnumerator.shared.selected, so the disk is set there
                // before telemetry and the scan start.
                DisksEnumerator.shared.selected = so.Item.dInfo;

                if (DisksEnumerator.shared.selected == null)
                {
                    return;
                }

                Console.WriteLine("start lost partition scan");
                Telemetry.setStartNewScan();
                Telemetry.ScanDisk("partitions", DisksEnumerator.shared.selected);

                FLPWmd = new FindLostPartitionWindow();

                // If setting up the window fails, the overlay is cleared and no scan is started.
                try
                {
                    FLPWmd.InitUI();
                    FLPWmd.Owner = Global.Instance.MainWindow;
                    OverlayVisible = true;
                    FLPWmd.Title = DDCore.Localizer.LocalizeString.Invoke("msg3053");
                    FLPWmd.txtProgress.Text =
                        Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg2942"),
                        DisksEnumerator.shared.selected.label);
                    FLPWmd.DisklLabel = DisksEnumerator.shared.selected.label;
                    FLPWmd.InProgress = true;
                    ProgressBarVisible = false;
                }
                catch (Exception ex)
                {
                    OverlayVisible = false;
                    Console.WriteLine("ScanLostPartition exception: {0}", ex.Message);
                    return;
                }

                // The scan starts before ShowDialog, so callbacks can reach the window as soon as
                // it opens. Each progress range goes to the global progress and to the window, and
                // the window's UpdateProgress result is returned to the scanner. Completion calls
                // ScanComplete whether or not there was an error.
                Scanner.shared.beginScan(ScanType.FindLostPartition, (range) =>
                {
                    Global.Instance.SetProgressValue(range);
                    return FLPWmd.UpdateProgress(range);
                }, (error) =>
                {
                    if (error != null)
                        Console.WriteLine("lost partition error:" + error);
                    else
                        Console.WriteLine("lost partition complete");

                    FLPWmd.ScanComplete();
                });

                FLPWmd.ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine("ScanLostPartition exception: " + ex.Message);
            }

            // This runs after the modal window closes or after an outer exception, so the overlay
            // is always removed on those paths.
            OverlayVisible = false;
        }

        public void ShowSeparateWindowDiskInfo(object sender, EventArgs args)
        {
            DiskInfoVisibility = false;

            // The sender must be a DiskInfoWrapper, because the direct cast throws otherwise. The
            // window is modeless and linked to the wrapper through InfoWindow. Its CloseEvent
            // handler restores the inline info.
            var view = (DiskInfoWrapper)sender;
            var wnd = new DetailInfoWindow();
            wnd.Owner = Global.Instance.MainWindow;
            wnd.CurrentItem = view;
            view.InfoWindow = wnd;

            wnd.UpdateInfo();

            wnd.CloseEvent += new EventHandler(CloseInfoWindowAction);

            wnd.Show();

            view.InfoWindow = wnd;
        }

        public void CloseInfoWindowAction(object sender, EventArgs args)
        {
            var view = (DiskInfoWrapper)sender;

            // The inline info comes back only when the closed window showed the currently selected
            // disk.
            view.InfoWindow = null;

            if (SelectedItem != null && view.dInfo == SelectedItem.dInfo)
                if (!DiskInfoVisibility)
                    DiskInfoVisibility = true;
        }

        public void BitlockerUnlockAction(object sender, EventArgs args)
        {
            SelectedItem.UnlockBitLocker();
        }

        bool CheckBitLocker()
        {
            if (SelectedItem != null)
                return (BitlockerPanelVisibility = SelectedItem.BitLocker == BitLockerState.Locked);
            return false;
        }

        bool CheckForBitlocker(ScanObject so)
        {
            bool haveBitlocker = false;

            try
            {
                // Each child partition is wrapped to read its BitLocker state. The first Encrypted
                // or Locked child triggers a prompt. Only a Yes answer lets the scan continue.
                for (int i = 0; i < so.Item.dInfo.children.Count(); i++)
                {
                    DiskInfoWrapper d = new DiskInfoWrapper(so.Item.dInfo.children[i]);
                    if (d.BitLocker == BitLockerState.Encrypted || d.BitLocker == BitLockerState.Locked)
                    {
                        haveBitlocker = true;
                        break;
                    }
                }

                if (!haveBitlocker)
                    return true;

                if (CustomMessageBox.ShowYesNo(Default_aspx.msg3409, Default_aspx.msg3408, Default_aspx.msgyes, Default_aspx.msg3410, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return false;
            }
            catch (Exception e)
            {
                // After an exception the method falls through to true, so the scan goes ahead.
                Console.WriteLine("Exception CheckForBitlocker: " + e.Message);
            }

            return true;
        }

        public void BackupDevice()
        {
            // Both this and ConfigureProtect pass the current selection to the extras screen of
            // the requested mode.
            homeViewModel.SwitchToExtras(MainViewMode.mBackup, SelectedItem);
        }

        public void ConfigureProtect()
        {
            homeViewModel.SwitchToExtras(MainViewMode.mProtect, SelectedItem);
        }

        public void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double windowWidth = Global.Instance.MainWindow.ActualWidth;
            // Thickness is a struct, so a copy is changed and written back. The left offset is
            // |width/2 − 200|, e.g. width 1000 gives 300 and width 300 gives |150 − 200| = 50.
            Thickness NotificationsOffset = Global.Instance.NotificationsOffset;
            NotificationsOffset.Left = Math.Abs(windowWidth / 2 - 200);
            Global.Instance.NotificationsOffset = NotificationsOffset;
        }
    }

   

}
