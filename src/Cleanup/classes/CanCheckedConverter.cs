/*
 * Decides a tree row CheckBox's visibility from the TreeItem in its DataContext. Items with
 * errors, and not-filtered nodes while the tree hides filtered objects, get Collapsed; all others
 * get Visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    internal class CanCheckedConverter : IValueConverter {
        public object Convert(object checkbox, Type type, object parameter, System.Globalization.CultureInfo culture) {
            // The bound value must be the CheckBox and its DataContext a TreeItem; otherwise item
            // is null and the next line throws NullReferenceException.
            var item = (checkbox as CheckBox).DataContext as TreeItem;
            if (item.IsNotFilteredNode && !item.Tree.BuilderParameters.ShowFilteredObjects) {
                return Visibility.Collapsed;
            }
            if (item.HasError) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
