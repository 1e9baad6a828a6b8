/*
 * Runs file recovery for a chosen disk and reports its progress on a progress screen. The
 * constructor hides most toolbar buttons. StartAction or MainAction then calls StartRecover, which
 * records the start time and sizes, sets the Recover activity flag and hands RecoverProgress and
 * CompleteRecover to the session manager. Each progress range updates the bar, the labels, the
 * remaining-time estimate and any open log window, and returns false once StopRecover has set
 * UserCancelProcess. CompleteRecover works out the recovered amounts for telemetry and the
 * restored-size total, and fills RecoverParameters with the error and cancel results. It may also
 * save the session and, unless a finalization command is pending, it opens the recovery completion
 * view.
 */
using AT.MIN;
using DD.classes;
using System;
using System.Windows.Input;
using DD.Commands;
using System.ComponentModel;
using DDCore;
using System.Windows.Media;
using System.Windows;
using DD.Properties;
using DD.Resources;
using Strings = DD.Resources.Strings;

namespace DD.ViewModels
{
	/// <summary>
	/// Carries the disk and target path into recovery, and carries HasErrors and IsCanceled back
	/// out to the completion view. CompleteRecover writes both of those flags.
	/// </summary>
	public class RecoverParameters
	{
		public DiskInfoWrapper DiskItem { get; set; }
		public string RecoverPath { get; set; }		
		public bool HasErrors { get; set; }
		public bool IsCanceled { get; set; }
	}

	public class RecoverProcessViewModel : BaseViewModel
	{
		private DateTime startDate;
		private bool isIndeterminate;
		private bool isRunningProgress;
		private ImageSource mainImageSource;
		private string mainProgressLabel;
		private string sourceNameLabel;
		private string leftProgressLabel, rightProgressLabel;
		private bool descriptionProgressLabelVisible;
		private string descriptionProgressLabel;
		private string issuesLabel;
		private bool issuesLabelVisible;
		private double progressVal;
		private bool pauseResumeVisible;
		private bool pauseResumeEnabled;
		private PrState completeSate;
		/// <summary>
		/// Starts as the selected size when recovery begins; CompleteRecover subtracts the bytes
		/// that failed.
		/// </summary>
		private ulong recovered { get; set; }
		/// <summary>
		/// Holds the vault selection size captured at start. CompleteRecover compares it with the
		/// size after recovery to find how much went to the vault.
		/// </summary>
		private ulong selectedSizeVault { get; set; }

		private string pauseResumeTitle = Strings.Default_aspx.msg0681;
		private bool smallProgressVisible = true;
		private MainCommands pauseResumeCommand = MainCommands.cmdStop;
		private string cancelHomeTitle = Strings.Default_aspx.msgcancel;
		private MainCommands cancelHomeCommand = MainCommands.cmdCancel;

		private RecoverParameters recoverParams { get; set; }

		private DateTime StartDate { get; set; }

		private bool prevProgressVisible { get; set; }

		#region Notify propertys
		public bool IsIndeterminate
		{
			get => isIndeterminate;
			set
			{
				isIndeterminate = value;
				OnPropertyChanged("IsIndeterminate");
			}
		}

		public bool IsRunningProgress
		{
			get => isRunningProgress;
			set
			{
				isRunningProgress = value;
				OnPropertyChanged("IsRunningProgress");
			}
		}

		public ImageSource MainImageSource
		{
			get => mainImageSource;
			set
			{
				mainImageSource = value;
				OnPropertyChanged("MainImageSource");
			}
		}

		public string MainProgressLabel
		{
			get => mainProgressLabel;
			set
			{
				mainProgressLabel = value;
				OnPropertyChanged("MainProgressLabel");
			}
		}

		public string SourceNameLabel
		{
			get => sourceNameLabel;
			set
			{
				sourceNameLabel = value;
				OnPropertyChanged("SourceNameLabel");
			}
		}

		public string LeftProgressLabel
		{
			get => leftProgressLabel;
			set
			{
				leftProgressLabel = value;
				OnPropertyChanged("LeftProgressLabel");
			}
		}

