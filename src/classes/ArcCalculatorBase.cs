using System;
using System.Windows;

namespace DD.classes
{
    /// <summary>
    /// Base of the ring progress calculators: holds the ring thicknesses and the computed radii,
    /// end points and value angle of a ring drawn in a 100 x 100 box.
    /// </summary>
    public abstract class ArcCalculatorBase
    {
        protected double ORIGIN = 50;
        protected double _backgroundCircleThickness;
        protected double _valueCircleThickness;

        protected ArcCalculatorBase(double backgroundCircleThickness, double valueCircleThickness)
        {
            _backgroundCircleThickness = backgroundCircleThickness;
            _valueCircleThickness = valueCircleThickness;
        }

        protected ArcCalculatorBase(double backgroundCircleThickness, double valueCircleThickness, double origin) : this(backgroundCircleThickness, valueCircleThickness)
        {
            ORIGIN = origin;
        }

        public Size BackgroundCircleRadius { get; protected set; }
        public Size ValueCircleRadius { get; protected set; }
        public Point BackgroundCircleStartPosition { get; protected set; }
        public Point BackgroundCircleEndPosition { get; protected set; }
        public Point ValueCircleStartPosition { get; protected set; }
        public Point ValueCircleEndPosition { get; protected set; }
        public double ValueAngle { get; protected set; }

        public abstract void Calculate(double min, double max, double current);

        /// <summary>
        /// Degrees clockwise from 12 o'clock, kept just below 360 so a full ring still draws.
        /// </summary>
        protected double GetAngleForValue(double min, double max, double current)
        {
            if (max <= min) return 0;
            double angle = (current - min) / (max - min) * 360;
            return Math.Max(0, Math.Min(359.999, angle));
        }

        protected Point GetPointForAngle(Size radius, double angle)
        {
            double a = angle * Math.PI / 180;
            return new Point(ORIGIN + radius.Width * Math.Sin(a), ORIGIN - radius.Height * Math.Cos(a));
        }
    }
}
