/*
 * Runs the screen for one disk-image backup and keeps its buttons, labels and progress values in
 * step with the backup engine. The constructor fills the labels from BackupParameters, and
 * StartBackup passes a byte range to SessionManager.backup2dmg with two callbacks: BackupProgress
 * on each step and CompleteBackup at the end. Pause, cancel, quit, disk removal and disk return
 * each change shared flags (PauseProcess, UserCancelProcess, isNeedContinueBackup,
 * showedContinueAlert). CompleteBackup and the reconnect handlers read those flags to choose
 * between pausing, going home, offering to continue and handing Params to BackupCompleteViewModel.
 */
using DDCore;
using DD.classes;
using System.Threading;
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.Generic;
using DD.Commands;
using System.Windows;
using DD.UserControls;
using System.Linq;
using System.ComponentModel;
using System.IO;
using Localized = DD.Resources.Strings.Default_aspx;
using Range = DDCore.Range;

namespace DD.ViewModels
{
    public class BackupProcessViewModel : BaseViewModel
    {
        /// <summary>
        /// Byte position already turned into Blocks by ProcessBlocks; each call counts new blocks
        /// from here.
        /// </summary>
        ulong prevLocation = 0;
        /// <summary>
        /// Set by StartBackup and by closing the continue prompt, and cleared when the prompt
        /// opens, so each run offers at most one open prompt at a time.
        /// </summary>
        bool isNeedContinueBackup;
        bool isIndeterminate;
        /// <summary>
        /// True while the continue prompt is open; DiskAdded and DiskChanged check it so a second
        /// reconnect event cannot open another prompt.
        /// </summary>
        bool showedContinueAlert;
        bool isRunningProgress;

        private System.Windows.Media.ImageSource mainImageSource;
        private string mainProgressLabel;
        private string sourceNameLabel;
        string leftProgressLabel;
        string rightProgressLabel;
        string descriptionProgressLabel;
        double progressVal;
        bool pauseResumeVisible;
        bool pauseResumeEnabled;
        PrState completeSate;
        
        public ObservableCollectionAdv<DiskBlock> BlocksCollection { get; set; } = new ObservableCollectionAdv<DiskBlock>();
        /// <summary>
        /// Only a default; the constructor replaces it with Params.BlockSize before any block
        /// arithmetic runs.
        /// </summary>
        ulong blockSize = 512;
        public List<RangeInfo> CurrentBadBlocks { get; set; } = new List<RangeInfo>();
        public List<DiskBlock> Blocks { get; set; } = new List<DiskBlock>();
        // The block map's inputs. Location is in bytes and the bad list in blocks of
        // Params.BlockSize, both counted from the disk's start.
        public BackupParameters BackupParams => Params;
        /// <summary>
        /// Integer division drops a trailing partial block, e.g. Length 1,000,000,000 with 512-byte
        /// blocks gives 1,953,125 blocks.
        /// </summary>
        public ulong BlocksCount => Params.Length / blockSize;
        public ulong Location { get; set; }
        public RangeBackup BackupRange { get; set; }
        string pauseResumeTitle = Localized.msg0681;
        bool smallProgressVisible = true;
        Commands.MainCommands pauseResumeCommand = Commands.MainCommands.cmdStop;
        string cancelHomeTitle  = Localized.msgcancel;
        Commands.MainCommands cancelHomeCommand = Commands.MainCommands.cmdCancel;

        /// <summary>
        /// Sets up the labels and the block size, then registers this view with
        /// StartProcessWithView as the last step, so the view is shown fully filled. The backup
        /// does not start here; StartBackup is reached from MainAction, the resume command or the
        /// continue prompt. Any failure while reading the parameters is logged and sends the user
        /// home.
        /// </summary>
        public BackupProcessViewModel(BackupParameters p)
        {
            try
            {
                Params = p;
                MainImageSource = p.DiskItem.ImageJumbo;
                SourceNameLabel = Params.DiskItem.Label;
                MainProgressLabel = Localized.msg2896;
                DescriptionProgressLabel = string.Format("{0} {1}", Localized.msg2898, Path.GetDirectoryName(Params.BackupPath));
                // Keeps the disk's UID in Params so the disk events can match the disk after it is
                // removed and reconnected under a new wrapper.
                Params.DiskUID = Params.DiskItem.dInfo.diskUID;
                blockSize = Params.BlockSize;
                Global.Instance.MainCommand.StartProcessWithView(this);
            }
            catch (System.Exception e)
            {
                Logger.Info("Backup exception: {0}", e.Message);
                Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdHome);
            }
        }

