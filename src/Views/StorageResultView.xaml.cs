/*
 * Connects a storage result view to its view model's MarkChanged notification and keeps the
 * side-bar column width in step with a shared toolbar padding value.
 */
namespace DD.Views;

using DD.ViewModels;
using System.Windows;
using System.Windows.Controls;

public partial class StorageResultView : BaseView
{
    public StorageResultView()
    {
        InitializeComponent();
    }

    public void MarkChanged()
    {
        DetailedResults.MarkChanged();
    }

    private void DetailedResults_Loaded(object sender, RoutedEventArgs e)
    {
        StorageResultViewModel vm = (StorageResultViewModel)DataContext;
        if (vm != null)
        {
            vm.MarkChanged += MarkChanged;
        }

        // Starts from the toolbar's stored padding; each later splitter resize writes the new
        // width back.
        SideBarColumn.Width = new GridLength(MainToolbar.Instance.ToolBarLeftPadding);
        SideBarSplitter.SizeChanged += GridSplitter_SizeChanged;
    }

    private void GridSplitter_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        MainToolbar.Instance.ToolBarLeftPadding = e.NewSize.Width;
    }
}
