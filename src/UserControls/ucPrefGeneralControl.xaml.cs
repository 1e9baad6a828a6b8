/*
 * Runs the general preferences page: a language list, a theme list and checkboxes, each read from
 * and written back to the registry through RegistryHelper. Each Loaded handler detaches the change
 * handler, loads the stored value, then reattaches it, so only user actions save values and
 * trigger toasts or side effects. ReloadSettings, run from the constructor after
 * InitializeComponent, disables the controls and sets a tooltip while a scan is running, and hides
 * the recycle-bin and updates options in portable mode. Combo box popups get a placement callback
 * that lines their right edge up with the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using DD;
using System.Threading;
using System.Globalization;
using System.Windows.Input;
using DD.classes;
using DD.UserControls;

namespace DD.UserControls
{
    /// <summary>
    /// Логика взаимодействия для ucPrefGeneralControl.xaml
    /// </summary>
    public partial class ucPrefGeneralControl : UserControl
    {
        /// <summary>
        /// Language codes in the exact order the combo box items are built, so an item index maps
        /// straight back to its code when saving; reordering or inserting here changes which code
        /// an index saves.
        /// </summary>
        List<string> availableLocalizations = new List<string> { "en", "uk", "ar", "de", "es", "fr", "hi", "it", 
            "ja", "ko", "ms", "nl", "pl", "pt-BR", "pt", "sv", "tr", "zh", "ru"};

        /// <summary>
        /// Properties exposed for XAML binding through DataContext = this; ReloadSettings sets them
        /// from the scan state.
        /// </summary>
        public static DependencyProperty ToolTipScanInProgressProperty = DependencyProperty.Register("ToolTipScanInProgress", typeof(string), typeof(ucPrefGeneralControl));
        public static DependencyProperty SelectedLanguageProperty = DependencyProperty.Register("SelectedLanguage", typeof(object), typeof(ucPrefGeneralControl));
        public static DependencyProperty EnabledControlsProperty = DependencyProperty.Register("EnabledControls", typeof(bool), typeof(ucPrefGeneralControl));

        public ucPrefGeneralControl()
        {
            InitializeComponent();
            // ReloadSettings touches named elements, so it must run after InitializeComponent has
            // created them.
            ReloadSettings();
            DataContext = this;
        }

        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which would be out of range for the
            // code list.
            if (cbLanguage.SelectedIndex < 0) return;

            RegistryHelper.SaveStringValue(availableLocalizations[cbLanguage.SelectedIndex], @"Language");
            
            Global.Instance.ShowToastNotification(DDCore.Localizer.LocalizeString("msg3122"), "");
        }

        private void cbLanguage_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached while the items are rebuilt and the stored language is selected, so loading
            // neither saves nor shows the toast; the early return for the custom build leaves it
            // detached, so the hidden box never saves.
            cbLanguage.SelectionChanged -= cbLanguage_SelectionChanged;
            if (App.GetDDCustomName() == "JPResseller")
            {
                cbLanguage.Visibility = System.Windows.Visibility.Hidden;
                lbLanguage.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            // The UI culture's two-letter code is the fallback when nothing is stored, e.g. "de"
            // for German; a stored value missing from the list gives index -1 and leaves nothing
            // selected.
            string currentCulture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

            string language = RegistryHelper.GetStringValue(@"Language", currentCulture);

            int selectedIndex = availableLocalizations.IndexOf(language);

            // Cleared first so a repeated Loaded event does not add a second copy of every item.
            cbLanguage.Items.Clear();

            foreach (var item in availableLocalizations)
            {
                string tmp = new CultureInfo(item).NativeName;
                // Capitalises only the first letter of the native name, e.g. "español" becomes
                // "Español".
                tmp = tmp.First().ToString().ToUpper() + tmp.Substring(1);
                // Flag images are looked up as code plus "Flag", e.g. "deFlag"; codes without an
                // image show the "usFlag" image.
                ImageSource lang = Utils.FindImageByName(string.Format("{0}Flag", item));
                if (lang == null) lang = Utils.FindImageByName("usFlag");

                cbLanguage.Items.Add(new Tuple<ImageSource, string>(lang, tmp));
            }


            cbLanguage.SelectedIndex = selectedIndex;
            cbLanguage.SelectionChanged += cbLanguage_SelectionChanged;
        }

        private void chkBox_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = sender as CheckBox;

            _sender.IsChecked = false;
            if (_sender == RegisterBinExtension)
            {
                // This box reflects whether the extension is actually registered, not a stored
                // flag.
                _sender.IsChecked = RegistryHelper.IsRegisteredRecycleBinExtension();
            }
            else
            {
                // The registry value is named after the checkbox, and 1 (checked) is the default
                // when nothing is stored; any nonzero value counts as checked.
                int flag = RegistryHelper.GetIntValue(_sender.Name, 1);
                _sender.IsChecked = Convert.ToBoolean(flag);
            }

            // Attached after IsChecked is set so loading never saves. Detached first, so a further
            // Loaded event leaves a single handler attached.
            _sender.Click -= chkBox_Click;
            _sender.Click += chkBox_Click;
        }

        private void chkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = ((CheckBox)sender);
            // Stores 1 or 0 under the checkbox name before any side effect runs, so the code below
            // sees the new value already persisted.
            RegistryHelper.SaveIntValue(Convert.ToInt32(_sender.IsChecked), _sender.Name);

            if (_sender == UsageStatistic)
            {
                DD.classes.Utils.ChangeAppStatic();
            }

            if (_sender == DeepScanFreeSpace)
            {
                DDCore.Scanner.shared.scanFreeSpaceOnly = Convert.ToBoolean(_sender.IsChecked);
            }

            if (_sender == CalculateRecoveryChances)
            {
                DiskDrill.GA.Telemetry.SendRecoveryChancesStatusChanged(Convert.ToBoolean(_sender.IsChecked));
            }

            if (_sender == RegisterBinExtension)
            {
                if (_sender.IsChecked.GetValueOrDefault())
                {
                    RegistryHelper.RegisterRecycleBinExtension();
                }
                else
                {
                    RegistryHelper.UnRegisterRecycleBinExtension();
                }
            }

            if (_sender == AdaptiveIgnoreDirStructure)
            {
                DiskDrill.GA.Telemetry.SendAdaptiveIgnoreDirStructureStatusChanged(Convert.ToBoolean(_sender.IsChecked));
                // Copies the global setting into the session manager and then issues a reload
                // command, in that order, so the reload runs with the updated value.
                DDCore.SessionManager.adaptiveIgnoreDirStructure = Global.Instance.UseAdaptiveIgnoreStructure;
                Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdReload);
            }
        }

        private void DeepScanFreeSpace_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = sender as CheckBox;
            _sender.Click -= chkBox_Click;

            _sender.IsChecked = false;
            int flag = RegistryHelper.GetIntValue(_sender.Name, 1);
            // Unlike chkBox_Loaded, only exactly 1 counts as checked here; a stored 2 would load
            // as unchecked.
            if (flag == 1)
            {
                _sender.IsChecked = true;
            }

            _sender.Click += chkBox_Click;
        }

        private void CalculateRecoveryChances_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = sender as CheckBox;
            _sender.Click -= chkBox_Click;

            _sender.IsChecked = false;
            int flag = RegistryHelper.GetIntValue(_sender.Name, 1);
            if (flag == 1)
            {
                _sender.IsChecked = true;
            }

            _sender.Click += chkBox_Click;
        }

        private void AdaptiveIgnoreDirStructure_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = sender as CheckBox;
            _sender.Click -= chkBox_Click;

            _sender.IsChecked = false;
            int flag = RegistryHelper.GetIntValue(_sender.Name, 1);
            if (flag == 1)
            {
                _sender.IsChecked = true;
            }

            _sender.Click += chkBox_Click;
        }

        public string ToolTipScanInProgress
        {
            get { return (string)this.GetValue(ToolTipScanInProgressProperty); }
            set { this.SetValue(ToolTipScanInProgressProperty, value); }
        }

        public object SelectedLanguage
        {
            get { return this.GetValue(SelectedLanguageProperty); }
            set { this.SetValue(SelectedLanguageProperty, value); }
        }

        public bool EnabledControls
        {
            get { return (bool)this.GetValue(EnabledControlsProperty); }
            set { this.SetValue(EnabledControlsProperty, value); }
        }
        
        public void ReloadSettings()
        {
            // While a scan is active, the controls are disabled and the in-progress tooltip is
            // set; otherwise the tooltip is cleared to null.
            if (Global.Instance.AciveProcesses == ProcessActivity.Scan)
            {
                this.EnabledControls = false;
                this.ToolTipScanInProgress = DD.Resources.Strings.Default_aspx.msg3477;
            }
            else
            {
                this.EnabledControls = true;
                this.ToolTipScanInProgress = null;
            }
            // Portable mode hides the recycle-bin extension option, its info element and the
            // updates section, and ReloadSettings shows them again otherwise.
            if (Global.Instance.IsPortable)
            {
                RegisterBinExtension.Visibility = RegisterBinExtensionInfo.Visibility = System.Windows.Visibility.Hidden;
                UpdatesHolder.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                RegisterBinExtension.Visibility = RegisterBinExtensionInfo.Visibility = System.Windows.Visibility.Visible;
                UpdatesHolder.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void cbTheme_Loaded(object sender, RoutedEventArgs e)
        {
            cbTheme.SelectionChanged -= cbTheme_SelectionChanged;

            // The stored theme number is used directly as the item index, 0 by default, matching
            // what cbTheme_SelectionChanged saves.
            int currentTheme = RegistryHelper.GetIntValue(@"Theme", 0);
            cbTheme.SelectedIndex = currentTheme;

            cbTheme.SelectionChanged += cbTheme_SelectionChanged;
        }

        private void cbTheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RegistryHelper.SaveIntValue(cbTheme.SelectedIndex, @"Theme");
            Global.Instance.ShowToastNotification(DDCore.Localizer.LocalizeString("msg3277"), "");
        }

        private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            ComboBox _sender = (ComboBox)sender;
            Popup popup = (Popup)_sender.Template.FindName("Popup", _sender);
            // The callback is added only when none is set, so repeated mouse-enter events attach
            // it once; combining with a null delegate yields popupFix alone.
            if (popup is not null && popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback = popup.CustomPopupPlacementCallback + this.popupFix;
            }
        }

        /// <summary>
        /// Places the popup below the box with its right edge aligned to the box's right edge.
        /// Example: popup width 200, box 120 by 30 gives Y = 30 and X = -200 + 120 + 4 = -76, so
        /// the popup spans -76 to 124; boxes 44 wide or less get no 4-pixel margin.
        /// </summary>
        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            p.Y = targetSize.Height;
            p.X = popupSize.Width * -1; //Reset popupPosition to the right
            p.X += targetSize.Width;
            p.X += targetSize.Width > 44 ? 4 : 0;   // Margin
            return new CustomPopupPlacement[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }
    }
}