        public override void OpenFileAction(object sender, HandledEventArgs args)
        {
            // Marks the request handled without acting, so opening a file has no effect on this
            // screen.
            args.Handled = true;
        }
        
        /// <summary>
        /// Hides every navigation button and closes the offline notification so that it does not
        /// outlive the view.
        /// </summary>
        public override void WillClosingView()
        {
            base.WillClosingView();
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = false;
            MainButtonVisible = MainButtonEnable = false;
            SecondaryButtonVisible = SecondaryButtonEnable = false;
            CancelButtonEnable = CancelButtonVisible = false;
            if (OfflineNotification != null)
            {
                Global.Instance.CloseNotification(OfflineNotification);
                OfflineNotification = null;
            }
        }

        public override void UpdateNaviControls()
        {
            base.UpdateNaviControls();
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = true;

            MainButtonVisible = MainButtonEnable = false;
            SecondaryButtonVisible = SecondaryButtonEnable = false;
            CancelButtonEnable = CancelButtonVisible = false;
            CancelButtonTitle = Localized.msgcancel;
            Title = "Disk Drill";
            ProgressBarVisible = false;
        }

        /// <summary>
        /// The main button's action starts the backup once the base class has handled the event.
        /// </summary>
        public override void MainAction(object sender, HandledEventArgs args)
        {
            base.MainAction(sender, args);
            StartBackup();
        }

        /// <summary>
        /// Cancel and Stop both lead to the same confirmation; neither one stops the engine
        /// directly.
        /// </summary>
        public override void CancelAction(object sender, HandledEventArgs args)
        {
            base.CancelAction(sender, args);
            args.Handled = true;
            CancelBackup();
        }
        
        public override void StopAction(object sender, HandledEventArgs args)
        {
            base.StopAction(sender, args);
            args.Handled = true;
            CancelBackup();
        }