		public string RightProgressLabel
		{
			get => rightProgressLabel;
			set
			{
				rightProgressLabel = value;
				OnPropertyChanged("RightProgressLabel");
			}
		}
		public bool DescriptionProgressLabelVisible
		{
			get => descriptionProgressLabelVisible;
			set
			{
				descriptionProgressLabelVisible = value;
				OnPropertyChanged("DescriptionProgressLabelVisible");
			}
		}

		public string DescriptionProgressLabel
		{
			get => descriptionProgressLabel;
			set
			{
				descriptionProgressLabel = value;
				OnPropertyChanged("DescriptionProgressLabel");
			}
		}

		public string IssuesLabel
		{
			get => issuesLabel;
			set
			{
				issuesLabel = value;
				OnPropertyChanged("IssuesLabel");
			}
		}

		public bool IssuesLabelVisible
		{
			get => issuesLabelVisible;
			set
			{
				issuesLabelVisible = value;
				OnPropertyChanged("IssuesLabelVisible");
			}
		}

		public double ProgressVal
		{
			get => progressVal;
			set
			{
				progressVal = value;
				OnPropertyChanged("ProgressVal");
			}
		}

		public string PauseResumeTitle
		{
			get => pauseResumeTitle;
			set
			{
				pauseResumeTitle = value;
				OnPropertyChanged("PauseResumeTitle");
			}
		}

		public bool PauseResumeVisible
		{
			get => pauseResumeVisible;
			set
			{
				pauseResumeVisible = value;
				OnPropertyChanged("PauseResumeVisible");
			}
		}

		public bool PauseResumeEnabled
		{
			get => pauseResumeEnabled;
			set
			{
				pauseResumeEnabled = value;
				OnPropertyChanged("PauseResumeEnabled");
			}
		}

		public bool SmallProgressVisible
		{
			get => smallProgressVisible;
			set
			{
				smallProgressVisible = value;
				OnPropertyChanged("SmallProgressVisible");
			}
		}

		public MainCommands PauseResumeCommand
		{
			get => pauseResumeCommand;
			set
			{
				pauseResumeCommand = value;
				OnPropertyChanged("PauseResumeCommand");
			}
		}

		public ICommand PauseResumeCommandAction
		{
			get => new DelegateCommand()
			{
				CanExecuteFunc = () => { return true; },
				CommandAction = delegate (object parameter)
				{
				}
			};
		}

		public string CancelHomeTitle
		{
			get => cancelHomeTitle;
			set
			{
				cancelHomeTitle = value;
				OnPropertyChanged("CancelHomeTitle");
			}
		}

		public MainCommands CancelHomeCommand
		{
			get => cancelHomeCommand;
			set
			{
				cancelHomeCommand = value;
				OnPropertyChanged("CancelHomeCommand");
			}
		}

		/// <summary>
		/// Each get builds a new command. It forwards cmdCancel to the main command only while
		/// CancelHomeCommand still holds cmdCancel, and does nothing otherwise.
		/// </summary>
		public ICommand CancelHomeCommandAction
		{
			get => new DelegateCommand()
			{
				CanExecuteFunc = () => { return true; },
				CommandAction = delegate (object parameter)
				{
					if (CancelHomeCommand == MainCommands.cmdCancel)
						Global.Instance.MainCommand.Execute(MainCommands.cmdCancel);

				}
			};
		}

		public PrState CompleteSate
		{
			get => completeSate;
			set
			{
				completeSate = value;
				OnPropertyChanged("CompleteSate");
			}
		}
		#endregion

		#region Command-handlers
		public override void OpenFileAction(System.Object sender, HandledEventArgs args)
		{
			args.Handled = true;
		}
		#endregion

		/// <summary>
		/// Remembers the global progress bar visibility in prevProgressVisible before hiding the
		/// bar for this screen.
		/// </summary>
		public override void UpdateControls()
		{
			base.UpdateControls();
			prevProgressVisible = Global.Instance.ProgressBarVisible;
			ProgressBarVisible = false;
		}

		public override void WillClosingView()
		{
			base.WillClosingView();
		}

