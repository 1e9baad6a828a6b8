// Stands in for the WriteableBitmapEx drawing helpers: they write premultiplied BGRA pixels straight
// into the bitmap's back buffer.
namespace System.Windows.Media.Imaging
{
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32, null);
        }
    }

    /// <summary>
    /// Holds the bitmap's back buffer locked until disposed, then marks the whole bitmap changed.
    /// </summary>
    public sealed class BitmapContext : IDisposable
    {
        private WriteableBitmap _bitmap;

        internal BitmapContext(WriteableBitmap bitmap)
        {
            _bitmap = bitmap;
            _bitmap.Lock();
        }

        public void Dispose()
        {
            if (_bitmap == null) return;
            _bitmap.AddDirtyRect(new Int32Rect(0, 0, _bitmap.PixelWidth, _bitmap.PixelHeight));
            _bitmap.Unlock();
            _bitmap = null;
        }
    }

    public static class WriteableBitmapExtensions
    {
        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp)
        {
            return new BitmapContext(bmp);
        }

        public static void Clear(this WriteableBitmap bmp, Color color)
        {
            Fill(bmp, 0, 0, bmp.PixelWidth - 1, bmp.PixelHeight - 1, color);
        }

        /// <summary>
        /// Fills the rectangle up to, but not including, its Right column and Bottom row.
        /// </summary>
        public static void FillRectangle(this WriteableBitmap bmp, IntRect rect, Color color)
        {
            Fill(bmp, rect.Left, rect.Top, rect.Right - 1, rect.Bottom - 1, color);
        }

        /// <summary>
        /// Draws a one-pixel outline on the rectangle's edges, Right and Bottom included.
        /// </summary>
        public static void DrawRectangle(this WriteableBitmap bmp, IntRect rect, Color color)
        {
            Fill(bmp, rect.Left, rect.Top, rect.Right, rect.Top, color);
            Fill(bmp, rect.Left, rect.Bottom, rect.Right, rect.Bottom, color);
            Fill(bmp, rect.Left, rect.Top, rect.Left, rect.Bottom, color);
            Fill(bmp, rect.Right, rect.Top, rect.Right, rect.Bottom, color);
        }

        /// <summary>
        /// Returns a new bitmap of the given size holding the source pixels from (x, y); the part
        /// outside the source stays transparent.
        /// </summary>
        public static WriteableBitmap Crop(this WriteableBitmap bmp, int x, int y, int width, int height)
        {
            var result = BitmapFactory.New(width, height);
            int w = Math.Min(width, bmp.PixelWidth - x), h = Math.Min(height, bmp.PixelHeight - y);
            if (x >= 0 && y >= 0 && w > 0 && h > 0)
            {
                var pixels = new int[w * h];
                bmp.CopyPixels(new Int32Rect(x, y, w, h), pixels, w * 4, 0);
                result.WritePixels(new Int32Rect(0, 0, w, h), pixels, w * 4, 0);
            }
            return result;
        }

        /// <summary>
        /// Fills the inclusive pixel range x1..x2, y1..y2, clipped to the bitmap.
        /// </summary>
        private static unsafe void Fill(WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            x1 = Math.Max(x1, 0); y1 = Math.Max(y1, 0);
            x2 = Math.Min(x2, bmp.PixelWidth - 1); y2 = Math.Min(y2, bmp.PixelHeight - 1);
            if (x1 > x2 || y1 > y2) return;
            int a = color.A;
            int value = (a << 24) | (color.R * a / 255 << 16) | (color.G * a / 255 << 8) | (color.B * a / 255);
            bmp.Lock();
            try
            {
                int stride = bmp.BackBufferStride / 4;
                int* pixels = (int*)bmp.BackBuffer;
                for (int y = y1; y <= y2; y++)
                {
                    new Span<int>(pixels + y * stride + x1, x2 - x1 + 1).Fill(value);
                }
                bmp.AddDirtyRect(new Int32Rect(x1, y1, x2 - x1 + 1, y2 - y1 + 1));
            }
            finally
            {
                bmp.Unlock();
            }
        }
    }
}
