/*
 * Virtualizes a grid of equal-sized cells for an items control. MeasureOverride works out how many
 * cells fit in a row from the available width and derives the scrollable height from the item
 * count. It then generates containers only for the rows that overlap the current vertical offset
 * and removes the rest. ArrangeOverride places each realized container by its item index.
 * Scrolling is vertical only, through IScrollInfo: each offset change is clamped, reported to the
 * owning ScrollViewer and triggers a new measure, which is where rows get realized.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DD.UserControls
{
    /// <summary>
    /// Lays the icons of ucIconsListView out in rows of equal cells and creates containers only for
    /// the rows in view, so folders with many files stay fast.
    /// </summary>
    public class IconsWrapPanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Both cell sizes are fixed rather than taken from the items, and changing either one runs
        /// measure again.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(IconsWrapPanel), new FrameworkPropertyMetadata(120.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(IconsWrapPanel), new FrameworkPropertyMetadata(130.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        private Size extent;
        private Size viewport;
        private double offset;

        /// <summary>
        /// The number of icons in one row at the current width.
        /// </summary>
        public int ChildrensPerRow
        {
            get
            {
                // An unbounded or too-narrow width still gives one cell per row, which keeps the
                // row division in MeasureOverride from dividing by zero. For example, a width of
                // 500 with ItemWidth 120 gives 4 per row, and the leftover 20 is left empty.
                if (double.IsInfinity(viewport.Width) || viewport.Width < ItemWidth)
                    return 1;
                return (int)(viewport.Width / ItemWidth);
            }
        }

        private int ItemCount
        {
            get
            {
                ItemsControl owner = ItemsControl.GetItemsOwner(this);
                return owner == null ? 0 : owner.Items.Count;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            viewport = availableSize;
            int count = ItemCount;
            int perRow = ChildrensPerRow;
            // Rounds up: 10 items at 4 per row need 3 rows, so with ItemHeight 130 the extent is
            // 390 high.
            int rows = (count + perRow - 1) / perRow;
            extent = new Size(perRow * ItemWidth, rows * ItemHeight);
            // When items are removed or the view grows, the offset is pulled back so the last row
            // ends at the bottom instead of leaving empty space below it.
            if (offset > Math.Max(0, extent.Height - viewport.Height))
                offset = Math.Max(0, extent.Height - viewport.Height);
            ScrollOwner?.InvalidateScrollInfo();

            // InternalChildren is read first so that the generator is set up for this panel.
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            int first = (int)(offset / ItemHeight) * perRow;
            // Worked range: offset 260, ItemHeight 130, viewport height 300 and 4 per row give
            // first = 2*4 = 8 and last = (4+1)*4-1 = 19, capped at count-1. The extra row covers a
            // bottom row that is only partly visible.
            int last = double.IsInfinity(viewport.Height) ? count - 1 : Math.Min(count - 1, ((int)((offset + viewport.Height) / ItemHeight) + 1) * perRow - 1);

            if (count > 0)
            {
                GeneratorPosition start = generator.GeneratorPositionFromIndex(first);
                // A position with Offset 0 points at an existing container, so the new one goes at
                // that index; otherwise it goes after the realized item that Index refers to.
                int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
                using (generator.StartAt(start, GeneratorDirection.Forward, true))
                {
                    for (int i = first; i <= last; i++, childIndex++)
                    {
                        bool isNew;
                        UIElement child = (UIElement)generator.GenerateNext(out isNew);
                        if (isNew)
                        {
                            // The container is appended when its slot is past the end and inserted
                            // otherwise, so the children stay in item order, which the cleanup
                            // loop depends on.
                            if (childIndex >= InternalChildren.Count)
                                AddInternalChild(child);
                            else
                                InsertInternalChild(childIndex, child);
                            generator.PrepareItemContainer(child);
                        }
                        // Every realized child, new or reused, is measured at the fixed cell size,
                        // whatever size it would prefer.
                        child.Measure(new Size(ItemWidth, ItemHeight));
                    }
                }
            }

            // The loop walks backwards so that removing a child does not shift the indices it
            // still has to visit.
            for (int i = InternalChildren.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                int index = generator.IndexFromGeneratorPosition(position);
                if (index < first || index > last)
                {
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }

            // The extent is reported only in an unbounded direction; in a bounded one the panel
            // takes all the space it is offered.
            return new Size(double.IsInfinity(availableSize.Width) ? extent.Width : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? extent.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            int perRow = ChildrensPerRow;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                // The column comes from index modulo per-row and the row from integer division,
                // then the offset is subtracted. Index 9 at 4 per row sits in column 1, row 2: x
                // 120, y 260 minus the offset.
                InternalChildren[i].Arrange(new Rect((index % perRow) * ItemWidth, (index / perRow) * ItemHeight - offset, ItemWidth, ItemHeight));
            }
            return finalSize;
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Only removals, replacements and moves drop the affected containers here; additions
            // and resets are left to the next measure.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        protected override void BringIndexIntoView(int index)
        {
            // Scrolls just enough: a row above the view moves to the top, and a row below moves
            // until its bottom meets the bottom of the viewport.
            double top = (index / ChildrensPerRow) * ItemHeight;
            if (top < offset)
                SetVerticalOffset(top);
            else if (top + ItemHeight > offset + viewport.Height)
                SetVerticalOffset(top + ItemHeight - viewport.Height);
        }

        #region IScrollInfo
        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }
        public double ExtentWidth => extent.Width;
        public double ExtentHeight => extent.Height;
        public double ViewportWidth => viewport.Width;
        public double ViewportHeight => viewport.Height;
        public double HorizontalOffset => 0;
        public double VerticalOffset => offset;
        public ScrollViewer ScrollOwner { get; set; }

        public void LineUp() { SetVerticalOffset(offset - ItemHeight); }
        public void LineDown() { SetVerticalOffset(offset + ItemHeight); }
        public void PageUp() { SetVerticalOffset(offset - viewport.Height); }
        public void PageDown() { SetVerticalOffset(offset + viewport.Height); }
        /// <summary>
        /// Wheel steps scroll half a row, while line steps scroll a whole row.
        /// </summary>
        public void MouseWheelUp() { SetVerticalOffset(offset - ItemHeight / 2); }
        public void MouseWheelDown() { SetVerticalOffset(offset + ItemHeight / 2); }
        /// <summary>
        /// Horizontal scrolling does nothing, and HorizontalOffset stays 0.
        /// </summary>
        public void LineLeft() { }
        public void LineRight() { }
        public void PageLeft() { }
        public void PageRight() { }
        public void MouseWheelLeft() { }
        public void MouseWheelRight() { }
        public void SetHorizontalOffset(double value) { }

        public void SetVerticalOffset(double value)
        {
            // Clamped to the range from 0 to the extent height minus the viewport height. The
            // outer Max keeps the offset at 0 when the content is shorter than the view.
            value = Math.Max(0, Math.Min(value, extent.Height - viewport.Height));
            if (value == offset)
                return;
            offset = value;
            ScrollOwner?.InvalidateScrollInfo();
            // Measuring again is what realizes the rows that have just come into view.
            InvalidateMeasure();
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // A visual that is not a realized child gives -1 and is ignored. The rectangle is
            // returned unchanged either way.
            int childIndex = InternalChildren.IndexOf(visual as UIElement);
            if (childIndex >= 0)
                BringIndexIntoView(ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0)));
            return rectangle;
        }
        #endregion
    }
}
