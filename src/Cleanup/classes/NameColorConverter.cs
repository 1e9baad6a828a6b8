/*
 * Picks the brush for an item's name from a four-value multi-binding. It returns Black until all
 * four are set, Red for errors, and #777777 for not-filtered nodes; otherwise it chooses by the
 * file size in bytes in values[1].
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DD.Cleanup.classes {
    internal class NameColorConverter : IMultiValueConverter {
        public object Convert(object[] values, Type type, object parameter, System.Globalization.CultureInfo culture) {
            // property not set yet
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue) {
                return Brushes.Black;
            }
            var fileSize = (long)values[1];
            var hasError = (bool)values[2];
            var isNotFilteredNode = (bool)values[3];

            if (hasError) {
                return Brushes.Red;
            }

            if (isNotFilteredNode) {
                return new BrushConverter().ConvertFromString("#777777");
            }

            // less than 1 mb
            if (fileSize < 1024 * 1024) {
                return new BrushConverter().ConvertFromString("#777777");
            }
            // less than 100 mb
            else if (fileSize < 1024 * 1024 * 100) {
                return new BrushConverter().ConvertFromString("#547e21");
            }
            // less than 2048 mb
            else if (fileSize < 1024L * 1024 * 1024 * 2) {
                return new BrushConverter().ConvertFromString("#356ec4");
            }
            // else make red
            else {
                return new BrushConverter().ConvertFromString("#9a2828");

            }
        }



        public object[] ConvertBack(object o, Type[] type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
