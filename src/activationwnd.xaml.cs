/*
 * Runs the activation dialog, which switches among three panel pairs: an info view shown first, a
 * key-entry view opened by btnEnter_Click, and a success view. Submitting a key with the activate
 * button or Enter upper-cases it, checks it with ActivationHelper.CheckKey, disables the controls
 * and hands the key to an ActivationProcessHelper on a background thread. That helper reports back
 * through OnActivationBegin, OnActivationComplete and OnTryAgain, and the control changes made by
 * begin and complete go through a dispatcher. While unactivated, the info view shows the remaining
 * data allowance, coloured by size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DateTime = System.DateTime;
using DD.classes;
using DiskDrill.GA;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using AT.MIN;
using static DDCore.Localizer;

namespace DD
{
    /// <summary>
    /// Interaction logic for ActivationWnd.xaml
    /// </summary>
    public partial class ActivationWnd : Window
    {
        private App curApp;

        public ActivationWnd()
        {
            InitializeComponent();

            tbKey.KeyUp += TbKey_KeyUp;
            PreviewKeyDown += HandleEsc;
            Closed += ActivationWnd_Closed;
            tbKey.Text = "";
            curApp = (App) Application.Current;

            // Start on the info view; the entry and success panels stay hidden until
            // btnEnter_Click or ActivatingSuccess swaps them in.
            panelActivateInfo.Visibility = Visibility.Visible;
            panelActivateInfoButtons.Visibility = Visibility.Visible;
            panelActivate.Visibility = Visibility.Hidden;
            panelActivateButtons.Visibility = Visibility.Hidden;
            panelActivateSuccess.Visibility = Visibility.Hidden;
            panelActivateSuccessButtons.Visibility = Visibility.Hidden;
            tbKey.IsEnabled = true;
            btnActivate.IsEnabled = true;

            curApp = (App) Application.Current;
            
            string licText = "Disk Drill " + GetLicense(ActivationHelper.GetLicence());
            lblCaption.Text = licText;

            // An unactivated install gets the not-activated caption and the colour-coded
            // allowance; an activated one gets a message naming its licence edition.
            if (!ActivationHelper.IsActivated)
            {
                licText = "Disk Drill " + global::DD.Resources.Strings.Default_aspx.msg2070;
                lblCaption.Text = licText;
                InitLeftSize();
            }
            else
            {
                lblLeftSize.Text = global::DD.Resources.Strings.Default_aspx.msg2894;
                lblInfo.Text = Tools.sprintf(LocalizeString.Invoke("msg2895"), GetLicense(ActivationHelper.GetLicence()));
            }
            
            // Pastes into the key box go through OnPaste instead of the default insertion.
            DataObject.AddPastingHandler(tbKey, OnPaste);
        }

        private void ActivationWnd_Closed(object sender, EventArgs e)
        {
            // Closing resets the telemetry activation source to NotSet.
            Telemetry.setActivationSource(Telemetry.ActivationSource.NotSet);
        }

        /// <summary>
        /// Maps licence text to a display edition by prefix. Text starting with "Expert" gives
        /// msg0419, text starting with "Enterprise" (for example "Enterprise Edition") is returned
        /// unchanged, and anything else, including an empty string, gives msg0420.
        /// </summary>
        private string GetLicense(string license)
        {
            if (license.StartsWith("Expert"))
                return global::DD.Resources.Strings.Default_aspx.msg0419; 
            if (!license.StartsWith("Enterprise"))
                return global::DD.Resources.Strings.Default_aspx.msg0420; 
            return license;
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Without Unicode text the handler returns before cancelling, so WPF's normal paste
            // goes ahead.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true)) return;
            try
            {
                // The trimmed clipboard text replaces the whole box rather than being inserted at
                // the caret. If reading or trimming fails, for example when GetData yields no
                // string, the box is cleared.
                var text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
                text = text.TrimEnd();
                text = text.TrimStart();
                text = text.Trim();
                tbKey.Text = text;
            }
            catch
            {
                tbKey.Text = "";
            }

            // Cancelled in both outcomes, so the default paste does not also insert the untrimmed
            // text after the assignment above.
            e.CancelCommand();
        }

        private void InitLeftSize()
        {
            // Colour bands by remaining allowance: above 314572800 green, above 209715200 up to
            // 314572800 orange, and 209715200 or less red. For example, 250000000 falls in the
            // orange band.
            double leftLimit = curApp.LeftLimit;

            if (leftLimit > 314572800.0)
                lblLeftSize.Foreground = new SolidColorBrush(Color.FromRgb(0, 204, 52));

            if (leftLimit > 209715200.0 && leftLimit <= 314572800.0)
                lblLeftSize.Foreground = new SolidColorBrush(Color.FromRgb(245, 143, 5));

            if (leftLimit <= 209715200.0)
                lblLeftSize.Foreground = new SolidColorBrush(Color.FromRgb(208, 2, 27));

            // msg2718 takes the remaining and the allowed size; its <b> markers are stripped
            // because the text block shows plain text.
            string str = Tools.sprintf(LocalizeString.Invoke("msg2718"),
                StringExtension.StringFromSize((ulong) leftLimit),
                StringExtension.StringFromSize(curApp.AllowedLimit));
            string dataStr = str.Replace("<b>", "");
            dataStr = dataStr.Replace("</b>", "");

            lblLeftSize.Text = dataStr;
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OnTryAgain(null, null);
        }

        /// <summary>
        /// Goes through Dispatcher.Invoke so the worker thread can call it; the call blocks until
        /// the UI thread has applied the change.
        /// </summary>
        public void EnableControls(bool enable)
        {
            Action val = () =>
            {
                tbKey.IsEnabled = enable;
                btnActivate.IsEnabled = enable;
                btnCancel.IsEnabled = enable;
                btnLost.IsEnabled = enable;
                btnClear.IsEnabled = enable;
            };

            Dispatcher.Invoke(val, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnLost_Click(object sender, RoutedEventArgs e)
        {
            Utils.OpenUrl("https://verify.ralleren.com/recover/");
        }

        /// <summary>
        /// Public entry to the key-entry view: it hides the info pair, shows the entry pair and
        /// puts the caret in the key box.
        /// </summary>
        public void btnEnter_Click(object sender, RoutedEventArgs e)
        {
            panelActivate.Visibility = Visibility.Visible;
            panelActivateButtons.Visibility = Visibility.Visible;
            panelActivateInfo.Visibility = Visibility.Hidden;
            panelActivateInfoButtons.Visibility = Visibility.Hidden;
            tbKey.Focus();
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            Telemetry.SendUpgrade();
            Utils.OpenUrl(LocalizeString.Invoke("msg3145"));
        }

        private void btnClearKey_Click(object sender, RoutedEventArgs e)
        {
            tbKey.Text = "";
            tbKey.Focus();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enter in the key box submits the same way as the activate button, through Button_Click
        /// and then OnTryAgain.
        /// </summary>
        private void TbKey_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            e.Handled = true;
            Button_Click(sender, e);
        }

        /// <summary>
        /// Trimming on every change keeps leading and trailing whitespace out of the key; the clear
        /// button is visible only while the box is non-empty.
        /// </summary>
        private void tbKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            tbKey.Text = tbKey.Text.TrimEnd();
            tbKey.Text = tbKey.Text.TrimStart();
            tbKey.Text = tbKey.Text.Trim();

            if (tbKey.Text.Length == 0)
                btnClear.Visibility = Visibility.Hidden;
            else
                btnClear.Visibility = Visibility.Visible;
        }

        private void OnTryAgain(object sender, EventArgs e)
        {
            // Keys are checked in upper case. A key rejected by CheckKey returns with no message
            // and leaves the controls enabled. An accepted key is activated on a background thread
            // so the window stays responsive, and IsBackground lets the process exit without
            // waiting for that thread.
            string key = tbKey.Text.ToUpper();
            if (ActivationHelper.CheckKey(key) == false) return;
            EnableControls(false);
            new Thread((ThreadStart)delegate
            {
                Thread.CurrentThread.IsBackground = true;
                doActivate(key);
            }).Start();
        }

        public void OnActivationBegin(object sender, EventArgs e)
        {
            EnableControls(false);
        }

        /// <summary>
        /// Controls are re-enabled even on failure so the user can retry. The success view appears
        /// only if the helper left the app activated; otherwise the refusal is reported.
        /// </summary>
        public void OnActivationComplete(object sender, EventArgs e)
        {
            // Runs whatever the outcome, so a refused key can be corrected and resubmitted.
            EnableControls(true);
            if (ActivationHelper.IsActivated == true)
            {
                ActivatingSuccess();
            }
            else
            {
                Dispatcher.Invoke(() => CustomMessageBox.Show("This activation code was not accepted.", Title, MessageBoxButton.OK, MessageBoxImage.Error));
            }
        }

        /// <summary>
        /// Switches to the success view only. The switch is queued with BeginInvoke on the
        /// application dispatcher, so this returns before the panels change.
        /// </summary>
        public void ActivatingSuccess()
        {
            Action act = () =>
            {
                panelActivateInfo.Visibility = Visibility.Hidden;
                panelActivateInfoButtons.Visibility = Visibility.Hidden;
                panelActivate.Visibility = Visibility.Hidden;
                panelActivateButtons.Visibility = Visibility.Hidden;
                panelActivateSuccess.Visibility = Visibility.Visible;
                panelActivateSuccessButtons.Visibility = Visibility.Visible;

                Console.WriteLine("Activator: activation success");
            };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, act);
        }

        /// <summary>
        /// Wires this window's callbacks to a new helper before starting, so begin, complete and
        /// retry requests come back here. A retry goes through OnTryAgain, which reads the key box
        /// again and uses whatever it holds at that moment.
        /// </summary>
        public void doActivate(string key)
        {
            var t = new ActivationProcessHelper();
            t.OnActivationBeginHandler = OnActivationBegin;
            t.OnActivationCompleteHandler = OnActivationComplete;
            t.OnTryAgainHandler = OnTryAgain;
            t.DoActivate(key);
        }
    }
}
