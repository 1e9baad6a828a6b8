/*
 * Shows a dialog with three action buttons, each invoking the matching public handler field with
 * this window as sender. The first button also sets DialogResult to true, which closes a window
 * shown with ShowDialog. The other two leave the window open.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DD
{
    /// <summary>
    /// Interaction logic for CustomAlertWindow.xaml
    /// </summary>
    public partial class CustomAlertWindow : Window
    {
        #region Events handlers

        public EventHandler OnActionHandler1 = null;

        public EventHandler OnActionHandler2 = null;

        public EventHandler OnActionHandler3 = null;

        #endregion

        #region Constructors

        public CustomAlertWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handling

        private void BtnAction1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            OnActionHandler1(this, null);
        }

        private void BtnAction2_Click(object sender, RoutedEventArgs e)
        {
            OnActionHandler2(this, null);
        }

        private void BtnAction3_Click(object sender, RoutedEventArgs e)
        {
            OnActionHandler3(this, null);
        }

        #endregion
    }
}
