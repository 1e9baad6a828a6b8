/*
 * Formats a byte length, plus an optional not-filtered length, for a multi-binding, using the
 * StringFromSize extension on ulong. It returns null until both bound longs are set.
 */
using System;
using System.Windows.Data;
using DD.classes;
using Brushes = System.Windows.Media.Brushes;

namespace DD.Cleanup.classes {
    internal class LengthWithNotFilteredConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // property not set yet
            if (values[0] == System.Windows.DependencyProperty.UnsetValue || values[1] == System.Windows.DependencyProperty.UnsetValue) {
                return null;

            }
            // parse value
            var length = (long)values[0];
            var lengthNotFiltered = (long)values[1];

            // formatted string
            if (lengthNotFiltered > 0) {
                // The main size is left-aligned in 10 characters and the extra follows as
                // "(+size)"; when lengthNotFiltered is zero or negative, only the padded main size
                // is returned.
                return $"{((ulong)length).StringFromSize(),-10}" +
                                $"(+{((ulong)lengthNotFiltered).StringFromSize()})";
            }
            return $"{((ulong)length).StringFromSize(),-10}";

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
