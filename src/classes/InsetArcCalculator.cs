/*
 * Computes arc geometry for a ring in which both arcs are pulled inward so their inner edges line
 * up at ORIGIN minus the thicker stroke.
 */
using System;
using System.Windows;

namespace DD.classes
{
    public class InsetArcCalculator : ArcCalculatorBase
    {
        public InsetArcCalculator(double backgroundCircleThickness, double valueCircleThickness) : base(backgroundCircleThickness, valueCircleThickness)
        {
        }

        public override void Calculate(double minValue, double maxValue, double currentValue)
        {
            double maxThickness = Math.Max(_backgroundCircleThickness, _valueCircleThickness);
            // With background thickness 3 and value thickness 5, the background radius is ORIGIN -
            // 5 + 1.5 = ORIGIN - 3.5 and the value radius is ORIGIN - 2.5, so each inner edge lies
            // at ORIGIN - 5.
            BackgroundCircleRadius = new Size(ORIGIN - maxThickness + _backgroundCircleThickness / 2.0, ORIGIN - maxThickness + _backgroundCircleThickness / 2.0);
            ValueCircleRadius = new Size(ORIGIN - maxThickness + _valueCircleThickness / 2.0, ORIGIN - maxThickness + _valueCircleThickness / 2.0);
            BackgroundCircleStartPosition = GetPointForAngle(BackgroundCircleRadius, 0);
            BackgroundCircleEndPosition = GetPointForAngle(BackgroundCircleRadius, 360);
            ValueAngle = GetAngleForValue(minValue, maxValue, currentValue);
            ValueCircleStartPosition = GetPointForAngle(ValueCircleRadius, 0);
            ValueCircleEndPosition = GetPointForAngle(ValueCircleRadius, ValueAngle);
        }
    }
}
