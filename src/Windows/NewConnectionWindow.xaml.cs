/*
 * A modal dialog that collects a host, port, user name and password for an SSH connection. Escape
 * or Cancel closes it with DialogResult false, and it closes with true once the connect callback
 * reports no error. Port input is filtered on keystroke, text input and paste, and the TextChanged
 * handler then rewrites the box from the port field. Connect disables every input and passes the
 * values to DisksEnumerator.shared.connectSHH. Leaving the user name field fills in a saved
 * password looked up by host and port.
 */
using System;
using System.Windows;
using DDCore;
using DD.classes;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace DD.Windows
{
    /// <summary>
    /// Interaction logic for NewConnectionWindow.xaml
    /// </summary>
    public partial class NewConnectionWindow : Window
    {
        /// <summary>
        /// Last accepted port. txtPort_TextChanged writes it back into the box, so text that fails
        /// to parse falls back to this value.
        /// </summary>
        ulong port = 22;
        
        public NewConnectionWindow()
        {
            InitializeComponent();
            // The text is set before the handler is attached, so this first assignment does not
            // run txtPort_TextChanged.
            txtPort.Text = "22";
            txtPort.TextChanged += txtPort_TextChanged;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                this.DialogResult = false;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Inputs stay disabled while the connection is pending, so Connect cannot be started
            // twice. CompleteDiskCallback enables them again.
            btnConnect.IsEnabled = btnCancel.IsEnabled = txtIP.IsEnabled = txtPort.IsEnabled = txtUserName.IsEnabled = 
                txtPassword.IsEnabled = chkSave.IsEnabled = false;
            // An empty port box means the default port 22.
            ushort port = string.IsNullOrEmpty(txtPort.Text) ? Convert.ToUInt16(22) : Convert.ToUInt16(txtPort.Text);
            DisksEnumerator.shared.connectSHH(txtIP.Text, port, txtUserName.Text, txtPassword.Password, 
                chkSave.IsChecked.Value, CompleteDiskCallback);
        }

        /// <summary>
        /// A null or empty error means success. The disk argument is not used here.
        /// </summary>
        private void CompleteDiskCallback(string error, DiskInfo disk)
        {
            // The controls are touched, so the work is sent to the UI thread through
            // Utils.ExecuteActionInMainThread.
            Utils.ExecuteActionInMainThread(() =>
            {
                btnConnect.IsEnabled = btnCancel.IsEnabled = txtIP.IsEnabled = txtPort.IsEnabled = txtUserName.IsEnabled =
                    txtPassword.IsEnabled = chkSave.IsEnabled = true;
                if (string.IsNullOrEmpty(error))
                {
                    // WPF throws if DialogResult is set on a window that is no longer shown, so
                    // this runs only while the window is visible.
                    if (this.IsVisible)
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                }
                else
                {
                    string title = "Connect failed.";
                    CustomMessageBox.Show(string.Format("Error: {0}", error), title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
        }

        /// <summary>
        /// Rejects typed text that holds a non-digit, or that would give 0 or more than 65535 once
        /// appended to the current text. For example, "6553" plus "6" gives 65536, which is
        /// rejected.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            bool handled = ValidateText(e.Text);
            if (!handled)
            {
                string text = (sender as TextBox).Text + e.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    ulong port = Convert.ToUInt64(text);
                    if (port > 65535 || 0 == port)
                    {
                        handled = true;
                    }
                }
            }
            e.Handled = handled;
        }

        /// <summary>
        /// Returns true when str must be rejected: it contains a non-digit, or Convert.ToUInt64
        /// throws, as it does for an empty string or a value too large for ulong.
        /// </summary>
        private bool ValidateText(string str)
        {
            var regex = new Regex("[^0-9]+");
            bool handled = regex.IsMatch(str);
            if (!handled)
            {
                try
                {
                    ulong port = Convert.ToUInt64(str);
                }
                catch (Exception)
                {
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Escape is left unhandled so it can reach Window_KeyDown. Other keys are blocked unless
        /// they are a top-row digit, a numpad digit or Tab.
        /// </summary>
        private void txtPort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                return;
            e.Handled = !((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Tab);
        }

        private void txtPort_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A pasted value is checked on its own and must be a number from 1 to 65535, otherwise
            // the paste is blocked.
            if (Key.V == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                string str = Clipboard.GetData(DataFormats.Text) as string;
                if (str == null || ValidateText(str))
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    ulong port = Convert.ToUInt64(str);
                    if (port > 65535 || 0 == port)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            // Space is blocked here.
            e.Handled = e.Key == Key.Space;
        }

        void txtPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler detaches while it rewrites Text, so its own assignment does not call it
            // again.
            txtPort.TextChanged -= txtPort_TextChanged;
            try
            {
                ulong newPort = Convert.ToUInt64(txtPort.Text);
                // An out-of-range value resets to 22, so "0" and "70000" both become "22". Leading
                // zeros are dropped, so "080" becomes "80".
                if ((newPort > 65535) || newPort == 0)
                    newPort = 22;
                port = newPort;
            }
            catch(Exception) {}
            if (!string.IsNullOrEmpty(txtPort.Text))
                txtPort.Text = port.ToString();
            txtPort.TextChanged += txtPort_TextChanged;
        }
        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrEmpty(txtIP.Text))
            { 
                try
                {
                    Uri otherUri = null;
                    int port1 = string.IsNullOrEmpty(txtPort.Text) ? 0 : Convert.ToInt32(txtPort.Text);
                    if (22 == port1 || 0 == port1)
                    {
                        otherUri = new Uri(string.Format("ssh://{0}/", txtIP.Text));
                    }
                    else
                    {
                        otherUri = new Uri(string.Format("ssh://{0}:{1}/", txtIP.Text, port1));
                    }
                    if (otherUri != null)
                    {
                        string password = SSHConnection.savedPass(otherUri, txtUserName.Text);
                        // The password box is changed only when a saved password is found.
                        if(!string.IsNullOrEmpty(password))
                            txtPassword.Password = password;
                    }
                }
                catch (Exception) {}
            }

        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // Enter in the password box acts like the Connect button.
                btnConnect_Click(sender, e);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtIP.Focus();
        }
    }
}
