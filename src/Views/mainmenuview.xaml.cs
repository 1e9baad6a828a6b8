/*
 * Builds and drives the main drop-down menu: on opening it shows, hides or disables items from
 * mount, scan, recovery and view state, and it runs the chosen command through the global main
 * command. Two items are kept in the registry: the verbose flag, read when the menu loads or opens
 * and flipped on selection, and a dump-type number, which a nested submenu rebuilds on load and
 * writes back on click. Holding Alt while opening the menu reveals these two items; otherwise they
 * stay collapsed.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DD.classes;
using DD.Commands;
using DD.UserControls;
using static DDCore.Localizer;
using DD.ViewModels;
using Microsoft.Win32;
using DDCore;

namespace DD.Views;

/// <summary>
/// Interaction logic for MainMenuView.xaml
/// </summary>
public partial class MainMenuView : BaseView
{
    public MainMenuView()
    {
        // Handlers are attached after InitializeComponent because the named controls exist only
        // once the XAML has loaded.
        InitializeComponent();

        // handling loaded and mouse enter events
        cbMenu.Loaded += cbMenu_Loaded;
        cbMenu.MouseEnter += cbMenu_MouseEnter;
        miDump.Loaded += MiDump_Loaded;
    }

    private void MiDump_Loaded(object sender, RoutedEventArgs e)
    {
        // The submenu lives in the item's template, so it is looked up by name; without the
        // template part there is nothing to fill.
        Menu? menu = (Menu)miDump.Template.FindName("menuLanguages", miDump);
        if (menu == null) { return; }
        // Clearing first keeps a repeated Loaded event from adding duplicate entries.
        menu.Items.Clear();
        long memoryDumpType = 0;

        RegistryKey? KeyX64 = RegistryHelper.GetRegKey("Software\\RalleRen\\Disk Drill");
        // A missing key or value leaves the type at 0, which checks "Default".
        if (KeyX64 != null) { memoryDumpType = Convert.ToInt64(KeyX64.GetValue("MemoryDumpType", 0)); }

        string lang = "Default";
        MenuItem mi = new()
        {
            Header = lang,
            IsChecked = false,
            Tag = 0
        };
        // Each entry keeps its stored number in Tag; the item whose Tag equals the registry value
        // is checked, and a value matching no Tag checks none.
        mi.Click += DumpSubMenuClick;
        if (memoryDumpType == 0) { mi.IsChecked = true; }
        menu.Items.Add(mi);

        lang = "Full Memory";
        mi = new()
        {
            Header = lang,
            IsChecked = false,
            Tag = 2
        };
        mi.Click += DumpSubMenuClick;
        if (memoryDumpType == Convert.ToInt64(mi.Tag)) { mi.IsChecked = true; }
        menu.Items.Add(mi);

        lang = "Handle Data";
        mi = new()
        {
            Header = lang,
            IsChecked = false,
            Tag = 4
        };
        mi.Click += DumpSubMenuClick;
        if (memoryDumpType == Convert.ToInt64(mi.Tag)) { mi.IsChecked = true; }
        menu.Items.Add(mi);

        lang = "Scan Memory";
        mi = new()
        {
            Header = lang,
            IsChecked = false,
            Tag = 16
        };
        mi.Click += DumpSubMenuClick;
        if (memoryDumpType == Convert.ToInt64(mi.Tag)) { mi.IsChecked = true; }
        menu.Items.Add(mi);

        lang = "Unloaded Modules";
        mi = new()
        {
            Header = lang,
            IsChecked = false,
            Tag = 0x00000020
        };
        mi.Click += DumpSubMenuClick;
        if (memoryDumpType == Convert.ToInt64(mi.Tag)) { mi.IsChecked = true; }
        menu.Items.Add(mi);
    }

    private void DumpSubMenuClick(object sender, EventArgs e)
    {
        MenuItem? mi = (MenuItem)sender;
        // A Tag of 0 removes the value so later reads fall back to 0; any other Tag is written as
        // a DWORD.
        RegistryKey? KeyX64 = RegistryHelper.GetRegKey("Software\\RalleRen\\Disk Drill");
        if (KeyX64 != null)
        {
            if (Convert.ToInt32(mi.Tag) == 0)
            {
                // Passing false means a value that is already absent raises no exception.
                KeyX64.DeleteValue("MemoryDumpType", false);
                return;
            }
            else
            {
                KeyX64.SetValue("MemoryDumpType", mi.Tag, RegistryValueKind.DWord);
                KeyX64.Close();
            }
        }

        Global.Instance.ShowToastNotification(LocalizeString("msg3277"));
    }

    private void cbMenu_Loaded(object sender, RoutedEventArgs e)
    {
        // Every checkable entry starts unchecked, and only the verbose item is then restored from
        // the registry.
        foreach (Object o in cbMenu.Items)
        {
            if (o is CheckedComboBoxItem mi)
            {
                mi.Checked = false;
            }
        }

        if (RegistryHelper.GetIntValue("MonitoringVerbosity", 0) == 1)
        {
            miVerbose.Checked = true;
        }
        else
        {
            miVerbose.Checked = false;
        }
    }

    private void cbMenu_MouseEnter(object sender, MouseEventArgs e)
    {
        Popup? popUp = (Popup)cbMenu.Template.FindName("Popup", cbMenu);
        if (popUp != null)
        {
            // The callback is attached only while none is set, so entering the menu again does not
            // stack handlers.
            if (popUp.CustomPopupPlacementCallback == null)
            {
                popUp.CustomPopupPlacementCallback += popupFix;
            }
        }
    }

    /// <summary>
    /// Places the popup directly under its target; a target wider than 44 is also shifted right by
    /// 12, so a 60-by-30 target with X 0 gives an offset of (12, 30).
    /// </summary>
    private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point offset)
    {
        offset.Y = targetSize.Height;
        if (targetSize.Width > 44.0)
        {
            offset.X = (offset.X + 12.0);
        }

        CustomPopupPlacement placement = new CustomPopupPlacement(offset, PopupPrimaryAxis.Horizontal);
        return new[] { placement };
    }

    private void cbMenu_DropDownOpened(object sender, EventArgs e)
    {
        if (Mounter.shared.sessionMountPath != null)
        {
            miUnmountResults.Visibility = Visibility.Visible;
        }
        else
        {
            miUnmountResults.Visibility = Visibility.Collapsed;
        }

        // Preferences are disabled while a scan or recovery runs.
        if (Scanner.shared.isBusy || SessionManager.shared.isRecoveringNow)
        {
            miPrefs.IsEnabled = false;
        }
        else
        {
            miPrefs.IsEnabled = true;
        }

        // Attaching is allowed only from the home screen of the main view model.
        bool isHome = ((MainViewModel)DataContext).CurrentViewModel is HomeViewModel;
        miAttach.IsEnabled = isHome;

        string languageCode = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
        string language = new CultureInfo(RegistryHelper.GetStringValue("Language", languageCode)).NativeName;
        language = language.First().ToString().ToUpper() + language.Substring(1);

        if (Global.Instance.IsPortable)
        {
            miUpdate.Visibility = Visibility.Collapsed;
        }
        else
        {
            miUpdate.Visibility = Visibility.Visible;
        }

        // The dump and verbose items appear only if Alt is held when the list opens, and verbose
        // is then re-read so its check mark matches the registry.
        if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
        {
            miDump.Visibility = Visibility.Visible;
            miVerbose.Visibility = Visibility.Visible;

            if (RegistryHelper.GetIntValue("MonitoringVerbosity", 0) == 1)
            {
                miVerbose.Checked = true;
            }
            else
            {
                miVerbose.Checked = false;
            }
        }
        else
        {
            miDump.Visibility = Visibility.Collapsed;
            miVerbose.Visibility = Visibility.Collapsed;
        }
    }

    private void cbMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Resetting the index to -1 below raises this handler again; this guard ends that second
        // call.
        if (cbMenu.SelectedIndex < 0) { return; }

        ComboBoxItem? SelectedItem = (ComboBoxItem)cbMenu.SelectedItem;
        if (SelectedItem.Tag is MainMenuCommands cmd)
        {
            // The verbose item flips its setting here before its tag also goes to the main command
            // like every other item.
            if (cmd == MainMenuCommands.mmVerbose)
            {
                //  perform verbose operation
                MenuVerboseAction();
            }
        }

        Global.Instance.MainCommand.Execute(SelectedItem.Tag);
        // Clearing the selection lets the same item be picked again and keeps the box acting as a
        // menu.
        cbMenu.SelectedIndex = -1;

    }

    private void MenuVerboseAction()
    {
        // The new value is the opposite of the current check mark: unchecked saves 1 and checks
        // it, checked saves 0 and clears it.
        if (!miVerbose.Checked)
        {
            RegistryHelper.SaveIntValue(1, "MonitoringVerbosity");
            miVerbose.Checked = true;
        }
        else
        {
            RegistryHelper.SaveIntValue(0, "MonitoringVerbosity");
            miVerbose.Checked = false;
        }
        Global.Instance.ShowToastNotification(LocalizeString("msg3277"));
    }
}
