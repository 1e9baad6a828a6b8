namespace DD.Views;

/// <summary>
/// Interaction logic for RecoverProcessView.xaml
/// </summary>
public partial class RecoverProcessView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML for the recovery progress screen.
    /// </summary>
    public RecoverProcessView() => InitializeComponent();
}
