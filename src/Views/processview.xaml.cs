using System.Windows.Controls;

namespace DD.Views;

/// <summary>
/// Interaction logic for ProcessView.xaml
/// </summary>
public partial class ProcessView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML for the scan progress screen.
    /// </summary>
    public ProcessView() => InitializeComponent();
}
