/*
 * Collects the settings for a disk backup: the target folder, the file name, the image type and an
 * optional byte or sector range of the selected disk. Assigning SelectedDisk or changing the unit
 * combo box recomputes the range limits in UpdateLimits. Typing in a range box is debounced by a
 * two-second timer, and the value is then clamped by OnTextChangedAction against those limits and
 * a minimum backup size. Both paths detach the TextChanged handlers while they write values, so
 * their own writes do not restart the timer. OK records the folder in a registry-backed history
 * and closes with true; FilePath and PartialRange then expose the chosen values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DD.classes;
using Microsoft.WindowsAPICodePack.Dialogs;
using Strings = DD.Resources.Strings.Default_aspx;

namespace DD
{
    /// <summary>
    /// Interaction logic for BackupParamsWindow.xaml
    /// </summary>
    public partial class BackupParamsWindow : Window
    {
        /// <summary>
        /// Dependency properties so the XAML can bind the file name and the two range fields.
        /// </summary>
        public static DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(BackupParamsWindow));
        public static DependencyProperty FromValueProperty = DependencyProperty.Register("FromValue", typeof(ulong), typeof(BackupParamsWindow));
        public static DependencyProperty ToValueProperty = DependencyProperty.Register("ToValue", typeof(ulong), typeof(BackupParamsWindow));

        private DiskInfoWrapper disk;
        /// <summary>
        /// Minimum backup length in bytes (128 KiB). In sector mode it is divided by the sector
        /// size, for example to 256 sectors at 512 bytes.
        /// </summary>
        private ulong minBackupSized = 131072;
        /// <summary>
        /// Folder captured when OK is pressed; FilePath consumes it and resets it to empty.
        /// </summary>
        private string _path = string.Empty;
        /// <summary>
        /// Bounds for the From and To values in the current unit, refilled by UpdateLimits.
        /// </summary>
        private Stepper FromStep { get; set; }
        private Stepper ToStep { get; set; }
        /// <summary>
        /// True unless the range starts at zero and ends at the disk's full size, counted in bytes
        /// for index 0 and in sectors otherwise. Needs SelectedDisk to be set.
        /// </summary>
        private bool IsPartial => FromValue != 0 || ToValue != (cbFormat.SelectedIndex == 0 ? SelectedDisk.dInfo.size : SelectedDisk.dInfo.size / (ulong)SelectedDisk.dInfo.sectorSize);
        public DDCore.RangeBackup PartialRange
        {
            get
            {
                // Index 0 means the fields already hold bytes; otherwise they hold sectors.
                // Example: From 2 and To 10 with 512-byte sectors gives location 1024 and length
                // 4096.
                ulong multiply = (cbFormat.SelectedIndex == 0) ? 1 : (ulong)SelectedDisk.dInfo.sectorSize;
                ulong size = ToValue * multiply;
                ulong location = FromValue * multiply;
                // Requires ToValue >= FromValue, which the clamping in OnTextChangedAction keeps;
                // otherwise the unsigned subtraction wraps around.
                ulong length = size - location;
                DDCore.RangeBackup range = new DDCore.RangeBackup();
                range.location = location;
                range.length = length;
                return range;
            }
        }
        public string FilePath
        {
            get
            {
                // Reading this property has side effects. The stored folder is cleared, and
                // FileName itself is rewritten with the new extension. For example, "backup.iso"
                // with index 0 selected becomes "backup.dmg" joined to the folder.
                string res = _path;
                _path = string.Empty;
                string currentExt = System.IO.Path.GetExtension(FileName);
                if (!string.IsNullOrEmpty(currentExt))
                    FileName = FileName.Replace(currentExt, "");
                if (cbTypeFormat.SelectedIndex == 0)
                    FileName += ".dmg";
                else
                    FileName += ".iso";
                res = System.IO.Path.Combine(res, FileName);
                return res;
            }
        }

        /// <summary>
        /// Opens the folder picker at the last backup path from the registry. An unwritable folder
        /// only triggers a warning and is still returned. Returns null on cancel or on any
        /// exception.
        /// </summary>
        public static string openFolder(Window w)
        {
            try
            {
                string inipath = RegistryHelper.GetStringValue("LastBackupPath", "");
                string folder = FolderBrowser.Show(w, DDCore.Localizer.LocalizeString.Invoke("msg2839"), inipath, null);

                if (folder != null)
                {
                    if (!Utils.IsDirectoryWritable(folder))
                    {
                        new CustomMessageBoxWindow(Strings.msg0347,
                                                    Strings.msgerror,
                                                    MessageBoxButton.OK,
                                                    MessageBoxImage.Warning)
                        { OkButtonText = Strings.msgok }.ShowDialog();
                    }
                }
                return folder;
            }
            catch (System.Runtime.CompilerServices.RuntimeWrappedException e)
            {
                // Catches values thrown that are not Exceptions, which the runtime wraps; only
                // string payloads are written to the console.
                if (e.WrappedException is string)
                {
                    Console.WriteLine(e.WrappedException as string);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return null;
        }

        public DiskInfoWrapper SelectedDisk
        {
            get => disk;
            // Every assignment recomputes the limits; a null disk makes UpdateLimits return
            // without changes.
            set
            {
                disk = value;
                UpdateLimits();
            }
        }

        public string FileName
        {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        public ulong FromValue
        {
            get => (ulong)GetValue(FromValueProperty);
            set => SetValue(FromValueProperty, value);
        }

        public ulong ToValue
        {
            get => (ulong)GetValue(ToValueProperty);
            set => SetValue(ToValueProperty, value);
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Cancels any text input that contains a non-digit, so the range boxes accept digits
            // from typing.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void cbLastSavePath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnSaveBrowse_Click(object sender, RoutedEventArgs e)
        {
            string resultPath = openFolder(this);
            if (resultPath != null)
            {
                SaveLastRecoverPath(resultPath);
            }
        }

        private void cbFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateLimits();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Relies on a selected item; ReloadLastPath enables the OK button only when the path
            // list is not empty.
            string selectedPath = cbLastSavePath.SelectedItem.ToString();
            // A name containing characters that are invalid in file names shows a warning and
            // keeps the dialog open.
            if (FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                new CustomMessageBoxWindow(Strings.msg3583,
                                            Strings.msg3584,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Warning)
                { OkButtonText = Strings.msgok }.ShowDialog();
                return;
            }

            // Stores the folder for FilePath and moves it to the newest end of the history before
            // closing with true.
            _path = selectedPath;
            SaveLastRecoverPath(selectedPath);
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _path = string.Empty;
            DialogResult = false;
            Close();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Applies the clamping as soon as focus is lost, without waiting for the timer.
            OnTextChangedAction(sender, null);
        }

        private System.Threading.Timer timer;

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke replaces the pending timer, so validation runs once, two seconds
            // after the last change.
            if (timer != null)
            {
                timer.Dispose();
            }
            timer = new System.Threading.Timer(obj =>
            {
                // The timer callback runs on a thread-pool thread, so the work touching the
                // controls is queued to the dispatcher.
                Action act = () => OnTextChangedAction(sender, EventArgs.Empty);
                Application.Current.Dispatcher.BeginInvoke(
                                      System.Windows.Threading.DispatcherPriority.Normal, act);
                timer.Dispose();
            }, null, 2000, System.Threading.Timeout.Infinite);
        }

        private ulong RoundSizeFrom(ulong val)
        {
            // In byte mode the start is rounded down to a 512-byte boundary; for example, 1000
            // becomes 512. Sector values pass unchanged.
            if (cbFormat.SelectedIndex == 0 && val % 512 != 0)
            {
                return (val / 512) * 512;
            }
            return val;
        }

        private ulong RoundSizeTo(ulong val)
        {
            // The end is rounded up instead; for example, 1000 becomes 1024, so the range still
            // covers the typed position.
            if (cbFormat.SelectedIndex == 0 && val % 512 != 0)
            {
                return (val / 512 + 1) * 512;
            }
            return val;
        }

        private void OnTextChangedAction(object sender, EventArgs e)
        {
            // Detached because setting tb.Text below would otherwise fire TextChanged and start
            // another timer.
            tbFromRange.TextChanged -= TextBox_TextChanged;
            tbToRange.TextChanged -= TextBox_TextChanged;
            TextBox tb = (TextBox)sender;
            ulong newVal = 0;
            // Minimum gap between From and To in the current unit, for example 131072 bytes or 256
            // sectors of 512 bytes.
            ulong minSize = cbFormat.SelectedIndex == 0 ? minBackupSized : minBackupSized / (ulong)SelectedDisk.dInfo.sectorSize;
            try
            {
                if (tb.Text.Length > 0)
                {
                    newVal = Convert.ToUInt64(tb.Text);
                }
            }
            catch (Exception)
            {
                // Text that cannot be parsed, such as a number too large for ulong, falls back to
                // the widest value allowed for that field.
                if (tb == tbFromRange)
                    newVal = FromStep.MinValue;
                if (tb == tbToRange)
                    newVal = ToStep.MaxValue;
            }
            if (tb == tbFromRange)
            {
                newVal = RoundSizeFrom(newVal);

                if (newVal > FromStep.MaxValue)
                    newVal = FromStep.MaxValue;
                if (newVal < FromStep.MinValue)
                    newVal = FromStep.MinValue;
                // Example in bytes: a typed From of 100000 rounds to 99840. Against a To of 200000
                // that leaves less than 131072, so To becomes 230912 if ToStep allows it. If it
                // does not, From keeps its old value.
                if (newVal >= ToValue || ToValue - newVal < minSize)
                {
                    if (ToStep.MaxValue >= newVal + minSize)
                        ToValue = newVal + minSize;
                    else
                        newVal = FromValue;
                }
                FromValue = newVal;
            }
            if (tb == tbToRange)
            {
                newVal = RoundSizeTo(newVal);
                // The end must be at least minSize, inside the step bounds and at least minSize
                // past From; otherwise the previous To is kept.
                if (newVal < minSize)
                    newVal = minSize;
                if (newVal > ToStep.MaxValue)
                    newVal = ToStep.MaxValue;
                if (newVal < ToStep.MinValue)
                    newVal = ToStep.MinValue;
                if (newVal < FromValue || minSize > newVal - FromValue)
                    newVal = ToValue;
                ToValue = newVal;
            }
            // Writes the normalized value back, so the box shows what was actually stored.
            tb.Text = newVal.ToString();

            tbFromRange.TextChanged += TextBox_TextChanged;
            tbToRange.TextChanged += TextBox_TextChanged;
        }

        public BackupParamsWindow()
        {
            InitializeComponent();

            FromStep = new Stepper();
            ToStep = new Stepper();
            // Limits stay unset until a real disk is assigned.
            SelectedDisk = null;
            cbFormat.Items.Add(Strings.msg3463);
            cbFormat.Items.Add(Strings.msg3462);
            // Index 0 selects byte units and index 1 sector units, as the multipliers and 512-byte
            // rounding elsewhere assume.
            cbFormat.SelectedIndex = 0;
            ReloadLastPath();
            cbFormat.SelectionChanged += cbFormat_SelectionChanged;
        }

        /// <summary>
        /// Holds the minimum, maximum and step for one range field; it starts at 0, 0 and 1.
        /// </summary>
        public class Stepper
        {
            public Stepper()
            {
                MinValue = 0;
                MaxValue = 0;
                Increment = 1;
            }

            public ulong MinValue { get; set; }
            public ulong MaxValue { get; set; }
            public ulong Increment { get; set; }
        }

        /// <summary>
        /// Raises To to minSize. If From is not below To, it then moves To to From plus minSize; if
        /// that passes the maximum, it pins To at the maximum and pulls From back by minSize.
        /// </summary>
        private void updateRangeValues()
        {
            ulong minSize = (cbFormat.SelectedIndex == 0) ? minBackupSized : minBackupSized / (ulong)SelectedDisk.dInfo.sectorSize;

            if (ToValue < minSize)
                ToValue = minSize;

            if (FromValue >= ToValue)
            {
                if (FromValue + minSize <= ToStep.MaxValue)
                {
                    ToValue = RoundSizeTo(FromValue + minSize);
                }
                else
                {
                    FromValue = RoundSizeFrom(ToStep.MaxValue - minSize);
                    ToValue = ToStep.MaxValue;
                }
            }
        }

        private void UpdateLimits()
        {
            if (SelectedDisk == null)
                return;

            tbFromRange.TextChanged -= TextBox_TextChanged;
            tbToRange.TextChanged -= TextBox_TextChanged;

            ulong size = SelectedDisk.dInfo.size;
            // Byte mode steps by 512 whatever the disk's own sector size is.
            ulong secSize = (ulong)(cbFormat.SelectedIndex == 0 ? 512 : SelectedDisk.dInfo.sectorSize);

            // Every recalculation resets the range to the whole disk.
            FromValue = 0;
            FromStep.MinValue = 0;
            if (cbFormat.SelectedIndex == 0)
            {
                // Keeps at least minBackupSized bytes after the start; for example, a 1048576-byte
                // disk allows From up to 917504.
                FromStep.MaxValue = size - minBackupSized;
                ToStep.MinValue = secSize;
                ToStep.MaxValue = size;
                ToStep.Increment = secSize;
                FromStep.Increment = secSize;
                ToValue = size;
            }
            else
            {
                // Counts whole sectors only; for example, a 1000000-byte disk with 512-byte
                // sectors gives 1953.
                ulong fullSize = (size / secSize);
                FromStep.MaxValue = fullSize - minBackupSized / (ulong)SelectedDisk.dInfo.sectorSize;
                ToStep.MinValue = minBackupSized / (ulong)SelectedDisk.dInfo.sectorSize;
                ToStep.MaxValue = fullSize;
                ToStep.Increment = 1;
                FromStep.Increment = 1;
                ToValue = fullSize;
            }

            tbFromRange.TextChanged += TextBox_TextChanged;
            tbToRange.TextChanged += TextBox_TextChanged;
        }

        private void ReloadLastPath()
        {
            // History is stored oldest first. It is listed newest first, skipping folders that no
            // longer exist, and OK is enabled only if one remains.
            var paths = RegistryHelper.GetMultyStringValue("BackupPathHistory");

            cbLastSavePath.Items.Clear();

            if (paths.Count() == 0)
            {
                cbLastSavePath.IsEnabled = false;
                cbLastSavePath.SelectedIndex = -1;
                btnOk.IsEnabled = false;
                return;
            }

            for (int i = paths.Count() - 1; i >= 0; i--)
            {
                string s = paths[i];
                if (DiskInfoWrapper.DirectoryExists(s))
                {
                    cbLastSavePath.Items.Add(s);
                }
            }

            if (cbLastSavePath.Items.Count > 0)
            {
                cbLastSavePath.IsEnabled = true;
                cbLastSavePath.SelectedIndex = 0;
                btnOk.IsEnabled = true;
            }
            else
            {
                cbLastSavePath.IsEnabled = false;
                cbLastSavePath.SelectedIndex = -1;
                btnOk.IsEnabled = false;
            }
        }

        private void SaveLastRecoverPath(string path)
        {
            // Removes any earlier copy of the path, appends it as newest, drops the oldest entry
            // beyond 10 and rebuilds the combo box. The break is needed because removing from the
            // list inside foreach would throw on the next step.
            RegistryHelper.SaveStringValue(path, "LastBackupPath");
            var paths = RegistryHelper.GetMultyStringValue("BackupPathHistory");

            foreach (string s in paths)
            {
                if (s == path)
                {
                    paths.Remove(s);
                    break;
                }
            }
            paths.Add(path);
            if (paths.Count() > 10)
            {
                paths.RemoveAt(0);
            }
            RegistryHelper.SaveMultyStringValue(paths, "BackupPathHistory");

            ReloadLastPath();
        }

        private void btnHelpLink_Click(object sender, RoutedEventArgs e)
        {
            Utils.OpenUrl("https://www.diskrecovery.example/dmgbackup/");
        }

        private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            // Installs a placement callback on the template's popup once, so the drop-down opens
            // directly below the box.
            if (sender is not System.Windows.Controls.ComboBox cb)
            {
                return;
            }
            Popup popup = cb.Template.FindName("Popup", cb) as Popup;
            if (popup != null && popup.CustomPopupPlacementCallback == null)
                popup.CustomPopupPlacementCallback += popupFix;
        }
        CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            // Puts the popup's top at the bottom edge of the target and keeps the incoming
            // horizontal offset.
            p.Y = targetSize.Height;
            return new CustomPopupPlacement[]
            {
                new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal)
            };
        }
    }
}
