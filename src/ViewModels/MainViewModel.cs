/*
 * Top-level view model that owns the home view and switches CurrentViewModel between home, results
 * and other screens. It registers itself in Global, hooks the disk enumerator callbacks and starts
 * watching. It then keeps Global.Instance.DisksList in step on the main thread and passes each
 * add, change or removal to the current view model. Command actions go either to the current view
 * model or to the home view's selected view model. A dispatcher timer sends a SMART reload command
 * every five minutes.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DD.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Setting this through the property also makes it the current view; BackAction and
        /// HomeAction clear the field directly so the shown view is left alone.
        /// </summary>
        private BaseViewModel resultsViewModel;

        public HomeViewModel HomeVM { get; set; }
        public BaseViewModel ResultsViewModel 
        {
            get => resultsViewModel;
            set 
            { 
                resultsViewModel = value;
                CurrentViewModel = resultsViewModel;
            }
        }
        /// <summary>
        /// True until the first disk enumeration ends; it limits the boot-disk protection step in
        /// DiskEnumEnd_CallBack to that first pass.
        /// </summary>
        private bool runOnes { get; set; } = true;

        public MainViewModel()
        {
            // The command and the Global references are set before the enumerator callbacks are
            // hooked up and startWatch is called, so callbacks that read Global find them set.
            Global.Instance.MainCommand = new Commands.DDWindowCommand(this);
            
            HomeVM = new HomeViewModel();
            Global.Instance.MainModel = this;
            Global.Instance.HomeModel = HomeVM;

            CurrentViewModel = HomeVM;

            // All five callbacks are assigned before startWatch, so the first detection pass
            // reaches them.
            DDCore.DisksEnumerator.shared.detectionStartCallback = DiskEnumStart_CallBack;
            DDCore.DisksEnumerator.shared.detectionEndCallback = DiskEnumEnd_CallBack;
            DDCore.DisksEnumerator.shared.addedCallback = DiskEnumAdd_CallBack;
            DDCore.DisksEnumerator.shared.removedCallback = DiskEnumDelete_CallBack;
            DDCore.DisksEnumerator.shared.changedCallback = DiskEnumChange_CallBack;
            DDCore.DisksEnumerator.shared.startWatch();

            RunRegularUpdateSmartAttributes();
        }

        /// <summary>
        /// Progress goes to the current view, or to the base handling when there is none;
        /// completion is dropped when there is no current view.
        /// </summary>
        public override bool OnScanProgress(DDCore.Range range) => CurrentViewModel?.OnScanProgress(range) ?? base.OnScanProgress(range);
        public override void OnScanComplete(string error) => CurrentViewModel?.OnScanComplete(error);

        public override void StartAction(object sender, HandledEventArgs args)
        {
            base.StartAction(sender, args);
        }
        public override void StopAction(object sender, HandledEventArgs args) => CurrentViewModel.StopAction(sender, args);
        public override void SecondaryAction(object sender, HandledEventArgs args)
        {
            base.SecondaryAction(sender, args);
        }
        /// <summary>
        /// Reset and disconnect go to the home view's selected child, whichever screen is current.
        /// </summary>
        public override void ResetAction(object sender, HandledEventArgs args) => HomeVM.SelectedViewModel.ResetAction(sender, args);
        public override void SourceDisconnectedAction(object sender, HandledEventArgs args) => HomeVM.SelectedViewModel.SourceDisconnectedAction(sender, args);
        public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
        {
        }

        public override void BackAction(object sender, HandledEventArgs args)
        {
            // The current view gets the first chance at Back; if it sets Handled, no navigation
            // happens here.
            CurrentViewModel.BackAction(sender, args);

            if (args.Handled) return;

            // Unhandled Back shows the stored results view when one exists; otherwise it goes home
            // and clears the stored results.
            if (ResultsViewModel != null) {
                CurrentViewModel = ResultsViewModel;
                return; }

            CurrentViewModel = HomeVM;
            resultsViewModel = null;
        }

        public override void HomeAction(object sender, HandledEventArgs args)
        {
            base.HomeAction(sender, args);
            CurrentViewModel = HomeVM;
            resultsViewModel = null;
            
            // A DiskInfo sender opens the backup extras for that disk after returning home.
            if (sender is DDCore.DiskInfo disk_info) {
                HomeVM.SwitchToExtras(MainViewMode.mBackup, disk_info);
            }
            if (sender is classes.ScanObject obj) {
                // Backup notifications open backup for the object's disk, while scan and abort
                // notifications are sent again as cmdMain with the same object. SMART-problem and
                // overheating ones only return home.
                switch (obj.ActionType) {
                    case classes.NotificationActionType.ntSmartProblem:
                    case classes.NotificationActionType.ntOverheating:
                        break;
                    case classes.NotificationActionType.ntBackup:
                        HomeVM.SwitchToExtras(MainViewMode.mBackup, obj.Item.dInfo);
                        break;
                    case classes.NotificationActionType.ntScanDisk:
                    case classes.NotificationActionType.ntScanAbort:
                        Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdMain, obj);
                        break;
                }
            }
        }

        public override void LoadSessionAction(object sender, HandledEventArgs args) 
        {
            base.LoadSessionAction(sender, args);
            // The loaded session replaces the selected page only while home is shown and a storage
            // or GPR start page is selected; the sender is cast to ScanObject, so any other type
            // throws.
            if (CurrentViewModel == HomeVM) {
                if (HomeVM.SelectedViewModel is StorageStartViewModel || HomeVM.SelectedViewModel is GPRStartViewModel) {
                    HomeVM.SelectedViewModel = new SessionViewModel((classes.ScanObject)sender);
                }
            }
        }
        public override void OpenFileAction(object sender, HandledEventArgs args)
        {
            // Marked handled for every sender; extensions are compared after Trim and ToLower, so
            // "a.DDSCAN" opens as a session.
            args.Handled = true;
            if (sender is string path) {
                if (Path.GetExtension(path).Trim().ToLower() == ".dmg") classes.Utils.AttachImage(path);
                if (Path.GetExtension(path).Trim().ToLower() == ".ddscan" || Path.GetExtension(path).Trim().ToLower() == ".ddwscan") {
                    // An open session view loads the file itself; otherwise home switches to the
                    // session extras with the path.
                    if (HomeVM.SelectedViewModel is SessionViewModel session) {
                        session.InitSession(path);
                    }
                    else
                        HomeVM.SwitchToExtras(MainViewMode.mSession, path);
                }
            }
        }

        void DiskEnumStart_CallBack()
        {
            // The flag is set on the main thread, but the current view is told on the callback's
            // own thread.
            classes.Utils.ExecuteActionInMainThread( () => {
                Global.Instance.IsDiskEnumProcess = true;
            });
            CurrentViewModel.DiskEnumStart();
            Console.WriteLine("DiskEnumStart_CallBack");
        }
        void DiskEnumEnd_CallBack()
        {
            CurrentViewModel.DiskEnumEnd();
            classes.Utils.ExecuteActionInMainThread( () => {
                Global.Instance.IsDiskEnumProcess = false;
                Console.WriteLine("DiskEnumEnd_CallBack");
                // Only on the first end: if the registry value is 1, it is reset to 0. Protection
                // is then turned on for the first protectable boot disk whose VC exists and is
                // inactive. The loop stops after that disk even if write fails, and an exception
                // on one disk is logged before the loop moves on.
                if (runOnes) {
                    if (classes.RegistryHelper.GetIntValue("NeedEnableProtectForSystem", 0) == 1) {
                        classes.RegistryHelper.SaveIntValue(0, "NeedEnableProtectForSystem");
                        foreach (var diskItem in Global.Instance.DisksList) {
                            var disk_info = diskItem.dInfo;
                            try {
                                if (disk_info.canProtected && disk_info.isBoot() && diskItem.VC != null && !diskItem.VC.isActive) {
                                    diskItem.VC.isActive = true;
                                    if (!diskItem.VC.write()) {
                                        Console.WriteLine("Can't enable protect for " + disk_info.label);
                                    }
                                    break;
                                }
                            } catch (Exception) {
                                Console.WriteLine("Can't enable protect for " + disk_info.label);
                            }
                        }
                    }
                }
                // Cleared whatever the registry held, so later enumerations skip the step above.
                runOnes = false;
            });
        }
        void DiskEnumAdd_CallBack(DDCore.DiskInfo disk)
        {
            classes.Utils.ExecuteActionInMainThread( () => {
                // Reuses the wrapper if this DiskInfo is already listed; only a new one is
                // appended.
                var item = Global.Instance.DisksList.Find(x => x.dInfo == disk);
                if (item == null) {
                    item = new classes.DiskInfoWrapper(disk);
                    Global.Instance.DisksList.Add(item);
                }
                // The view is told before the list is sorted and reloaded.
                CurrentViewModel.DiskAdded(item);
                ReloadDriveList();
            });
        }
        void DiskEnumChange_CallBack(DDCore.DiskInfo disk)
        {
            classes.Utils.ExecuteActionInMainThread( () => {
                var item = Global.Instance.DisksList.Find(x => x.dInfo == disk);
                // A change for a disk that isn't listed only triggers a reload.
                if (item != null) {
                    CurrentViewModel.DiskChanged(item);
                }
                ReloadDriveList();
            });
        }
        void DiskEnumDelete_CallBack(DDCore.DiskInfo disk)
        {
            classes.Utils.ExecuteActionInMainThread( () => {
                var item = Global.Instance.DisksList.Find(x => x.dInfo == disk);
                // Unknown disks are ignored; the wrapper leaves the list before the view is told,
                // so the view sees the list without it.
                if (item != null) {
                    Global.Instance.DisksList.Remove(item);
                    CurrentViewModel.DiskRemoved(item);
                    ReloadDriveList();
                }
            });
        }

        void ReloadDriveList()
        {
            try {
                // Sorts in place by VolumePath using string CompareTo; an exception, such as one
                // from a null VolumePath, is logged and the view reload is skipped.
                Global.Instance.DisksList.Sort((x, y) => x.VolumePath.CompareTo(y.VolumePath));
                CurrentViewModel.ReloadDiskListAction();
            }
            catch (Exception ex) {
                Console.WriteLine("ReloadDriveList - " + ex.Message);
            }
        }
        void RunRegularUpdateSmartAttributes()
        {
            // The timer runs on the constructing thread's dispatcher every 5 minutes (0 h, 5 min,
            // 0 s); the first reload comes one interval after start, not immediately.
            var t = new System.Windows.Threading.DispatcherTimer();
            t.Tick += UpdateSmartAttributes;
            t.Interval = new TimeSpan(0, 5, 0);
            t.Start();
        }
        void UpdateSmartAttributes(object sender, EventArgs e)
        {
            // The null-conditional calls skip the reload when Global or its command isn't set.
            Global.Instance?.MainCommand?.Execute(Commands.MainCommands.cmdReloadSMART);
        }
    }
}
