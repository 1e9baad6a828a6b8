/*
 * Runs one GPR scan of a selected disk from start to finish and shows its live statistics.
 * MainAction calls StartScan, which sets the Scan activity flag, writes the chosen camera type and
 * cluster settings into the disk's extra info, selects the disk and starts the shared scanner with
 * the main model's callbacks. While the scan runs, each progress range passes through
 * OnScanProgress into SetScanProgressValue, which copies the scanner counters into the bound
 * string properties. Quit and Cancel, once confirmed, only set UserCancelProcess and a
 * finalization command. The next progress callback then returns false, and OnScanComplete routes
 * to that command or opens the completion view.
 */
using System;
using System.ComponentModel;
using DD.classes;
using DD.Commands;
using System.Windows;
using DDCore;
using DD.Resources;
using Strings = DD.Resources.Strings;
using Range = DDCore.Range;
using AT.MIN;
using DD.Properties;

namespace DD.ViewModels
{
	public class GPRProcessViewModel : BaseProcessViewModel, IDisposable
	{
		public GPRScanProperties ScanProperties { get; set; }
		/// <summary>
		/// Set when StartScan begins and read by OnScanComplete to log the total scan time.
		/// </summary>
		private DateTime startTime { get; set; }

		private string cameraTypeValue;
		private string cameraTypeLabel;

		private string clusterSizeValue;
		private string clusterSizeLabel;

		private string frameFoundCommonLabel;
		private string frameFoundHeroLabel;

		private string frameFoundCommonValue;
		private string frameFoundHeroValue;

		private string ftypFoundLabel;
		private string moovFoundLabel;
		private string mdatFoundLabel;
		private string jpegFoundLabel;

		private string ftypFoundValue;
		private string moovFoundValue;
		private string mdatFoundValue;
		private string jpegFoundValue;

		/// <summary>
		/// The worker and the two callbacks below are used only by the simulated progress run in
		/// the progress test region, not by the real scanner.
		/// </summary>
		private BackgroundWorker bgWorker = new BackgroundWorker();
		private ScanProgressCallback _scanProgress;
		private CompleteCallback _scanComplete;

		/// <summary>
		/// Stores the disk and settings, resets the global progress bar to hidden and determinate,
		/// and fills the fixed captions. The value strings stay null until the first progress range
		/// with statistics arrives.
		/// </summary>
		public GPRProcessViewModel(HomeViewModel home, GPRScanProperties properties)
		{
			homeViewModel = home;
			ScanProperties = properties; 

			MainImageSource = ImageExtension.ImageSourceFromBitmap(Properties.Resources.StorageIcon);
			IsIndeterminate = Global.Instance.ProgressBarIsIndeterminate = Global.Instance.ProgressBarVisible = false;
			CompleteSate = PrState.Default;

			SourceNameLabel = ScanProperties.Disk.dInfo.label;
			MainProgressLabel = Strings.Default_aspx.msg0993;
			FrameFoundCommonLabel = "Frames found:";
			FrameFoundHeroLabel = "Hero frames found:";
			FtypFoundLabel = "ftyp:";
			MoovFoundLabel = "moov:";
			MdatFoundLabel = "mdat:";
			JpegFoundLabel = "Jpeg:";
			CameraTypeLabel = "Camera type:";
			ClusterSizeLabel = "Cluster size:";
		}

		/// <summary>
		/// Marks the event handled, runs the base handling, then starts the scan.
		/// </summary>
		public override void MainAction(System.Object sender, HandledEventArgs args)
		{
			args.Handled = true;
			base.MainAction(sender, args);
			StartScan();
			return;
		}

		/// <summary>
		/// Asks before quitting only while the Scan activity flag is set. On Yes it records cmdQuit
		/// for OnScanComplete and raises UserCancelProcess, which OnScanProgress returns as a stop
		/// request. The base handler runs in every case, and args is already marked handled when a
		/// scan is active.
		/// </summary>
		public override void QuitAction(System.Object sender, HandledEventArgs args)
		{
			if (Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Scan))
			{
				args.Handled = true;
				var result = DD.classes.Utils.ShowInterruptMessage(Strings.Default_aspx.msg3395);
				if (result == MessageBoxResult.Yes)
				{
					Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
					UserCancelProcess = true;
				}
			}
			base.QuitAction(sender, args);
		}

