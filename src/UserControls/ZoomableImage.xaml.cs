/*
 * Provides a WPF user control that shows an image which can be zoomed between 100% and 1000%,
 * panned by dragging with the left button, and reset to its defaults with the right button. The
 * Scale setter is the single place that clamps the value, applies it to the scale transform,
 * toggles the scroll bars and raises ScaleChanged. Before each zoom step, the zoom methods record
 * an anchor point, either the viewport centre or the mouse position. After the resulting extent
 * change, OnScrollViewerScrollChanged shifts the scroll offsets so that this anchor stays put.
 * Wheel zoom and the right-button reset only become active once InitTransformations has been
 * called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility;

namespace DD.UserControls
{
    /// <summary>
    /// An image control that can be zoomed and rotated
    /// </summary>
    public partial class ZoomableImage : UserControl
    {
        /// <summary>
        /// Anchor point in grid coordinates, recorded just before a zoom step; it is consumed and
        /// cleared by the next extent change of the scroll viewer.
        /// </summary>
        private Point? lastMousePositionOnTarget;
        /// <summary>
        /// Last pointer position in scroll-viewer coordinates during a left-button drag; it is null
        /// whenever no drag is in progress, and that null is what OnMouseMove checks.
        /// </summary>
        private Point? lastDragPoint;
        public static DependencyProperty ScaleProperty = DependencyProperty.Register("ScaleProperty", typeof(double), typeof(ZoomableImage));
        public static DependencyProperty ScaleStringProperty = DependencyProperty.Register("ScaleString", typeof(string), typeof(ZoomableImage));
        public static DependencyProperty PreviewImageProperty = DependencyProperty.Register("PreviewImage", typeof(ImageSource), typeof(ZoomableImage));
        public static DependencyProperty RotateAngleProperty = DependencyProperty.Register("RotateAngle", typeof(double), typeof(ZoomableImage));
        public bool ZoomEnabled { get; set; } = true;

        public ZoomableImage()
        {
            InitializeComponent();
            // Makes bindings declared in the markup resolve against this control's own properties,
            // such as PreviewImage and ScaleString.
            DataContext = this;
            Reset();
            // Scroll bars stay disabled until InitTransformations switches them to Auto.
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }
        public event EventHandler ScaleChanged;

        /// <summary>
        /// Transformations can't be initialized in the constructor, because
        /// doing it immediately causes the ScrollViewer to fill up with the 
        /// image, thus leaving no room for scrolling.
        /// This method adds those event handlers that try to mess with 
        /// Mother Nature.
        /// </summary>
        public void InitTransformations()
        {           
            scrollViewer.MouseRightButtonUp += this.OnMouseRightButtonUp;
            scrollViewer.PreviewMouseWheel += this.OnPreviewMouseWheel;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.ScrollChanged += this.OnScrollViewerScrollChanged;
        }


        /// <summary>
        /// Zooms in
        /// </summary>
        public void ZoomIn()
        {          
            IsMouseWheel = false;
            // The viewport centre serves as the anchor, so button zoom keeps the middle of the
            // view in place.
            lastMousePositionOnTarget = CenterPoint;
            Scale += 0.1;
        }
        /// <summary>
        /// Zooms out
        /// </summary>
        public void ZoomOut()
        {
            IsMouseWheel = false;
            lastMousePositionOnTarget = CenterPoint;
            Scale -= 0.1;
        }
        /// <summary>
        /// Zooms the image to its current scale
        /// </summary>
        public void Zoom()
        {
            scaleTransform.ScaleX = Scale;
            scaleTransform.ScaleY = Scale;
        }
        /// <summary>
        /// Resets transformations to their defaults
        /// </summary>
        public void Reset()
        {
            Scale = 1d;
            RotateAngle = 0;
        }

        /// <summary>
        /// Pans by the pointer's movement since the last event; moving the pointer 5 px right
        /// lowers the horizontal offset by 5, so the image follows the pointer.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(scrollViewer);
                double dX = posNow.X - lastDragPoint.Value.X;
                double dY = posNow.Y - lastDragPoint.Value.Y;
                lastDragPoint = posNow;
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - dX);
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - dY);
            }
        }
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(grid);
            // A drag only starts when the press falls inside the viewport area, measured in grid
            // coordinates.
            if (position.X <= scrollViewer.ViewportWidth && position.Y < scrollViewer.ViewportHeight)
            {
                scrollViewer.Cursor = Cursors.SizeAll;
                lastDragPoint = e.GetPosition(scrollViewer);
                // Capturing the mouse keeps move and button-up events arriving even if the pointer
                // leaves the viewer mid-drag.
                Mouse.Capture(scrollViewer);
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            IsMouseWheel = true;
            // The anchor is recorded even when Delta is zero, in which case Scale is left
            // unchanged.
            lastMousePositionOnTarget = MousePosition;
            if (e.Delta > 0)
            {
                Scale += 0.1;
            }
            if (e.Delta < 0)
            {
                Scale -= 0.1;
            }
            // Marking the event handled stops the scroll viewer from also scrolling vertically on
            // the same wheel turn.
            e.Handled = true;
        }
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Reset();
        }
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scrollViewer.Cursor = Cursors.Arrow;
            scrollViewer.ReleaseMouseCapture();
            lastDragPoint = null;
        }
        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only a change in extent, which zooming causes, triggers re-anchoring; ordinary
            // scrolling and panning leave the offsets alone.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? targetBefore = null;
                Point? targetNow = null;

                targetBefore = lastMousePositionOnTarget;
                if (!IsMouseWheel)
                {
                    // The anchor is read again after the layout has changed, using the same kind
                    // of point (centre or mouse) that ZoomIn, ZoomOut or the wheel handler
                    // recorded.
                    targetNow = CenterPoint;
                }
                else
                {
                    targetNow = MousePosition;
                }

                // Cleared so that a later extent change not caused by a zoom step does not reuse a
                // stale anchor.
                lastMousePositionOnTarget = null;

                if (targetBefore.HasValue)
                {
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // These ratios convert grid pixels into extent pixels; for example, an extent
                    // of 2000 over an image width of 1000 gives 2, so an anchor drift of -10 px
                    // moves the offset by +20.
                    double multiplicatorX = e.ExtentWidth / previewImage.Width;
                    double multiplicatorY = e.ExtentHeight / previewImage.Height;

                    double newOffsetX = scrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = scrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    // A NaN offset, which the division above can produce, leaves the offsets
                    // unchanged.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    scrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    scrollViewer.ScrollToVerticalOffset(newOffsetY);
                }
            }
        }

        /// <summary>
        /// If true, tells that last zoom was made by mouse wheel
        /// </summary>
        private bool IsMouseWheel { get; set; }
        /// <summary>
        /// Gets the point of the current mouse position
        /// </summary>
        private Point MousePosition
        {
            get
            {
                return Mouse.GetPosition(grid);
            }
        }
        /// <summary>
        /// Gets the center point of the scrollViewer
        /// </summary>
        private Point CenterPoint
        {
            get
            {
                // The shift halves the truncated viewport size; a viewport width of 801.6 becomes
                // 801 and then 400.
                Point scrollViewerCenter = new Point((int)scrollViewer.ViewportWidth >> 1, (int)scrollViewer.ViewportHeight >> 1);
                return scrollViewer.TranslatePoint(scrollViewerCenter, grid);
            }
        }

        /// <summary>
        /// The current scale
        /// </summary>
        public Double Scale
        {
            get
            {
                return (Double)GetValue(ScaleProperty);
            }
            set
            {
                // While ZoomEnabled is false, every assignment, including the one made by Reset,
                // is ignored.
                if (!ZoomEnabled) return;
                double value1 = value;
                if (value1 < 1)
                {
                    value1 = 1;
                }
                if (value1 >= 10)
                {
                    value1 = 10;
                }
                SetValue(ScaleProperty, value1);
                Zoom();
                // At exactly 100% the scaled image fits, so the scroll bars are disabled; at any
                // other scale they return to Auto.
                if (value1 != 1)
                {
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }

                // The value is turned into a whole percentage, so 1.1 (computed as
                // 1.1000000000000001) becomes "110".
                value1 = Math.Round(value1 * 100, 0);
                ScaleString = ((int)value1) + "";
                if (ScaleChanged != null)
                {
                    // The sender is the formatted string with its "%" suffix, not the control
                    // itself.
                    ScaleChanged(ScaleString, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// The current scale, as a string
        /// </summary>
        public string ScaleString
        {
            get
            {
                // The stored value holds only the digits; the percent sign is appended on every
                // read.
                return (string)GetValue(ScaleStringProperty) + "%";
            }
            set
            {
                SetValue(ScaleStringProperty, value);
            }
        }
        /// <summary>
        /// The image to be displayed
        /// </summary>
        public ImageSource PreviewImage
        {
            get
            {
                return (ImageSource)GetValue(PreviewImageProperty);
            }
            set
            {
                // Loading a new image first returns the scale to 1 and the angle to 0, so the new
                // image is not shown with the previous zoom or rotation.
                Reset();
                SetValue(PreviewImageProperty, value);
            }
        }

        /// <summary>
        /// Current rotate angle
        /// </summary>
        public double RotateAngle
        {
            get => (double)GetValue(RotateAngleProperty);
            set => SetValue(RotateAngleProperty, value);
        }
    }
}
