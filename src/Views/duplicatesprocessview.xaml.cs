namespace DD.Views;

/// <summary>
/// Interaction logic for DuplicatesProcessView.xaml
/// </summary>
public partial class DuplicatesProcessView : BaseView 
{
    /// <summary>
    /// Code-behind only loads the XAML for the duplicates progress screen.
    /// </summary>
    public DuplicatesProcessView() => InitializeComponent();
}