		/// <summary>
		/// Hides and disables every toolbar button except View Log, which stays visible and
		/// enabled, and Cancel, which is enabled but hidden. The main label and icon are set here;
		/// the source label comes from the chosen disk.
		/// </summary>
		public RecoverProcessViewModel(RecoverParameters p)
		{
			recoverParams = p;

			HomeButtonEnable = HomeButtonVisible = false;
			StartStopButtonEnable = StartStopButtonVisible = false;
			SaveButtonEnable = SaveButtonVisible = false;
			PreviewButtonEnable = PreviewButtonVisible = false;
			SortButtonVisible = SortButtonEnable = false;
			IconsViewButtonEnable = IconsViewButtonVisible = false;
			TableViewButtonEnable = TableViewButtonVisible = false;
			PlainViewButtonVisible = PlainViewButtonEnable = false;
			StructViewButtonVisible = StructViewButtonEnable = false;
			HelpButtonEnable = HelpButtonVisible = false;
			HexButtonEnable = HexButtonVisible = false;
			ViewLogButtonEnable = ViewLogButtonVisible = true;
			ViewLogButtonTitle = Strings.Default_aspx.msg2703;
			CancelButtonVisible = false;
			CancelButtonEnable = true;
			CancelButtonTitle = Strings.Default_aspx.msgcancel;

			MainProgressLabel = Strings.Default_aspx.msg2929;
			sourceNameLabel = recoverParams.DiskItem.Label;
			MainImageSource = ImageExtension.ImageSourceFromBitmap(Properties.Resources.StorageIcon);

			SearchBoxVisible = false;
		}

		/// <summary>
		/// Base handling runs before args is marked handled, then recovery starts; MainAction below
		/// follows the same order.
		/// </summary>
		public override void StartAction(System.Object sender, HandledEventArgs args)
		{
			base.StartAction(sender, args);
			args.Handled = true;
			StartRecover();
			return;
		}

		/// <summary>
		/// Stops by request only: it sets UserCancelProcess, and the running recovery ends at its
		/// next progress callback.
		/// </summary>
		public override void InterruptCurrentOperation(System.Object sender, HandledEventArgs args)
		{
			StopRecover();
		}

		/// <summary>
		/// Declining the confirmation returns early, so neither the stop nor the base cancel
		/// handling happens; args stays handled either way.
		/// </summary>
		public override void CancelAction(System.Object sender, HandledEventArgs args)
		{
			args.Handled = true;

			var result = DD.classes.Utils.ShowInterruptMessage(Strings.Default_aspx.msg3395);
			if (result != MessageBoxResult.Yes)
				return;

			StopRecover();
			base.CancelAction(sender, args);
			return;
		}

		/// <summary>
		/// Creates a new log window only while Global.Instance.LogWindow is null; otherwise the
		/// existing one is brought forward. A new window gets the recovery path and a localized
		/// title that includes the scan type. It is then shown with ShowDialog, which blocks this
		/// call until the window closes.
		/// </summary>
		public override void ViewLogAction(System.Object sender, HandledEventArgs args)
		{
			base.ViewLogAction(sender, args);
			args.Handled = true;

			if (Global.Instance.LogWindow == null)
			{
				var window = new RecoveryLogWindow();

				window.Owner = Global.Instance.MainWindow;
				Global.Instance.LogWindow = window;

				window.SetData();

				window.RecoveryPath = recoverParams.RecoverPath;
				
				string logText = Localizer.LocalizeString("msg3326");
				string caption = Tools.sprintf(logText, "Disk Drill", DD.classes.Utils.ScanTypeToString(SessionManager.shared.scanType));

				window.Title = caption;
				window.Closed += Global.Instance.LogWindow_Closed;
				window.ShowDialog();
			}
			else
			{
				Global.Instance.LogWindow.Activate();
			}
		}
		#region MainCommand-handlers
		public override void MainAction(System.Object sender, HandledEventArgs args)
		{
			base.MainAction(sender, args);
			args.Handled = true;

			StartRecover();
		}

