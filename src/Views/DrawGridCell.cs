/*
 * Describes one cell of a drawing grid: its row, column and pixel rectangle, a block range and a
 * location range, and a processing state that starts as NotProcessed. The background colour is
 * fixed to white and cannot be set.
 */
using System;
using System.Windows.Media.Imaging;

namespace DD.Views
{
    public class DrawGridCell
    {
        public DrawGridCell(Int32 row, Int32 column, IntRect rect)
        {
            Row = row;
            Column = column;
            Rect = rect;
        }

        public IntRect Rect { get; set; }
        public System.Windows.Media.Color BackgroundColor { get; } = System.Windows.Media.Colors.White;
        public Int32 Row { get; set; }
        public Int32 Column { get; set; }
        /// <summary>
        /// The start/end block and location ranges are not set by the constructor; they keep zero
        /// until a caller assigns them.
        /// </summary>
        public UInt64 StartBlock { get; set; }
        public UInt64 EndBlock { get; set; }
        public UInt64 StartLocation { get; set; }
        public UInt64 EndLocation { get; set; }
        public CellState State { get; set; } = CellState.NotProcessed;
    }
}
