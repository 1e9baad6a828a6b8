using System.Windows.Controls;

namespace DD.Views;

/// <summary>
/// Interaction logic for BackupProcessView.xaml
/// </summary>
public partial class BackupProcessView : BaseView
{
    /// <summary>
    /// Code-behind only loads the XAML for the backup progress screen.
    /// </summary>
    public BackupProcessView() => InitializeComponent();
}
