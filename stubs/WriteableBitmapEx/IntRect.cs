// Stands in for the integer geometry of the WriteableBitmapEx drawing helpers. A rectangle holds
// inclusive Left/Top/Right/Bottom pixel coordinates.
namespace System.Windows.Media.Imaging
{
    public struct IntPoint
    {
        public int X;
        public int Y;

        public IntPoint(int x, int y) { X = x; Y = y; }
    }

    public struct IntSize
    {
        public int Width;
        public int Height;

        public IntSize(int width, int height) { Width = width; Height = height; }
    }

    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public IntRect(IntPoint topLeft, IntPoint bottomRight)
        {
            Left = topLeft.X; Top = topLeft.Y; Right = bottomRight.X; Bottom = bottomRight.Y;
        }

        public IntRect(IntPoint topLeft, IntSize size)
            : this(topLeft, new IntPoint(topLeft.X + size.Width - 1, topLeft.Y + size.Height - 1))
        {
        }

        public IntRect GrowSymmetrical(int dx, int dy)
        {
            return new IntRect(new IntPoint(Left - dx, Top - dy), new IntPoint(Right + dx, Bottom + dy));
        }
    }
}
