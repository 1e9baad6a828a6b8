/*
 * Runs the first-launch flow: an agreement page that must be accepted before the main panel shows,
 * then a two-step panel where the user toggles the vault service and usage statistics before
 * closing. Choices are stored as registry integers through RegistryHelper, and at construction
 * those values decide which grid is visible and which checkboxes start checked. The agreement
 * comes from an online page when the site answers, otherwise from an embedded HTML resource, and
 * the Agree button is enabled only once the browser finishes loading. Continue first switches to
 * the second screen and on its next press raises OnCloseActionHandler; Disagree cleans up and ends
 * the process.
 */
using DD.classes;
using System;
using System.Text;
using System.Windows;
using System.Windows.Automation.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using System.Windows.Navigation;
using System.Reflection;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucWelcomeFrame.xaml
    /// </summary>
    public partial class ucWelcomeFrame : UserControl
    {
        /// <summary>
        /// Raised by the second press of Continue so the host can close the frame; it is
        /// null-checked because there may be no subscriber.
        /// </summary>
        public event EventHandler OnCloseActionHandler;

        public ucWelcomeFrame()
        {
            InitializeComponent();

            // A stored 0, or no value at all through the default, means the agreement was never
            // accepted, so the agreement grid replaces the main grid.
            if (RegistryHelper.GetIntValue("UserAgreements", 0) == 0)
            {
                lblLink.AddHandler(Hyperlink.ClickEvent, new RoutedEventHandler(Hyperlink_Click));
                gridEULA.Visibility = System.Windows.Visibility.Visible;
                gridMain.Visibility = System.Windows.Visibility.Hidden;

                // Prefers the online copy when the site answers; otherwise the embedded resource
                // is read into a buffer and shown as UTF-8 text.
                if (DD.classes.InternetAvailability.IsUrlAvailable("https://www.ralleren.com"))
                {
                    webBrowser.Source = new Uri("https://www.ralleren.com/help/eula-min.html");
                }
                else
                {
                    using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DD.Resources.eula.html"))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, buffer.Length);
                        string str = System.Text.UTF8Encoding.UTF8.GetString(buffer);
                        webBrowser.NavigateToString(str);
                    }

                }


            }

            // The first screen always starts visible whatever the agreement state; gridMain
            // decides whether any of it can be seen.
            panFirstScreen.Visibility = Visibility.Visible;
            panSecondScreen.Visibility = Visibility.Hidden;

            if (DDCore.DisksEnumerator.shared.isVaultServiceActive)
            {
                chkEnable.IsChecked = true;
            }

            // Matches the caption to the initial checkbox state. Click is wired only afterwards,
            // and setting IsChecked in code does not raise Click, so startup never calls
            // activateVaultService.
            setActiveCaption(chkEnable.IsChecked.Value);

            chkEnable.Click += new RoutedEventHandler(chkEnable_Click);


            // -1 marks a missing value: on first run usage statistics default to on (1), and the
            // next check reads that value back.
            if (RegistryHelper.GetIntValue("UsageStatistic", -1) == -1)
            {
                RegistryHelper.SaveIntValue(1, "UsageStatistic");
            }

            // Any positive stored value checks the box and calls Utils.ChangeAppStatic; 0 or below
            // leaves the box unchecked.
            if (RegistryHelper.GetIntValue("UsageStatistic", 0) > 0)
            {
                chk.IsChecked = true;
                Utils.ChangeAppStatic();
            }
            else
            {
                chk.IsChecked = false;
            }

            // Shows the executing assembly's version and writes it to LastVersion, overwriting it
            // each time the frame is constructed.
            lblVersion.Text = DD.Resources.Strings.Default_aspx.msg2700 + " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            RegistryHelper.SaveStringValue(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), "LastVersion");
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Acts only on hyperlink clicks raised inside an HtmlTextBlock. The captured href
            // value from its Html is opened, with a fixed agreement page as fallback when nothing
            // matches.
            if (e.OriginalSource is Hyperlink && sender is HtmlTextBlock.HtmlTextBlock)
            {
                var tb = (HtmlTextBlock.HtmlTextBlock)sender;
                string regexPattern = @"href=""(.*)""";

                // Create a regular expression match object for 'html' 
                Match m = Regex.Match(tb.Html, regexPattern);

                if (m.Success)
                {
                    Utils.OpenUrl(m.Groups[1].Value);
                }
                else
                {
                    Utils.OpenUrl("https://www.ralleren.com/help/eula.html");
                }
                // Marks the event handled so the click does not route further up the tree.
                e.Handled = true;
                
            }
        }

        /// <summary>
        /// Sets Silent on the browser's underlying COM object, reached by reflection through a
        /// private field; returns without effect if that field does not exist.
        /// </summary>
        private void HideScriptErrors(System.Windows.Controls.WebBrowser wb, bool hide)
        {
            var fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;

            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            // The COM object can still be null at this point, so the call is retried once the
            // browser's Loaded event fires.
            if (objComWebBrowser == null)
            {
                wb.Loaded += (o, s) => HideScriptErrors(wb, hide); //In case we are to early
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }

        /// <summary>
        /// Runs on each navigation, so script-error suppression is applied after every page, and
        /// the cursor is reset to the default.
        /// </summary>
        private void wbMain_Navigated(object sender, NavigationEventArgs e)
        {
            HideScriptErrors(webBrowser, hide: true);
            
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// The agreement can be accepted once its page has loaded.
        /// </summary>
        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            btnAgree.IsEnabled = true;
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            // The button's caption also tracks the step. While it reads the continue text, a press
            // moves to the second screen and relabels the button, so the next press takes the else
            // branch and closes.
            if (this.btnContinue.Content.ToString() == DD.Resources.Strings.Default_aspx.msgcontinue)
            {
                panFirstScreen.Visibility = Visibility.Hidden;
                panSecondScreen.Visibility = Visibility.Visible;

                this.btnContinue.Content = DD.Resources.Strings.Default_aspx.msg2306;
                lblCaption.Text = DD.Resources.Strings.Default_aspx.msg2670;
                lblSubCaption.Text = DD.Resources.Strings.Default_aspx.msg2903;
            }
            else
            {
                OnCloseActionHandler?.Invoke(this, EventArgs.Empty);

            }
        }

        private void setActiveCaption(bool active)
        {
            if (active)
            {
                chkEnable.Content = DD.Resources.Strings.Default_aspx.msg0546;
                
            }
            else
            {
                chkEnable.Content = DD.Resources.Strings.Default_aspx.msg0547;

            }


        }
        /// <summary>
        /// Checking turns on the vault service and sets NeedEnableProtectForSystem to 1; unchecking
        /// turns it off and sets the flag to 0.
        /// </summary>
        private void chkEnable_Click(object sender, RoutedEventArgs e)
        {
            setActiveCaption(chkEnable.IsChecked.Value);

            if (chkEnable.IsChecked ?? false)
            {
                DDCore.DisksEnumerator.shared.activateVaultService();

                EnableProtect();

            }
            else
            {
                DDCore.DisksEnumerator.shared.deactivateVaultService();
                RegistryHelper.SaveIntValue(0, "NeedEnableProtectForSystem");

            }

        }

        private void EnableProtect()
        {
            RegistryHelper.SaveIntValue(1, "NeedEnableProtectForSystem");
        }

        /// <summary>
        /// Saves 1 or 0 for UsageStatistic and calls Utils.ChangeAppStatic in both cases, in line
        /// with the constructor treating a positive value as enabled.
        /// </summary>
        private void chk_Click(object sender, RoutedEventArgs e)
        {
            if (chk.IsChecked ?? false)
            {
                RegistryHelper.SaveIntValue(1, "UsageStatistic");
            }
            else
            {
                RegistryHelper.SaveIntValue(0, "UsageStatistic");
            }
            Utils.ChangeAppStatic();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Utils.OpenUrl(DDCore.Localizer.LocalizeString("msg0607"));
        }

        /// <summary>
        /// Stores acceptance so later constructions skip the agreement grid, then reveals the main
        /// grid.
        /// </summary>
        private void BtnAgree_Click(object sender, RoutedEventArgs e)
        {
            RegistryHelper.SaveIntValue(1, "UserAgreements");
            gridEULA.Visibility = System.Windows.Visibility.Hidden;
            gridMain.Visibility = System.Windows.Visibility.Visible;
        }

        public void CompleteInit(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Declining ends the application. The load handler is detached and the disk enumerator
        /// cleaned up before Environment.Exit(0) terminates the process, so nothing runs after this
        /// method.
        /// </summary>
        public void BtnDisagree_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window is WelcomeWindow)
            {
                ((WelcomeWindow)window).OnCloseEvent += CompleteInit;
            }

            webBrowser.LoadCompleted -= WebBrowser_LoadCompleted;
            DDCore.DisksEnumerator.cleanUp() ;
            Environment.Exit(0);
        }
    }
}
