using System.Windows.Controls;

namespace DD.Views;

/// <summary>
/// Interaction logic for MainView.xaml
/// </summary>
public partial class MainView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML; the view has no own logic.
    /// </summary>
    public MainView() => InitializeComponent();
}
