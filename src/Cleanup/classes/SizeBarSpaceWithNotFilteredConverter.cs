/*
 * Returns 0.1 while either bound value is unset and 100.0 once both are set. The values are
 * unboxed as longs, so other types throw, but their values never change the result.
 */
using System;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    class SizeBarSpaceWithNotFilteredConverter : IMultiValueConverter {
        public object Convert(object[] values, Type type, object parameter, System.Globalization.CultureInfo culture) {
            // property not set yet
            if (values[0] == System.Windows.DependencyProperty.UnsetValue || values[1] == System.Windows.DependencyProperty.UnsetValue) {
                return 0.1;
            }
            var parentSpace = (long)values[0];
            var totalSpaceStatus = (long)values[1];

            return 100.0;
        }

        public object[] ConvertBack(object o, Type[] type,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
