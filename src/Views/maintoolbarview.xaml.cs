using DD.ViewModels;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DD.Views;

/// <summary>
/// Interaction logic for MainToolbarView.xaml
/// </summary>
public partial class MainToolbarView : BaseView
{
    /// <summary>
    /// Loads the XAML; the buttons run their commands through bindings to MainToolbar and Global.
    /// </summary>
    public MainToolbarView() => InitializeComponent();

    /// <summary>
    /// A segment picked by the user goes to the current screen; changes made from code do not.
    /// </summary>
    private void Segmented_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (lbSegmented.SelectedIndex < 0 || !(lbSegmented.IsMouseOver || lbSegmented.IsKeyboardFocusWithin)) return;
        Global.Instance.MainCommand?.MainSegmentedControlSelectionChanged(lbSegmented.SelectedIndex, new HandledEventArgs());
    }
}

/// <summary>
/// Shows a checked toolbar button in bold.
/// </summary>
public class CheckedToWeightConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? FontWeights.Bold : FontWeights.Normal;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
