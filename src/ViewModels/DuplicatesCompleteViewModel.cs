/*
 * A view model with no state or behaviour beyond BaseViewModel.
 */
namespace DD.ViewModels
{
	public class DuplicatesCompleteViewModel: BaseViewModel
	{
		public DuplicatesCompleteViewModel()
		{
		}
	}
}
