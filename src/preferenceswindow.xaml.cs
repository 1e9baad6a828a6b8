/*
 * Builds the preferences window and sizes it to the screen that shows the main window. The
 * constructor reloads the smart settings, then turns the screen's pixel working area into WPF
 * units using 96 divided by the desktop DPI. If the scaled height is 700 or less, the window gets
 * a fixed height; otherwise it is centred and sized to its content. Maximizing is undone as soon
 * as it happens.
 */
using DD.classes;
using DD.UserControls;
using DDCore;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DD
{
	/// <summary>
	/// Interaction logic for PreferencesWindow.xaml
	/// </summary>
	public partial class PreferencesWindow : Window
	{
		List<UserControl> listControls;

		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
		public enum DeviceCap
		{
			VERTRES = 10,
			DESKTOPVERTRES = 117,
			// http://pinvoke.net/default.aspx/gdi32/GetDeviceCaps.html
			LOGPIXELSX = 88,
			LOGPIXELSY = 90,
		}

		/// <summary>
		/// Returns 96 divided by the desktop's logical pixels per inch, for example 1.0 at 96 DPI
		/// and 0.5 at 192 DPI.
		/// </summary>
		private static float GetScalingFactor()
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr desktop = g.GetHdc();
				int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSX);

				float ScreenScalingFactor = 96f / LogicalScreenHeight;
				return ScreenScalingFactor;
			}
		}

		public PreferencesWindow()
		{
			this.listControls = new List<UserControl>();
			this.InitializeComponent();
			this.ucSmart.ReloadSettings();

			System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(Global.Instance.MainWindow).Handle);

			float LogPixel = GetScalingFactor();

			// A 1080-pixel working area at 144 DPI gives 1080 × 0.667 = 720, so the window is
			// sized to its content.
			if (screen.WorkingArea.Height * LogPixel <= 700)
			{
				this.WindowStartupLocation = WindowStartupLocation.Manual;
				this.SizeToContent = SizeToContent.Manual;
				// For example, a 1000-pixel working area at 144 DPI gives (1000 − 50) × 0.667,
				// which is about 633.
				this.Height = (screen.WorkingArea.Height - 50) * LogPixel;
			} else
			{
				this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.SizeToContent = SizeToContent.WidthAndHeight;
			}
		}

		private void btnGetHelp_Click(object sender, RoutedEventArgs e)
		{
			Utils.OpenUrl(Localizer.LocalizeString("msg0607"));
		}

		public void ReloadPreferencies()
		{
			this.ucGeneral.ReloadSettings();
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			// Any change to Maximized is immediately reverted to Normal.
			if (this.WindowState == WindowState.Maximized)
			{
				this.WindowState = WindowState.Normal;
			}
		}
	}
}
