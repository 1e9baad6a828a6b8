using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    /// <summary>
    /// Determines whether an item in tree can be expanded or not.
    /// Very last items without any childern cannot be expanded, so won't display toggle button.
    /// </summary>
    internal class CanExpandConverter : IValueConverter {
        public object Convert(object toggleButton, Type type, object parameter, System.Globalization.CultureInfo culture) {
            // Expects the ToggleButton itself as the value. A non-ToggleButton would throw on
            // DataContext, and a non-folder item hides the toggle.
            if (!((toggleButton as ToggleButton).DataContext is TreeFolderItem item)) {
                return Visibility.Collapsed;
            }

            // Symbolic links are never expandable, and hidden filtered nodes cannot be expanded.
            if (item.HasError || (item.IsNotFilteredNode && !item.Tree.BuilderParameters.ShowFilteredObjects) || !item.HasChildren || item.IsSymLink) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
