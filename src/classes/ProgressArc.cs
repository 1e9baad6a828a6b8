/*
 * Plain data holder for one arc's geometry and brushes, filled in by the progress views; its
 * auto-properties raise no change notification of their own.
 */
using System.Windows;
using System.Windows.Media;
using DD.Views;

namespace DD.classes
{
    public class ProgressArc : BaseView
    {
        public Size Radius { get; set;}

        public Point StartPosition {get;set;} = new Point(50, 0);

        public Point EndPosition {get;set;} = new Point(100, 0);

        public double Angle {get;set;}

        public double Thickness {get;set;} = 3.0;

        public Brush IndicatorColor {get; set;}

		public Brush BackgroundColor { get; set; }
	}
}
