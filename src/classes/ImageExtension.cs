using DDCore;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Media.Imaging;

namespace DD.classes
{
    /// <summary>
    /// Turns GDI bitmaps and icons into WPF image sources, and SMART states into status colours.
    /// </summary>
    public static class ImageExtension
    {
        public static ImageSource ImageSourceFromBitmap(this Bitmap bitmap)
        {
            if (bitmap == null) return null;
            IntPtr handle = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                Gdi32.DeleteObject(handle);
            }
        }

        public static ImageSource Icon2ImageSource(this Icon icon)
        {
            if (icon == null) return null;
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Red for a failing or problem state, orange for a warning, green otherwise.
        /// </summary>
        public static Brush ColorFromSmartStatus(SmartStatus status)
        {
            if (status == SmartStatus.Bad || status == SmartStatus.Problem || status == SmartStatus.SmartError || status == SmartStatus.BREACHING)
                return Brushes.Red;
            if (status == SmartStatus.SmartWarning || status == SmartStatus.WARNING)
                return Brushes.Orange;
            return Brushes.Green;
        }
    }
}
