/*
 * Runs the S.M.A.R.T. preferences page: two checkboxes, a temperature-format list and a list of
 * capable drives, all stored in the registry under each control's name. UsageSmart gates
 * SmartTray, and SmartTray in turn gates the drive list, the temperature label and the format
 * list; ReloadSettings and chkBox_Click both apply that chain. ReloadSettings rebuilds the list
 * from hardware disks whose S.M.A.R.T. info reports capability and shows an HTML message with a
 * link when there are none. Link clicks in that message are handled at the text block and opened
 * through Utils.OpenUrl.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Globalization;
using System.Text.RegularExpressions;
using DD.classes;
using DD.UserControls;
using HtmlTextBlock;
using DD.Resources;
using Strings = DD.Resources.Strings;
using System.Security.AccessControl;

namespace DD.UserControls
{
    /// <summary>
    /// Логика взаимодействия для ucPrefSmartControl.xaml
    /// </summary>
    public partial class ucPrefSmartControl : UserControl
    {
        public ucPrefSmartControl()
        {
            InitializeComponent();
            // These Loaded handlers are attached here in code, so the XAML need not name them.
            UsageSmart.Loaded += chkBox_Loaded;
            SmartTray.Loaded += chkBox_Loaded;
            TempFormat.MouseEnter += TempFormat_MouseEntered;
            // Hyperlink.ClickEvent bubbles, so one handler on the text block catches clicks on any
            // link inside its HTML.
            HtmlTextBlock_Message.AddHandler(Hyperlink.ClickEvent, new RoutedEventHandler(Hyperlink_Click));
            HtmlTextBlock_Message.Html = Strings.Default_aspx.msg3532;
            HtmlTextBlock_Message.Visibility = Visibility.Hidden;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Hyperlink & sender is HtmlTextBlock.HtmlTextBlock)
            {
                HtmlTextBlock.HtmlTextBlock _tmphborder = (HtmlTextBlock.HtmlTextBlock)sender;

                // The greedy group captures from the first href=" up to the last quote in the
                // HTML; with a single link such as <a href="x">y</a> it yields x.
                string strRegex = "href=\"(.*)\"";

                Match match = Regex.Match(_tmphborder.Html, strRegex);
                if (match.Success)
                {
                    Utils.OpenUrl(match.Groups[1].Value);
                }
                else
                {
                    Utils.OpenUrl(@"https://www.vendor.example/smart/");
                }
                e.Handled = true;
            }
        }

        private List<DiskInfoWrapper> drives = new List<DiskInfoWrapper>();
        public void ReloadSettings()
        {
            // The list does not raise change notifications, so the ItemsSource is dropped and set
            // again after refilling to make the list box show the new contents.
            lbDrives.ItemsSource = null;
            drives.Clear();

            // UsageSmart defaults to 1 (on) and SmartTray to 0 (off) when nothing is stored.
            bool tmpUsageSmart = Convert.ToBoolean(RegistryHelper.GetIntValue(UsageSmart.Name, 1));
            UsageSmart.IsChecked = tmpUsageSmart;

            int flag = RegistryHelper.GetIntValue(SmartTray.Name, 0);
            SmartTray.IsChecked = Convert.ToBoolean(flag);

            flag = RegistryHelper.GetIntValue(UsageSmart.Name, 1);
            // The tray option is only usable while S.M.A.R.T. use is on, and the drive list, label
            // and format list only while both are on.
            SmartTray.IsEnabled = Convert.ToBoolean(flag) && tmpUsageSmart;
            lblDrives.IsEnabled = Convert.ToBoolean(SmartTray.IsChecked) && tmpUsageSmart;
            lblTemp.IsEnabled = Convert.ToBoolean(SmartTray.IsChecked) && tmpUsageSmart;
            TempFormat.IsEnabled = Convert.ToBoolean(SmartTray.IsChecked) && tmpUsageSmart;
            // Default format index is 0 in metric regions and 1 otherwise, e.g. 1 for a non-metric
            // region; a stored index overrides it.
            int regDefValue = Convert.ToInt32(!RegionInfo.CurrentRegion.IsMetric);
            TempFormat.SelectedIndex = RegistryHelper.GetIntValue(TempFormat.Name, regDefValue);
            TempFormat.SelectionChanged += TempFormat_SelectionChanged;

            lbDrives.IsEnabled = Convert.ToBoolean(SmartTray.IsChecked) && tmpUsageSmart;
            foreach (DiskInfoWrapper wrapper in Global.Instance.DisksList)
            {
                // Only hardware disks whose S.M.A.R.T. info exists and reports capability are
                // listed.
                if (wrapper.GroupOrder == DiskTypeGroup.DTGHardwareDisks)
                {
                    if (wrapper.dInfo.smartInfo != null && (wrapper.dInfo.smartInfo.IsCapable()))
                    {
                        drives.Add(wrapper);
                    }
                }
            }

            // sort list alphabetically rather than enumeration order
            drives.Sort((x, y) => x.Label.CompareTo(y.Label));
            
            lbDrives.ItemsSource = drives;
            // With no capable drive, the message with the link replaces the empty list.
            if (drives.Count == 0)
            {
                HtmlTextBlock_Message.Visibility = Visibility.Visible;
            }
            else
            {
                HtmlTextBlock_Message.Visibility = Visibility.Hidden;
            }
        }

        private void chkBox_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = sender as CheckBox;

            _sender.Click -= chkBox_Click;

            _sender.IsChecked = false;
            // Same defaults as ReloadSettings: UsageSmart 1, SmartTray 0.
            int flag = RegistryHelper.GetIntValue(_sender.Name, _sender == SmartTray ? 0 : 1);
            _sender.IsChecked = Convert.ToBoolean(flag);

            _sender.Click += chkBox_Click;
        }

        private void chkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _sender = ((CheckBox)sender);
            RegistryHelper.SaveIntValue(Convert.ToInt32(_sender.IsChecked), _sender.Name);

            bool flag = Convert.ToBoolean(_sender.IsChecked);

            if (sender == UsageSmart)
            {
                // Telemetry and the toast happen only when the option is turned on; turning it off
                // just saves 0 and disables the dependent controls.
                if (flag)
                {
                    DiskDrill.GA.Telemetry.SendSmartStatusChanged(flag);
                    Global.Instance.ShowToastNotification(Strings.Default_aspx.msg3277, "");
                }
            SmartTray.IsEnabled = flag;
            lblDrives.IsEnabled = flag && Convert.ToBoolean(SmartTray.IsChecked);
            lblTemp.IsEnabled = flag && Convert.ToBoolean(SmartTray.IsChecked);
            TempFormat.IsEnabled = flag && Convert.ToBoolean(SmartTray.IsChecked);

            lbDrives.IsEnabled = flag && Convert.ToBoolean(SmartTray.IsChecked);
            }

            // The tray box can only be clicked while UsageSmart is on, so its dependents follow
            // its own state alone.
            if (sender == SmartTray)
            {
                lblDrives.IsEnabled = Convert.ToBoolean(_sender.IsChecked);
                lblTemp.IsEnabled = Convert.ToBoolean(_sender.IsChecked);
                TempFormat.IsEnabled = Convert.ToBoolean(_sender.IsChecked);

                lbDrives.IsEnabled = Convert.ToBoolean(_sender.IsChecked);
            }
        }

        private void TempFormat_MouseEntered(object sender, RoutedEventArgs e)
        {
            Popup popup = (Popup)TempFormat.Template.FindName("Popup", TempFormat);
            if (popup is not null && popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback = popup.CustomPopupPlacementCallback + this.popupFix;
            }
        }

        /// <summary>
        /// Same right-edge alignment as on the general page, but the 4-pixel margin always applies.
        /// Example: popup 150 wide, box 100 by 24 gives Y = 24 and X = -150 + 100 + 4 = -46.
        /// </summary>
        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            p.Y = targetSize.Height;
            p.X = popupSize.Width * -1; //Reset popupPosition to the right
            p.X += targetSize.Width;
            p.X += 4.0;   // Margin
            return new CustomPopupPlacement[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }

        private void TempFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Saves the index under the list's name, the same value ReloadSettings reads back as
            // SelectedIndex.
            RegistryHelper.SaveIntValue(TempFormat.SelectedIndex, TempFormat.Name);
        }
    }
}
