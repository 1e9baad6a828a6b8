using System.Windows.Controls;

namespace DD.Views;

/// <summary>
/// Interaction logic for CleanUpProcessView.xaml
/// </summary>
public partial class CleanUpProcessView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML for the cleanup progress screen.
    /// </summary>
    public CleanUpProcessView() => InitializeComponent();
}
