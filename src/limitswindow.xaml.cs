/*
 * Shows how much of the selected size fits within the remaining allowed limit and lets the user
 * enter an activation key. The constructor fills two labels from localized format strings.
 * Pressing Enter in the key box or clicking Activate disables the controls, checks the key, and
 * passes it to ActivationProcessHelper on a background thread. The helper reports begin, complete
 * and retry back into this window. Because activation runs off the UI thread, every UI change goes
 * through Dispatcher.Invoke.
 */
using DD.classes;
using DD.Commands;
using DD.Resources.Strings;
using DDCore;
using GA = DiskDrill.GA;
using System;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DD
{
	/// <summary>
	/// Interaction logic for LimitsWindow.xaml
	/// </summary>
	public partial class LimitsWindow : Window
	{
		public event EventHandler OnCloseActionHandler;
		/// <summary>
		/// Raised once after a successful activation, with CompleteCommand as the sender, and then
		/// cleared so a later completion cannot raise it again.
		/// </summary>
		public event EventHandler OnActivateActionHandler;
		public MainCommands CompleteCommand
		{
			get;
			set;
		}

		public LimitsWindow()
		{
			InitializeComponent();

			// Pressing Enter in the key box starts activation the same way the Activate button
			// does.
			this.tbKey.KeyUp += this.TbKey_KeyUp;

			this.PreviewKeyDown += HandleEsc;
			
            this.SetLimitInfo();

			this.tbKey.Text = "";
		}

        private void HandleEsc(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        public void SetLimitInfo()
        {
			App app = (App)App.Current;
			lblLimit1.Text = "";
			lblLimit1.Html = "";

            // Shows the selected size minus its vault part; for example, 10 GB selected with 4 GB
            // in the vault shows 6 GB.
            lblLimit1.Html  = AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg2893"), new object[] { StringExtension.StringFromSize(SessionManager.shared.selectedSize - SessionManager.shared.selectedSizeVault) });

            lblLimit2.Text = "";
            lblLimit2.Html = "";
            double left = app.LeftLimit;
			// LeftLimit is a double cast to UInt64, so any fractional bytes are truncated; the
			// second value is the total allowed limit.
			string result = AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg2718"), new object[] { StringExtension.StringFromSize((UInt64)left), StringExtension.StringFromSize(app.AllowedLimit) });

			lblLimit2.Html = result;
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

		}
		
		private void BtnUpgrade_Click(object sender, RoutedEventArgs e)
		{
			GA.Telemetry.SendUpgrade();

			Utils.OpenUrl(Default_aspx.msg2561);
			// After the upgrade URL opens, the window switches to the code-entry layout.
			BtnHaveActivation_Click(sender, e);
		}

		/// <summary>
		/// Hides the features panel and upgrade buttons and shows the key-entry panel with Activate
		/// and Lost; no code here switches back.
		/// </summary>
		private void BtnHaveActivation_Click(object sender, RoutedEventArgs e)
		{
			panFeatures.Visibility = Visibility.Collapsed;
			panEnterCode.Visibility = Visibility.Visible;
			btnHaveActivation.Visibility = Visibility.Collapsed;
			btnUpgrade.Visibility = Visibility.Collapsed;
			btnActivate.Visibility = Visibility.Visible;
			btnLost.Visibility = Visibility.Visible;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			if (this.OnCloseActionHandler != null)
			{
				this.OnCloseActionHandler(sender, e);
			}

			// Resets the activation source that doActivate set to LimitsWindow.
			GA.Telemetry.setActivationSource(GA.Telemetry.ActivationSource.NotSet);
		}

		private void TbKey_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Enter)
				return;

			// Marks Enter as handled so it is not processed further.
			e.Handled = true;
			this.BtnActivate_Click(sender, e);
		}

		private void TbKey_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Removes leading and trailing whitespace as the user types or pastes; the clear
			// button is shown only while text remains.
			this.tbKey.Text = this.tbKey.Text.TrimEnd();
			this.tbKey.Text = this.tbKey.Text.TrimStart();
			this.tbKey.Text = this.tbKey.Text.Trim();

			if (this.tbKey.Text.Length == 0)
			{
				this.btnClear.Visibility = Visibility.Collapsed;
				return;
			}
			this.btnClear.Visibility = Visibility.Visible;
		}

		private void BtnClear_Click(object sender, RoutedEventArgs e)
		{
			this.tbKey.Text = "";
			this.tbKey.Focus();
		}

		private void BtnActivate_Click(object sender, RoutedEventArgs e)
		{
			// If the key check in OnTryAgain fails, it enables the controls again.
			this.EnableControls(false);
			// OnTryAgain is also the helper's retry callback, which is why it takes no real sender
			// or arguments here.
			this.OnTryAgain(null, null);
		}

		private void OnTryAgain(object sender, EventArgs e)
		{
			// The key is checked and activated in upper case.
			string key = this.tbKey.Text.ToUpper();

			bool b = ActivationHelper.CheckKey(key);
			if (!b)
			{
				this.EnableControls(true);
				return;
			}
			// A background thread keeps the window responsive during activation and does not keep
			// the process alive on exit.
			Thread thread = new Thread(() =>
			{
				Thread.CurrentThread.IsBackground = true;
				this.doActivate(key);
			});
			thread.Start();
		}

		public void doActivate(string key)
		{
			ActivationProcessHelper activationProcessHelper = new ActivationProcessHelper
			{
				OnActivationBeginHandler = new EventHandler(this.OnActivationBegin),
				OnActivationCompleteHandler = new EventHandler(this.OnActivationComplete),
				OnTryAgainHandler = new EventHandler(this.OnTryAgain),
			};

			GA.Telemetry.setActivationSource(GA.Telemetry.ActivationSource.LimitsWindow);

			// The helper calls back through OnActivationBegin, OnActivationComplete, and
			// OnTryAgain, and OnTryAgain reads the text box again.
			activationProcessHelper.DoActivate(key);
		}

		private void EnableControls(bool enable)
		{
			Action method = delegate ()
			{
				this.btnActivate.IsEnabled = enable;
				this.tbKey.IsEnabled = enable;
				this.btnActivate.IsEnabled = enable;
				this.btnLost.IsEnabled = enable;
				this.btnClear.IsEnabled = enable;
			};
			// Invoke blocks the calling thread until the UI thread applies the change, so a worker
			// thread can call this.
			base.Dispatcher.Invoke(method, DispatcherPriority.Normal);
		}

		public void OnActivationBegin(object sender, EventArgs e)
		{
			this.EnableControls(false);
		}

		public void OnActivationComplete(object sender, EventArgs e)
		{
			if (ActivationHelper.IsActivated)
			{
				Action method = delegate ()
				{
					// The delegate keeps running after this window closes.
					base.Close();

					ActivationWnd activationWnd = new ActivationWnd()
					{
						Owner = Global.Instance.MainWindow
					};

					activationWnd.EnableControls(true);
					activationWnd.ActivatingSuccess();
					// ShowDialog blocks until the dialog closes, so OnActivateActionHandler runs
					// only after that.
					activationWnd.ShowDialog();
					MainCommands mainCommands = this.CompleteCommand;

					OnActivateActionHandler?.Invoke(mainCommands, e);
					OnActivateActionHandler = null;
				};
				base.Dispatcher.Invoke(method, DispatcherPriority.Normal);
			}
			else
			{
				base.Dispatcher.Invoke(() => CustomMessageBox.Show("This activation code was not accepted.", Title, MessageBoxButton.OK, MessageBoxImage.Error));
			}
			// Runs on both the success and failure paths.
			this.EnableControls(true);
		}
		
		private void BtnLost_Click(object sender, RoutedEventArgs e)
		{
			Utils.OpenUrl("https://verify.ralleren.com/recover/");
		}
	}
}
