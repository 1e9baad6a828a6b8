using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DateTime = System.DateTime;
using DD.classes;
using AT.MIN;
using static DDCore.Localizer;

namespace DD
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        private App curApp;

        public AboutWindow()
        {
            InitializeComponent();

            // Uses a preview (tunnelling) key event, so Escape is seen before a focused child
            // control can handle it.
            PreviewKeyDown += HandleEsc;
            
            lblCopyright.Text =
                Tools.sprintf(LocalizeString.Invoke("msg2764"), DateTime.Now.Year.ToString());
            lblVersion.Text = global::DD.Resources.Strings.Default_aspx.msg2700 + " " +
                              System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The edition text from the licence is only shown as-is when it contains "Enterprise";
            // "Expert" shows its own string and any other licence the generic edition string.
            string licText = ActivationHelper.GetLicence();
            if (licText.Contains("Expert"))
            {
                licText = global::DD.Resources.Strings.Default_aspx.msg0419;
            }
            else if (!licText.Contains("Enterprise"))
            {
                licText = global::DD.Resources.Strings.Default_aspx.msg0420;
            }

            // Checked after the edition rules, so an unactivated install shows the not-activated
            // string whatever the licence text says.
            if (!ActivationHelper.IsActivated)
            {
                licText = global::DD.Resources.Strings.Default_aspx.msg2070;
            }
            lblLicenseType.Text = licText;

            // The registered-to caption and value are always hidden here; nothing in this window
            // fills them.
            lblRegTo.Visibility = Visibility.Hidden;
            lblRegToCapt.Visibility = Visibility.Hidden;
        }

        private void btnAboutLink_Click(object sender, RoutedEventArgs e)
        {
            Utils.OpenUrl("https://www.ralleren.com");
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                Close();
        }
    }
}
