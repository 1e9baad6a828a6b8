// Combo box whose items are image-and-text entries; it remembers the list row it belongs to.
using System.Windows;
using System.Windows.Controls;

namespace DD.classes
{
    public class ImageComboBox : ComboBox
    {
        public static readonly DependencyProperty RepresentedObjectProperty =
            DependencyProperty.Register("RepresentedObject", typeof(object), typeof(ImageComboBox));

        /// <summary>
        /// The model object of the row that holds this combo box (bindable, e.g. to the row's Tag).
        /// </summary>
        public object RepresentedObject
        {
            get { return GetValue(RepresentedObjectProperty); }
            set { SetValue(RepresentedObjectProperty, value); }
        }
    }
}
