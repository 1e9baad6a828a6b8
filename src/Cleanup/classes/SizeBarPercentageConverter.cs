/*
 * Unboxes the bound percentage as a double, which throws for other types, then returns the
 * constant 0.5 whatever its value; ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    class SizeBarPercentageConverter : IValueConverter {
        public object Convert(object percentOfParent, Type type, object parameter, System.Globalization.CultureInfo culture) {
            var percentage = (double)percentOfParent;

            return 00.5;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
