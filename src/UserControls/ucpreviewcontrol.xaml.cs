/*
 * Embeds a native file preview inside this WPF control by creating a child Win32 window over the
 * control's area and asking PreviewersManager to attach the preview to it. ShowPreviewItem builds
 * that host window and works out its pixel rectangle from the control's position in the window and
 * the monitor's scale factor. It also subscribes adj to LayoutUpdated, so the host follows the
 * control on every layout pass. The fields previewWindowHandle, previewActive and lUpdated carry
 * this state between calls. ResetPreview and then ClosePreview tear it down, in that order,
 * because ResetPreview checks the handle that ClosePreview clears.
 */
using DD.classes;
using PreviewHandlerWPF;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;


namespace DD.UserControls
{
    public partial class ucPreviewControl : UserControl
    {
        [DllImport("user32.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Auto)]
        private static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        [DllImport("user32.dll", EntryPoint = "MoveWindow", SetLastError = true)]
        private static extern bool MoveWindow(nint hWnd, int X, int Y, int Width, int Height, bool Repaint=true);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
        static extern int GetDpiForWindow(IntPtr hWnd);

        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        /// <summary>
        /// LayoutUpdated handler that keeps the native host aligned with the control. It recomputes
        /// the same rectangle ShowPreviewItem computes, moves and shows the host, resizes
        /// previewBack and passes the new bounds to PreviewersManager. In any other state it hides
        /// the host.
        /// </summary>
        private void adj(Object o, EventArgs a)
        {
            double hh = 0d;
            // With no window the control is out of the visual tree, so the preview is torn down.
            // ResetPreview also unsubscribes this handler, so it stops firing until the next
            // ShowPreviewItem.
            Window window = Window.GetWindow(this);
            if (window == null)
            {
                ResetPreview();
                ClosePreview();
                return;
            }
            HwndSource hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            // Repositioning needs an attached preview, a visible control with non-zero size and a
            // Win32 source for the window. If any of these is missing, control falls through to
            // hiding the host.
            if (previewActive && Visibility == Visibility.Visible && ActualWidth != 0 && ActualHeight != 0 && hwndSource != null)
            {
                // Monitor scale factor from GetSystemDpi, for example 144 / 96 = 1.5.
                double cnt =  GetSystemDpi(hwndSource.Handle) / 96d;
                // Top-left and bottom-right of the preview area in window coordinates. The left
                // edge starts after the border, the top is hh (zero), and the bottom is reduced by
                // the top margin.
                Point point2 = TranslatePoint(new Point(BorderThickness.Left, hh), Window.GetWindow(this));
                Point point3 = TranslatePoint(new Point(ActualWidth, ActualHeight - Margin.Top), Window.GetWindow(this));

                // Math.Abs keeps the size non-negative even if the translated corners come out
                // reversed.
                Size sz = new Size(Math.Abs(point3.X - point2.X), Math.Abs(point3.Y - point2.Y));
                int xp, yp;

                // Converts the size to device pixels and clamps negatives to zero before they
                // reach MoveWindow.
                TransformToPixels(this, sz.Width, sz.Height, out xp, out yp);
                if (xp < 0) xp = 0;
                if (yp < 0) yp = 0;
                Size size2 = new Size(xp, yp);
                Size szg = new Size(sz.Width * cnt, sz.Height * cnt);

                TransformToPixels(this, point2.X, point2.Y, out xp, out yp);

                // Bounds are relative to the host window, so the origin is zero. Example: a 400 x
                // 300 area with cnt 1.5 gives a 600 x 450 rectangle; with cnt 1 the truncated
                // pixel size in size2 is used instead.
                Rect position = new Rect(new Point(0d, 0d), (cnt > 1 ? szg : size2));
                ShowWindow(previewWindowHandle, SW_SHOW);
                MoveWindow(previewWindowHandle, xp, yp, (int)size2.Width, (int)(size2.Height ) );
                // previewBack is measured in device-independent units, so it takes sz rather than
                // the pixel size.
                previewBack.Width = sz.Width;
                previewBack.Height = sz.Height;

                PreviewHandlerWPF.PreviewersManager.InvalidateAttachedPreview(previewWindowHandle, position);
                return;
            }
            ShowWindow(previewWindowHandle, SW_HIDE);
        }


        /// <summary>
        /// Root visual of the host window; it fills the area behind the preview and is resized in
        /// adj.
        /// </summary>
        Rectangle previewBack;
        /// <summary>
        /// Becomes true only after AttachPreview succeeds; adj repositions the host only while it
        /// is true.
        /// </summary>
        bool previewActive = false;

        /// <summary>
        /// Handle of the child host window. Zero means no host exists, and both teardown methods
        /// check for zero first.
        /// </summary>
        IntPtr previewWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Index values passed to GetDeviceCaps; GetSystemDpi reads HORZRES and DESKTOPHORZRES.
        /// </summary>
        private enum DeviceCaps
        {
            /// <summary>
            /// Logical pixels inch in X
            /// </summary>
            LOGPIXELSX = 88,

            /// <summary>
            /// Horizontal width in pixels
            /// </summary>
            HORZRES = 8,
            /// <summary>
            /// Horizontal width of entire desktop in pixels
            /// </summary>
            DESKTOPHORZRES = 118

        }
        public enum DpiType
        {
            Effective = 0,
            Angular = 1,
            Raw = 2,
        }

        [DllImport("Shcore.dll")]
        static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);


        public const int MONITOR_DEFAULTTOPRIMARY = 0x00000001;
        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;



        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, DeviceCaps nIndex);
        [DllImport("gdi32.dll")]
        static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);
        [DllImport("gdi32.dll", SetLastError = true, PreserveSig = true)]
        public static extern bool DeleteDC([In] IntPtr hdc);



