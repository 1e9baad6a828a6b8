/*
 * Declares a view model that adds nothing to BaseViewModel except a parameterless constructor.
 */
namespace DD.ViewModels
{
    public class DuplicatesResultViewModel : BaseViewModel
    {
        public DuplicatesResultViewModel()
            : base()
        {

        }
    }
}
