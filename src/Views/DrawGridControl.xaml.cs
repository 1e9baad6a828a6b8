/*
 * Draws a backup's progress as a grid of 9-pixel cells in a WriteableBitmap shown by an Image,
 * each cell standing for BlocksPerCell consecutive blocks counted from BackupParams.Location. A
 * resize sets the row and column counts and the bitmap, then forces a full rebuild. A new
 * BackupRange copies its bad list and current sector into the dependency properties and redraws.
 * RenderGrid either rebuilds every cell or re-evaluates the states in place and maps new bad
 * ranges onto cells, then overlays green, red and yellow outlines. The shared invalidateAll flag
 * chooses between the two passes and is cleared only after a drawing pass completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DD.ViewModels;
using DDCore;

namespace DD.Views
{
    public partial class DrawGridControl : BaseView
    {

        /// <summary>
        /// Edge length in pixels of one square cell and also the grid pitch, so adjacent cells
        /// touch with no gap between them.
        /// </summary>
        private const int DefaultSize = 9;
        /// <summary>
        /// Backing bitmap for the Image; it is recreated when the grid grows and cropped when it
        /// shrinks.
        /// </summary>
        private WriteableBitmap _drawBuffer;

        #region Grid Colors

        private Color GridLineColor;
        private Color CellBackground;
        private Color GridLineColorGreen;
        private Color CellBackgroundGreen;
        private Color GridLineColorRed;
        private Color CellBackgroundRed;
        private Color CellLineColorYellow;
        
        #endregion

        /// <summary>
        /// Copies the RGB of named resource brushes into plain colours for the bitmap drawing
        /// calls; Color.FromRgb sets alpha to 255, so any brush transparency is dropped.
        /// </summary>
        public DrawGridControl()
        {
            InitializeComponent();

            var borderBrush = DD.classes.Utils.FindSolidBrushByName("DrawGridCellBorder");
            GridLineColor = System.Windows.Media.Color.FromRgb(borderBrush.Color.R, borderBrush.Color.G, borderBrush.Color.B);
            var backBrush = DD.classes.Utils.FindSolidBrushByName("DrawGridCellBackground");
            CellBackground = System.Windows.Media.Color.FromRgb(backBrush.Color.R, backBrush.Color.G, backBrush.Color.B);
            
            var goodBorderBrush = DD.classes.Utils.FindSolidBrushByName("GoodBlockBorder");
            GridLineColorGreen = System.Windows.Media.Color.FromRgb(goodBorderBrush.Color.R, goodBorderBrush.Color.G, goodBorderBrush.Color.B);
            var goodBackBrush = DD.classes.Utils.FindSolidBrushByName("GoodBlockBackground");
            CellBackgroundGreen = System.Windows.Media.Color.FromRgb(goodBackBrush.Color.R, goodBackBrush.Color.G, goodBackBrush.Color.B);
            
            var badBorderBrush = DD.classes.Utils.FindSolidBrushByName("BadBlockBorder");
            GridLineColorRed = System.Windows.Media.Color.FromRgb(badBorderBrush.Color.R, badBorderBrush.Color.G, badBorderBrush.Color.B);
            var badBackBrush = DD.classes.Utils.FindSolidBrushByName("BadBlockBackground");
            CellBackgroundRed = System.Windows.Media.Color.FromRgb(badBackBrush.Color.R, badBackBrush.Color.G, badBackBrush.Color.B);
            
            var currentBorderBrush = DD.classes.Utils.FindSolidBrushByName("CurrentBlockBorder");
            CellLineColorYellow = System.Windows.Media.Color.FromRgb(currentBorderBrush.Color.R, currentBorderBrush.Color.G, currentBorderBrush.Color.B);

        }

        #region fields

        /// <summary>
        /// Bad-range list seen by the previous UpdateBadBlocks call, compared by count against
        /// CurrentBadBlocks to decide whether BadCellsList is rebuilt or extended.
        /// </summary>
        private List<RangeInfo> currentBadBlocks = new List<RangeInfo>();
        /// <summary>
        /// All cells in row-major order; a cell's position here is the index that SetStateAndRender
        /// and FindCelsInRange turn into a block range.
        /// </summary>
        private List<DrawGridCell> CellsList { get; set; } = new List<DrawGridCell>();
        /// <summary>
        /// Cells marked bad; FindCelsInRange keeps it free of duplicates.
        /// </summary>
        private List<DrawGridCell> BadCellsList { get; set; } = new List<DrawGridCell>();
        /// <summary>
        /// The same cells as CellsList, indexed by row and then by column for GetCell.
        /// </summary>
        private List<List<DrawGridCell>> drawGridCells { get; set; } = new List<List<DrawGridCell>>();
        /// <summary>
        /// Blocks covered by each cell: BlocksCount divided by CellsCount with integer division,
        /// forced to 1 when there are fewer blocks than cells.
        /// </summary>
        public ulong BlocksPerCell { get; set; }
        public int RowCount { get; set; }
        public int ColCount { get; set; }
        public int CellsCount { get; set; }
        public int GridWidth { get; set; }
        public int GridHeight { get; set; }
        #endregion

        #region dependency properties set/get

        /// <summary>
        /// Setting BackupParams redraws the grid once CurrentBadBlocks is non-null. Setting
        /// BackupRange takes its bad list and redraws.
        /// </summary>
        public static DependencyProperty BackupParamsProperty = DependencyProperty.Register("BackupParams", typeof(BackupParameters), typeof(DrawGridControl), new PropertyMetadata(OnCurrentItemChanged));
        public static DependencyProperty CurrentBadBlocksProperty = DependencyProperty.Register("CurrentBadBlocks", typeof(List<RangeInfo>), typeof(DrawGridControl));
        public static DependencyProperty BackupRangeProperty = DependencyProperty.Register("BackupRange", typeof(RangeBackup), typeof(DrawGridControl), new PropertyMetadata(OnBackupRangeChanged));
        public static DependencyProperty BlocksCountProperty = DependencyProperty.Register("BlocksCount", typeof(ulong), typeof(DrawGridControl));
        public static DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(ulong), typeof(DrawGridControl));
        public static DependencyProperty CurrentBlockProperty = DependencyProperty.Register("CurrentBlock", typeof(ulong), typeof(DrawGridControl));
        public static DependencyProperty CurrentBadBlockProperty = DependencyProperty.Register("CurrentBadBlock", typeof(long), typeof(DrawGridControl));

        public BackupParameters BackupParams
        {
            get
            {

                return (BackupParameters)GetValue(BackupParamsProperty);
            }
            set
            {
                SetValue(BackupParamsProperty, value);
                OnPropertyChanged("BackupParams");
            }
        }
        public List<RangeInfo> CurrentBadBlocks
        {
            get
            {

                return (List<RangeInfo>)GetValue(CurrentBadBlocksProperty);
            }
            set
            {
                SetValue(CurrentBadBlocksProperty, value);
                OnPropertyChanged("CurrentBadBlocks");
            }
        }
        public RangeBackup BackupRange
        {
            get
            {

                return (RangeBackup)GetValue(BackupRangeProperty);
            }
            set
            {
                SetValue(BackupRangeProperty, value);
                OnPropertyChanged("BackupRange");
            }
        }
        public ulong BlocksCount
        {
            get
            {
                return (ulong)GetValue(BlocksCountProperty);
            }
            set
            {
                SetValue(BlocksCountProperty, value);
                OnPropertyChanged("BlocksCount");
            }
        }
        public ulong Location
        {
            get
            {
                return (ulong)GetValue(LocationProperty);
            }
            set
            {
                SetValue(LocationProperty, value);
                OnPropertyChanged("Location");
            }
        }
        public ulong CurrentBlock
        {
            get
            {
                return (ulong)GetValue(CurrentBlockProperty);
            }
            set
            {
                SetValue(CurrentBlockProperty, value);
                OnPropertyChanged("CurrentBlock");
            }
        }
        public Int64 CurrentBadBlock
        {
            get
            {
                return (Int64)GetValue(CurrentBadBlockProperty);
            }
            set
            {
                SetValue(CurrentBadBlockProperty, value);
                OnPropertyChanged("CurrentBadBlock");
            }
        }

        /// <summary>
        /// BackupRangeChanged assigns the same object back to BackupRange, which does not re-enter
        /// this callback because WPF raises it only when the value changes.
        /// </summary>
        private static void OnBackupRangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DrawGridControl prevCtl = (DrawGridControl)obj;
            // The binding yields null when the screen is left; there is no range to draw then.
            if (e.NewValue != null)
                prevCtl.BackupRangeChanged((RangeBackup)e.NewValue, false);
        }
        /// <summary>
        /// A redraw on a new BackupParams waits until CurrentBadBlocks has been set, since
        /// UpdateBadBlocks needs that list.
        /// </summary>
        private static void OnCurrentItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DrawGridControl prevCtl = (DrawGridControl)obj;

            if (prevCtl.CurrentBadBlocks == null)
            {
                return;
            }

            prevCtl.RenderGrid();
        }
        #endregion


        /// <summary>
        /// Derives the counts from GridWidth and GridHeight by integer division by the cell size;
        /// for example, 100 by 50 pixels gives 11 columns, 5 rows and 55 cells.
        /// </summary>
        private void UpdateCounts(Size size)
        {
            RowCount = (int)GridHeight / DefaultSize;
            ColCount = (int)GridWidth / DefaultSize;
            CellsCount = RowCount * ColCount;
        }
        private void imageGridResized(object sender, SizeChangedEventArgs e)
        {
            RecalcGridSize((int)e.NewSize.Width, (int)e.NewSize.Height);
        }
        /// <summary>
        /// Sizes the bitmap to whole cells plus a margin of 1 extra pixel of width and 3 of height,
        /// matching the 1-pixel and 2-pixel offsets in GetCellRect. With 11 columns and 5 rows the
        /// bitmap is 100 by 48, and the last cell ends at x 100 and y 47.
        /// </summary>
        public void RecalcGridSize(int _width, int _height)
        {
            GridWidth = _width;
            GridHeight = _height;

            UpdateCounts(new Size(Math.Max(0, GridWidth), Math.Max(0, GridHeight)));

            int pWidth = ColCount * (DefaultSize) + 1;
            int pHeight = RowCount * (DefaultSize) + 3;

            if (pWidth > 0 && pHeight > 0)
            {
                // A larger grid needs a new bitmap; a smaller or equal one is cropped out of the
                // current bitmap, and the old bitmap is frozen after the copy.
                if (_drawBuffer == null || pWidth > _drawBuffer.PixelWidth || pHeight > _drawBuffer.PixelHeight)
                {
                    this._drawBuffer = BitmapFactory.New(pWidth, pHeight);
                }
                else
                {
                    var wb = _drawBuffer;
                    var oldWb = wb;
                    _drawBuffer = wb.Crop(0, 0, pWidth, pHeight);
                    oldWb.Freeze();
                }
            }
            else
            {
                _drawBuffer = null;
            }

            this.image.Source = this._drawBuffer;
            this.image.Margin = new Thickness(0);
            this.image.Width = Math.Max(0, pWidth);
            this.image.Height = Math.Max(0, pHeight);

            // A new size changes the cell count and so every cell's block range, so all cells are
            // rebuilt.
            this.InvalidateAll();
        }

        /// <summary>
        /// Queues the first render on the dispatcher at Render priority instead of drawing inside
        /// the Loaded handler.
        /// </summary>
        private void image_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(this.RenderInvoked));

        }

        /// <summary>
        /// When true, the next RenderGrid recreates all cells and their states instead of updating
        /// them in place.
        /// </summary>
        private bool invalidateAll = false;
        public void InvalidateAll()
        {
            invalidateAll = true;
            RenderGrid();
        }

        /// <summary>
        /// Maps every range in CurrentBadBlocks onto cells. If the list has not grown since the
        /// last call, BadCellsList is cleared and rebuilt; if it has grown, the existing bad cells
        /// are kept and all ranges are added again, which FindCelsInRange de-duplicates.
        /// </summary>
        public void UpdateBadBlocks()
        {
            if (CurrentBadBlocks == null)
            {
                return;
            }

            if (currentBadBlocks.Count() >= CurrentBadBlocks.Count())
            {
                BadCellsList.Clear();
            }
            foreach (var rangeInfo in CurrentBadBlocks)
            {
                FindCelsInRange(rangeInfo);
            }

            if (currentBadBlocks.Count() != CurrentBadBlocks.Count())
            {
                ViewStat();
            }

            // BackupRangeChanged assigns a fresh copy of the list each time, so this reference
            // keeps the old count for the next comparison.
            currentBadBlocks = CurrentBadBlocks;

        }

        /// <summary>
        /// Copies the range's bad list and, while stage is above zero, its next read sector as the
        /// current bad block; -1 means no bad block is being read and suppresses the yellow marker
        /// on a bad cell.
        /// </summary>
        public void BackupRangeChanged(RangeBackup range, bool invalidate)
        {
            BackupRange = range;
            CurrentBadBlocks = range.badList.ToList();
            if (range.stage > 0)
            {
                CurrentBadBlock = range.nextReadSector;
            }
            else
            {
                CurrentBadBlock = -1;
            }
            invalidateAll = invalidate;
            RenderGrid();
        }

        private void RenderInvoked()
        {
            RenderGrid("RenderInvoked");
        }
        /// <summary>
        /// Runs the render on the control's dispatcher and waits for it, so the bitmap is drawn on
        /// the dispatcher thread even when the caller is on another thread.
        /// </summary>
        public void RenderGrid()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(this.RenderInvoked));
        }

        
        #region wrapper func for statistic
        /// <summary>
        /// Both guards keep the BlocksPerCell division from dividing by zero and skip drawing until
        /// a block count and a size are known.
        /// </summary>
        public void RenderGrid(string from)
        {
            if (this.BlocksCount == 0)
            {
                return;
            }

            if (CellsCount == 0)
            {
                return;
            }

            // Example: 1000 blocks over 55 cells gives 18 blocks per cell, and the remainder of 10
            // is not spread over the cells.
            this.BlocksPerCell = this.BlocksCount / (ulong)CellsCount;

            var startTime = DateTime.Now;

            // In the incremental pass, bad cells are mapped before the cell loop so that
            // SetStateAndRender finds them in BadCellsList.
            if (!invalidateAll)
            {
                UpdateBadBlocks();
            }

            try 
            {
                using (this._drawBuffer.GetBitmapContext())
                {

                    var extended_width = RowCount * (int)GridWidth;
                    var extended_height = ColCount * (int)GridHeight;

                    var extendedRect = new IntRect(new IntPoint(0, 0), new IntPoint(extended_width, extended_height));

                    // Painting the whole bitmap in the line colour leaves that colour visible in
                    // the margins around the cells.
                    _drawBuffer.Clear(GridLineColor);

                    // Fewer blocks than cells, so each block gets its own cell. Example: 20 blocks
                    // with 11 columns gives BlocksPerCell 1 (the division gave 0), CellsCount 20
                    // and RowCount 2. The changed counts persist, so every render takes the full
                    // rebuild while the condition holds.
                    if ((ulong)CellsCount >= BlocksCount)
                    {
                        BlocksPerCell = 1;
                        CellsCount = (int)BlocksCount;

                        RowCount = (int)BlocksCount / ColCount + 1;
                        invalidateAll = true;
                        _drawBuffer.Clear(CellBackground);
                    }

                    int index = 0;

                    // Full rebuild: cells are created row by row, so their running index follows
                    // block order, and each gets its block range and fill. Bad ranges are mapped
                    // only afterwards because FindCelsInRange indexes into the finished CellsList.
                    if (invalidateAll)
                    {
                        drawGridCells.Clear();
                        CellsList.Clear();
                        BadCellsList.Clear();

                        ViewStat();

                        for (int i = 0; i < RowCount; i++)
                        {
                            var colList = new List<DrawGridCell>();
                            drawGridCells.Add(colList);
                            for (int j = 0; j < ColCount; j++)
                            {
                                var gridCell = new DrawGridCell(i, j, GetCellRect(i, j));
                                colList.Add(gridCell);
                                CellsList.Add(gridCell);
                                SetStateAndRender(gridCell, index);
                                    
                                index++;
                            }
                        }
                        
                        UpdateBadBlocks();

                    }
                    
                        
                        
                    index = 0;
                    DrawGridCell nextCell = null;

                    // Second pass over all cells. In the incremental case each state is
                    // re-evaluated and the cell refilled; good cells get a green outline shifted
                    // one pixel up and left so that it frames the cell's top and left edges.
                    foreach (var x in CellsList)
                    {
                        if (!invalidateAll)
                        {
                            SetStateAndRender(x, index);
                            index++;
                        }
                        if (x.State == CellState.Good)
                        {
                            var intRect = x.Rect;
                            intRect.Left = intRect.Left - 1;
                            intRect.Top = intRect.Top - 1;
                            _drawBuffer.DrawRectangle(intRect, GridLineColorGreen);

                        }

                        // In the incremental pass index already points past x, so this checks the
                        // following cell; the last unprocessed cell found after a processed one
                        // becomes the yellow next-cell marker.
                        if (x.State != CellState.NotProcessed && CellsList.Count > index)
                        {
                            var tmpnextCell = CellsList[index];
                            if (tmpnextCell.State == CellState.NotProcessed)
                            {
                                nextCell = tmpnextCell;
                            }
                        }
                    }

                    // In a full rebuild the bad cells were filled before they were marked bad, so
                    // they are refilled in red here before their outline is drawn.
                    foreach (DrawGridCell drawGridCell in BadCellsList)
                    {
                        if (invalidateAll)
                            RenderCell(drawGridCell);
                        var intRect2 = drawGridCell.Rect;
                        intRect2.Left = intRect2.Left - 1;
                        intRect2.Top = intRect2.Top - 1;
                        _drawBuffer.DrawRectangle(intRect2, GridLineColorRed);

                    }

                    // Highlights the bad cell that contains the current bad block, or its left
                    // neighbour when that cell is also bad.
                    if (CurrentBadBlock > -1)
                    {
                        var currentBadId = BadCellsList.FindIndex(x => (ulong)CurrentBadBlock >= x.StartBlock && (ulong)CurrentBadBlock <= x.EndBlock);
                        if (currentBadId >= 0)
                        {
                            var tmpCell = BadCellsList[currentBadId];
                            var prevCell = GetPrevCell(tmpCell);
                            if (prevCell.State == CellState.Bad)
                            {
                                tmpCell = prevCell;
                            }
                            DrawCurrentCell(tmpCell.Rect);
                        }
                    }
                    if (nextCell != null && nextCell.State == CellState.NotProcessed)
                    {
                        DrawCurrentCell(nextCell.Rect);
                    }
                    nextCell = null;
                }
                // Cleared only after drawing succeeds, so after an exception the next render
                // repeats the full rebuild.
                invalidateAll = false;
            }
            catch (Exception ex) {
                Logger.Info("RenderGrid main thread: {0}", DD.classes.Utils.IsMainThread);
                Logger.Info("RenderGrid _drawBuffer is null == {0}", _drawBuffer == null);
                Logger.Info("RenderGrid exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Draws a two-pixel yellow frame: the outline at the same one-pixel up-left offset as the
        /// other outlines, then a second one grown by a pixel on each side.
        /// </summary>
        private void DrawCurrentCell(IntRect rect)
        { 
            rect.Left--;
            rect.Top--;

            _drawBuffer.DrawRectangle(rect, CellLineColorYellow);
            _drawBuffer.DrawRectangle(rect.GrowSymmetrical(1, 1), CellLineColorYellow);

        }
        
        /// <summary>
        /// Fixes a cell's block range only while the cell is still NotProcessed, then picks its
        /// state. Example: Location 0, BlockSize 512, BlocksPerCell 18 and index 2 give StartBlock
        /// 37 and EndBlock 55, while index 0 gives 0 to 18. The byte locations are the block
        /// numbers times BlockSize.
        /// </summary>
        private void SetStateAndRender(DrawGridCell cell, int index)
        {
            if (cell.State == CellState.NotProcessed)
            {
                var currentBlockId = BackupParams.Location / BackupParams.BlockSize;
                var startBlockId = currentBlockId + (ulong)index * BlocksPerCell;
                cell.StartBlock = startBlockId + (index == 0 ? 0ul : 1);
                cell.EndBlock = cell.StartBlock + BlocksPerCell;

                cell.StartLocation = cell.StartBlock * BackupParams.BlockSize;
                cell.EndLocation = cell.EndBlock * BackupParams.BlockSize;
            }

                if (BackupRange != null)
                {
                    // Progress position: the range's next read sector when it is non-negative;
                    // otherwise the cell's own start when PartialRange.location equals its length,
                    // which makes every non-bad cell count as reached; otherwise Location in
                    // blocks.
                    ulong currentSector = BackupRange.nextReadSector >= 0 ? (ulong)BackupRange.nextReadSector : BackupParams.PartialRange.location == BackupParams.PartialRange.length ? cell.StartBlock : Location / BackupParams.BlockSize;

                    // The position is raised to the end of the last bad range when it lies behind
                    // it.
                    if (CurrentBadBlocks != null && CurrentBadBlocks.Count() > 0)
                    {
                        var last = CurrentBadBlocks.Last();
                        if (currentSector < last.to)
                        {
                            currentSector = last.to;
                        }
                    }

                    bool isBadCell = BadCellsList.Contains(cell);
                    // While stage is above zero every cell is marked as processing; otherwise a
                    // non-bad cell whose start has been reached becomes good, and other cells keep
                    // their state.
                    if (BackupRange.stage > 0)
                    {
                        cell.State = isBadCell ? CellState.BadProcessing : CellState.Processing;
                    }
                    else if (currentSector >= cell.StartBlock && !isBadCell)
                    {
                        cell.State = CellState.Good;
                    }
                }
            RenderCell(cell);
        }

        /// <summary>
        /// Marks the cells covering one bad range. Block numbers are made relative to Location in
        /// blocks and divided by BlocksPerCell; with Location 0 and 18 blocks per cell, blocks 40
        /// to 60 map to cells 2 and 3. sRow is a flat index into CellsList, and the count is
        /// clipped at the list end. An exception from the arithmetic or from GetRange ends the call
        /// silently.
        /// </summary>
        private void FindCelsInRange(RangeInfo range)
        {
            try
            {
                if (BackupParams == null || BackupParams.BlockSize == 0)
                {
                    return;
                }

                var sectorOffset = BackupParams.Location;

                var rStart = range.from - sectorOffset / BackupParams.BlockSize;
                var rEnd = range.to - sectorOffset / BackupParams.BlockSize;

                var startCell = rStart / BlocksPerCell;
                var endCell = rEnd / BlocksPerCell;

                int sRow = (int)startCell;

                int cellsCount = (int)endCell - (int)startCell + 1;
                if (cellsCount > CellsList.Count - sRow)
                    cellsCount = CellsList.Count - sRow;

                if (sRow >= CellsList.Count)
                    return;
                var tmpList = CellsList.GetRange(sRow, cellsCount);
                tmpList.ForEach(x => x.State = CellState.Bad);

                foreach (DrawGridCell c in tmpList)
                {
                    if (!BadCellsList.Contains(c))
                    {
                        BadCellsList.Add(c);
                    }
                }

            }
            catch (Exception)
            {
            }

        }

        #endregion
        #region renderers

        /// <summary>
        /// The grid is offset one pixel right and two down inside the bitmap, which leaves room for
        /// outlines drawn one pixel up and left.
        /// </summary>
        private IntRect GetCellRect(int row, int column)
        {
            int x = column * DefaultSize + 1;
            int y = row * DefaultSize + 2;

            return new IntRect(new IntPoint(x, y), new IntSize(DefaultSize, DefaultSize));
        }

        private void RenderCell(int row, int col)
        {
            var gridCell = GetCell(row, col);
            RenderCell(gridCell);
        }

        /// <summary>
        /// Fills the cell with the background for its state: green for Good, red for Bad, and the
        /// default background for every other state, including the processing ones.
        /// </summary>
        private void RenderCell(DrawGridCell cell)
        {
            var borderColor = GridLineColor;
            var fillColor = CellBackground;

            if (cell.State == CellState.Good)
            {
                borderColor = GridLineColorGreen;
                fillColor = CellBackgroundGreen;
            }
            if (cell.State == CellState.Bad)
            {
                borderColor = GridLineColorRed;
                fillColor = CellBackgroundRed;
            }

            var intRect = cell.Rect;

            _drawBuffer.FillRectangle(intRect, fillColor);

        }



        #endregion

        #region event handlers
        #endregion
        #region logic part

        private DrawGridCell GetCell(int row, int col)
        {
            var cell = drawGridCells[row][col];
            return cell;
        }

        /// <summary>
        /// Returns the cell to the left in the same row; a cell in the first column, including the
        /// first cell, returns itself instead of wrapping to the previous row.
        /// </summary>
        private DrawGridCell GetPrevCell(DrawGridCell cell)
        {
            if (cell.Row == 0 && cell.Column == 0)
            {
                return cell;
            }
            if (cell.Column > 0)
            {
                return GetCell(cell.Row, cell.Column - 1);
            }
            return cell;
        }

        /// <summary>
        /// Writes the grid and bad-block counts to the log, and only when verbose logging is on.
        /// </summary>
        public void ViewStat()
        {
            if (!Logger.IsVerbose)
            {
                return;
            }
            Logger.Info("DrawGridControl");
            Logger.Info("RowCount: {0} / ColCount: {1}", RowCount, ColCount);
            Logger.Info("BlocksCount: {0} / BadBlocksCount: {1} / BlockSize: {2}", BlocksCount, currentBadBlocks.Count(), BackupParams.BlockSize);
            Logger.Info("BlocksPerCell: {0} / CellsCount: {1} / BadCellsCount: {2}", BlocksPerCell, CellsCount, BadCellsList.Count());
        }


        #endregion
    }
}
