using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DD.classes
{
    /// <summary>
    /// A border that draws its outline dashed: its background and a dashed rounded rectangle of
    /// BorderBrush, BorderThickness (left) and CornerRadius (top left).
    /// </summary>
    public class DashedBorder : Border
    {
        protected override void OnRender(DrawingContext dc)
        {
            double thickness = BorderThickness.Left;
            var pen = BorderBrush == null || thickness <= 0 ? null : new Pen(BorderBrush, thickness) { DashStyle = DashStyles.Dash };
            double radius = CornerRadius.TopLeft;
            dc.DrawRoundedRectangle(Background, pen, new Rect(thickness / 2, thickness / 2, Math.Max(0, ActualWidth - thickness), Math.Max(0, ActualHeight - thickness)), radius, radius);
        }
    }
}
