using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DD
{
    /// <summary>
    /// The file preview in a window of its own. Closing it by hand raises OnUnfastenClosing so the
    /// preview docks back; arrow keys are passed on through OnNavigationKeyEvent.
    /// </summary>
    public partial class PreviewWindow : Window
    {
        public event EventHandler OnUnfastenClosing;
        public event EventHandler OnNavigationKeyEvent;

        public PreviewWindow()
        {
            InitializeComponent();
            panPreview.OnUnfastenButtonClick += (s, e) => Close();
            panPreview.OnCloseButtonClick += (s, e) => Close();
        }

        public void ShowWindow()
        {
            Show();
            Activate();
        }

        /// <summary>
        /// Keeps the window above all others, or releases it.
        /// </summary>
        public void ChangePinWindow()
        {
            Topmost = !Topmost;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                OnNavigationKeyEvent?.Invoke(this, e);
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            panPreview.PreviewControl.ClosePreview();
            // The owner unhooks and closes the window itself later, so a close by hand is held off.
            e.Cancel = OnUnfastenClosing != null;
            OnUnfastenClosing?.Invoke(this, EventArgs.Empty);
        }
    }
}
