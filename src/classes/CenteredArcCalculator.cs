/*
 * Computes arc geometry for a ring whose background and value arcs share one centerline radius:
 * ORIGIN minus half the thicker stroke, so the thinner stroke sits centred inside the thicker one.
 */
using System;
using System.Windows;

namespace DD.classes
{
    public class CenteredArcCalculator : ArcCalculatorBase
    {
        public CenteredArcCalculator(double backgroundCircleThickness, double valueCircleThickness) : base(backgroundCircleThickness, valueCircleThickness)
        {
        }

        public override void Calculate(double minValue, double maxValue, double currentValue)
        {
            // With thicknesses 3 and 5, both radii become ORIGIN - 2.5, and the thicker stroke's
            // outer edge then reaches exactly ORIGIN.
            double maxThickness = Math.Max(_backgroundCircleThickness, _valueCircleThickness);
            BackgroundCircleRadius = new Size(ORIGIN - maxThickness / 2.0, ORIGIN - maxThickness / 2.0);
            ValueCircleRadius = new Size(ORIGIN - maxThickness / 2.0, ORIGIN - maxThickness / 2.0);
            BackgroundCircleStartPosition = GetPointForAngle(BackgroundCircleRadius, 0);
            BackgroundCircleEndPosition = GetPointForAngle(BackgroundCircleRadius, 360);
            // ValueAngle is computed before the value end point because that point is placed at
            // this angle.
            ValueAngle = GetAngleForValue(minValue, maxValue, currentValue);
            ValueCircleStartPosition = GetPointForAngle(ValueCircleRadius, 0);
            ValueCircleEndPosition = GetPointForAngle(ValueCircleRadius, ValueAngle);
        }
    }
}
