// Base of the picture that follows the mouse while cleanup items are dragged; it shows whether
// the place under the mouse takes the drop.
using System.Windows;
using System.Windows.Controls;

namespace DD.classes.DragModel
{
    public class DragDropPreviewBase : UserControl
    {
        public static readonly DependencyProperty DropStateProperty =
            DependencyProperty.Register("DropState", typeof(DropState), typeof(DragDropPreviewBase),
                new PropertyMetadata(DropState.CanDrop, (d, e) => ((DragDropPreviewBase)d).StateChangedHandler(d, e)));

        public DropState DropState
        {
            get { return (DropState)GetValue(DropStateProperty); }
            set { SetValue(DropStateProperty, value); }
        }

        public virtual void StateChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fills the picture from the dragged items.
        /// </summary>
        public virtual void BuildView()
        {
        }
    }
}
