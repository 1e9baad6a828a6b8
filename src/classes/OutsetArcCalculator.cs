/*
 * Computes arc geometry for a ring in which each arc's radius is ORIGIN minus half its own
 * thickness, so both outer edges touch ORIGIN.
 */
using System.Windows;

namespace DD.classes
{
    public class OutsetArcCalculator : ArcCalculatorBase
    {
        public OutsetArcCalculator(double backgroundCircleThickness, double valueCircleThickness) : base(backgroundCircleThickness, valueCircleThickness)
        {
        }

		/// <summary>
		/// Passes an explicit origin to the base constructor; the small progress view uses this
		/// overload with 6.5.
		/// </summary>
		public OutsetArcCalculator(double backgroundCircleThickness, double valueCircleThickness, double origin) : base(backgroundCircleThickness, valueCircleThickness, origin)
		{
		}

		public override void Calculate(double minValue, double maxValue, double currentValue)
        {
			// Thicknesses 3 and 5 give radii ORIGIN - 1.5 and ORIGIN - 2.5; unlike the centered
			// and inset variants, the two radii differ whenever the thicknesses do.
			BackgroundCircleRadius = new Size(ORIGIN - _backgroundCircleThickness / 2, ORIGIN - _backgroundCircleThickness / 2); ;
            ValueCircleRadius = new Size(ORIGIN - _valueCircleThickness / 2, ORIGIN - _valueCircleThickness / 2);
            BackgroundCircleStartPosition = GetPointForAngle(BackgroundCircleRadius, 0);
            BackgroundCircleEndPosition = GetPointForAngle(BackgroundCircleRadius, 360);
            ValueAngle = GetAngleForValue(minValue, maxValue, currentValue);
            ValueCircleStartPosition = GetPointForAngle(ValueCircleRadius, 0);
            ValueCircleEndPosition = GetPointForAngle(ValueCircleRadius, ValueAngle);
        }
    }
}
