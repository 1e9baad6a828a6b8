/*
 * Holds one tile's position, size, volume and an attached object of any type; the constructor sets
 * only the geometry, so nSpace stays 0 and DataObject null until assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Text.Json;
using System.Reactive.Linq;

namespace DD
{
    public class RhombTile
    {
        /// <summary>
        /// Координаты и размер плитки
        /// </summary>
        public double nLeft { get; set; }
        public double nTop { get; set; }
        public double nWidth { get; set; }
        public double nHeight { get; set; }
        /// <summary>
        /// Объем в плитке
        /// </summary>
        public double nSpace { get; set; }
        /// <summary>
        /// Гуи на плитке
        /// </summary>
        public object DataObject { get; set; }

        /// <summary>
        /// Arguments are stored unchanged with no checks, so zero or negative sizes pass through as
        /// given.
        /// </summary>
        public RhombTile(double nLeft, double nTop, double nWidth, double nHeight)
        {
            this.nLeft = nLeft;
            this.nTop = nTop;
            this.nWidth = nWidth;
            this.nHeight = nHeight;
        }
    }
}