        /// <summary>
        /// Scales device-independent units to device pixels using only the scale terms M11 and M22
        /// of the composition transform. Example: M11 of 1.25 and unitX of 401 give 501.25, which
        /// is truncated to 501.
        /// </summary>
        public void TransformToPixels(Visual visual, double unitX, double unitY, out int pixelX, out int pixelY)
        {
            Matrix matrix;
            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source != null)
            {
                matrix = source.CompositionTarget.TransformToDevice;
            }
            else
            {
                // When the visual has no presentation source, a temporary HwndSource supplies the
                // transform and is disposed as soon as it has been read.
                using (var source2 = new HwndSource(new HwndSourceParameters()))
                    matrix = source2.CompositionTarget.TransformToDevice;
            }
            pixelX = (int)(matrix.M11 * unitX);
            pixelY = (int)(matrix.M22 * unitY);
        }

        /// <summary>
        /// Derives the DPI of the monitor showing hwnd from the ratio of the two horizontal
        /// resolutions that GetDeviceCaps reports. Example: 3840 from DESKTOPHORZRES over 2560 from
        /// HORZRES gives 96 * 1.5 = 144.
        /// </summary>
        static public int GetSystemDpi(IntPtr hwnd)
        {
            var screenInfo = System.Windows.Forms.Screen.FromHandle(hwnd);
            // The device context is created for that screen's device name and deleted once both
            // values have been read.
            IntPtr dc = CreateDC(null, screenInfo.DeviceName, null, IntPtr.Zero);
            int LogicalScreenHeight = GetDeviceCaps(dc, DeviceCaps.HORZRES);
            int PhysicalScreenHeight = GetDeviceCaps(dc, DeviceCaps.DESKTOPHORZRES);
            DeleteDC(dc);
            return (int)(96f * PhysicalScreenHeight / LogicalScreenHeight);
        }


        public ucPreviewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the manager's preview only while a host exists, and detaches adj from
        /// LayoutUpdated.
        /// </summary>
        public void ResetPreview()
        {
            if (previewWindowHandle != IntPtr.Zero)
                PreviewersManager.ClosePreview();

            if (lUpdated != null)
            {
                this.LayoutUpdated -= lUpdated;
                lUpdated = null;
            }
        }

        /// <summary>
        /// Hides the host and forgets its handle, so the next ShowPreviewItem builds a new host.
        /// </summary>
        public void ClosePreview()
        {
            if (previewWindowHandle != IntPtr.Zero)
            {
                ShowWindow(previewWindowHandle, SW_HIDE);
                previewWindowHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Non-null while adj is subscribed to LayoutUpdated; the check on it prevents a second
        /// subscription.
        /// </summary>
        public EventHandler lUpdated;

        /// <summary>
        /// Attaches the native preview of a file to a child host window laid over the control. Null
        /// items and folders are ignored. If the attach fails, the preview is marked inactive and
        /// the host is hidden.
        /// </summary>
        public void ShowPreviewItem(DDCore.AbstractFSObject item)
        {
            if (item == null || item.IsFolder)
                return;

            Window window = null;
            HwndSource hwndSource = null;
            try
            {
                window = Window.GetWindow(this);
                // Falls back to the application's main window when the control is not yet in a
                // window.
                if (window == null)
                    window = Global.Instance.MainWindow;

                if (window == null)
                {
                    System.Console.WriteLine("ShowPreviewItem error: window is null");
                    return;
                }
                // hwndSource stays null when the window has no Win32 source yet, and the attach
                // block below is then skipped.
                hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ShowPreviewItem exception:");
                System.Console.WriteLine(ex.Message);
                return;
            }
            // Any host left from an earlier item is closed and its HwndSource disposed before this
            // item is handled.
            if (previewWindowHandle != IntPtr.Zero)
            {
                PreviewersManager.ClosePreview();
                System.Windows.Interop.HwndSource sourcex = System.Windows.Interop.HwndSource.FromHwnd(previewWindowHandle);
                sourcex.Dispose();
                previewWindowHandle = IntPtr.Zero;
            }

            if (hwndSource != null && hwndSource.Handle != IntPtr.Zero)
            {

                double hh = 0d;

                double dpiMultimonitor = GetSystemDpi(hwndSource.Handle) / 96d;

                // A negative factor is replaced by 1, so the unscaled pixel size is used.
                if (dpiMultimonitor < 0)
                    dpiMultimonitor = 1d;

                Point point2 = TranslatePoint(new Point(BorderThickness.Left, hh), Window.GetWindow(this));
                Point point3 = TranslatePoint(new Point(ActualWidth, ActualHeight - Margin.Top), Window.GetWindow(this));

                if (point3.X < point2.X || point3.Y < point2.Y)
                {
                    System.Console.WriteLine("something wrong with preview window");
                    System.Console.WriteLine("Y1=" + point3.Y + " X1=" + point3.X);
                    System.Console.WriteLine("Y0=" + point2.Y + " X0=" + point2.X);
                }
                Size sz = new Size(Math.Abs(point3.X - point2.X), Math.Abs(point3.Y - point2.Y));
                int xp, yp;

                TransformToPixels(this, Math.Abs(sz.Width), Math.Abs(sz.Height), out xp, out yp);

                Size sizeLogic = new Size(Math.Abs(sz.Width) * dpiMultimonitor, Math.Abs(sz.Height) * dpiMultimonitor);
                Size size2 = new Size(xp, yp);

                TransformToPixels(this, point2.X, point2.Y, out xp, out yp);

                Rect position = new Rect(new Point(0d, 0d), (dpiMultimonitor>1 ? sizeLogic : size2));


                // The block above always clears the handle, so a fresh host is created for every
                // item that gets this far.
                if (previewWindowHandle == IntPtr.Zero)
                {
                    HwndSourceParameters param = new HwndSourceParameters("My Preview Control", (int)size2.Width, (int)size2.Height);

                    // The host starts off-screen and appears in place only after MoveWindow.
                    param.SetPosition(-1000, -1000);
                    param.ParentWindow = hwndSource.Handle;
                    param.WindowStyle = unchecked((Int32)0x50000000);

                    previewBack = new Rectangle();
                    previewBack.Width = sz.Width;
                    previewBack.Height = sz.Height;

                    previewBack.Fill = classes.Utils.FindColorByName("BackgroundColour");

                    HwndSource source = new HwndSource(param);
                    source.RootVisual = previewBack;
                    previewWindowHandle = source.Handle;

                    // Subscribes adj once, so the host follows later layout changes.
                    if (lUpdated == null)
                    {
                        lUpdated = new EventHandler(adj);
                        this.LayoutUpdated += lUpdated;
                    }
                }
                try
                {
                    // The item is cast to AbstractFile. An item of any other type raises
                    // InvalidCastException, which the general catch below logs.
                    if (PreviewersManager.AttachPreview(previewWindowHandle, (DDCore.AbstractFile)item, position))
                    {
                        previewActive = true;
                        ShowWindow(previewWindowHandle, SW_SHOW);

                        // The host is sized one pixel short and the preview invalidated, then
                        // restored to full height and invalidated again. The preview thus receives
                        // two successive sizes, each with matching bounds.
                        MoveWindow(previewWindowHandle, xp, yp, (int)size2.Width, (int)size2.Height-1);
                        position.Height = position.Height - 1;

                        PreviewersManager.InvalidateAttachedPreview(previewWindowHandle, position);

                        MoveWindow(previewWindowHandle, xp, yp, (int)size2.Width, (int)size2.Height);

                        position.Height = position.Height + 1;

                        PreviewersManager.InvalidateAttachedPreview(previewWindowHandle, position);
                        return;
                    }

                }
                catch (System.Runtime.CompilerServices.RuntimeWrappedException e)
                {
                    string errMessage = e.WrappedException as string;
                    if (errMessage != null)
                    {
                        System.Console.WriteLine("ShowPreviewItem exception");
                        System.Console.WriteLine(errMessage);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("ShowPreviewItem exception");
                    System.Console.WriteLine(xp + "," + yp + "," + size2.Width + "," + size2.Height);
                    System.Console.WriteLine(ex.Message);
                }
            }
            // Reached when there is no window source, when AttachPreview returns false, or when
            // attaching throws.
            previewActive = false;
            try
            {
                ShowWindow(previewWindowHandle, SW_HIDE);
            }
            catch (System.Runtime.CompilerServices.RuntimeWrappedException e)
            {
                string errMessage = e.WrappedException as string;
                if (errMessage != null)
                {
                    System.Console.WriteLine("ShowPreviewItem exception");
                    System.Console.WriteLine(errMessage);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ShowPreviewItem exception");
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Runs an action once after a delay on the calling thread's dispatcher; the action rides
        /// in the timer's Tag so the shared static tick handler can find it.
        /// </summary>
        public static class TimedAction
        {

            public static void ExecuteWithDelay(Action action, TimeSpan delay)
            {

                var timer = new DispatcherTimer { Interval = delay, Tag = action };

                timer.Tick += timer_Tick;

                timer.Start();

            }


            /// <summary>
            /// Runs the action on the first tick, then stops the timer so it does not fire again.
            /// </summary>
            static void timer_Tick(object sender, EventArgs e)
            {

                var timer = (DispatcherTimer)sender;

                ((Action)timer.Tag)();

                timer.Stop();

            }

        }
    }
}
