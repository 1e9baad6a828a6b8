/*
 * Drives the screen shown after a clean-up removal pass. The constructor sets up the toolbar with
 * log and back visible and most other buttons hidden. UpdateControls turns the RemoveParams into a
 * state icon and label, plus a caption built from the removed count and size. Secondary and back
 * both return to the clean-up results for the scanner's root folder. Home and quit can be stopped
 * by the scanner's exit prompt before the scanner is reset.
 */
using DD.Commands;
using DD.classes;
using DD.classes.Cleanup;
using DD.Resources.Strings;
using Strings = DD.Resources.Strings;
using System;
using System.Linq;
using System.Windows;
using DDCore;
using System.ComponentModel;
using DiskDrill;

namespace DD.ViewModels
{
	public class CleanUpCompleteViewModel: BaseCompleteViewModel
	{
		RemoveParams Params { get; set; }

		/// <summary>
		/// Read through Global on every access, so it reflects the current shared scanner rather
		/// than one captured at construction.
		/// </summary>
		CleanupScanner scanner
		{
			get {
				return Global.Instance.CleanupScanner;
			}
		}

		public CleanUpCompleteViewModel(RemoveParams p)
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
		     // The toolbar secondary button is enabled but hidden. The screen's own
		     // SecondaryButtonEnabled is set separately at the end.
		     SecondaryButtonEnable = true;
            SecondaryButtonVisible = false;
            SecondaryButtonTitle = Strings.Default_aspx.msg3335;
         SearchBoxVisible = false;
			MainImageSource = classes.Utils.FindImageByName("FolderIcon");
			ProgressBarVisible = false;
			SecondaryButtonEnabled = true;
		}

		public override void SecondaryAction(object sender, HandledEventArgs args)
		{
			args.Handled = true;
			base.SecondaryAction(sender, args);
			// Secondary and back do the same thing: build a fresh results view model on the
			// scanner's root folder and show it.
			CleanUpResultViewModel vm = new CleanUpResultViewModel(Global.Instance.CleanupScanner.rootFolder);
			Global.Instance.MainCommand.ShowResultsWithView(vm);
		}
		
		public override void BackAction(object sender, HandledEventArgs args)
		{
			args.Handled=true;
			base.BackAction(sender, args);
			CleanUpResultViewModel vm = new CleanUpResultViewModel(Global.Instance.CleanupScanner.rootFolder);
			Global.Instance.MainCommand.ShowResultsWithView(vm);
		}

		public override void DiskRemoved(DiskInfoWrapper diw)
		{
			base.DiskRemoved(diw);
		}
		
		public override void UpdateControls()
		{
			base.UpdateControls();
			
			Title = "Disk Drill";
			FirstCommandParam = MainCommands.cmdHome;

			HomeButtonEnable = HomeButtonVisible = false;
			
			
			SourceLabelVisisble = false;
			PathValue = Params.ScanPath;
			SourceTypeLabel = "";
			StateLabel = Strings.Default_aspx.msg3264;

			// Cancellation is checked before errors, so a cancelled run that also hit errors
			// reports as cancelled.
			if (Params.IsCanceled){
				StateLabel = Strings.Default_aspx.msg0262;
				CompleteSate = PrState.CompleteErr;
				StateImageSource = classes.Utils.FindImageByName("YellowAlert");}
			else if (Params.HasErrors){
				StateLabel = "Clean Up completed with errors";
				CompleteSate = PrState.CompleteErr;
				StateImageSource = classes.Utils.FindImageByName("YellowAlert");}
			else{
				StateLabel = Strings.Default_aspx.msg3264;
				CompleteSate = PrState.CompleteOk;
				StateImageSource = classes.Utils.FindImageByName("ScanDoneIcon");}

			// The localized msg3265 template is filled, in order, with the removed file count and
			// the total size rendered as text by StringFromSize.
			MainCaptionLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3265"), new object[] { Params.Count, StringExtension.StringFromSize(Params.Size) });
			MainImageSource =  classes.Utils.FindImageByName("FolderIcon");

		}
		
		public override void WillClosingView()
		{
			base.WillClosingView();
			// Home comes back on for whatever view follows. The completion-only buttons are hidden
			// and the global progress bar is turned off.
			HomeButtonVisible = HomeButtonEnable = true;
			HelpButtonEnable = HelpButtonVisible = false;
			MainButtonVisible = MainButtonEnable = false;
			CancelButtonEnable = CancelButtonVisible = false;
			ViewLogButtonEnable = ViewLogButtonVisible = false;
		   SecondaryButtonEnable = SecondaryButtonVisible = false;
			BackButtonEnable = BackButtonVisible = false;
			SaveButtonVisible = SaveButtonEnable = false;
			Global.Instance.ProgressBarVisible = false;
		}
		
		public override void ViewLogAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			base.ViewLogAction(sender, args);
			
			// Only one log window exists at a time: an open one is brought to the front instead of
			// another being created.
			if (Global.Instance.LogWindow == null)
			{
				RecoveryLogWindow window = new RecoveryLogWindow();
				window.Owner = Global.Instance.MainWindow;
				Global.Instance.LogWindow = window;
				window.SetData(Params.ProcessedFiles);
				window.RemoverLog = true;
				window.Title = "Remove results";
			   // The Closed handler is attached before ShowDialog, which blocks here until the
			   // window closes.
			   window.Closed += new EventHandler(Global.Instance.LogWindow_Closed);
				window.ShowDialog();

			}
			else
			{
				Global.Instance.LogWindow.Activate();
			}
		}
		
		public override void HomeAction(object sender, HandledEventArgs args)
		{
			// When the scanner's caddy holds items and ShowExitMessage returns false, the action
			// is marked handled and returns before telemetry and the scanner reset.
			if (scanner.IsExists && scanner.Caddy.Count > 0 && !scanner.ShowExitMessage()){
				args.Handled = true;
				return;
			}

			DiskDrill.GA.Telemetry.ga4ExtraTilesScanEffect();

			// Restores the toolbar padding saved in ToolBarLeftPaddingStored.
			ToolBarLeftPadding = ToolBarLeftPaddingStored;
			Global.Instance.CleanupScanner.ResetScaner();
		}
		
		public override void QuitAction(object sender, HandledEventArgs args)
		{
			if (scanner.IsExists && scanner.Caddy.Count > 0 && !scanner.ShowExitMessage()){
				args.Handled = true;
				return;
			}

			DiskDrill.GA.Telemetry.ga4ExtraTilesScanEffect();
			
			Global.Instance.CleanupScanner.ResetScaner();
		}
	}
}
