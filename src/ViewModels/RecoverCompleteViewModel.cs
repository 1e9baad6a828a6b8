/*
 * Drives the screen shown after files are recovered. The constructor sets up the finished-run
 * toolbar and remembers whether the global progress bar was visible. UpdateControls derives the
 * state from the cancel and error flags, and the caption from the session's recover state. Disk
 * add and remove events toggle read-only mode and an offline notification. Home or quit tear the
 * session down, saving it first when the session manager says a save is required.
 */
using DD.classes;
using DD.Commands;
using DD.Resources.Strings;
using DDCore;
using System;
using System.ComponentModel;
using Strings = DD.Resources.Strings;
using System.Diagnostics;
using System.Windows;
using DiskDrill;

namespace DD.ViewModels
{
	public class RecoverCompleteViewModel : BaseCompleteViewModel
	{
		private RecoverParameters Params { get; set; }
		private bool prevProgressVisible { get; set; }
		
		public RecoverCompleteViewModel(RecoverParameters p)
		{
			Params = p;
			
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
			CancelButtonEnable = CancelButtonVisible = false;
			CancelButtonTitle = Strings.Default_aspx.msgcancel;
			BackButtonTitle = Strings.Default_aspx.msg2633;
			BackButtonEnable = BackButtonVisible = true;
			SecondaryButtonTitle = Strings.Default_aspx.msg3355;
			SearchBoxVisible = false;
			// Captured here and written back to the global progress bar in WillClosingView.
			prevProgressVisible = Global.Instance.ProgressBarVisible;
			MainImageSource = classes.Utils.FindImageByName("FolderIcon");
			ProgressBarVisible = false;
			SecondaryButtonEnabled = true;
	}

		public override void OpenFileAction(object sender, HandledEventArgs args)
		{
			args.Handled = true;
		}
		
		public override void DiskAdded(DiskInfoWrapper diw)
		{
			// Read-only mode follows the offline flag on every disk change.
			ReadOnlyMode = IsOffline;
			
			// The offline notification is closed only when the disk that came back is the selected
			// one and a notification is held.
			if (!IsOffline &&  DisksEnumerator.shared.selected == diw.dInfo && OfflineNotification != null){
				Global.Instance.CloseNotification(OfflineNotification);
				OfflineNotification = null;
			}
			
			base.DiskAdded(diw);
		}
		
		public override void DiskRemoved(DiskInfoWrapper diw)
		{
			ReadOnlyMode = IsOffline;

			// While offline, each removal posts an offline notification and keeps it, so DiskAdded
			// can close it later.
			if (IsOffline){
				OfflineNotification = Global.Instance.CreateNotification(Strings.Default_aspx.msg3233, Strings.Default_aspx.msg3232, Strings.Default_aspx.msg3231, classes.Utils.FindImageByName("YellowAlert"), NotificationActionType.ntOfflineMode);
				Global.Instance.NotificationsSource.Add(OfflineNotification);
			}
			
			base.DiskRemoved(diw);
		}

		public override void SecondaryAction(object sender, HandledEventArgs args)
		{
			base.SecondaryAction(sender, args);
			
			// A failure to launch Explorer is written to the console and does not propagate.
			try {
				Process.Start("explorer.exe", " /open, \"" + Params.RecoverPath + "\"");
			}
			catch (Exception ex) {
				Console.WriteLine("show in explorer error: " + ex.Message);
			}
		}

		public override void BackAction(object sender, HandledEventArgs args)
		{
			base.BackAction(sender, args);
		}
		
		public override void QuitAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			// While the scanner is busy, the action returns without marking args handled and
			// without tearing anything down.
			if (Scanner.shared.isBusy)
				return;
			Global.Instance.CloseNotification();
			OfflineNotification = null;
			CompleteNotification = null;

			base.QuitAction(sender, args);
			CloseLogWindow();
			
			SaveButtonVisible = SaveButtonEnable = false;
			// When a save is required, the reset waits for SaveSessionComplete; otherwise the
			// session is reset at once.
			if (SessionManager.shared.saveRequired){
				Utils.SaveSession(null, new EventHandler(SaveSessionComplete));
			}else{
				ResetSession();
			}
		}
		
		public override void HomeAction(object sender, HandledEventArgs args)
		{
			if (Scanner.shared.isBusy)
				return;
			Global.Instance.CloseNotification();
			OfflineNotification = null;
			CompleteNotification = null;

			base.HomeAction(sender, args);
			CloseLogWindow();

			SaveButtonVisible = SaveButtonEnable = false;
			if (SessionManager.shared.saveRequired){
				Utils.SaveSession(null, new EventHandler(SaveSessionComplete));
			}else{
				ResetSession();
			}
		}
		