		/// <summary>
		/// Follows the same flow as QuitAction, but the recorded command is cmdHome, so a confirmed
		/// cancel ends on the home screen once the scanner reports completion.
		/// </summary>
		public override void CancelAction(System.Object sender, HandledEventArgs args)
		{
			if (Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Scan))
			{
				args.Handled = true;
				var result = DD.classes.Utils.ShowInterruptMessage(Strings.Default_aspx.msg3395);
				if (result == MessageBoxResult.Yes)
				{
					Global.Instance.FinalizationCommand = MainCommands.cmdHome;
					UserCancelProcess = true;
				}
			}
			base.CancelAction(sender, args);
		}

		#region Notify propertys
		public string CameraTypeValue
		{
			get => cameraTypeValue;
			set
			{
				cameraTypeValue = value;
				OnPropertyChanged("CameraTypeValue");
			}
		}

		public string CameraTypeLabel
		{
			get => cameraTypeLabel;
			set
			{
				cameraTypeLabel = value;
				OnPropertyChanged("CameraTypeLabel");
			}
		}

		public string ClusterSizeValue
		{
			get => clusterSizeValue;
			set
			{
				clusterSizeValue = value;
				OnPropertyChanged("ClusterSizeValue");
			}
		}

		public string ClusterSizeLabel
		{
			get => clusterSizeLabel;
			set
			{
				clusterSizeLabel = value;
				OnPropertyChanged("ClusterSizeLabel");
			}
		}

		public string FrameFoundCommonLabel
		{
			get => frameFoundCommonLabel;
			set
			{
				frameFoundCommonLabel = value;
				OnPropertyChanged("FrameFoundCommonLabel");
			}
		}

		public string FrameFoundHeroLabel
		{
			get => frameFoundHeroLabel;
			set
			{
				frameFoundHeroLabel = value;
				OnPropertyChanged("FrameFoundHeroLabel");
			}
		}

		public string FrameFoundCommonValue
		{
			get => frameFoundCommonValue;
			set
			{
				frameFoundCommonValue = value;
				OnPropertyChanged("FrameFoundCommonValue");
			}
		}
		
		public string FrameFoundHeroValue
		{
			get => frameFoundHeroValue;
			set
			{
				frameFoundHeroValue = value;
				OnPropertyChanged("FrameFoundHeroValue");
			}
		}

		public string FtypFoundLabel
		{
			get => ftypFoundLabel;
			set
			{
				ftypFoundLabel = value;
				OnPropertyChanged("FtypFoundLabel");
			}
		}

		public string MoovFoundLabel
			{
			get => moovFoundLabel;
			set
			{
				moovFoundLabel = value;
				OnPropertyChanged("MoovFoundLabel");
			}
		}

		public string MdatFoundLabel
		{
			get => mdatFoundLabel;
			set
			{
				mdatFoundLabel = value;
				OnPropertyChanged("MdatFoundLabel");
			}
		}

		public string JpegFoundLabel
		{
			get => jpegFoundLabel;
			set
			{
				jpegFoundLabel = value;
				OnPropertyChanged("JpegFoundLabel");
			}
		}


		public string FtypFoundValue
		{
			get => ftypFoundValue;
			set
			{
				ftypFoundValue = value;
				OnPropertyChanged("FtypFoundValue");
			}
		}

		public string MoovFoundValue
		{
			get => moovFoundValue;
			set
			{
				moovFoundValue = value;
				OnPropertyChanged("MoovFoundValue");
			}
		}

		public string MdatFoundValue
		{
			get => mdatFoundValue;
			set
			{
				mdatFoundValue = value;
				OnPropertyChanged("MdatFoundValue");
			}
		}

		public string JpegFoundValue
		{
			get => jpegFoundValue;
			set
			{
				jpegFoundValue = value;
				OnPropertyChanged("JpegFoundValue");
			}
		}
		#endregion
	
		#region Scanner operation methods
		/// <summary>
		/// Updates the shared progress only when the bar is determinate. For a range that is not a
		/// RangeWithGprScanStat it stops after setting the global value, so the labels and counters
		/// change only for ranges that carry scanner statistics.
		/// </summary>
		public void SetScanProgressValue(Range range)
		{
			if (!Global.Instance.ProgressBarIsIndeterminate)
				Global.Instance.SetProgressValue(range);

			if (!Global.Instance.ProgressBarIsIndeterminate)
			{
				if (!(range is RangeWithGprScanStat stat))
					return;

				ProgressVal = Global.Instance.ProgressValue;
				// ToString("P") turns the fraction into a percentage; for example, 0.25 becomes
				// about 25.00 %, with the exact form depending on the current culture.
				LeftProgressLabel = string.Format("Cluster processed: {0}", ProgressVal.ToString("P"));
				RightProgressLabel = string.Format("Current sector {0} from {1}", range.location, range.length);

				DescriptionProgressLabel = stat.stage;
				FrameFoundCommonValue = string.Format("{0}", stat.gprScanner.frameFoundCommon);
				FrameFoundHeroValue = string.Format("{0}", stat.gprScanner.frameFoundHero);
				FtypFoundValue = string.Format("{0}", stat.gprScanner.ftypFound);
				MoovFoundValue = string.Format("{0}", stat.gprScanner.moovFound);
				MdatFoundValue = string.Format("{0}", stat.gprScanner.mdatFound);
				JpegFoundValue = string.Format("{0}", stat.gprScanner.jpegFound);
				// Shows cluster size as sectors and as bytes at 512 bytes per sector. For example,
				// 64 sectors gives 64 * 512 = 32768 bytes, which StringFromSize then formats.
				ClusterSizeValue = string.Format("{0} ({1})", stat.gprScanner.clusterSizeSectorsDetected, (stat.gprScanner.clusterSizeSectorsDetected * 512u).StringFromSize());

				// Camera type stays empty unless the user picked one, so an undefined selection
				// clears any earlier text.
				string smc = string.Empty;
				if (stat.gprScanner.cameraTypeSelectedByUser != GprScanner.CameraType.ctUndefined)
				{
					smc = string.Format("{0} (manual selected)", GprScanner.cameraType2Name(stat.gprScanner.cameraTypeSelectedByUser));
				}
				
				CameraTypeValue = smc;
			}
		}

		/// <summary>
		/// Scanner work progress callback
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public override bool OnScanProgress(Range range)
		{
			// Exceptions from updating the view are swallowed, so a display error does not stop
			// the scan. The return value tells the scanner whether to continue.
			try
			{
				SetScanProgressValue(range);
			}
			catch (Exception) { }
			// Returns false once the user has confirmed Quit or Cancel, which asks the scanner to
			// stop.
			return !UserCancelProcess;
		}
		#endregion

		#region Command handlers
		/// <summary>
		/// Runs when the scanner finishes, fails or stops. It first clears the selected disk, drops
		/// the Scan flag and resets progress, so Quit and Cancel stop prompting. An error without a
		/// user cancel is logged and forces cmdHome, while a cancel is only logged.
		/// </summary>
		public override void OnScanComplete(string error)
		{
			DisksEnumerator.shared.selected = null;

			Global.Instance.CompleteProcess(ProcessActivity.Scan);
			Global.Instance.ResetProgress();

			if (!UserCancelProcess && !string.IsNullOrEmpty(error))
			{
				Logger.Info("[GoPro]: scan complited with error {0}", error);
				Global.Instance.FinalizationCommand = MainCommands.cmdHome;
			}
			else if (UserCancelProcess)
			{
				Logger.Info("[GoPro]: scan cancelled by user");
			}

			// If the user cancelled or a finalization command is set, that command runs, or
			// cmdHome when none is set, and the completion view is skipped. For example, a
			// confirmed Quit leaves cmdQuit set, and it runs here instead of the completion view.
			if (UserCancelProcess || Global.Instance.FinalizationCommand != MainCommands.cmdNone)
			{
				if (Global.Instance.FinalizationCommand != MainCommands.cmdNone)
				{
					Global.Instance.MainCommand.Execute(Global.Instance.FinalizationCommand);
					return;
				}

				Global.Instance.MainCommand.Execute(MainCommands.cmdHome);
				return;
			}

			// This point is reached only on a normal finish: the elapsed time is logged and the
			// GPR completion view is shown.
			DateTime finish = DateTime.Now;
			TimeSpan ts = finish - startTime;
			Logger.Info("[GoPro]: complete scan time: {0}", ts.ToString());

			GPRCompleteViewModel viewVM = new GPRCompleteViewModel();
			Global.Instance.MainCommand.CompleteProcessWithView(viewVM);
		}
		#endregion

		/// <summary>
		/// Sets the Scan flag first, so Quit and Cancel ask for confirmation from the moment the
		/// scan starts.
		/// </summary>
		private void StartScan()
		{
			try
			{
				Global.Instance.AciveProcesses |= ProcessActivity.Scan;
				this.startTime = DateTime.Now;

				Logger.Info("[GoPro]: start scan: {0}", ScanProperties.Disk.dInfo.label);

				DiskInfo info = ScanProperties.Disk.dInfo;
				// The settings reach the scanner inside the disk's extraInfo under
				// ExtraGprDiskInfo, as integer casts of each setting's Value. Any exception while
				// building this entry lands in the catch below, which undoes the selection and the
				// flag.
				info.extraInfo["ExtraGprDiskInfo"] = new Claunia.PropertyList.NSDictionary
				{
					{"CameraType", (int)ScanProperties.CameraType.Value},
					{"ClusterSize", (int)ScanProperties.ClusterSize.Value},
					{"ClusterStart", (int)ScanProperties.ClusterStart.Value},
				};

				// The disk stays selected for the whole scan; OnScanComplete and the catch below
				// both clear it again.
				DisksEnumerator.shared.selected = info;

				// Progress and completion go through Global.Instance.MainModel's handlers rather
				// than being bound directly to this object's methods.
				Scanner.shared.beginScan(ScanType.stGprScan, Global.Instance.MainModel.OnScanProgress, Global.Instance.MainModel.OnScanComplete);
			}
			catch (Exception ex)
			{
				// Undoes the selection and the Scan flag so no active scan is left recorded.
				// IsOffline chooses which console message is written.
				DisksEnumerator.shared.selected = null;
				Global.Instance.CompleteProcess(ProcessActivity.Scan);
				if (IsOffline)
					Console.WriteLine("unable start scan: source was not selected");
				else
					Console.WriteLine("unable start scan: " + ex.Message);
			}
		}

		#region For progress test
		/// <summary>
		/// Runs a simulated scan on a BackgroundWorker with the given callbacks, so the progress
		/// display can be exercised without a disk. The worker reports progress and supports
		/// cancellation, which the handlers below depend on.
		/// </summary>
		void scanWorkerInit(ScanProgressCallback progress, CompleteCallback complete)
		{
			_scanComplete = complete;
			_scanProgress = progress;
			bgWorker.DoWork += new DoWorkEventHandler(ScannerWorker_DoWork);
			bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ScannerWorker_RunWorkerCompleted);
			bgWorker.ProgressChanged += new ProgressChangedEventHandler(ScannerWorker_ProgressChanged);
			bgWorker.WorkerReportsProgress = true;
			bgWorker.WorkerSupportsCancellation = true;
			bgWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Maps a cancelled run to a message and a normal run to null. OnScanComplete treats a null
		/// or empty string as no error.
		/// </summary>
		private void ScannerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			string errmsg = null;

			if (e.Cancelled)
				errmsg = Strings.Default_aspx.msg0262;

			_scanComplete?.Invoke(errmsg);
		}

		private void ScannerWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Forwards only RangeWithStage states. A missing progress callback counts as continue,
			// and because CancellationPending is checked first, a false result requests
			// cancellation only once.
			if(e.UserState is RangeWithStage range)
			{
				bool result = _scanProgress?.Invoke(range) ?? true;

				if (!result && !bgWorker.CancellationPending)
					bgWorker.CancelAsync();
			}
		}

		/// <summary>
		/// Reports a start stage, waits 500 ms, then reports locations 0 to 199 every 100 ms, about
		/// 20 seconds in all, reusing one range object. It checks CancellationPending after each
		/// step.
		/// </summary>
		private void ScannerWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			ulong maxSize = 200;
			RangeWithStage range = new RangeWithStage(0, maxSize, "Start progress");
			bgWorker.ReportProgress(0, range);
			System.Threading.Tasks.Task.Delay(500).Wait();

			for (ulong i = 0; i < maxSize; i++)
			{
				range.location = i;
				range.stage = "progress";
				bgWorker.ReportProgress(0, range);
				System.Threading.Tasks.Task.Delay(100).Wait();
				if (bgWorker.CancellationPending) break;
			}
		}
		#endregion
	}
}
