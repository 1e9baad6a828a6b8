/*
 * Declares a multi-value converter whose Convert and ConvertBack both throw
 * NotImplementedException, so a binding that calls either one receives that exception rather than
 * a value.
 */
using System;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    class PercentWithNotFilteredConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            throw new System.NotImplementedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