		public override void WillClosingView()
		{
			base.WillClosingView();
			HomeButtonVisible = HomeButtonEnable = true;
			HelpButtonEnable = HelpButtonVisible = false;
			MainButtonVisible = MainButtonEnable = false;
			CancelButtonEnable = CancelButtonVisible = false;
			ViewLogButtonEnable = ViewLogButtonVisible = false;
		    SecondaryButtonEnable = SecondaryButtonVisible = false;
			BackButtonEnable = BackButtonVisible = false;
			// Unlike the clean-up screen, this one shows the save button again when the view
			// closes.
			SaveButtonVisible = SaveButtonEnable = true;
			Global.Instance.ProgressBarVisible = prevProgressVisible;
		}
		
		public override void UpdateControls()
		{
			base.UpdateControls();
			
			Title = "Disk Drill";
			FirstCommandParam = MainCommands.cmdHome;
			
			HomeButtonEnable = HomeButtonVisible = false;
			
			SourceLabel = Params.DiskItem.Label;
			SourceTypeLabel = Params.DiskItem.GroupName;
			PathValue = Params.RecoverPath;
			
			StateLabel = Strings.Default_aspx.msg2719;
			
			// Cancellation wins over errors. The msg2719 label set above remains whenever neither
			// flag is set.
			if (Params.IsCanceled){
				StateLabel = Strings.Default_aspx.msg0262;
				CompleteSate = PrState.CompleteErr;
				StateImageSource = classes.Utils.FindImageByName("YellowAlert");}
			else if (Params.HasErrors){
				StateLabel = Strings.Default_aspx.msg3470;
				CompleteSate = PrState.CompleteErr;
				StateImageSource = classes.Utils.FindImageByName("YellowAlert");}
			else{
				StateLabel = Strings.Default_aspx.msg2719;
				CompleteSate = PrState.CompleteOk;
				StateImageSource = classes.Utils.FindImageByName("ScanDoneIcon");}
			
			RangeWithFile all = SessionManager.shared.recoverState;
			// With no recover state, a zero range is used, so the caption count comes out as 0
			// minus selectedFiles.
			if (all == null)
				all = new RangeWithFile(0, 0, 0, 0, null);
			
			// The caption shows the range length and total size minus the session's selected files
			// and size. For example, a length of 120 with 20 selected files gives 100.
			MainCaptionLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg2725"), new object[] { all.length - SessionManager.shared.selectedFiles, StringExtension.StringFromSize(all.totalSize - SessionManager.shared.selectedSize) });
			
			MainImageSource =  classes.Utils.FindImageByName("FolderIcon");
		}
		
		public override void ViewLogAction(object sender, HandledEventArgs args)
		{
			base.ViewLogAction(sender, args);
			
			if (Global.Instance.LogWindow == null)
			{
				RecoveryLogWindow window = new RecoveryLogWindow();
				window.Owner = Global.Instance.MainWindow;
				Global.Instance.LogWindow = window;
				window.SetData();
				// Unlike the clean-up log, SetData gets no arguments and the window is given the
				// recovery path instead.
				window.RecoveryPath = Params.RecoverPath;

							// The title is the localized msg3326 template filled with the fixed
							// app title and the scan type's name.
							String title = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3326"), new object[] {"Disk Drill", Utils.ScanTypeToString(SessionManager.shared.scanType) });
				window.Title = title;
				window.Closed += new EventHandler(Global.Instance.LogWindow_Closed);
				window.ShowDialog();
			}
			else
			{
				Global.Instance.LogWindow.Activate();
			}
		}
		
		/// <summary>
		/// Passed as the callback to Utils.SaveSession, so the reset runs when that callback fires.
		/// </summary>
		private void SaveSessionComplete(object sender, EventArgs e)
		{
			ResetSession();
		}
		
		private void ResetSession()
		{
			UnmountResultsButtonVisible = false;
			HomeButtonEnable = false;
			Utils.ResetSession();
		}
		
		private void CloseLogWindow()
		{
			// Nulling the reference lets the next ViewLogAction build a new window instead of
			// activating a closed one.
			if (Global.Instance.LogWindow != null){
				Global.Instance.LogWindow.Close();
				Global.Instance.LogWindow = null;
			}
		}
	}
}
