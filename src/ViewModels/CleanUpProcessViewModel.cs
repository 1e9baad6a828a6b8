/*
 * Runs a cleanup workflow in one of two modes, chosen by the constructor argument: scanning a
 * CustomFolder or DiskInfoWrapper with the shared CleanupScanner, or deleting the scanner's Caddy
 * items described by a RemoveParams. MainAction starts whichever mode was set up. A scan reports
 * through OnScanProgress and ends in OnScanComplete, which opens a CleanUpResultViewModel on
 * success. Removal runs CleanupRemover on a background task; its callbacks update the labels, push
 * each reported object onto ProcessedFiles and add to the removed totals.
 * StartPostRemoveUpdateItems then reconciles the Caddy with the disk, and UpdateFilesComplete
 * shows the completion view. Cancel, quit and disconnect set UserCancelProcess, and the progress
 * callbacks then return false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DD.classes;
using System;
using System.IO;
using System.Threading.Tasks;
using DD.Commands;
using static DDCore.Localizer;
using static AT.MIN.Tools;
using DD.Resources;
using Strings = DD.Resources.Strings;
using DD.classes.Cleanup;
using DiskDrill;
using GA = DiskDrill.GA;

namespace DD.ViewModels
{
	public class CleanUpProcessViewModel : BaseProcessViewModel, IDisposable
	{
        /// <summary>
        /// Read from Global on every access, so it always refers to the instance the constructor
        /// created for this scan.
        /// </summary>
        CleanupScanner scanner { get { return Global.Instance.CleanupScanner; } }

		/// <summary>
		/// Grows only for successful removals in RemoveProcessedFileFromResults. A file adds its
		/// size and one, and a folder adds its size and allCount.
		/// </summary>
		ulong removedSize { get; set; }
		ulong removedCount { get; set; }
        /// <summary>
        /// Set in MainAction for the scan and reset in StartRemoving, so the remove timing and
        /// estimates leave out the scan time.
        /// </summary>
        DateTime startTime { get; set; }

        Task removeTask { get; set; } = null;
        CleanupRemover cleanupRemover { get; set; } = null;
        RemoveParams removeParams { get; set; } = null;
        object objectToScan { get; set; } = null;

        /// <summary>
        /// One-based position of the Caddy item being rechecked by StartPostRemoveUpdateItems after
        /// a removal that had errors.
        /// </summary>
        ulong UpdateCount { get; set; } = 0;
        /// <summary>
        /// Equals removeParams.Size divided by 32768, using integer division. It replaces a remover
        /// progress length that has fallen behind the reported location.
        /// </summary>
        ulong BlocksCount { get; set; } = 0;

        /// <summary>
        /// Recreated by StartRemoving. Every object the remover reports on is pushed here, plus
        /// items left on disk after a cancel. Its Count is the "done" figure in the remove label,
        /// and OnRemoveComplete hands it to removeParams.
        /// </summary>
        public Stack<DDCore.AbstractFSObject> ProcessedFiles {  get; set; } 
        
        public Stack<Tuple<String, bool, uint>> ProcessedObjects { get; set; } = new Stack<Tuple<String, bool, uint>>();

        #region init
        /// <summary>
        /// The argument's type picks the mode. CustomFolder or DiskInfoWrapper sets objectToScan,
        /// RemoveParams sets removeParams, and any other type leaves both null, so MainAction only
        /// runs the base handler.
        /// </summary>
        public CleanUpProcessViewModel(object param)
		{
			if (param is CustomFolder || param is DiskInfoWrapper )
			{
				GA.Telemetry.ga4ExtraTilesScanStart(param);

				MainImageSource = ImageExtension.ImageSourceFromBitmap(Properties.Resources.StorageIcon);
				MainProgressLabel = Strings.Default_aspx.msg0993;

				// Folder scans use an indeterminate bar and disk scans a determinate one. The flag
				// is stored in Global as well, because the progress methods read the Global copy.
				IsIndeterminate = Global.Instance.ProgressBarIsIndeterminate = param is CustomFolder;

				Global.Instance.ProgressBarVisible = false;
				CompleteSate = PrState.Default;

				switch (param)
				{
					case CustomFolder folder:
						SourceNameLabel = folder.FullPath;
						objectToScan = param;
						
						break;
					case DiskInfoWrapper desk:
						SourceNameLabel = desk.dInfo.VolumeDosPath;
						objectToScan = param;
						
						break;
					default:
						SourceNameLabel = string.Empty;
						objectToScan = param;
						break;
				}

				// Replaces the global scanner, so MainAction starts a fresh instance with no
				// earlier results.
				Global.Instance.CleanupScanner = new CleanupScanner();

			}
			if (param is RemoveParams)
				removeParams = (RemoveParams)param;
		}        

				
		#endregion

		#region progress functions

		/// <summary>
		/// With a determinate bar and an existing root folder, the remaining time is extrapolated
		/// linearly as elapsed / location * (length - location). For example, 30 s at location 200
		/// of 1000 gives 30/200*800 = 120 s. A location of 0 gives 0. Otherwise a fixed label is
		/// shown. The right label is always cleared.
		/// </summary>
		public void SetScanProgressValue(DDCore.Range range)
        {
            if (!Global.Instance.ProgressBarIsIndeterminate)
                Global.Instance.SetProgressValue(range);

            DDCore.RangeWithStage rws = range as DDCore.RangeWithStage;
            double elapsed = (DateTime.Now - startTime).TotalSeconds;

            if (!Global.Instance.ProgressBarIsIndeterminate && Global.Instance.CleanupScanner.rootFolder != null)
            {
                ProgressVal = Global.Instance.ProgressValue;
                double processed = (double)rws.location;
                double remain = processed > 0 ? elapsed / processed * ((double)rws.length - processed) : 0;

                LeftProgressLabel =
                    sprintf(LocalizeString("msg3652"),
                                  Global.Instance.CleanupScanner.rootFolder.allCount,
                                  Global.Instance.CleanupScanner.rootFolder.StringSize(), 
                                  StringExtension.stringTimeFromTime(elapsed, true), 
                                  StringExtension.stringTimeFromTime(remain, true));
            }
            else
            {
                LeftProgressLabel = Strings.Default_aspx.msg0110;
            }
            RightProgressLabel = "";
        }

        /// <summary>
        /// Polls every 100 ms on a thread-pool task until Global.CalcSizeCancelToken becomes null.
        /// It then marks the Scan activity and starts the scanner on the main thread, as MainAction
        /// would have done.
        /// </summary>
        void WaitForCalculateComplete()
        {
			if (DDCore.Logger.IsVerbose)
				DDCore.Logger.Info("Clean up - wait for complete background thread");

			Task.Run(() =>
            {
                do
                {
                    System.Threading.Thread.Sleep(100);
                }
                while (Global.Instance.CalcSizeCancelToken != null);

                Utils.ExecuteActionInMainThread(() =>
                {
					if (DDCore.Logger.IsVerbose)
						DDCore.Logger.Info("Clean up - start scan after complete background thread");
					Global.Instance.AciveProcesses |= ProcessActivity.Scan;
                    Global.Instance.CleanupScanner.Start(objectToScan, OnScanProgress, OnScanComplete);
                });
			});
        }

		/// <summary>
		/// While a scan or removal is active, the event is marked handled and the user is asked to
		/// confirm. On Yes, home is stored as the finalization command and UserCancelProcess is
		/// set. The completion handlers later run that command. The base handler is called in every
		/// case.
		/// </summary>
		public override void CancelAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			if ((Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Scan)) ||
				(Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Remove)))
			{
				args.Handled = true;

				if (Utils.ShowInterruptMessage(Strings.Default_aspx.msg3395) == MessageBoxResult.Yes)
				{
					Global.Instance.FinalizationCommand = MainCommands.cmdHome;
					UserCancelProcess = true;
				}
			}

			base.CancelAction(sender, args);
		}

		public override void HomeAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			base.HomeAction(sender, args);

			ToolBarLeftPadding = ToolBarLeftPaddingStored;
		}

		/// <summary>
		/// startTime is set before the scan begins. If a size calculation's token exists and has
		/// been cancelled, the scan is deferred to WaitForCalculateComplete. The Scan flag is set
		/// before Start because CancelAction and QuitAction test it.
		/// </summary>
		public override void MainAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			base.MainAction(sender, args);
			startTime = DateTime.Now;

			if (objectToScan != null)
            {
                if (Global.Instance.CalcSizeCancelToken != null && Global.Instance.CalcSizeCancelToken.IsCancellationRequested)
                {
                    WaitForCalculateComplete();
					return;
                }

				Global.Instance.AciveProcesses |= ProcessActivity.Scan;
				Global.Instance.CleanupScanner.Start(objectToScan, OnScanProgress, OnScanComplete);
			}
			if (removeParams != null)
				prepareForRemove();
		}

		/// <summary>
		/// Unlike CancelAction, this returns without the base handler while work is active, so the
		/// quit happens later through FinalizationCommand. When idle, it resets the scanner before
		/// quitting.
		/// </summary>
		public override void QuitAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			if ((Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Scan)) ||
				(Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Remove)))
			{
				args.Handled = true;

				if (Utils.ShowInterruptMessage(Strings.Default_aspx.msg3395) == MessageBoxResult.Yes)
				{
					Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
					UserCancelProcess = true;
				}

				return;
			}

			Global.Instance.CleanupScanner.ResetScaner();

			base.QuitAction(sender, args);
		}

		public override void SourceDisconnectedAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			base.SourceDisconnectedAction(sender, args);

			// Setting the flag first makes the next progress callback return false, which stops
			// the running scan or removal.
			UserCancelProcess = true;
			Global.Instance.CleanupScanner.ShowOfflineMessageAndExit();
		}

		public override void DiskRemoved(DiskInfoWrapper diw)
		{
			base.DiskRemoved(diw);

			// Reacts only when the removed disk's dInfo is the disk being scanned.
			if (Global.Instance.CleanupScanner.scannedDisk != null && Global.Instance.CleanupScanner.scannedDisk == diw.dInfo)
				Global.Instance.CleanupScanner.ShowOfflineMessageAndExit();
		}
		#endregion

		#region remove methods

		/// <summary>
		/// The return value tells the scanner whether to go on. It is false only after a user
		/// cancel. A null range or any exception returns true, so the scan keeps running.
		/// </summary>
		private bool OnScanProgress(DDCore.RangeWithStage range)
		{
			try
			{
				if (range == null)
				{
					Console.WriteLine("Clean Up - progress error: range is NULL");
					return true;
				}

				SetScanProgressValue( range);

				if (UserCancelProcess)
					return false;

				return true;
			}
			catch (Exception)
			{
				return true;
			}
		}

		/// <summary>
		/// Clears the Scan flag and resets progress first. A cancel, a missing root folder, an
		/// error string or a pending finalization command takes the failure branch. That branch
		/// logs telemetry as canceled or error, with zero size and count when there is no root,
		/// then runs the pending command or goes home.
		/// </summary>
		private void OnScanComplete(string error)
		{
			Global.Instance.CompleteProcess(ProcessActivity.Scan);
			Global.Instance.ResetProgress();

            if (error != null)
            {
				Console.WriteLine("Clean Up - scan error: {0}", error);
            }

            if (UserCancelProcess || Global.Instance.CleanupScanner.rootFolder == null || error != null || Global.Instance.FinalizationCommand != MainCommands.cmdNone)
			{
				var res = UserCancelProcess ? "canceled" : "error";
				GA.Telemetry.ga4ExtraTilesScanEnd(res, DateTime.Now - startTime, (ulong)(Global.Instance.CleanupScanner.rootFolder != null ? Global.Instance.CleanupScanner.rootFolder.size : 0), (ulong)(Global.Instance.CleanupScanner.rootFolder != null ? Global.Instance.CleanupScanner.rootFolder.allCount : 0));

				if (Global.Instance.FinalizationCommand != MainCommands.cmdNone)
					Global.Instance.MainCommand.Execute(Global.Instance.FinalizationCommand);
				else
					Global.Instance.MainCommand.Execute(MainCommands.cmdHome);

				// An error box appears only for real errors, not for user cancels. One specific
				// error string swaps in its own header and text.
				if (error != null && UserCancelProcess == false)
				{
					var fin_msg = sprintf(LocalizeString("msg2963"), error);

					var error_header = Strings.Default_aspx.msgerror;
					if (error == Strings.Default_aspx.msg3668)
                    {
						error_header = Strings.Default_aspx.msg3668;
						fin_msg = Strings.Default_aspx.msg3669;
                    }

					CustomMessageBoxWindow cmsg = new CustomMessageBoxWindow(fin_msg, error_header, MessageBoxButton.OK, MessageBoxImage.Warning);
					cmsg.OkButtonText = Strings.Default_aspx.msgok;
					cmsg.ShowDialog();
				}
				return;
			}

			var elapsed = DateTime.Now - startTime;

			Console.WriteLine("Clean Up - complete scan time: {0}", elapsed.ToString());

			var root = Global.Instance.CleanupScanner.rootFolder;
			// Sorted by size, largest first, before the result view is built from this root.
			root.sort = DDCore.FolderObjectSort.BySizeDesc;

			var msg = sprintf(LocalizeString("msg3534"), Global.Instance.CleanupScanner.rootFolder.RawCount.ToString(), Global.Instance.CleanupScanner.rootFolder.StringSize());
			Global.Instance.ShowToastNotification(Strings.Default_aspx.msg3531, msg);

			Console.WriteLine("Clean Up - source drive size: {0} ({1})", Global.Instance.CleanupScanner.SourceDiskTotalNumberOfBytes.StringFromSize(), Global.Instance.CleanupScanner.SourceDiskTotalNumberOfBytes.ToString());
			Console.WriteLine("Clean Up - files: {0}, size: {1} ({2})", root.allCount, root.size.StringFromSize(), root.size.ToString());


            // If this check is false, no result view opens and no success telemetry is sent,
            // although the toast has already been shown.
            if (scanner.IsExists == false)
			{
				return;
			}

			Utils.ExecuteActionInMainThread(() =>
			{
				CompleteSate = PrState.CompleteOk;
				var vm = new CleanUpResultViewModel(Global.Instance.CleanupScanner.rootFolder);
				Global.Instance.MainCommand.ShowResultsWithView(vm);
			});

			GA.Telemetry.ga4ExtraTilesScanEnd("successful", elapsed, root.size, (ulong)root.allCount);
		}

		/// <summary>
		/// The left label always shows processed versus total count and removed versus total size.
		/// A time estimate, using the same formula as scanning, appears only with a determinate
		/// bar, a root folder and length &gt;= location. ProcessedFiles and removeParams must
		/// already be set by StartRemoving and prepareForRemove.
		/// </summary>
		public void SetRemoveProgressValue(DDCore.Range range)
        {
            if (!Global.Instance.ProgressBarIsIndeterminate)
                Global.Instance.SetProgressValue(range);

            DDCore.RangeWithStage rws = range as DDCore.RangeWithStage;
            double elapsed = (DateTime.Now - startTime).TotalSeconds;

            
            if (!Global.Instance.ProgressBarIsIndeterminate && Global.Instance.CleanupScanner.rootFolder != null && rws.length >= rws.location)
            {
                ProgressVal = Global.Instance.ProgressValue;
                double processed = (double)rws.location;
                double remain = processed > 0 ? elapsed / processed * ((double)rws.length - processed) : 0;

                LeftProgressLabel = sprintf(LocalizeString("msg3286"), ProcessedFiles.Count, removeParams.Count, removedSize.StringFromSize(), removeParams.Size.StringFromSize());
                RightProgressLabel = sprintf(LocalizeString("msg0132"), StringExtension.stringTimeFromTime(elapsed, true), StringExtension.stringTimeFromTime(remain, true));
            }
            else
            {
                LeftProgressLabel = sprintf(LocalizeString("msg3286"), ProcessedFiles.Count, removeParams.Count, removedSize.StringFromSize(), removeParams.Size.StringFromSize());
                RightProgressLabel = "";
            }
        }

        /// <summary>
        /// Runs on the remover's thread and passes label updates to the main thread. It returns
        /// false once the user cancels. Null ranges and exceptions return true.
        /// </summary>
        private bool OnRemoveProgress(DDCore.RangeWithStage range)
        {
            try
            {
                if (range == null)
                {
                    return true;
                }

                if (UserCancelProcess)
                    return false;

                // If a nonzero length is below the location, the length becomes BlocksCount. For
                // example, length 10 at location 15 with BlocksCount 30 becomes 30/15. If
                // BlocksCount is still smaller, SetRemoveProgressValue falls back to the label
                // without a time estimate.
                if (range.length > 0 && range.length < range.location)
                {
                    range.length = (ulong)BlocksCount;
                }

                Utils.ExecuteActionInMainThread(() =>
                {
                    SetRemoveProgressValue(range);
                });

                return true;
            }
            catch (Exception)
            {
                return true;
            }

        }

        /// <summary>
        /// Clears the Remove flag, stores the inverse of success as HasErrors, copies the cancel
        /// flag and hands over ProcessedFiles. The follow-up work runs on a new task, so this
        /// callback returns without waiting for it.
        /// </summary>
        private void OnRemoveComplete(string error, bool success, Stack<Tuple<String, bool>> files)
        {
			Global.Instance.CompleteProcess(ProcessActivity.Remove);
            
			if (error != null)
			{
				Console.WriteLine("Cleanup remove error: {0}", error);
			}

            removeParams.HasErrors = !success;
            removeParams.IsCanceled = UserCancelProcess;
            removeParams.ProcessedFiles = ProcessedFiles;
            Task waitTask = new Task(delegate {
                StartPostRemoveUpdateItems();
            });

            waitTask.Start();            
        }

        private void OnPreRemove(string file)
        {
            DescriptionProgressLabel = file;
        }

        /// <summary>
        /// The path is looked up among files first, then among folders. On success the entry leaves
        /// the matching scanner dictionary. Either way, RemoveProcessedFileFromResults records the
        /// outcome. A path found in neither is ignored.
        /// </summary>
        private void OnPostRemove(string path, bool success, UInt32 hrRes)
        {
            DDCore.AbstractFSObject item = FindFileAtPath(path);
            if (item != null)
            {
                if (success)
				    Global.Instance.CleanupScanner.FilesDictionary.TryRemove(path, out DDCore.ExistingFile file);

                RemoveProcessedFileFromResults(item, success, hrRes);

                return;
			}

            item = FindFolderAtPath(path);
            if (item != null)
            {
                if (success)
                    Global.Instance.CleanupScanner.FoldersDictionary.TryRemove(path, out DDCore.ExistingFolder folder);
                
                RemoveProcessedFileFromResults(item, success, hrRes);

                return;
            }
        }
        #endregion

        #region work with database
        /// <summary>
        /// Rebuilds RawCount and RawSize from direct children only. A file adds its size and one,
        /// and a subfolder adds its RawCount and RawSize. For example, files of 10 and 20 bytes
        /// plus a subfolder with RawCount 3 and RawSize 100 give count 5 and size 130. Subfolders
        /// with RawCount 0 are removed after the loop, so children is not changed while it is
        /// enumerated.
        /// </summary>
        void UpdateFolder(DDCore.ExistingFolder folder)
        {
            ulong raw_size = 0;
            ulong raw_count = 0;

            List<DDCore.ExistingFolder> lstFolders = new List<DDCore.ExistingFolder>();

			foreach (var child in folder.children)
            {
                if (child is DDCore.ExistingFile childFile)
                {
                    raw_size += childFile.size;
                    ++raw_count;
                }
                if (child is DDCore.ExistingFolder childFolder)
                {
                     if(childFolder.RawCount == (ulong)0)
                    {
                        lstFolders.Add(childFolder);
                    }else{
                        raw_size += childFolder.RawSize;
                        raw_count += childFolder.RawCount;
                    }
                }
            }

            lstFolders.ForEach((item) => {
                folder.children.Remove(item);
            });

            folder.RawCount = raw_count;
            folder.RawSize = raw_size;


        }

        /// <summary>
        /// After a clean run, the whole Caddy is cleared and the pending totals are zeroed. After
        /// errors, each Caddy item is checked on disk: missing items are marked Removed and dropped
        /// afterwards, and after a cancel, items still on disk get an error and join
        /// ProcessedFiles. Either path ends in UpdateFilesComplete.
        /// </summary>
        void StartPostRemoveUpdateItems()
        {
            if (removeParams.HasErrors == false)
            {
                scanner.Caddy.Clear();                
                removeParams.Count = removedCount;
                removeParams.Size = removedSize;
                

                Global.Instance.CleanupScanner.SizeForRemove = 0;
                Global.Instance.CleanupScanner.CountForRemove = 0;
            }
            else
            {
                UpdateCount = 1;
                List<DDCore.AbstractFSObject> listToDelete = new List<DDCore.AbstractFSObject>();

                foreach (var item in scanner.Caddy)
                {
                    bool isExist = false;

                    if (item is DDCore.ExistingFile file)
                    {
						var isFileExist = File.Exists(file.fileName);
                        if (!file.Removed && !isFileExist)
                        {
                            file.Removed = true;
                        }

                        if (file.Removed)
                            listToDelete.Add(item);

                        if (removeParams.IsCanceled && file.Removed == false)
                        {
                            file.Error = Strings.Default_aspx.msg0262;
                            isExist = true;
                        }
                    }

                    if (item is DDCore.ExistingFolder folder)
                    {
                        var isFileExist = Directory.Exists(folder.fileName);

                        if (!folder.Removed && !isFileExist)
                        {
                            folder.Removed = true;
                        }

                        if (folder.Removed)
                            listToDelete.Add(item);

                        if (removeParams.IsCanceled && folder.Removed == false)
                        {
                            folder.Error = Strings.Default_aspx.msg0262;
                            isExist = true;
                        }
                    }

                    // Contains prevents a second push of an item already reported by the remover
                    // callbacks.
                    if (isExist && ProcessedFiles.Contains(item) == false)
                        ProcessedFiles.Push(item);

                    UpdateFilesProgress(new DDCore.RangeWithStage(UpdateCount, (ulong)scanner.Caddy.Count, Strings.Default_aspx.msg2202));
                    ++UpdateCount;
                }

                // Done after the loop so the Caddy is not changed while it is enumerated.
                listToDelete.ForEach((item) => { scanner.Caddy.Remove(item); });

                removeParams.Count = removedCount;
                removeParams.Size = removedSize;

                // Only what was actually removed is subtracted from the pending totals. For
                // example, 500 MB pending with 300 MB removed leaves 200 MB.
                Global.Instance.CleanupScanner.SizeForRemove -= removeParams.Size;
                Global.Instance.CleanupScanner.CountForRemove -= removeParams.Count;
            }

            UpdateFilesComplete();
        }

        #endregion

        #region remove
        private Task checkingFilesForRemove;

        /// <summary>
        /// Totals what will be removed: a folder counts its RawCount and any other item counts one,
        /// while sizes add item.size. For example, a folder with RawCount 40 plus two files gives
        /// Count 42. BlocksCount then uses integer division, so 1,000,000 bytes gives 30. The bar
        /// is then switched to determinate at 0.
        /// </summary>
        private void prepareForRemove()
        {
            MainImageSource = ImageExtension.ImageSourceFromBitmap(Properties.Resources.StorageIcon);
            MainProgressLabel = Strings.Default_aspx.msg2961;
            SourceNameLabel = Global.Instance.CleanupScanner.scannedPath;
            Global.Instance.ProgressBarIsIndeterminate = IsIndeterminate = true;
            Global.Instance.ProgressBarVisible = false;
            CompleteSate = PrState.Default;

            removeParams.Count = removeParams.Size = 0ul;

            foreach (var item in scanner.Caddy)
            {
                if (item is DDCore.ExistingFolder folder)
                {
                    removeParams.Count += folder.RawCount;
                }
                else
                {
                    ++removeParams.Count;
                }

                removeParams.Size += item.size;
            }

            Global.Instance.ProgressBarIsIndeterminate = IsIndeterminate = false;
            ProgressVal = Global.Instance.ProgressValue = 0.0;

            BlocksCount = removeParams.Size / (ulong)32768;

            StartRemoving();
        }

        /// <summary>
        /// ProcessedFiles must exist before the remover starts, because its callbacks push into it.
        /// The Remove flag is set before the task starts so that cancel and quit requests see the
        /// removal as active.
        /// </summary>
        private void StartRemoving()
        {
            MainProgressLabel = Strings.Default_aspx.msg3266;
            startTime = DateTime.Now;

            ProcessedFiles = new Stack<DDCore.AbstractFSObject>();

            cleanupRemover = new CleanupRemover( OnRemoveProgress, OnRemoveComplete, OnPreRemove, OnPostRemove);

            Global.Instance.AciveProcesses |= ProcessActivity.Remove;
            removeTask = new Task(() => cleanupRemover.StartRemoving(removeParams));
            removeTask.Start();
        }

        /// <summary>
        /// Runs on the main thread and copies the Global progress value into ProgressVal after the
        /// labels are updated.
        /// </summary>
        private void UpdateFilesProgress(DDCore.RangeWithStage range)
        {
            Utils.ExecuteActionInMainThread(() =>
            {
                SetRemoveProgressValue(range);
                ProgressVal = Global.Instance.ProgressValue;
            });
        }


        /// <summary>
        /// By now removeParams.Count and removeParams.Size hold the removed totals. On the main
        /// thread, the scanner is marked for size recalculation. The completion view appears only
        /// when no finalization command is pending. Progress is reset and a toast reports the
        /// totals.
        /// </summary>
        private void UpdateFilesComplete()
        {
            var elapsed = DateTime.Now - startTime;

			Console.WriteLine("Clean Up - remove method: {0}", removeParams.RemoveType.ToString());
			Console.WriteLine("Clean Up - remove time: {0}", elapsed.ToString());
			Console.WriteLine("Clean Up - removed : {0} files in {1}", removedCount, removedSize.StringFromSize());

			Utils.ExecuteActionInMainThread(() =>
            {
                scanner.SetNeedRecalcSize();

                if (Global.Instance.FinalizationCommand == MainCommands.cmdNone)
                {
                    var vm = new CleanUpCompleteViewModel(removeParams);
                    Global.Instance.MainCommand.CompleteProcessWithView(vm);
                }

                Global.Instance.ResetProgress();

                var msg = sprintf(LocalizeString("msg3265"), removeParams.Count, removeParams.Size.StringFromSize());
                Global.Instance.ShowToastNotification(Strings.Default_aspx.msg3264, msg);
            });
        }

        /// <summary>
        /// Pushes the object, then records its outcome. A failure looks up a message in
        /// OperationErrors by hrRes as a CopyEngineResult, or falls back to the generic IOException
        /// message, then appends the code, as in "message(5)". A success leaves Error null, which
        /// clears any earlier error.
        /// </summary>
        private void RemoveProcessedFileFromResults(DDCore.AbstractFSObject obj, bool success, uint hrRes)
        {
            ProcessedFiles.Push(obj);

            String error = null;
            if (!success)
            {
                if (!scanner.OperationErrors.TryGetValue((CopyEngineResult)hrRes, out error))
                {
                    error = new System.IO.IOException().Message;
                }

                error = string.Format("{0}({1})", error, hrRes.ToString());

                if (DDCore.Logger.IsVerbose)
                    DDCore.Logger.Info("Clean up - remove error: {0} - {1}", error, obj.fileName);

            }

            if (obj is DDCore.ExistingFile file)
            {
                file.Error = error;
                file.Removed = success;
                file.ViewObject = null;
                if (success)
                {
                    removedSize += file.size;
                    ++removedCount;
                    // Detaches a removed file from its parent's children only when the file was a
                    // Caddy item itself, not part of a removed folder.
                    if (scanner.Caddy.Contains(obj) && file.parent != null)
                    {
                        var folder = (DDCore.ExistingFolder)file.parent;
                        if (folder.children.Contains(file))
                        {
                            folder.removeObject(file);
                        }

                    }
                }
            }
            else
			{
                var folder = (DDCore.ExistingFolder)obj;
                folder.Error = error;
                folder.Removed = success;
                folder.ViewObject = null;
                if (success)
                {
                    removedSize += folder.size;
                    removedCount += (ulong)folder.allCount;
                }
            }

            // Successful objects leave the Caddy here. Failed ones stay for
            // StartPostRemoveUpdateItems to recheck.
            if (success)
                scanner.Caddy.Remove(obj);
        }       

        /// <summary>
        /// Returns null when the path is not a known file, so OnPostRemove then tries the folders.
        /// </summary>
        private DDCore.AbstractFSObject FindFileAtPath(string path)
        {
			if (Global.Instance.CleanupScanner.FilesDictionary.TryGetValue(path, out DDCore.ExistingFile file))
			{
                return file;
			}

            return null;
        }

        /// <summary>
        /// Returns null when the path is not a known folder either, and OnPostRemove then ignores
        /// the report.
        /// </summary>
        private DDCore.AbstractFSObject FindFolderAtPath(string path)
        {
			if (Global.Instance.CleanupScanner.FoldersDictionary.TryGetValue(path, out DDCore.ExistingFolder folder))
			{
                return folder;
			}

            return null;
        }
        #endregion

        private delegate void ProgressDelegate(double val);


    }
}
