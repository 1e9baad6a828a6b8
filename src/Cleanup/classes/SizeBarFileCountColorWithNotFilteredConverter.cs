/*
 * Chooses a fill or stroke brush for a size bar from two bound longs, a file count and a
 * not-filtered file count. The summed count falls into one of five bands of width 20, and each
 * band maps to a brush looked up once by name into static fields. The converter parameter "Fill"
 * selects the fill set and any other parameter selects the stroke set; null is returned until both
 * values are set.
 */
using DD.classes;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DD.Cleanup.classes {
    class SizeBarFileCountColorWithNotFilteredConverter : IMultiValueConverter {
        /// <summary>
        /// The ten brushes are resolved once when the type initializes. An as-cast leaves a field
        /// null if the named resource is not that brush type, and that null is then returned for
        /// its band.
        /// </summary>
        private static LinearGradientBrush fillBrush_100 = Utils.FindColorByName("fill_brush_100") as LinearGradientBrush;
        private static LinearGradientBrush fillBrush_80 = Utils.FindColorByName("fill_brush_80") as LinearGradientBrush;
        private static LinearGradientBrush fillBrush_60 = Utils.FindColorByName("fill_brush_60") as LinearGradientBrush;
        private static LinearGradientBrush fillBrush_40 = Utils.FindColorByName("fill_brush_40") as LinearGradientBrush;
        private static LinearGradientBrush fillBrush_20 = Utils.FindColorByName("fill_brush_20") as LinearGradientBrush;

        private static SolidColorBrush strokeBrush_100 = Utils.FindColorByName("stroke_brush_100") as SolidColorBrush;
        private static SolidColorBrush strokeBrush_80 = Utils.FindColorByName("stroke_brush_80") as SolidColorBrush;
        private static SolidColorBrush strokeBrush_60 = Utils.FindColorByName("stroke_brush_60") as SolidColorBrush;
        private static SolidColorBrush strokeBrush_40 = Utils.FindColorByName("stroke_brush_40") as SolidColorBrush;
        private static SolidColorBrush strokeBrush_20 = Utils.FindColorByName("stroke_brush_20") as SolidColorBrush;

        public object Convert(object[] values, Type type, object parameter, System.Globalization.CultureInfo culture) {
            // property not set yet
            if (values[0] == System.Windows.DependencyProperty.UnsetValue || values[1] == System.Windows.DependencyProperty.UnsetValue) {
                return null;
            }
            long fileCount = (long)values[0];
            var fileCountNotFiltered = (long)values[1];
            long parentcount = 100;
            // With parentcount fixed at 100, 100.0 / 100 is 1, so percentage equals the summed
            // counts; for example, 30 files plus 15 not-filtered give 45.
            double percentage = 100.0 / parentcount * (fileCount + fileCountNotFiltered);

            if (parameter as string == "Fill") {
                // Upper bounds are inclusive: 45 is above 40 and at most 60, so it gets the 60
                // brush. Exactly 20 still gets the 20 brush, and anything above 80 gets the 100
                // brush.
                if (percentage <= 20)
                    return fillBrush_20;
                else if (percentage <= 40)
                    return fillBrush_40;
                else if (percentage <= 60)
                    return fillBrush_60;
                else if (percentage <= 80)
                    return fillBrush_80;
                else
                    return fillBrush_100;
            } else {
                if (percentage <= 20)
                    return strokeBrush_20;
                else if (percentage <= 40)
                    return strokeBrush_40;
                else if (percentage <= 60)
                    return strokeBrush_60;
                else if (percentage <= 80)
                    return strokeBrush_80;
                else
                    return strokeBrush_100;
            }
        }

        public object[] ConvertBack(object o, Type[] type,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