        /// <summary>
        /// While a backup is active the quit request is always marked handled, so the base quit
        /// never runs. Confirming only sets UserCancelProcess and records cmdQuit as the command to
        /// run after finalization; the engine learns of the cancel through BackupProgress.
        /// </summary>
        public override void QuitAction(object sender, HandledEventArgs args)
        {
            if (Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Backup))
            {
                args.Handled = true;
                if (Utils.ShowInterruptMessage(Localized.msg3395) == MessageBoxResult.Yes)
                {
                    UserCancelProcess = true;
                    Global.Instance.FinalizationCommand = Commands.MainCommands.cmdQuit;
                }
                return;
            }
            base.QuitAction(sender, args);
        }
        
        /// <summary>
        /// Reacts only to the disk being backed up. Open dialogs are closed and the pause/resume
        /// button is disabled until CheckAndContinueBackup enables it again. The null check shows
        /// only one offline notification even when several removal events arrive.
        /// </summary>
        public override void DiskRemoved(DiskInfoWrapper diw)
        {
            base.DiskRemoved(diw);
            if (Params.DiskUID == diw.dInfo.diskUID)
            {
                Utils.CloseAllMessageBoxes();
                Utils.CloseAllWindows();
                PauseResumeEnabled = false;
                if (OfflineNotification == null)
                {
                    OfflineNotification = Global.Instance.ShowNotification(Localized.msg3233, Localized.msg3232,
                                                                            Localized.msg3231, Utils.FindImageByName("YellowAlert"),
                                                                            NotificationActionType.ntOfflineMode);
                }
            }
        }

        /// <summary>
        /// Resumes only when this view is offline, the disk UID is known and matches, and no
        /// continue prompt is already open.
        /// </summary>
        public override void DiskAdded(DiskInfoWrapper diw)
        {
            if (IsOffline && Params.DiskUID != null && (diw.dInfo.diskUID == Params.DiskUID) && !showedContinueAlert)
            {
                CheckAndContinueBackup(diw);
            }
        }

        /// <summary>
        /// Also covers the case where the disk comes back as a change rather than an add. The
        /// running-flag check keeps a change reported mid-backup from starting a second prompt.
        /// </summary>
        public override void DiskChanged(DiskInfoWrapper diw)
        {
            bool runningState = Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Backup);
            var removed = diw.dInfo.removed();
            if ((diw.dInfo.diskUID == Params.DiskUID) && !removed && !runningState && !showedContinueAlert)
            {
                CheckAndContinueBackup(diw);
            }
        }

        /// <summary>
        /// Clears the stored reference when the offline notification is the one closing, so
        /// DiskRemoved can show a new one later.
        /// </summary>
        public override void NotificationCloseAction(object sender, HandledEventArgs args)
        {
            if (OfflineNotification == sender)
            {
                OfflineNotification = null;
            }
            Global.Instance.CloseNotification(sender);
            base.NotificationCloseAction(sender, args);
        }

        /// <summary>
        /// Acting on the notification abandons the backup screen and returns home.
        /// </summary>
        public override void NotificationMainAction(object sender, HandledEventArgs args)
        {
            if (OfflineNotification == sender)
            {
                OfflineNotification = null;
            }
            base.NotificationMainAction(sender, args);
            Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdHome);
        }

        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set
            {
                isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }

        public bool IsRunningProgress
        {
            get
            {
                return isRunningProgress;
            }
            set
            {
                isRunningProgress = value;
                OnPropertyChanged("IsRunningProgress");
            }
        }

        private DateTime StartDate { get; set; }
        private BackupParameters Params { get; set; }

        public System.Windows.Media.ImageSource MainImageSource
        {
            get
            {
                return mainImageSource;
            }
            set
            {
                mainImageSource = value;
                OnPropertyChanged("MainImageSource");
            }
        }


        public string MainProgressLabel
        {
            get
            {
                return mainProgressLabel;
            }
            set
            {
                mainProgressLabel = value;
                OnPropertyChanged("MainProgressLabel");
            }
        }


        public string SourceNameLabel
        {
            get
            {
                return sourceNameLabel;
            }
            set
            {
                sourceNameLabel = value;
                OnPropertyChanged("SourceNameLabel");
            }
        }


        public string LeftProgressLabel
        {
            get
            {
                return leftProgressLabel;
            }
            set
            {
                leftProgressLabel = value;
                OnPropertyChanged("LeftProgressLabel");
            }
        }


        public string RightProgressLabel
        {
            get
            {
                return rightProgressLabel;
            }
            set
            {
                rightProgressLabel = value;
                OnPropertyChanged("RightProgressLabel");
            }
        }


        public string DescriptionProgressLabel
        {
            get
            {
                return descriptionProgressLabel;
            }
            set
            {
                descriptionProgressLabel = value;
                OnPropertyChanged("DescriptionProgressLabel");
            }
        }

        public double ProgressVal
        {
            get
            {
                return progressVal;
            }
            set
            {
                progressVal = value;
                OnPropertyChanged("ProgressVal");
            }
        }
        
        public string PauseResumeTitle
        {
            get
            {
                return pauseResumeTitle;
            }
            set
            {
                pauseResumeTitle = value;
                OnPropertyChanged("PauseResumeTitle");
            }
        }

        public bool PauseResumeVisible
        {
            get { return pauseResumeVisible; }
            set
            {
                pauseResumeVisible = value;
                OnPropertyChanged("PauseResumeVisible");
            }
        }

        public bool PauseResumeEnabled
        {
            get { return pauseResumeEnabled; }
            set
            {
                pauseResumeEnabled = value;
                OnPropertyChanged("PauseResumeEnabled");
            }
        }

        public bool SmallProgressVisible
        {
            get
            {
                return smallProgressVisible;
            }
            set
            {
                smallProgressVisible = value;
                OnPropertyChanged("SmallProgressVisible");
            }
        }

        public Commands.MainCommands PauseResumeCommand
        {
            get
            {
                return pauseResumeCommand;
            }
            set
            {
                pauseResumeCommand = value;
                OnPropertyChanged("PauseResumeCommand");
            }
        }

        /// <summary>
        /// A new command object is built on each read. It dispatches on the current
        /// PauseResumeCommand: cmdResume restarts via StartBackup, cmdStop pauses, and any other
        /// value does nothing.
        /// </summary>
        public ICommand PauseResumeCommandAction
        {
            get 
            {
                return new DelegateCommand 
                { 
                    CanExecuteFunc = () => true, 
                    CommandAction = (parameter) =>
                    {
                        switch (PauseResumeCommand)
                        {
                            case Commands.MainCommands.cmdResume:
                                StartBackup();
                                break;
                            case Commands.MainCommands.cmdStop:
                                PauseBackup();
                                break;
                        }
                    }
                };
            }
        }
        
        public string CancelHomeTitle
        {
            get
            {
                return cancelHomeTitle;
            }
            set
            {
                cancelHomeTitle = value;
                OnPropertyChanged("CancelHomeTitle");
            }
        }

        public Commands.MainCommands CancelHomeCommand
        {
            get
            {
                return cancelHomeCommand;
            }
            set
            {
                cancelHomeCommand = value;
                OnPropertyChanged("CancelHomeCommand");
            }
        }

        /// <summary>
        /// cmdHome ends the backup locally: it resets the global progress, clears the Backup
        /// activity flag and navigates home. cmdCancel is sent back through MainCommand instead of
        /// calling CancelBackup here.
        /// </summary>
        public ICommand CancelHomeCommandAction
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => true,
                    CommandAction = (parameter) =>
                    {
                        switch (CancelHomeCommand)
                        {
                            case Commands.MainCommands.cmdHome:
                                Global.Instance.ResetProgress();
                                Global.Instance.CompleteProcess(ProcessActivity.Backup);
                                Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdHome);
                                break;
                            case Commands.MainCommands.cmdCancel:
                                Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdCancel);
                                break;
                        }
                    }
                };
            }
        }

        public PrState CompleteSate
        {
            get { return completeSate; }
            set 
            { 
                completeSate = value;
                OnPropertyChanged("CompleteSate");
            }
        }
        
        /// <summary>
        /// Called when the backed-up disk returns. The engine's selection and Params.DiskItem are
        /// pointed at the new wrapper, and the button is switched to resume. After a user pause
        /// (PauseProcess) nothing more happens and resuming is left to the button. Otherwise the
        /// cancel button becomes home and the continue prompt is offered.
        /// </summary>
        private void CheckAndContinueBackup(DiskInfoWrapper diw)
        {
            if (OfflineNotification != null)
            {
                Global.Instance.CloseNotification(OfflineNotification);
                OfflineNotification = null;
            }
            
            DisksEnumerator.shared.selected = diw.dInfo;
            Params.DiskItem = diw;
            PauseResumeEnabled = true;
            PauseResumeTitle = Localized.msg0682;
            PauseResumeCommand = Commands.MainCommands.cmdResume;
            if (!PauseProcess)
            {
                CancelHomeTitle = Localized.msg2282;
                CancelHomeCommand = Commands.MainCommands.cmdHome;
                ContinueBackup();
            }
        }

        /// <summary>
        /// Only sets UserCancelProcess after the user confirms. The engine stops when
        /// BackupProgress next returns false, and CompleteBackup then sees the flag.
        /// </summary>
        private void CancelBackup()
        {
            var result = Utils.ShowInterruptMessage(Localized.msg3395);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            UserCancelProcess = true;
        }

        /// <summary>
        /// PauseProcess must be set before stopBackup so that the completion callback takes the
        /// pause branch of CompleteBackup instead of finalizing. The button stays disabled until
        /// that branch enables it again as resume.
        /// </summary>
        private void PauseBackup()
        {
            PauseResumeEnabled = false;
            PauseProcess = true;
            SessionManager.shared.stopBackup();
        }

        /// <summary>
        /// Starts or restarts the engine. If the disk's info is missing the user is sent home.
        /// Otherwise all UI state is reset to running (pause shows stop, cancel shows cancel), the
        /// pause and cancel flags are cleared, and the Backup activity flag is set before the
        /// engine call so that QuitAction and DiskChanged see the backup as running.
        /// </summary>
        private void StartBackup()
        {
            try
            {
                DisksEnumerator.shared.selected = Params.DiskItem.dInfo;
                if (DisksEnumerator.shared.selected == null)
                {
                    Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdHome);
                    return;
                }

                // Clearing this lets a later disconnect and reconnect offer the continue prompt
                // again.
                showedContinueAlert = false;
                StartDate = DateTime.Now;
                PauseResumeTitle = Localized.msg0681;
                CancelHomeTitle = Localized.msgcancel;
                PauseResumeCommand = Commands.MainCommands.cmdStop;
                CancelHomeCommand = Commands.MainCommands.cmdCancel;
                CompleteSate = PrState.Default;
                PauseResumeVisible = PauseResumeEnabled = true;
                SmallProgressVisible = IsRunningProgress = true;
                UserCancelProcess = PauseProcess = false;
                DiskDrill.GA.Telemetry.UseExtra("backup-to-dmg");
                Global.Instance.AciveProcesses |= ProcessActivity.Backup;
                Logger.Info("Backup start : {0} to {1}", DisksEnumerator.shared.selected.label, Params.BackupPath);
                isNeedContinueBackup = true;
                // PartialRange is copied from Params on every start, so each call hands the engine
                // the full requested range.
                Params.PartialRange.location = Params.Location;
                Params.PartialRange.length = Params.Length;
                SessionManager.shared.backup2dmg(Params.BackupPath, Params.PartialRange,
                    (range) => BackupProgress(range),
                    (string error) => CompleteBackup(error));
            }
            catch (System.Exception e)
            {
                Logger.Info("Backup exception: {0}", e.Message);
                Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdHome);
            }
        }

        /// <summary>
        /// Engine completion callback. A user pause keeps the view open in a paused, resumable
        /// state. A user cancel goes home without a result screen. An error with a reachable backup
        /// folder is handed to CheckForRemovedSourceDisk, which decides between pausing and
        /// finalizing. A missing folder and success both finish through FinalizeBackup.
        /// </summary>
        private void CompleteBackup(string error)
        {
            // The Backup activity flag is cleared even when paused, so the quit and disk-change
            // handlers treat a paused backup as not running.
            if (PauseProcess)
            {
                PauseResumeEnabled = true;
                PauseResumeTitle = Localized.msg0682;
                PauseResumeCommand = Commands.MainCommands.cmdResume;
                CancelHomeTitle = Localized.msg2282;
                CancelHomeCommand = Commands.MainCommands.cmdHome;
                CompleteSate = PrState.Paused;
                SmallProgressVisible = false;
                RightProgressLabel = "–  " + Localized.msg3353;
                Global.Instance.CompleteProcess(ProcessActivity.Backup);
                return;
            }
            Global.Instance.CompleteProcess(ProcessActivity.Backup);
            
            // The second number is the disk size divided by its sector size, i.e. the disk's
            // sector count, logged next to the number of collected blocks.
            Logger.Info("Blocks {0},{1} - BadBlocks {2}", 
                        Blocks.Count,
                        Params.DiskItem.dInfo.size / (ulong)Params.DiskItem.dInfo.disk.sectorSize,
                        CurrentBadBlocks.Count());
            
            if (error != null)
            {
                Logger.Info("Backup complete with error: {0}", error);
                if (UserCancelProcess)
                {
                    // The flag is reset so that a later run does not finish as cancelled.
                    UserCancelProcess = false;
                    DisksEnumerator.shared.selected = null;
                    Global.Instance.ResetProgress();
                    Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdHome);
                    return;
                }
                else
                {
                    var disk = DisksEnumerator.shared.selected;
                    if (disk == null || disk.removed())
                    {
                        // Recorded on the shared range so that later stages can tell an
                        // interrupted read caused by the disk going away.
                        Params.PartialRange.disconnectDetected = true;
                    }
                    // validate that we have a backup path
                    var directoryPath = Path.GetDirectoryName(Params.BackupPath);
                    if (!DiskInfoWrapper.DirectoryExists(directoryPath))
                    {
                        // The engine's error text is replaced by the missing-folder message, which
                        // is what FinalizeBackup stores.
                        error = Localized.msg0833;
                        new CustomMessageBoxWindow(Localized.msg0833, Localized.msg0831, MessageBoxButton.OK, MessageBoxImage.Warning) { OkButtonText = Localized.msgok }.ShowDialog();
                    }
                    else
                    {
                        // first check of the disk is removed
                        CheckForRemovedSourceDisk(error);
                        // Returning here leaves finalization to CheckForRemovedSourceDisk, which
                        // runs asynchronously and finalizes only if the disk is still present.
                        return;
                    }
                }
            }
            else
            {
                Logger.Info("Backup complete: {0}", DisksEnumerator.shared.selected.label);
            }

            FinalizeBackup(error);
        }

        /// <summary>
        /// Polls the selected disk up to 20 times, 100 ms apart (about 2 seconds). It returns true
        /// as soon as the disk is null or marked removed, and false once the time runs out or
        /// anything throws. The polling runs on a pool thread; ConfigureAwait(true) resumes on the
        /// captured context, so the caller's UI updates run where it started.
        /// </summary>
        private async Task<bool> CheckForRemovedSourceDiskAsync()
        {
            try
            {
                return await Task.Run(() =>
                {
                    var index = 0;
                    while (true)
                    {
                        var disk = DisksEnumerator.shared.selected;
                        Logger.Info("Backup DiskInfo is null or removed: {0}", (disk == null ) ? "null" : disk.removed().ToString());
                        if (disk == null || disk.removed())
                        {
                            return true;
                        }
                        Thread.Sleep(100);
                        index++;
                        if (index == 20)
                        {
                            break;
                        }
                    }
                    return false;
                }).ConfigureAwait(true);
            }
            catch
            {
            }

            return false;
        }
        
        /// <summary>
        /// Runs as async void from CompleteBackup, so it must finish the flow itself. If the disk
        /// has gone, the view switches to a paused state with resume disabled and waits for the
        /// disk events. Otherwise it shows an error dialog and finalizes.
        /// </summary>
        private async void CheckForRemovedSourceDisk(string error)
        {
            try
            {
                if (await CheckForRemovedSourceDiskAsync())
                {
                    SmallProgressVisible = IsRunningProgress = false;
                    // Resume stays disabled until CheckAndContinueBackup enables it when the disk
                    // reappears.
                    PauseResumeEnabled = false;
                    PauseResumeTitle = Localized.msg0682;
                    PauseResumeCommand = Commands.MainCommands.cmdResume;
                    CancelHomeTitle = Localized.msg2282;
                    CancelHomeCommand = Commands.MainCommands.cmdHome;
                    CompleteSate = PrState.Paused;
                    RightProgressLabel = Localized.msg3353;
                    return;
                }
            }
            catch
            {
            }

            // An unwritable folder replaces the engine's error with a message naming that folder;
            // otherwise the engine's error is shown as it is.
            if (!Utils.IsDirectoryWritable(Path.GetDirectoryName(Params.BackupPath)))
            {
                error = AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg0347"), Path.GetDirectoryName(Params.BackupPath));
                new CustomMessageBoxWindow(error, 
                                           Localized.msg0831, 
                                           MessageBoxButton.OK, 
                                           MessageBoxImage.Warning)
                { OkButtonText = Localized.msgok }.ShowDialog();
            }
            else
            {
                new CustomMessageBoxWindow(error, 
                                           Localized.msg0831, 
                                           MessageBoxButton.OK, 
                                           MessageBoxImage.Warning)
                { OkButtonText = Localized.msgok }.ShowDialog();
            }

            FinalizeBackup(error);
        }
        
        /// <summary>
        /// Clears the engine's disk selection and the cancel flag, stores the error (null on
        /// success) in Params, and replaces this view with the completion view built from the same
        /// Params.
        /// </summary>
        private void FinalizeBackup(string error)
        {
            DisksEnumerator.shared.selected = null;
            UserCancelProcess = false;
            Params.Error = error;
            Global.Instance.MainCommand.CompleteProcessWithView(new BackupCompleteViewModel(Params));
        }

        /// <summary>
        /// Appends cnt blocks whose positions start one size past prev. For example, prev 0, size
        /// 512 and cnt 3 give positions 512, 1024 and 1536.
        /// </summary>
        private void AddBlocks(ulong cnt, ulong prev, ulong size)
        {
            var pos = prev;
            for (ulong i = 0; i < cnt; i++)
            {
                pos += size;
                Blocks.Add(new DiskBlock(pos));
            }
        }

        /// <summary>
        /// Marks as bad only those ranges whose start is not already in CurrentBadBlocks, matching
        /// blocks in BlocksCollection by their start. The list is then replaced wholesale, so the
        /// next call compares against the full latest list.
        /// </summary>
        private void SetBadBlocks(List<RangeInfo> bBlocks)
        {
            foreach (var bb in bBlocks.Where(x => !CurrentBadBlocks.Any( z => z.from == x.from)).ToList())
            {
                var item = BlocksCollection.FirstOrDefault(x => x.From == bb.from);
                if (item != null)
                {
                    if (item is DiskBlock disk)
                    {
                        disk.IsBad = true;
                    }
                }
            }
            CurrentBadBlocks = bBlocks;
        }

        /// <summary>
        /// During stage 0, each report past position 0 adds whole blocks between the last position
        /// and the new one, e.g. prevLocation 0, location 2048 and block size 512 add 4 blocks. Bad
        /// ranges are reapplied only when the engine's list has grown.
        /// </summary>
        private void ProcessBlocks(RangeBackup range)
        {
            if (range.location > 0 && range.stage == 0)
            {
                ulong cnt = (range.location - prevLocation) / blockSize;
                AddBlocks(cnt, prevLocation, blockSize);
                prevLocation = range.location;
            }
            if (range.badList.Length != 0 && range.badList.Length > CurrentBadBlocks.Count)
            {
                SetBadBlocks(range.badList.ToList());
            }
        }

        /// <summary>
        /// Engine progress callback. Its return value is false only after UserCancelProcess is set,
        /// which is how a confirmed cancel reaches the engine. A null range and any exception both
        /// return true, so a bad report does not stop the backup.
        /// </summary>
        private bool BackupProgress(Range range)
        {
            try
            {
                if (range == null)
                {
                    Logger.Info("BackupProgress error, range is NULL");
                    return true;
                }
                SetProgressValue(range);
                // The engine reports bytes from the backup range's start; the block map takes
                // block numbers from the disk's start. Blocks are not listed one by one
                // (ProcessBlocks), which would not fit in memory for a large disk.
                var rb = (RangeBackup)range;
                // Example: Params.Location 1,048,576 and rb.location 4,096 give Location 1,052,672
                // bytes from the disk's start.
                Location = Params.Location + rb.location;
                OnPropertyChanged("Location");
                // Bad ranges come in as byte offsets with an exclusive end; the -1 turns them into
                // inclusive block numbers. With Params.Location 1,048,576, block size 512 and a
                // bad range 0 to 1,024, the result is blocks 2,048 to 2,049.
                BackupRange = new RangeBackup { location = Location, length = rb.length, stage = rb.stage, nextReadSector = rb.nextReadSector,
                    badList = rb.badList.Select(b => new RangeInfo((Params.Location + b.from) / blockSize, (Params.Location + b.to - 1) / blockSize)).ToArray() };
                OnPropertyChanged("BackupRange");
                return !UserCancelProcess;
            }
            catch (System.Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// The global progress is updated only past position 0, but ProgressVal is always read back
        /// from it, so a report at 0 shows the previous global value. The labels show the done and
        /// total sizes and the estimate from CalcRemain.
        /// </summary>
        public void SetProgressValue(Range range)
        {
            if (range.location > 0)
            {
                Global.Instance.SetProgressValue(range);
            }
            ProgressVal = Global.Instance.ProgressValue;
            LeftProgressLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg2897"), StringExtension.StringFromSize(range.location), StringExtension.StringFromSize(range.length));
            RightProgressLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg3001"), CalcRemain(range));
        }

        /// <summary>
        /// Scales elapsed time by the ratio of remaining to done bytes, both measured from
        /// StartingPosition. For example, 60 s for 1 GB of 4 GB gives 180 s, shown as 3 with
        /// msg0919. 7,500 s gives 2 with msg0917 and then 5 minutes. A positive estimate of 60 s or
        /// less shows "&lt;1m", and zero or less shows 0 with msg0921.
        /// </summary>
        private string CalcRemain(Range range)
        {
            string result = String.Empty;
            TimeSpan span = DateTime.Now - StartDate;
            var current = range.location - Params.StartingPosition;
            var all = range.length - Params.StartingPosition;
            var total = (int)((double)(span.TotalSeconds / current * (all - current)));
            if (total > 0)
            {
                if (total > 60)
                {
                    if (total > 3600)
                    {
                        result += ((int)total / 3600).ToString("n0") + " " + Localized.msg0917 + ", ";
                        total = total % 3600;
                    }
                    result += ((int)total / 60).ToString("n0") + " " + Localized.msg0919;
                    total = total % 60;
                }
                else
                {
                    result += "<1m";
                }
            }
            else
            {
                result = $"0 {Localized.msg0921}";
            }
            return result;
        }
        
        /// <summary>
        /// Offers to continue after the disk returns. The guard and showedContinueAlert keep one
        /// prompt open at a time. The dialog is modeless (Show, not ShowDialog), with the overlay
        /// covering the view until one of the handlers clears it.
        /// </summary>
        private void ContinueBackup()
        {
            if (isNeedContinueBackup)
            {
                showedContinueAlert = true;
                isNeedContinueBackup = false;
                CustomMessageBoxWindow msgNoInfo = new CustomMessageBoxWindow(Localized.msg3354,
                    Localized.msg3257, MessageBoxButton.YesNo, MessageBoxImage.Information, 20)
                { YesLabel = Localized.msgyes, YesButtonText = Localized.msgyes, NoButtonText = Localized.msgno, Owner = Global.Instance.MainWindow };
                msgNoInfo.ButtonYesClickEvent += MessageBoxButtonYesClick;
                msgNoInfo.ButtonNOClickEvent += MessageBoxButtonNOClick;
                msgNoInfo.Closing += MessageBoxClosing;
                msgNoInfo.RunDelay();
                OverlayVisible = true;
                msgNoInfo.Show();
            }
        }

        /// <summary>
        /// Declining leaves the backup stopped and turns the cancel button into home. Because
        /// isNeedContinueBackup is left false here, no further prompt opens until something sets it
        /// again.
        /// </summary>
        private void MessageBoxButtonNOClick(object sender, EventArgs e)
        {
            isNeedContinueBackup = OverlayVisible = false;
            CancelHomeTitle = Localized.msg2282;
            showedContinueAlert = false;
            CancelHomeCommand = Commands.MainCommands.cmdHome;
        }

        /// <summary>
        /// Re-arms the prompt for a later reconnect. When Yes has already restarted the backup,
        /// PauseResumeCommand is cmdStop and the cancel button keeps its cancel role; otherwise it
        /// becomes home.
        /// </summary>
        private void MessageBoxClosing(object sender, EventArgs e)
        {
            isNeedContinueBackup = true;
            OverlayVisible = false;
            showedContinueAlert = false;

            if (PauseResumeCommand != Commands.MainCommands.cmdStop)
            {
                CancelHomeTitle = Localized.msg2282;
                CancelHomeCommand = Commands.MainCommands.cmdHome;
            }
        }

        /// <summary>
        /// Accepting restarts through StartBackup, which also resets the pause, cancel and prompt
        /// flags.
        /// </summary>
        private void MessageBoxButtonYesClick(object sender, EventArgs e)
        {
            OverlayVisible = false;
            StartBackup();
        }
    }
}
