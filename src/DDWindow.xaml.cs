using DD.classes;
using DD.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace DD
{
    /// <summary>
    /// The main window: hosts the main menu, the toolbar and the current screen, the overlay
    /// progress and the floating notifications, and keeps its place and size between runs.
    /// </summary>
    public partial class DDWindow : Window
    {
        private readonly UserPreferences preferences = new UserPreferences();
        private bool quitAsked;

        public DDWindow()
        {
            InitializeComponent();
            Top = preferences.WindowTop;
            Left = preferences.WindowLeft;
            Height = preferences.WindowHeight;
            Width = preferences.WindowWidth;
            WindowState = preferences.WindowState;
            Global.Instance.MainWindow = this;
        }

        /// <summary>
        /// Called when SMART monitoring was switched; the disks' SMART state is read again.
        /// </summary>
        public void SmartChanged()
        {
            Global.Instance.MainCommand?.Execute(MainCommands.cmdReloadSMART);
        }

        /// <summary>
        /// Closing the window goes through the quit command, which may ask to interrupt a running
        /// job; the close that follows the quit passes through.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            preferences.WindowState = WindowState;
            if (WindowState == WindowState.Normal)
            {
                preferences.WindowTop = Top;
                preferences.WindowLeft = Left;
                preferences.WindowHeight = Height;
                preferences.WindowWidth = Width;
            }
            preferences.Save();

            if (quitAsked || Global.Instance.MainCommand == null) return;
            e.Cancel = true;
            quitAsked = true;
            Global.Instance.MainCommand.Execute(MainCommands.cmdQuit);
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => quitAsked = false));
        }
    }
}
