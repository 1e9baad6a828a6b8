/*
 * A control that shows a header and a list of DetailedInfo, and passes mouse-wheel scrolling from
 * its inner list up to the enclosing element.
 */
using System.Windows;
using System.Windows.Controls;
using DD.classes;
using System.Windows.Input;
using System.Collections.Generic;

namespace DD.UserControls {
    /// <summary>
    /// Interaction logic for ucDetailedInfo.xaml
    /// </summary>
    public partial class ucDetailedInfo : UserControl {
        public List<DetailedInfo> Info { get; set; }
        public void SetHeader(string val) {
            Header.Text = val;
        }

        public ucDetailedInfo() {
            InitializeComponent();
        }

        /// <summary>
        /// The wheel event is marked handled and raised again as a new MouseWheel event on the
        /// sender's parent, so an outer scroll area scrolls instead of the list keeping the event.
        /// </summary>
        private void lvInfo_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            if (!e.Handled) {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                ((UIElement)(((Control)sender).Parent)).RaiseEvent(eventArg);
            }
        }

        private void btnShowInSeparateWindow_Click(object sender, RoutedEventArgs e) {
        }
    }
}
