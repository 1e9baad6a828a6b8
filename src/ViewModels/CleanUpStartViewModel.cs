using AT.MIN;
using DD.classes;
using DD.Resources;
using Strings = DD.Resources.Strings;
using DDCore;
using static DDCore.Localizer;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DD.ViewModels
{

    /// <summary>
    /// View model for the clean-up start screen; every bindable value is stored as a dependency
    /// property, and each setter also raises OnPropertyChanged so both binding paths see the
    /// change.
    /// </summary>
    public class CleanUpStartViewModel : BaseViewModel
    {
        #region Dependency profiles
        /// <summary>
        /// Each property is registered with this class as owner; only ScanButtonEnable,
        /// EmptyPanelVisible and EmptyLabelVisible get an explicit default of true, so the other
        /// bool properties start false and the reference ones start null until the constructor or a
        /// reload sets them.
        /// </summary>
        public static DependencyProperty SplashViewVisibleProperty = DependencyProperty.Register("SplashViewVisible", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty ScanButtonEnableProperty = DependencyProperty.Register("ScanButtonEnable", typeof(bool), typeof(CleanUpStartViewModel), new PropertyMetadata(true));
        public static DependencyProperty EmptyPanelVisibleProperty = DependencyProperty.Register("EmptyPanelVisible", typeof(bool), typeof(CleanUpStartViewModel), new PropertyMetadata(true));
        public static DependencyProperty EmptyLabelVisibleProperty = DependencyProperty.Register("EmptyLabelVisible", typeof(bool), typeof(CleanUpStartViewModel), new PropertyMetadata(true));
        public static DependencyProperty MainViewVisibleProperty = DependencyProperty.Register("MainViewVisible", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty SourceItemsProperty = DependencyProperty.Register("SourceItems", typeof(List<DiskInfoTreeItem>), typeof(CleanUpStartViewModel));
        public static DependencyProperty SelectedNodeProperty = DependencyProperty.Register("SelectedNode", typeof(DiskInfoTreeItem), typeof(CleanUpStartViewModel));
        public static DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(CleanUpStartViewModel));
        public static DependencyProperty AddButtonEnabledProperty = DependencyProperty.Register("AddButtonEnabled", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty ClearButtonEnabledProperty = DependencyProperty.Register("ClearButtonEnabled", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty CaptionLabelProperty = DependencyProperty.Register("CaptionLabel", typeof(string), typeof(CleanUpStartViewModel));
        public static DependencyProperty ScanButtonLabelProperty = DependencyProperty.Register("ScanButtonLabel", typeof(string), typeof(CleanUpStartViewModel));
        public static DependencyProperty ScanButtonVisibleProperty = DependencyProperty.Register("ScanButtonVisible", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty LastSessionLabelProperty = DependencyProperty.Register("LastSessionLabel", typeof(string), typeof(CleanUpStartViewModel));
        public static DependencyProperty LastSessionCaptionProperty = DependencyProperty.Register("LastSessionCaption", typeof(string), typeof(CleanUpStartViewModel));
        public static DependencyProperty LastSessionLabelVisibleProperty = DependencyProperty.Register("LastSessionLabelVisible", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty GPRProprtiesVisibleProperty = DependencyProperty.Register("GPRProprtiesVisible", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty TutorialLinkVisibleProperty = DependencyProperty.Register("TutorialLinkVisible", typeof(bool), typeof(CleanUpStartViewModel));
        public static DependencyProperty EmptyLabelProperty = DependencyProperty.Register("EmptyLabel", typeof(string), typeof(CleanUpStartViewModel));
        public static DependencyProperty EmptySubLabelProperty = DependencyProperty.Register("EmptySubLabel", typeof(string), typeof(CleanUpStartViewModel));
        #endregion

        /// <summary>
        /// Kept so ShowSMARTCommand can switch the home view into its SMART mode.
        /// </summary>
        public HomeViewModel homeViewModel { get; set; }
        public CleanUpStartViewModel(HomeViewModel home)
        {
            homeViewModel = home;
            // A stored 0 (also the default when the key is missing) shows the splash; OKAction
            // writes 1 once the user dismisses it, so later instances start straight on the main
            // view.
            if (RegistryHelper.GetIntValue("DontShowSplashCleanup", 0) == 0)
                SplashViewVisible = true;
            else
                SplashViewVisible = false;

            // Stored sort codes 0 to 3 are ascending and 4 to 7 descending (see DiskSort), so a
            // code below 4 means ascending; for example code 5 gives false.
            SortDirection = RegistryHelper.GetIntValue("LastCleanupDiskSort", 0) < 4;
            ClearButtonEnabled = AddButtonEnabled = true;
            ScanButtonLabel = DD.Resources.Strings.Default_aspx.msg2632;
            LastSessionLabelVisible = false;
            EmptyLabel = DD.Resources.Strings.Default_aspx.msg3058;
            EmptySubLabel = DD.Resources.Strings.Default_aspx.msg3480;
            TutorialLinkVisible = false;
            // SecondaryButtonVisible comes from the base view model and is hidden on this screen.
            SecondaryButtonVisible = false;
        }

        /// <summary>
        /// Guards CalcCustomFoldersSize so only one size calculation runs at a time; it is set
        /// before the worker starts and cleared on the main thread in its finally block.
        /// </summary>
        bool CalculateIsProgress { get; set; }

        /// <summary>
        /// Token of the background quick-access load started by LoadQuickAccess; it is cancelled
        /// when a new load starts or the view closes, and BackgroundChecking disposes and clears it
        /// when it finishes.
        /// </summary>
        CancellationTokenSource CancelToken { get; set; }

        /// <summary>
        /// Single pending one-shot timer used by ReloadItemsAfterDelay; replacing it cancels the
        /// earlier reload request.
        /// </summary>
        Timer reloadTimer;

        /// <summary>
        /// Checked by ReloadItems and ReloadItemsAfterDelay; no reload runs while this view is
        /// missing or hidden.
        /// </summary>
        public Views.CleanUpStartView View { get; set; }

        public PropertiesItem SelectedCameraType { get; set; }
        public PropertiesItem SelectedClusterStart { get; set; }
        public PropertiesItem SelectedClusterSize { get; set; }

        public List<PropertiesItem> CameraTypeList { get; set; }
        public List<PropertiesItem> ClusterStartList { get; set; }
        public List<PropertiesItem> ClusterSizeList { get; set; }

        public bool SplashViewVisible
        {
            get { return (bool)GetValue(SplashViewVisibleProperty); }
            set
            {
                SetValue(SplashViewVisibleProperty, value);
                OnPropertyChanged("SplashViewVisible");

                // Splash and main view are kept mutually exclusive: every write here sets
                // MainViewVisible to the opposite value.
                MainViewVisible = !SplashViewVisible;
            }
        }

        public bool ScanButtonEnable
        {
            get { return (bool)GetValue(ScanButtonEnableProperty); }
            set
            {
                SetValue(ScanButtonEnableProperty, value);
                OnPropertyChanged("ScanButtonEnable");
            }
        }

        public bool EmptyPanelVisible
        {
            get { return (bool)GetValue(EmptyPanelVisibleProperty); }
            set
            {
                SetValue(EmptyPanelVisibleProperty, value);
                OnPropertyChanged("EmptyPanelVisible");
            }
        }

        public bool EmptyLabelVisible
        {
            get { return (bool)GetValue(EmptyLabelVisibleProperty); }
            set
            {
                SetValue(EmptyLabelVisibleProperty, value);
                OnPropertyChanged("EmptyLabelVisible");
            }
        }

        public bool MainViewVisible
        {
            get { return (bool)GetValue(MainViewVisibleProperty); }
            set
            {
                SetValue(MainViewVisibleProperty, value);
                OnPropertyChanged("MainViewVisible");
            }
        }

        /// <summary>
        /// Items shown in the tree: filtered disks first, then custom folders; it is rebuilt as a
        /// new list on every ReloadItems call.
        /// </summary>
        public List<DiskInfoTreeItem> SourceItems
        {
            get { return (List<DiskInfoTreeItem>)GetValue(SourceItemsProperty); }
            set
            {
                SetValue(SourceItemsProperty, value);
                OnPropertyChanged("SourceItems");
            }
        }

        public DiskInfoTreeItem SelectedNode
        {
            get { return (DiskInfoTreeItem)GetValue(SelectedNodeProperty); }
            set
            {
                SetValue(SelectedNodeProperty, value);
                OnPropertyChanged("SelectedNode");
            }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                SetValue(SelectedItemProperty, value);
                OnPropertyChanged("SelectedItem");
            }
        }

        public bool AddButtonEnabled
        {
            get { return (bool)GetValue(AddButtonEnabledProperty); }
            set
            {
                SetValue(AddButtonEnabledProperty, value);
                OnPropertyChanged("AddButtonEnabled");
            }
        }

        public bool ClearButtonEnabled
        {
            get { return (bool)GetValue(ClearButtonEnabledProperty); }
            set
            {
                SetValue(ClearButtonEnabledProperty, value);
                OnPropertyChanged("ClearButtonEnabled");
            }
        }

        public bool BitlockerPanelVisibility { get; set; }

        public bool DiskInfoVisibility { get; set; }

        /// <summary>
        /// Set by ReloadItems to the number of items in SourceItems; StorageCountString is derived
        /// from it.
        /// </summary>
        public int StorageCount { get; set; }

        /// <summary>
        /// Computed property, so ReloadItems has to raise its change notification by hand after
        /// changing StorageCount.
        /// </summary>
        public string StorageCountString
        {
            get
            {
                // A zero count has its own message; any other count is formatted into a template,
                // for example 3 becomes the template filled with 3.
                if (StorageCount == 0)
                    return Strings.Default_aspx.msg3570;
                else
                    return Tools.sprintf(Strings.Default_aspx.msg3571, StorageCount);
            }
        }

        public string CaptionLabel
        {
            get { return (string)GetValue(CaptionLabelProperty); }
            set
            {
                SetValue(CaptionLabelProperty, value);
                OnPropertyChanged("CaptionLabel");
            }
        }

        public string ScanButtonLabel
        {
            get { return (string)GetValue(ScanButtonLabelProperty); }
            set
            {
                SetValue(ScanButtonLabelProperty, value);
                OnPropertyChanged("ScanButtonLabel");
            }
        }

        public bool ScanButtonVisible
        {
            get { return (bool)GetValue(ScanButtonVisibleProperty); }
            set
            {
                SetValue(ScanButtonVisibleProperty, value);
                OnPropertyChanged("ScanButtonVisible");
            }
        }

        public string LastSessionLabel
        {
            get { return (string)GetValue(LastSessionLabelProperty); }
            set
            {
                SetValue(LastSessionLabelProperty, value);
                OnPropertyChanged("LastSessionLabel");
            }
        }

        public string LastSessionCaption
        {
            get { return (string)GetValue(LastSessionCaptionProperty); }
            set
            {
                SetValue(LastSessionCaptionProperty, value);
                OnPropertyChanged("LastSessionCaption");
            }
        }

        public bool LastSessionLabelVisible
        {
            get { return (bool)GetValue(LastSessionLabelVisibleProperty); }
            set
            {
                SetValue(LastSessionLabelVisibleProperty, value);
                OnPropertyChanged("LastSessionLabelVisible");
            }
        }

        public bool GPRProprtiesVisible
        {
            get { return (bool)GetValue(GPRProprtiesVisibleProperty); }
            set
            {
                SetValue(GPRProprtiesVisibleProperty, value);
                OnPropertyChanged("GPRProprtiesVisible");
            }
        }

        public bool TutorialLinkVisible
        {
            get { return (bool)GetValue(TutorialLinkVisibleProperty); }
            set
            {
                SetValue(TutorialLinkVisibleProperty, value);
                OnPropertyChanged("TutorialLinkVisible");
            }
        }

        public string EmptyLabel
        {
            get { return (string)GetValue(EmptyLabelProperty); }
            set
            {
                SetValue(EmptyLabelProperty, value);
                OnPropertyChanged("EmptyLabel");
            }
        }

        public string EmptySubLabel
        {
            get { return (string)GetValue(EmptySubLabelProperty); }
            set
            {
                SetValue(EmptySubLabelProperty, value);
                OnPropertyChanged("EmptySubLabel");
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read, and it can always execute.
        /// </summary>
        public ICommand ShowSMARTCommand
        {
            get
            {
                return new DelegateCommand()
                {
                    CanExecuteFunc = () => { return true; },
                    CommandAction = (parameter) =>
                    {
                        // The wrapper is taken from SelectedItem, which SelectedItemChanged sets
                        // to the DIWrapper of a disk node or to the folder of a folder node.
                        DiskInfoWrapper diw = SelectedItem as DiskInfoWrapper;
                        // For an entry outside the hardware-disk group that has parents, a wrapper
                        // around the first entry of allParents is passed instead of the selected
                        // entry; hardware disks are passed unchanged.
                        if(diw.GroupOrder != DiskTypeGroup.DTGHardwareDisks)
                        {
                            if(diw.dInfo.allParents.Count() > 0)
                            {
                                diw = new DiskInfoWrapper(diw.dInfo.allParents[0]);
                            }
                        }
                        // The home view model switches to its extras view in SMART mode for the
                        // chosen wrapper.
                        homeViewModel.SwitchToExtras(MainViewMode.mSMART, diw);
                    }
                };
            }
        }

        #region BaseViewModel

        /// <summary>
        /// This screen never shows the last-session label.
        /// </summary>
        public override void UpdateLastSessionLabel()
        {
            LastSessionLabelVisible = false;
        }

        /// <summary>
        /// Called before the view closes; it hides the navigation buttons and stops work that would
        /// otherwise keep updating a closed screen.
        /// </summary>
        public override void WillClosingView()
        {
            base.WillClosingView();

            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = false;
            MainButtonVisible = MainButtonEnable = false;

            // Disposing and clearing the timer drops any pending delayed reload; a callback
            // already queued sees the null field and does nothing.
            if (reloadTimer != null)
            {
                reloadTimer.Dispose();
                reloadTimer = null;
            }

            // Cancelling the quick-access load makes BackgroundChecking stop before it starts
            // checking folders; the token itself is disposed there.
            if (CancelToken != null)
                CancelToken.Cancel();

            // The retrieval progress indicator shown by LoadQuickAccess is hidden on the main
            // thread in case the load was still running.
            Utils.ExecuteActionInMainThread(() =>
            {
                Global.Instance.HomeModel.HideRetrivingProgress();
            });
        }

        public override void UpdateNaviControls()
        {
            // No finalization command is pending on this screen; the back and home buttons stay
            // off and help stays on.
            Global.Instance.FinalizationCommand = DD.Commands.MainCommands.cmdNone;
            
            SecondaryButtonTitle = "GO!";
            Title = "Disk Drill";
            
            BackButtonEnable = false;
            
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = true;
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
        }

        /// <summary>
        /// Disk list changes are routed through the delayed reload, so several notifications in
        /// quick succession produce a single rebuild one second after the last.
        /// </summary>
        public override void ReloadDiskListAction()
        {
            ReloadItemsAfterDelay();
        }

        public override void OpenFileAction(object sender, System.ComponentModel.HandledEventArgs args)
        {
            AddCustomFolderClick(sender, args);
        }

        public override void ResetAction(object sender, System.ComponentModel.HandledEventArgs args)
        {
            ResetCustomFolderClick(sender, args);
        }

        public override void ReloadSmartInfoAction(object sender, System.ComponentModel.HandledEventArgs args)
        { }

        /// <summary>
        /// Handles dismissal of the splash screen.
        /// </summary>
        public override void OKAction(object sender, System.ComponentModel.HandledEventArgs args)
        {
            base.OKAction(sender, args);

            // The preference is written only when the splash was actually showing, so later OK
            // actions leave the registry unchanged.
            if (SplashViewVisible)
                RegistryHelper.SaveIntValue(1, "DontShowSplashCleanup");

            SplashViewVisible = false;
        }

        /// <summary>
        /// Expects SelectedNode to be set; the scan button is shown only when a node is selected
        /// (see SelectedItemChanged).
        /// </summary>
        public override void MainAction(object sender, System.ComponentModel.HandledEventArgs args)
        {
            // A selected folder that no longer exists on disk is removed from
            // Global.Instance.CustomFolders, the list is rebuilt, and an error dialog names its
            // path; nothing is started for it.
            if (SelectedNode.IsFolder && !SelectedNode.Folder.IsExists)
            {
                try
                {
                    string pathFolderForRemove = SelectedNode.Folder.FullPath;
                    // Custom folders are matched by exact FullPath string, so paths that differ
                    // only in case or a trailing separator count as different folders.
                    CustomFolder pathForRemove = Global.Instance.CustomFolders.FirstOrDefault(folder => folder.FullPath.Equals(pathFolderForRemove), null);
                    if (pathForRemove != null)
                    {
                        Global.Instance.CustomFolders.Remove(pathForRemove);
                        ReloadItems();
                    }

                    new CustomMessageBoxWindow(string.Format("{0} - {1}", Strings.Default_aspx.msg3427, pathFolderForRemove),
                        Strings.Default_aspx.msgerror,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error)
                    {
                        OkButtonText = Strings.Default_aspx.msgok
                    }.ShowDialog();
                }
                catch(Exception ex)
                {
                    // Exceptions from removal or the dialog are only logged; the view stays as it
                    // was.
                    Logger.Info("Clean up startview - something wrong");
                    Logger.Info("{0}", ex.Message);
                }
            }
            else
            {
                // Any running folder-size calculation is cancelled before the clean-up process
                // starts, so it does not compete for disk access with the scan.
                if (Global.Instance.CalcSizeCancelToken != null)
                    Global.Instance.CalcSizeCancelToken.Cancel();

                Object diskInfo;
                // Disk nodes pass their DiskInfoWrapper and folder nodes pass their CustomFolder;
                // the process view model receives whichever object applies.
                if (!SelectedNode.IsFolder)
                    diskInfo = SelectedNode.DIWrapper;
                else
                    diskInfo = SelectedNode.Folder;
                CleanUpProcessViewModel processModel = new CleanUpProcessViewModel(diskInfo);
                Global.Instance.MainCommand.StartProcessWithView(processModel);
            }
        }

        #endregion

        /// <summary>
        /// Keeps SelectedItem and the panel flags in step with the tree selection.
        /// </summary>
        public void SelectedItemChanged(object sender, EventArgs e)
        {
            UpdateControls();

            if (SelectedNode != null)
            {
                object o;
                // The same node-to-object mapping as MainAction: a wrapper for disks, a
                // CustomFolder for folders.
                if (!SelectedNode.IsFolder) 
                    o = SelectedNode.DIWrapper;
                else
                    o = SelectedNode.Folder;
                SelectedItem = o;
            }
            else
                SelectedItem = null;

            // The scan button is shown only while a node is selected, which is what MainAction
            // relies on.
            ScanButtonVisible = (SelectedNode != null);
            EmptyPanelVisible = true;
            // The empty-state label is shown exactly when nothing is selected, while the empty
            // panel itself stays visible in both cases.
            EmptyLabelVisible = (SelectedItem == null);
        }

        /// <summary>
        /// Sorting reads the current code from the registry inside ReloadItems, so a full reload is
        /// all a sort change needs.
        /// </summary>
        public void OnSortChanged()
        {
            ReloadItems();
        }

        /// <summary>
        /// Clears all custom and quick-access folders from the list.
        /// </summary>
        void ResetCustomFolderClick(object sender, EventArgs e)
        {
            // The running size calculation is cancelled first so it stops working on folders that
            // are about to vanish from the list.
            if (Global.Instance.CalcSizeCancelToken != null)
                Global.Instance.CalcSizeCancelToken.Cancel();

            // The list is emptied rather than set to null, so LoadQuickAccess does not start a new
            // quick-access load on the next reload.
            Global.Instance.CustomFolders.Clear();
            ReloadItems();
        }

        /// <summary>
        /// Lets the user pick a folder and adds it through AddFolder.
        /// </summary>
        void AddCustomFolderClick(object sender, EventArgs e)
        {
            string selectedFolder = FolderBrowser.Show(Global.Instance.MainWindow, LocalizeString.Invoke("msg3052"), null, null);
            // A null result means the browser was closed without a choice, and nothing happens.
            if (selectedFolder != null)
            {
                // Folders that are not writable are refused with a warning that names the path;
                // only writable folders are added.
                if (!Utils.IsDirectoryWritable(selectedFolder))
                {
                    new CustomMessageBoxWindow(Tools.sprintf(LocalizeString.Invoke("msg3300"), selectedFolder),
                                 Strings.Default_aspx.msgalert,
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning)
                    {
                        OkButtonText = Strings.Default_aspx.msgok
                    }.ShowDialog();
                }
                else
                {
                    AddFolder(selectedFolder);
                }
                
            }
        }

        /// <summary>
        /// Removes a custom folder by path and rebuilds the list; the rebuild also runs when the
        /// item is null or not found.
        /// </summary>
        public void RemoveCustomFolder(DiskInfoTreeItem itemToRemove)
        {
            if (itemToRemove != null)
            {
                try
                {
                    string pathFolderForRemove = itemToRemove.FullPath;
                    CustomFolder pathForRemove = Global.Instance.CustomFolders.FirstOrDefault(folder => folder.FullPath.Equals(pathFolderForRemove), null);
                    if (pathForRemove != null)
                    {
                        // Cancelling the folder's own token makes CalcCustomFoldersSize skip it; a
                        // calculation already under way receives the global token rather than this
                        // one.
                        if (pathForRemove.CancelToken != null)
                            pathForRemove.CancelToken.Cancel();

                        Global.Instance.CustomFolders.Remove(pathForRemove);
                    }
                }
                catch (Exception e) 
                {
                    // Failures are logged and the reload below still runs.
                    Logger.Info("Clean up RemoveCustomFolder: {0}", e.Message);
                }
            }

            ReloadItems();
        }

        /// <summary>
        /// Adds a folder path as a custom folder, unless its volume is locked, and selects its tree
        /// item.
        /// </summary>
        public void AddFolder(string folderPathForAdd)
        {
            DirectoryInfo dirInfoForAdd = new DirectoryInfo(folderPathForAdd);
            BitLockerState blStatus = BitLockerState.NotEncrypted;

            // The BitLocker check is made only when the path is a drive root, for example C:\
            // where FullName equals Root.FullName; any subfolder keeps the NotEncrypted state.
            if (dirInfoForAdd.FullName == dirInfoForAdd.Root.FullName)
            {
                // The shell property is read as a nullable int; a null value leaves the state
                // NotEncrypted.
                ShellProperty <int?> BLValue = ShellObject.FromParsingName(dirInfoForAdd.FullName).Properties.GetProperty("System.Volume.BitLockerProtection") as ShellProperty<int?>;
                // Values 1, 3 and 5 are mapped to Encrypted and 6 to Locked; other values keep
                // NotEncrypted. Only Locked changes what happens next.
                if (BLValue.Value != null && (BLValue.Value == 1 || BLValue.Value == 3 || BLValue.Value == 5))
                {
                    blStatus = BitLockerState.Encrypted;
                }
                else if ((BLValue.Value != null) && (BLValue.Value == 6))
                {
                    blStatus = BitLockerState.Locked;
                }
            }

            // A locked volume is refused with a warning and nothing is added or selected.
            if (blStatus == BitLockerState.Locked)
            {
                MessageBox.Show(LocalizeString.Invoke("msg3046"), LocalizeString.Invoke("msg3045"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The path is looked up among the shown items first, so a folder that is already
            // listed is only selected, not added again.
            DiskInfoTreeItem incomeItem = SourceItems.FirstOrDefault(t => t.FullPath.Equals(folderPathForAdd), null);
            // A new entry is created only when the path is neither a known custom folder nor an
            // existing tree item; it gets its own cancellation token so it can later be removed
            // during a size calculation.
            if (Global.Instance.CustomFolders.FirstOrDefault(folder => folder.FullPath.Equals(folderPathForAdd), null) == null && incomeItem == null)
            {
                CustomFolder newCustomFolder = new CustomFolder() { Label = dirInfoForAdd.Name, FullPath = dirInfoForAdd.FullName, Deletable = true, IsQuickAccess = false, CancelToken = new CancellationTokenSource() };
                Global.Instance.CustomFolders.Add(newCustomFolder);

                ReloadItems();
            }

            // The second lookup finds the item that ReloadItems just built for the new folder; it
            // stays null when the view was hidden and no reload took place.
            if(incomeItem == null)
                incomeItem = SourceItems.FirstOrDefault(t => t.FullPath.Equals(folderPathForAdd), null);

            SelectedNode = incomeItem;
        }

        /// <summary>
        /// Returns tree items for the custom folders that still exist on disk, or null when there
        /// are none; on first use it also starts loading the quick-access folders in the
        /// background.
        /// </summary>
        public List<DiskInfoTreeItem> LoadQuickAccess()
        {
            // A null list means the quick-access folders were never loaded; BackgroundChecking
            // replaces it with an empty list before it checks anything, so the load is started
            // only once.
            if (Global.Instance.CustomFolders == null)
            {
                Global.Instance.HomeModel.ShowRetrivingProgress();

                // Adding and clearing folders is disabled while the load runs, and
                // BackgroundChecking turns both back on when it ends.
                ClearButtonEnabled = AddButtonEnabled = false;
                if (CancelToken != null)
                    CancelToken.Cancel();
                CancelToken = new CancellationTokenSource();
                // The task keeps its own reference to the token, so a later replacement of
                // CancelToken does not change which cancellation this load observes.
                CancellationTokenSource loadToken = CancelToken;

                Task task = new Task(() =>
                {
                    List<CustomFolder> quickAccessFolders = Utils.GetQuickAccesFolders(loadToken);
                    if (!loadToken.IsCancellationRequested)
                        BackgroundChecking(quickAccessFolders);
                });
                task.Start();
            }
            
            List<DiskInfoTreeItem> rootFolderItems = new List<DiskInfoTreeItem>();
            // On the first call this is still null because the task has only just started, so the
            // method returns null and the folders appear through later delayed reloads.
            if (Global.Instance.CustomFolders != null)
            {
                List<CustomFolder> existingFolders = new List<CustomFolder>();

                // Folders deleted since they were added are left out of the tree but stay in
                // Global.Instance.CustomFolders.
                foreach(CustomFolder customFolder in Global.Instance.CustomFolders)
                {
                    if (Directory.Exists(customFolder.FullPath))
                    {
                        existingFolders.Add(customFolder);
                    }
                }

                existingFolders.ForEach(item =>
                {
                    rootFolderItems.Add(new DiskInfoTreeItem(item));
                });
            }

            // Callers check for null, so an empty result is reported as null rather than an empty
            // list.
            if(rootFolderItems.Count <= 0)
                return null;

            return rootFolderItems;
        }

        /// <summary>
        /// Runs on the load task; it rebuilds Global.Instance.CustomFolders from the quick-access
        /// folders found, keeping only those that exist as directories.
        /// </summary>
        void BackgroundChecking(List<CustomFolder> CustomFolders)
        {
            // A cancelled load disposes and clears the shared token and leaves the folder list
            // null, so the next LoadQuickAccess call starts a new load.
            if (CancelToken != null && CancelToken.IsCancellationRequested)
            {
                CancelToken.Dispose();
                CancelToken = null;
                return;
            }

            if (CustomFolders == null)
                return;

            // The shared list is replaced with an empty one before any checks, so reloads that run
            // meanwhile find a non-null list and do not start another load.
            Global.Instance.CustomFolders = new List<CustomFolder>();

            // Folders are checked in batches of at most five tasks and never more than the
            // processor count; for example 12 folders on an 8-core machine run as batches of 5, 5
            // and 2.
            int procCount = Math.Min(Environment.ProcessorCount, 5);
            List<Task> tasks = new List<Task>();
            do
            {
                for(int i = 0; i < procCount; i++)
                {
                    if (CustomFolders.Count == 0)
                        break;


                    // The input list is consumed: each folder is removed as it is handed to a
                    // task, and the outer loop ends once the list is empty.
                    CustomFolder target = CustomFolders.First();
                    CustomFolders.Remove(target);

                    Task task = Task.Run(() =>
                    {
                        if (Directory.Exists(target.FullPath))
                        {
                            FileAttributes attributes = File.GetAttributes(target.FullPath);

                            if (attributes.HasFlag(FileAttributes.Directory))
                            {
                                // Additions to the shared list and reload requests happen on the
                                // main thread; each one restarts the 200 ms timer, so a batch of
                                // found folders leads to one rebuild shortly after the last.
                                Utils.ExecuteActionInMainThread(() =>
                                {
                                    Global.Instance.CustomFolders.Add(target);
                                    ReloadItemsAfterDelay(200);
                                });
                            }
                        }
                    });

                    tasks.Add(task);
                }

                // Each batch is waited for before the next starts, which caps the number of
                // folders checked at the same time.
                Task.WaitAll(tasks.ToArray());
                tasks.Clear();

            } while (CustomFolders.Count > 0);

            // Once all batches are done, the progress indicator is hidden, the folder buttons are
            // turned back on, and the load token is released on the main thread.
            Utils.ExecuteActionInMainThread(() =>
            {
                Global.Instance.HomeModel.HideRetrivingProgress();

                ClearButtonEnabled = AddButtonEnabled = true;
                if (CancelToken != null)
                {
                    CancelToken.Dispose();
                    CancelToken = null;
                }
            });
        }

        /// <summary>
        /// Default delay of 1000 ms for reload requests that come from disk list changes and
        /// finished size calculations.
        /// </summary>
        void ReloadItemsAfterDelay()
        {
            ReloadItemsAfterDelay(1000);
        }
        /// <summary>
        /// Schedules one ReloadItems call after the delay in milliseconds; each call replaces the
        /// pending timer, so only the last request in a burst runs.
        /// </summary>
        void ReloadItemsAfterDelay(int delay)
        {
            if (reloadTimer != null)
            {
                reloadTimer.Dispose();
                reloadTimer = null;
            }

            // With no view, or a hidden one, the request is dropped, and any earlier pending
            // request has already been cancelled above.
            if (View == null || !View.IsVisible)
                return;

            // The timer fires once (a period of -1 turns off repeats); the callback moves to the
            // main thread before touching the field or the view.
            reloadTimer = new Timer((obj) =>
            {
                Utils.ExecuteActionInMainThread(() =>
                {
                    // A null field means the timer was cleared meanwhile, for example by
                    // WillClosingView, and the callback does nothing.
                    if (reloadTimer != null)
                    {
                        reloadTimer.Dispose();
                        reloadTimer = null;

                        // Visibility is checked again because the view may have been hidden during
                        // the delay.
                        if(View.IsVisible)
                            ReloadItems();
                    }
                });
            }, null, delay, -1);
        }

        /// <summary>
        /// Rebuilds SourceItems from the current disks and custom folders; View must be assigned
        /// before this is called, and a hidden view leaves the list unchanged.
        /// </summary>
        public void ReloadItems()
        {
            if (!View.IsVisible)
                return;

            if(Logger.IsVerbose)
                Logger.Info("Clean up startview - ReloadItems");
            // The sort direction flag is refreshed from the same registry value DiskSort reads, so
            // the two stay in step.
            SortDirection = RegistryHelper.GetIntValue("LastCleanupDiskSort", 0) < 4;

            List<DiskInfoTreeItem> diskItems = new List<DiskInfoTreeItem>();
            foreach (DiskInfoWrapper diw in Global.Instance.DisksList)
            {
                // Disks that cannot be cleaned up are left out: BitLocker-locked, read-only, ISO
                // 9660 file systems, and volumes without a DOS path.
                if (diw.BitLocker == BitLockerState.Locked || diw.dInfo.isReadOnly || diw.dInfo.fsType == FSType.FSTypeISO9660 || diw.dInfo.VolumeDosPath == null)
                    continue;

                diskItems.Add(new DiskInfoTreeItem(diw));
            }

            // Disks and folders are sorted separately and the folders are appended afterwards, so
            // folders always come after disks whatever the sort order.
            DiskSort(diskItems);

            List<DiskInfoTreeItem> customFolderItems = LoadQuickAccess();
            if (customFolderItems != null && customFolderItems.Count > 0)
            {
                DiskSort(customFolderItems);
                customFolderItems.ForEach(item => diskItems.Add(item));
            }

            SourceItems = diskItems;
            // A size calculation starts only when some folder has no known size or is flagged for
            // recalculation; CalcCustomFoldersSize also returns early when one is already running.
            if(CustomFoldersForRecalcSize().Count > 0)
                CalcCustomFoldersSize();

            // Counts every listed item, disks and folders alike.
            StorageCount = SourceItems.Count;
            OnPropertyChanged("StorageCountString");
        }

        /// <summary>
        /// Sorts in place by the code stored under LastCleanupDiskSort: 0 to 3 sort by SortString,
        /// GroupName, FileSystemString and size ascending, and 4 to 7 sort by the same keys
        /// descending; any other code leaves the order unchanged.
        /// </summary>
        void DiskSort(List<DiskInfoTreeItem> items)
        {
            int sort = RegistryHelper.GetIntValue("LastCleanupDiskSort", 0);
            switch (sort)
            {
                case 0:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) =>
                    {
                        // Items without DInfo are placed after those with it, except that two
                        // folders are compared by SortString as usual.
                        if ((x.DInfo == null || y.DInfo == null) && (!x.IsFolder || !y.IsFolder))
                            return (x.DInfo == null ? 1 : -1);

                        return x.SortString.CompareTo(y.SortString);
                    });
                    break;

                case 4:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        if ((x.DInfo == null || y.DInfo == null) && (!x.IsFolder || !y.IsFolder))
                            return (x.DInfo == null ? 1 : -1);

                        return y.SortString.CompareTo(x.SortString);
                    });
                    break;

                case 1:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        // For group and file-system sorts, any item without DInfo, folder or not,
                        // goes after the items that have it.
                        if (x.DInfo == null || y.DInfo == null)
                            return (x.DInfo == null ? 1 : -1);

                        return x.GroupName.CompareTo(y.GroupName);
                    });
                    break;

                case 5:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        if (x.DInfo == null || y.DInfo == null)
                            return (x.DInfo == null ? 1 : -1);

                        return y.GroupName.CompareTo(x.GroupName);
                    });
                    break;

                case 2:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        if (x.DInfo == null || y.DInfo == null)
                            return (x.DInfo == null ? 1 : -1);

                        return x.FileSystemString.CompareTo(y.FileSystemString);
                    });
                    break;

                case 6:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        if (x.DInfo == null || y.DInfo == null)
                            return (x.DInfo == null ? 1 : -1);

                        return y.FileSystemString.CompareTo(x.FileSystemString);
                    });
                    break;

                case 3:
                    // Size sorts compare the size field directly and do not treat items without
                    // DInfo specially.
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        
                         return x.size.CompareTo(y.size);
                    });
                    break;

                case 7:
                    items.Sort((DiskInfoTreeItem x, DiskInfoTreeItem y) => {
                        return y.size.CompareTo(x.size);
                    });
                    break;
            }
        }

        /// <summary>
        /// Folders still waiting for a size: not being measured now, and either flagged for
        /// recalculation or with a size of zero.
        /// </summary>
        List<DiskInfoTreeItem> CustomFoldersForRecalcSize()
        {
            return SourceItems.FindAll(x => x.IsFolder && !x.Folder.IsCalcSizeInProgress && (x.Folder.NeedRecalcSize || x.Folder.Size == 0));
        }

        /// <summary>
        /// Measures the pending custom folders one by one on a low-priority background task,
        /// updates their size text, and schedules a reload when it finishes.
        /// </summary>
        public void CalcCustomFoldersSize()
        {
            if (Logger.IsVerbose)
                Logger.Info("Clean up startview - calc custom folders size");

            List<DiskInfoTreeItem> customFolders = CustomFoldersForRecalcSize();

            // Returns when a calculation is already running or nothing is pending, so a reload
            // while a calculation runs does not start a second one.
            if (CalculateIsProgress || customFolders.Count == 0)
                return;

            // A fresh global token is created for each run; MainAction and ResetCustomFolderClick
            // cancel it through Global.Instance.
            Global.Instance.CalcSizeCancelToken = new CancellationTokenSource();
            CalculateIsProgress = true;

            // The token is read inside rather than passed to Task.Run, so a run cancelled before
            // it starts still reaches its finally block and resets the state.
            Task.Run(() =>
            {
                // Lowest priority keeps the size walk from slowing the UI thread and other work.
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                try
                {
                    foreach (var folderItem in customFolders)
                    {
                        // The cancellation check is made between folders and, through the
                        // token passed on, inside the folder being measured.
                        if (Global.Instance.CalcSizeCancelToken == null || Global.Instance.CalcSizeCancelToken.IsCancellationRequested)
                            break;

                        // A folder whose own token was cancelled by RemoveCustomFolder is skipped,
                        // and its token is disposed and cleared.
                        if (folderItem.Folder.CancelToken != null && folderItem.Folder.CancelToken.IsCancellationRequested)
                        {
                            folderItem.Folder.CancelToken.Dispose();
                            folderItem.Folder.CancelToken = null;
                        }
                        else
                        {
                            // The flags are set on both the tree item and the folder so
                            // CustomFoldersForRecalcSize leaves the folder out while it is being
                            // measured.
                            folderItem.CalcIsProgress = folderItem.Folder.IsCalcSizeInProgress = true;
                            if (Logger.IsVerbose)
                                Logger.Info("Clean up startview - start calc size: {0}", folderItem.FullPath);

                            DD.classes.Cleanup.FileOperation.CalculateFolderSize(folderItem.Folder, Global.Instance.CalcSizeCancelToken);
                            // The flags are cleared even after a cancelled walk, so a folder is
                            // not retried until it is flagged again or its size is still zero at
                            // the next reload.
                            folderItem.CalcIsProgress = folderItem.Folder.IsCalcSizeInProgress = folderItem.Folder.NeedRecalcSize = false;
                            folderItem.SizeString = folderItem.DiskSizeStr;

                            if (Logger.IsVerbose)
                            {
                                bool isCanceled = folderItem.Folder.CancelToken != null && folderItem.Folder.CancelToken.IsCancellationRequested ||
                                               Global.Instance.CalcSizeCancelToken != null && Global.Instance.CalcSizeCancelToken.IsCancellationRequested;
                                Logger.Info("Clean up startview - complete calc size(canceled:{0})", isCanceled.ToString());
                            }
                            // After a measurement the folder's token is released, so later runs
                            // see a null token and measure the folder normally.
                            if (folderItem.Folder.CancelToken != null)
                            {
                                folderItem.Folder.CancelToken.Dispose();
                                folderItem.Folder.CancelToken = null;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors end the run for all remaining folders and are logged only in verbose
                    // mode; the finally block still resets the state.
                    if (Logger.IsVerbose)
                        Logger.Info("Clean up startview - calc custom folder size exception: {0}", e.Message);
                }
                finally
                {
                    Utils.ExecuteActionInMainThread(() =>
                    {
                        // The in-progress flag is reset on the main thread, which lets the next
                        // reload start another calculation.
                        CalculateIsProgress = false;
                        // When the global token is already null, the state is reset without
                        // disposing anything and no reload is scheduled.
                        if (Global.Instance.CalcSizeCancelToken != null)
                        {
                            Global.Instance.CalcSizeCancelToken.Dispose();
                            Global.Instance.CalcSizeCancelToken = null;
                        }
                        else
                            return;

                        // The delayed reload shows the new sizes and, through ReloadItems, starts
                        // another run if some folders still need one.
                        ReloadItemsAfterDelay();
                    });
                }

            });
        }
    }
}