		/// <summary>
		/// During recovery, a confirmed quit only requests a stop and records cmdQuit.
		/// CompleteRecover then skips the completion view because a finalization command is set,
		/// and the base quit does not run here. With no recovery running, it closes the log window,
		/// resets the session and runs the base quit.
		/// </summary>
		public override void QuitAction(System.Object sender, HandledEventArgs args)
		{
			if (SessionManager.shared.isRecoveringNow)
			{
				args.Handled = true;
				var result = DD.classes.Utils.ShowInterruptMessage(Strings.Default_aspx.msg3395);
				if (result == MessageBoxResult.Yes)
				{
					StopRecover();
					Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
				}
			}
			else
			{
				if(Global.Instance.LogWindow != null)
				{
					Global.Instance.LogWindow.Close();
					Global.Instance.LogWindow = null;
				}
				ResetSession();

				SaveButtonVisible = SaveButtonEnable = false;

				base.QuitAction(sender, args);
			}
		}
		#endregion

		#region SaveSession
		private void SaveSessionComplete(object sender, EventArgs e)
		{
			ResetSession();
		}

		/// <summary>
		/// Delegates to the shared session reset; SaveSessionComplete also ends up here.
		/// </summary>
		private void ResetSession()
		{
			DD.classes.Utils.ResetSession();
		}
		#endregion

		#region Session handlers
		/// <summary>
		/// Start time and sizes are recorded before recoverFiles because CalcRemain and
		/// CompleteRecover measure against them.
		/// </summary>
		private void StartRecover()
		{
			IssuesLabelVisible = false;
			DescriptionProgressLabelVisible = false;
			isRunningProgress = true;

			startDate = DateTime.Now;
			recovered = SessionManager.shared.selectedSize;

			Global.Instance.AciveProcesses |= ProcessActivity.Recover;

			SaveButtonVisible = SaveButtonEnable = false;
			selectedSizeVault = SessionManager.shared.selectedSizeVault;
			
			// RecoverProgress is called for each progress range, and a false result asks to stop;
			// CompleteRecover receives the error string or null.
			SessionManager.shared.recoverFiles(recoverParams.RecoverPath, RecoverProgress, CompleteRecover);
		}

		private void StopRecover()
		{
			UserCancelProcess = true;
		}

		private void CompleteRecover(string error)
		{
			BackButtonEnable = true;

			//Get recover errors
			recovered -= SessionManager.shared.recoverErrorSize;

			// Telemetry gets the start selection minus failed bytes minus what is still selected.
			// For example, a 1000-byte selection with 100 failed bytes and 200 bytes still
			// selected reports 1000 - 100 - 200 = 700.
			ulong recoverSelectedSize = SessionManager.shared.selectedSize;

			DiskDrill.GA.Telemetry.SendRecovery(recovered - recoverSelectedSize, UserCancelProcess, error);

			// Runs only when ActivationHelper reports no activation and the scan was not a quick
			// scan. The vault part is the drop in selectedSizeVault, counted only when the vault
			// held something at start. The restored size is recoverState.totalSize minus the
			// remaining selection minus the vault part, for example 5000 - 1000 - 1500 = 2500, and
			// it is added only when above zero.
			if (!ActivationHelper.IsActivated && (SessionManager.shared.scanType != ScanType.ftQuickScan))
			{
				ulong selectedSizeVaultAfterRecover = SessionManager.shared.selectedSizeVault;

				ulong backup2vault = 0;
				if (selectedSizeVault > 0)
					backup2vault = selectedSizeVault - selectedSizeVaultAfterRecover;

				if (SessionManager.shared.recoverState != null)
				{
					ulong virtualRecovered = SessionManager.shared.recoverState.totalSize - SessionManager.shared.selectedSize;

					if (backup2vault > 0)
					{
						virtualRecovered -= backup2vault;
					}
					
					if (virtualRecovered > 0)
					{
						(Application.Current as App).AppendRestoredSize(virtualRecovered);
					}
				}
			}

			// Any failed file or a non-null error sets HasErrors, but only a non-null error is
			// printed.
			if (SessionManager.shared.recoverErrorFiles > 0 || error != null)
			{
				recoverParams.HasErrors = true;

				if (error != null)
				{
					Console.WriteLine("Recover complete with error:" + error);
				}
			}
			else
			{
				Console.WriteLine("Recover complete");
			}
			// IsCanceled is copied before UserCancelProcess is reset, so the result is kept and
			// the next recovery starts without a pending stop.
			recoverParams.IsCanceled = UserCancelProcess;
			UserCancelProcess = false;

			Global.Instance.CompleteProcess(ProcessActivity.Recover);

			// The session is saved only when a save is required and the scanner is idle.
			if (!Scanner.shared.isBusy && SessionManager.shared.saveRequired)
			{
				DD.classes.Utils.SaveSession(null, null);
			}

			// A pending finalization command, such as cmdQuit from QuitAction, suppresses the
			// completion view.
			if (Global.Instance.FinalizationCommand == MainCommands.cmdNone)
			{
				RecoverCompleteViewModel viewVM = new RecoverCompleteViewModel(recoverParams);
				Global.Instance.MainCommand.CompleteProcessWithView(viewVM);
			}
		}

