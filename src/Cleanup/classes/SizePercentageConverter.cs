/*
 * Formats a percentage double for display: 0 gives an empty string and values under 0.1 give "<
 * 0.1%". Other values are divided by 100 and shown with P1, so 12.34 shows as 12.3 with the
 * current culture's percent style.
 */
using System;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    class SizePercentageConverter : IValueConverter {
        public object Convert(object percentOfParent, Type type, object parameter, System.Globalization.CultureInfo culture) {
            var percentage = (double)percentOfParent;

            if (percentage == 0) return string.Empty;
            if (percentage < 0.1) return "< 0.1%";

            return (percentage / 100).ToString("P1");
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
