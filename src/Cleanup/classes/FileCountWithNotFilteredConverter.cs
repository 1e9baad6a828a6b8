/*
 * Formats a file count, plus an optional count of not-filtered files, for a multi-binding. It
 * returns null until both longs are set and an empty string when both are zero.
 */
using System;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    class FileCountWithNotFilteredConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // property not set yet
            if (values[0] == System.Windows.DependencyProperty.UnsetValue || values[1] == System.Windows.DependencyProperty.UnsetValue) {
                return null;
            }
            var fileCount = (long)values[0];
            var fileCountNotFiltered = (long)values[1];

            if (fileCount == 0 && fileCountNotFiltered == 0)
                return string.Empty;
            // formatted string
            if (fileCount == 0)
                return $"(+{fileCountNotFiltered:N0})";
            else if (fileCountNotFiltered > 0) {
                // The main count is left-aligned in 10 characters before the extra, so 1234 and 56
                // give "1,234     (+56)" with English separators; interpolation uses the current
                // culture, not the culture argument.
                return $"{fileCount,-10:N0}" +
                                $"(+{fileCountNotFiltered:N0})";
            }
            return $"{fileCount,-10:N0}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
