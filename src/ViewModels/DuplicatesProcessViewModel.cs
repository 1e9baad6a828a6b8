/*
 * Empty view model: its constructor does nothing and it declares no members.
 */
namespace DD.ViewModels
{
    public class DuplicatesProcessViewModel : BaseViewModel
    {
        public DuplicatesProcessViewModel()
        {
        }
    }
}
