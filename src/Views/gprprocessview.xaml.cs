using System.Windows.Controls;

namespace DD.Views;

/// <summary>
/// Interaction logic for GPRProcessView.xaml
/// </summary>
public partial class GPRProcessView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML; no logic is kept here.
    /// </summary>
    public GPRProcessView() => InitializeComponent();
}
