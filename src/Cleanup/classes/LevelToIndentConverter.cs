/*
 * Turns a tree item's integer level into a left margin of 20 units per level beyond the first, so
 * levels 0 and 1 both give 0 and level 3 gives 40.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DD.Cleanup.classes {
    internal class LevelToIndentConverter : IValueConverter {
        private const double IndentSize = 20.0;

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
            var level = (int)o;
            if (level == 0) level++;

            return new Thickness((level - 1) * IndentSize, 0, 0, 0);
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
