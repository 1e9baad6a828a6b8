/*
 * A completion screen whose fields are all set once in the constructor: fixed literal text, a
 * success state and a storage icon from resources. It takes no parameters and overrides no method,
 * so nothing here changes those values after construction.
 */
using DD.classes;
using DD.Resources.Strings;

namespace DD.ViewModels
{
	public class GPRCompleteViewModel : BaseCompleteViewModel
	{


		public GPRCompleteViewModel()
		{
		
			Title = "Disk Drill";
			FirstCommandParam = Commands.MainCommands.cmdHome;
			
			MainImageSource = Properties.Resources.StorageIcon.ImageSourceFromBitmap();
			StateImageSource = classes.Utils.FindImageByName("ScanDoneIcon");
			CompleteSate = classes.PrState.CompleteOk;

			StateLabel = "'StateLabel'";
			MainCaptionLabel = "'MainCaptionLabel'";
			
			PathLabel = "'PathLabel'";
			PathValue = "'PathValue'";
			DescriptionValue = "'DescriptionValue'";
			
			TutorialLabel = "'TutorialLabel'";
			FirstButtonTitle = "'FirstButtonTitle'";
			
			DescriptionVisible = true;
			// Unlike the backup screen, the method row is shown.
			MethodVisible = true;
			SecondaryButtonTitle = "'SecondaryButtonTitle'";
			SecondaryButtonEnabled = true;
			SourceLabel = "'SourceLabel'";
			SourceTypeLabel = "'SourceTypeLabel'";
		}
	}
}
