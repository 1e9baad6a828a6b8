/*
 * Defines three WPF item controls whose extra state lives in dependency properties registered in
 * static constructors. Each constructor also points the default style key at the item's own type,
 * so WPF looks up a style keyed on that type. The combo box and list box items keep a check box
 * visibility in step with a checked flag, but only when the flag is set through its property. The
 * context menu item wraps a DiskInfoWrapper and derives its title, info text, status brush and
 * click command from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DD.Resources;
using DD.classes;

namespace DD.UserControls
{
    /// <summary>
    /// CheckComboBox
    /// </summary>
    public class CheckedComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// Both properties are registered with no metadata, so Checked defaults to false and
        /// CheckBoxVisible to Visibility's default, Visible. Until Checked is first assigned, the
        /// check box stays visible even though Checked reads false.
        /// </summary>
        static CheckedComboBoxItem()
        {
            CheckedProperty = DependencyProperty.Register(
                 "Checked", typeof(bool), typeof(CheckedComboBoxItem));

            CheckBoxVisibleProperty = DependencyProperty.Register(
                "CheckBoxVisible", typeof(Visibility), typeof(CheckedComboBoxItem));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CheckedComboBoxItem), new FrameworkPropertyMetadata(typeof(CheckedComboBoxItem)));
        }

        public static DependencyProperty CheckedProperty;

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                SetValue(CheckedProperty, value);
                // The stored value is read back rather than using value, then true maps to Visible
                // and false to Hidden; Hidden keeps the check box's layout space reserved. The
                // mapping runs only when Checked is assigned through this property, so a direct
                // SetValue on CheckedProperty leaves CheckBoxVisible unchanged.
                if ((bool)GetValue(CheckedProperty))
                {
                    this.CheckBoxVisible = Visibility.Visible;
                }
                else
                {
                    this.CheckBoxVisible = Visibility.Hidden;
                }
            }
        }


        public static DependencyProperty CheckBoxVisibleProperty;
        public Visibility CheckBoxVisible
        {
            get { return (Visibility)GetValue(CheckBoxVisibleProperty); }
            set { SetValue(CheckBoxVisibleProperty, value); }
        }

    }

    /// <summary>
    /// CheckListBox
    /// </summary>
    public class CheckedListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Same registrations and style key override as the combo box item, applied to the list box
        /// item type.
        /// </summary>
        static CheckedListBoxItem()
        {
            CheckedProperty = DependencyProperty.Register(
                 "Checked", typeof(bool), typeof(CheckedListBoxItem));


            CheckBoxVisibleProperty = DependencyProperty.Register(
                "CheckBoxVisible", typeof(Visibility), typeof(CheckedListBoxItem));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CheckedListBoxItem), new FrameworkPropertyMetadata(typeof(CheckedListBoxItem)));
        }

        public static DependencyProperty CheckedProperty;

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set
            {
                SetValue(CheckedProperty, value);
                // Same mapping as the combo box item: true shows the check box, and false hides it
                // while keeping its layout space.
                if ((bool)GetValue(CheckedProperty))
                {
                    this.CheckBoxVisible = Visibility.Visible;
                }
                else
                {
                    this.CheckBoxVisible = Visibility.Hidden;
                }
            }
        }


        public static DependencyProperty CheckBoxVisibleProperty;
        public Visibility CheckBoxVisible
        {
            get { return (Visibility)GetValue(CheckBoxVisibleProperty); }
            set { SetValue(CheckBoxVisibleProperty, value); }
        }

    }

    /// <summary>
    /// Interaction logic for ContextMenuItem.
    /// </summary>
    public class ContextMenuItem : MenuItem
    {
        static ContextMenuItem()
        {
            // Registered with no metadata, so DiskInfo starts null until it is assigned or bound.
            DiskInfoProperty = DependencyProperty.Register(
                "DiskInfo", typeof(DiskInfoWrapper), typeof(ContextMenuItem));


            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ContextMenuItem), new FrameworkPropertyMetadata(typeof(ContextMenuItem)));
        }


        public DiskInfoWrapper DiskInfo
        {
            get { return (DiskInfoWrapper)GetValue(DiskInfoProperty); }
            set
            {
                SetValue(DiskInfoProperty, value);
            }
        }

        public static DependencyProperty DiskInfoProperty;


        /// <summary>
        /// SmartStatus, Info and Title read through DiskInfo on every get and raise no change
        /// notification of their own.
        /// </summary>
        public DDCore.SmartStatus SmartStatus
        {
            get { return DiskInfo.SmartStatus; }
        }

        public string Info
        {
            get { return DiskInfo.DriveInfo; }
        }

        public string Title
        {
            get { return DiskInfo.Label; }
        }


        public System.Windows.Media.Brush ColorSmartStatus
        {
            get
            {
                // The status is computed from the wrapped disk's SMART data on every get. The
                // default brush set just below is returned for any status other than the three
                // checked, and a new converter and brush are built on each call.
                var u = DiskInfo.dInfo.smartInfo.status();
                var converter = new System.Windows.Media.BrushConverter();
                Brush res = (Brush)converter.ConvertFromString("#000000");
                if (u == DDCore.SmartStatus.SmartError)
                    res = (Brush)converter.ConvertFromString("#f21111");
                if (u == DDCore.SmartStatus.SmartWarning)
                    res = (Brush)converter.ConvertFromString("#FECF33");
                if (u == DDCore.SmartStatus.SmartOk)
                    res = (Brush)converter.ConvertFromString("#00cc6a");
                return res;
            }
        }

        public System.Windows.Input.ICommand ClickCommand
        {
            get
            {
                // Each get builds a new command whose CanExecute always returns true. Running it
                // ignores the parameter, turns off monitoring on the wrapped disk, and then calls
                // the main window's SmartChanged.
                return new DD.classes.DelegateCommand()
                {
                    CanExecuteFunc = () => { return true; },
                    CommandAction = (parameter) =>
                    {
                        DiskInfo.isSmartMonitoring = false;

                        Global.Instance.MainWindow.SmartChanged();
                    }
                };
            }
        }
    }
}
