/*
 * Drives the screen shown after a backup. The constructor resets the global progress state and
 * keeps the parameters, and UpdateControls fills the inherited labels from them. Whether
 * Params.Error is null picks the state icon, label and caption. The secondary button opens
 * Explorer on the backup path.
 */
using DD.Commands;
using DD.Resources.Strings;
using Strings = DD.Resources.Strings;

namespace DD.ViewModels
{
	public class BackupCompleteViewModel: BaseCompleteViewModel
	{
		private BackupParameters Params { get; set; }
		
		public BackupCompleteViewModel(BackupParameters p)
		{
			Global.Instance.ResetProgress();
			Params = p;
		}
		
		public override void OpenFileAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			args.Handled = true;
		}

		public override void UpdateControls()
		{
			base.UpdateControls();
				
			Title = "Disk Drill";
			FirstCommandParam = MainCommands.cmdHome;
			
			MainImageSource = Params.DiskItem.ImageJumbo;

			// A non-null Error is itself shown as the main caption, with the alert icon and error
			// state.
			if (Params.Error == null)
			{
				StateImageSource = classes.Utils.FindImageByName("ScanDoneIcon");
				CompleteSate = classes.PrState.CompleteOk;
				StateLabel = "";
				MainCaptionLabel = Strings.Default_aspx.msg2713;
			}
			else
			{
				StateImageSource = classes.Utils.FindImageByName("YellowAlert");
				CompleteSate = classes.PrState.CompleteErr;
				StateLabel = Strings.Default_aspx.msg0831;
				MainCaptionLabel = Params.Error;
			}

			PathLabel = Strings.Default_aspx.msg2898;
			PathValue = Params.BackupPath;
			DescriptionValue = Strings.Default_aspx.msg2714;
			TutorialLabel = Strings.Default_aspx.msg2336;
			FirstButtonTitle = Strings.Default_aspx.msg2715;
			
			DescriptionVisible = true;
			MethodVisible = false;
			SecondaryButtonTitle = Strings.Default_aspx.msg3461;
			SecondaryButtonEnabled = true;
			
			SourceLabel = Params.DiskItem.Label;
			SourceTypeLabel = Params.DiskItem.GroupName;
		}

		public override void SecondaryAction(object sender, System.ComponentModel.HandledEventArgs args)
		{
			args.Handled = true;
			base.SecondaryAction(sender, args);
			// The /select switch opens Explorer on the containing folder with the backup
			// highlighted. The path is quoted so that spaces survive.
			System.Diagnostics.Process.Start("explorer.exe", " /select, \"" + Params.BackupPath +"\"");
		}

	}
}
