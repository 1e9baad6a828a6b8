/*
 * Keeps a results list unselected, passes mouse-wheel scrolling to the parent, and reports resizes
 * to the view model taken from the DataContext.
 */
namespace DD.Views;

using DD.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using DDCore;

public partial class SimpleResultsView : BaseView
{
    public SimpleResultsView()
    {
        this.InitializeComponent();
    }

    private StorageResultViewModel _viewModel;
    private StorageResultViewModel ViewModel
    {
        get
        {
            if (_viewModel == null)
            {
                _viewModel = (StorageResultViewModel)this.DataContext;
                // Gives the view model a reference back to this view, once, on first access.
                _viewModel.SimpleResultsView = this;
            }
            return _viewModel;
        }
    }

    /// <summary>
    /// Clears any selection straight away; the handler is detached while SelectedIndex is reset so
    /// the reset does not re-enter it.
    /// </summary>
    private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        (sender as ListView).SelectionChanged -= ListView_SelectionChanged;
        (sender as ListView).SelectedIndex = -1;
        (sender as ListView).SelectionChanged += ListView_SelectionChanged;
    }

    /// <summary>
    /// Marks the wheel event handled and re-raises a copy on the parent, so an enclosing scroll
    /// area scrolls instead of the list.
    /// </summary>
    private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled == false)
        {
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender };
            (((Control)sender).Parent as UIElement).RaiseEvent(eventArg);
        }
    }

    private void BaseView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ViewModel.FileListControl_SizeChanged(this, e);
    }
}
