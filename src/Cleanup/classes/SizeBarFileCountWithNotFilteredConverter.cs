/*
 * Returns the constant 0.5 for every input, without reading the bound values or the parameter;
 * ConvertBack throws NotSupportedException, so only one-way bindings can use it.
 */
using System;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    class SizeBarFileCountWithNotFilteredConverter : IMultiValueConverter {
        public object Convert(object[] values, Type type, object parameter, System.Globalization.CultureInfo culture) {
            return 0.5;
        }

        public object[] ConvertBack(object o, Type[] type,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