		/// <summary>
		/// Progress is the fraction curSize / totalSize; for example, 250 of 1000 bytes gives 0.25.
		/// An open log window is cast to RecoveryLogWindow and refreshed on every call. Returning
		/// false is how a stop request reaches the session manager.
		/// </summary>
		private bool RecoverProgress(RangeWithFile range)
		{
			ProgressVal = (float)range.curSize / (float)range.totalSize;
			UpdateLabel(range);

			if (Global.Instance.LogWindow != null)((RecoveryLogWindow)Global.Instance.LogWindow).Refresh();

			if (UserCancelProcess)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The left label fills the msg2941 format with location, length and byte sizes, the right
		/// label shows the time estimate, and the description shows the current file's display
		/// name. The issues label appears once any file fails; only StartRecover hides it again.
		/// </summary>
		private void UpdateLabel(RangeWithFile range)
		{
			LeftProgressLabel = Tools.sprintf(Localizer.LocalizeString("msg2941"), range.location, range.length, range.curSize.StringFromSize(), range.totalSize.StringFromSize());
			RightProgressLabel = CalcRemain(range);
			DescriptionProgressLabel = range.file.displayName;

			ulong issuesCounter = SessionManager.shared.recoverErrorFiles;
			if (issuesCounter > 0)
			{
				IssuesLabelVisible = true;
				IssuesLabel = Tools.sprintf(Localizer.LocalizeString("msg2931"), issuesCounter);
			}
		}
		#endregion

		#region Calculate and write to labels
		/// <summary>
		/// Estimates remaining time from the average so far, as seconds per byte times the bytes
		/// left. After 100 s with 250 of 1000 bytes done, speed is 0.4 s per byte and the estimate
		/// is 0.4 * 750 = 300 s. Before any bytes are done, the estimate is 0.
		/// </summary>
		private string CalcRemain(RangeWithFile range)
		{
			DateTime now = DateTime.Now;
			TimeSpan result = now - startDate;
			double speed = range.curSize > 0 ? (double)result.TotalSeconds / range.curSize : 0;
			return TimeLabel((int)result.TotalSeconds, (int)(speed * (range.totalSize - range.curSize)));
		}

		/// <summary>
		/// Prefixes the remaining time with ~, then fills the msg0132 format with the elapsed and
		/// remaining strings.
		/// </summary>
		private string TimeLabel(Int32 elapse, Int32 remain)
		{
			string remainLb = "~";
			remainLb += TimeToString(remain);
			string elapseLb = TimeToString(elapse);
			return Tools.sprintf(Localizer.LocalizeString("msg0132"), elapseLb, remainLb);
		}

		/// <summary>
		/// Shows whole hours and minutes only, with seconds dropped. For example, 3725 gives 1h2m,
		/// 125 gives 2m, and anything under 60, including 0 or a negative value, gives &lt;1m.
		/// Hours appear only above 3600, so exactly 3600 gives 60m.
		/// </summary>
		string TimeToString(Int32 sec)
		{
			string ret = "";
			if (sec >= 60)
			{
				if (sec > 3600)
				{
					ret += (sec / 3600).ToString("n0") + "h";
					sec %= 3600;
				}
				ret += (sec / 60).ToString("n0") + "m";
				sec %= 60;
			}
			else
			{
				ret = "<1m";
			}

			return ret;
		}
		#endregion
	}
}
