using DD.ViewModels;

namespace DD.Views;

/// <summary>
/// Interaction logic for MainToolbarView.xaml
/// </summary>
public partial class MainToolbarView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML; toolbar behaviour lives elsewhere.
    /// </summary>
    public MainToolbarView() => InitializeComponent();
}
