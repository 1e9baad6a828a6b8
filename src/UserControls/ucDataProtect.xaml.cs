/*
 * A WPF control for choosing a protectable drive and editing its vault configuration: an on/off
 * switch, a list of protected folders and a list of exclusion patterns. UpdateAvailDrives fills
 * the drive combo box from the global disk list. Selecting a drive runs ReloadConfiguration, which
 * binds the labels and both grids to that drive's data. Edits change the drive's VC lists, save
 * them with VC.write and then call ReloadConfiguration to rebuild the view. The add, delete, reset
 * and pattern-edit handlers first call CheckServiceVailtActivity, which can offer to start the
 * vault service.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AT.MIN;
using DD.classes;
using DD.Resources.Strings;
using static DD.Resources.Strings.Default_aspx;
using static DDCore.Localizer;

namespace DD.UserControls {
    /// <summary>
    /// Interaction logic for ucDataProtect.xaml
    /// </summary>
    public partial class ucDataProtect : UserControl {
        /// <summary>
        /// The global disk list as read by the last UpdateAvailDrives call; Logical holds the
        /// protectable subset shown to the user.
        /// </summary>
        List<DiskInfoWrapper> drives;
        /// <summary>
        /// The drive whose configuration is on screen, set by ReloadConfiguration and
        /// PatternStateChanged; it stays null until a drive is selected, which setActive checks
        /// for.
        /// </summary>
        DiskInfoWrapper selectedDrive = null;

        public ucDataProtect() {
            InitializeComponent();

            // Items declared in the XAML are cleared so the grids start empty. The Delete command
            // of both grids is then routed to lvPatterns_PreviewExecuted, so the Delete key goes
            // through btnDel_Click.
            lvFolders.Items.Clear();
            lvPatterns.Items.Clear();
            CommandManager.AddPreviewExecutedHandler(lvFolders, lvPatterns_PreviewExecuted);
            CommandManager.AddPreviewExecutedHandler(lvPatterns, lvPatterns_PreviewExecuted);

            // Logical must exist before UpdateAvailDrives runs, because that method clears it
            // first.
            Logical = new List<DiskInfoWrapper>();

            UpdateAvailDrives();
        }

        /// <summary>
        /// Protectable drives sorted by VolumePath. A combo box index is used directly as an index
        /// into this list, both in ReloadConfiguration and in PatternStateChanged.
        /// </summary>
        List<DiskInfoWrapper> Logical;

        /// <summary>
        /// Rebuilds Logical and keeps the previous selection index if it is still in range,
        /// otherwise selects 0. For example, an old index of 3 with only 2 drives left becomes 0.
        /// With no drives, the control is disabled and the empty-list panel is shown.
        /// </summary>
        public void UpdateAvailDrives() {
            Logical.Clear();
            drives = Global.Instance.DisksList;

            int oldSelectedIndex = cbProtectDrives.SelectedIndex;

            // The combo box is detached while Logical, the same list instance it is bound to, is
            // rebuilt. Assigning it again afterwards makes the combo box re-read the list.
            cbProtectDrives.ItemsSource = null;
            for (int i = 0; i < drives.Count; i++) {
                DiskInfoWrapper w = drives[i];
                if (w.CanProtected) {
                    // VC is reassigned from dInfo.vaultConf on every refresh.
                    w.VC = w.dInfo.vaultConf;
                    Logical.Add(w);
                }
            }
            Logical.Sort((x, y) => x.VolumePath.CompareTo(y.VolumePath));
            cbProtectDrives.ItemsSource = Logical;
            // An index of -1 (nothing selected) falls through to the else branch below and also
            // becomes 0.
            if (oldSelectedIndex >= Logical.Count) {
                oldSelectedIndex = 0;
            }
            if (oldSelectedIndex >= 0) {
                cbProtectDrives.SelectedIndex = oldSelectedIndex;
            } else {
                cbProtectDrives.SelectedIndex = 0;
            }

            if (Logical.Count == 0) {
                IsEnabled = false;
                panEmptyList.Visibility = Visibility.Visible;
                cbProtectDrives.Visibility = Visibility.Collapsed;
                lblCaption.Content = "";
                lblStats.Content = "";
            } else {
                IsEnabled = true;
                panEmptyList.Visibility = Visibility.Collapsed;
                cbProtectDrives.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Selects the entry whose dInfo equals data.dInfo under ==, so a different wrapper around
        /// the same dInfo still matches. If nothing matches, the selection is left unchanged.
        /// </summary>
        public void SelectItem(DiskInfoWrapper data) {
            for (int i = 0; i < cbProtectDrives.Items.Count; i++) {
                if ((cbProtectDrives.Items[i] as DiskInfoWrapper).dInfo == data.dInfo) {
                    cbProtectDrives.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Grid selections are cleared after rebinding so that a row index from the previous
        /// drive's list is not carried over.
        /// </summary>
        private void cbProtectDrives_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ReloadConfiguration();

            lvFolders.SelectedIndex = -1;
            lvPatterns.SelectedIndex = -1;
        }

        /// <summary>
        /// Returns without change when no drive is selected. The PatternStateChanged handler is
        /// attached to the drive's PropertyChanged only when isEventNull() returns true.
        /// </summary>
        private void ReloadConfiguration() {
            if (cbProtectDrives.SelectedIndex < 0) {
                return;
            }
            selectedDrive = Logical[cbProtectDrives.SelectedIndex];
            if (selectedDrive.isEventNull()) {
                selectedDrive.PropertyChanged += PatternStateChanged;
            }
            // Item1 to Item3 of vaultStats fill msg0673 as they are. Item4 is cast to ulong and
            // formatted as a size string.
            string info = Tools.sprintf(LocalizeString("msg0673"), new object[] { selectedDrive.vaultStats.Item1, selectedDrive.vaultStats.Item2, selectedDrive.vaultStats.Item3, StringExtension.StringFromSize((ulong)selectedDrive.vaultStats.Item4) });

            lblCaption.Content = selectedDrive.SizeInfo;
            lblStats.Content = info;

            chkEnable.IsChecked = selectedDrive.VC.isActive;
            SetActiveControl(selectedDrive.VC.isActive);

            // Both grids are rebound and refreshed, so changes made directly to VC by the other
            // handlers show up.
            lvFolders.ItemsSource = selectedDrive.vaultFolders;
            lvFolders.Items.Refresh();
            lvPatterns.ItemsSource = selectedDrive.vaultPatterns;
            lvPatterns.Items.Refresh();
        }

        /// <summary>
        /// Runs when a pattern row changes. If the service is off and not started, reloading
        /// rebuilds the rows from VC, which drops the edit. The flags are Files = 1, Subfolders = 2
        /// and Path = 4, so Files with Path gives 5.
        /// </summary>
        private void PatternStateChanged(object sender, PropertyChangedEventArgs e) {
            
            if (!CheckServiceVailtActivity()) {
                ReloadConfiguration();
                return;
            }
            selectedDrive = Logical[cbProtectDrives.SelectedIndex];
            var pattern = (VaultPattern)sender;
            uint value = 0;
            if (pattern.Files) {
                value = 1;
            }
            if (pattern.Subfolders) {
                value |= 2;
            }
            if (pattern.Path) {
                value |= 4;
            }


            // patterns and patternFlags are parallel lists indexed by pattern.index. Clearing the
            // title of a pattern that had text removes both entries together, saves, and reloads
            // so the row indexes match again.
            if (selectedDrive.VC.patterns[pattern.index].Length > 0 && pattern.Title.Length == 0) {
                selectedDrive.VC.patterns.RemoveAt(pattern.index);
                selectedDrive.VC.patternFlags.RemoveAt(pattern.index);
                selectedDrive.VC.write();

                ReloadConfiguration();
                return;
            }

            if (selectedDrive.VC.patterns[pattern.index] != pattern.Title) {
                selectedDrive.VC.patterns[pattern.index] = pattern.Title;
            }

            selectedDrive.VC.patternFlags[pattern.index] = value;
            selectedDrive.VC.write();
        }

        /// <summary>
        /// Tab 0 adds a folder; any other tab adds a pattern.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            if (!CheckServiceVailtActivity()) {
                return;
            }
            if (tabSettings.SelectedIndex == 0) {
                // The folder browser opens at the selected drive's root path.
                string filename = FolderBrowser.Show(Global.Instance.MainWindow, null, null, selectedDrive.dInfo.VolumeDosPath);

                if (filename != null) {
                    if (filename.StartsWith(selectedDrive.dInfo.VolumeDosPath)) {
                        // Removes the volume path but keeps its last character. For example,
                        // VolumeDosPath "D:\" (length 3) with the choice "D:\Docs" drops 2
                        // characters and gives "\Docs". Duplicates are found by exact string
                        // comparison and are skipped without a message.
                        filename = filename.Remove(0, selectedDrive.dInfo.VolumeDosPath.Length - 1);
                        bool isAlreadyAdded = false;

                        for (int i = 0; i < selectedDrive.VC.folders.Count; i++) {
                            if (filename == selectedDrive.VC.folders[i]) {
                                isAlreadyAdded = true;
                            }
                        }

                        if (!isAlreadyAdded) {
                            selectedDrive.VC.folders.Add(filename);
                            selectedDrive.VC.write();
                            ReloadConfiguration();
                        }
                    } else {
                        // A folder on another volume is refused. msg0598 uses "%@" as its
                        // placeholder, which is turned into {0} for String.Format.
                        string volumestr = selectedDrive.dInfo.label + " (" + selectedDrive.dInfo.VolumeDosPath + ")";
                        var win = new CustomMessageBoxWindow(String.Format(msg0598.Replace("%@", "{0}"), volumestr), msg0589, MessageBoxButton.OK, MessageBoxImage.Warning);
                        win.OkButtonText = msgok;
                        win.ShowDialog();
                        return;
                    }
                }
            } else {
                // Any open cell edit is committed first. A placeholder pattern with flags 0 is
                // then added to both parallel lists; nothing is written to the file at this point.
                lvPatterns.CommitEdit();
                selectedDrive.VC.patterns.Add("new exclusion");
                selectedDrive.VC.patternFlags.Add(0);

                lvPatterns.ItemsSource = selectedDrive.vaultPatterns;
                lvPatterns.Items.Refresh();

                // lastIndex is -1 when the grid is empty, which returns before any row is
                // selected.
                int lastIndex = lvPatterns.Items.Count - 1;
                if (lastIndex < 0 || lastIndex >= lvPatterns.Items.Count) {
                    return;
                }
                lvPatterns.SelectedIndex = lastIndex;
                // The new last row is selected and its first cell is put into edit mode. If the
                // cell cannot be generated, no edit starts.
                DataGridCell cell = GetCell(lvPatterns.SelectedIndex, 0, lvPatterns);
                if (cell != null) {
                    cell.Focus();
                    lvPatterns.BeginEdit();
                }

            }
        }

        /// <summary>
        /// Deletes the selected folders or patterns, depending on the tab. After a single deletion,
        /// the same index is selected again or, if past the end, the last row. For example,
        /// deleting row 2 of 3 leaves 2 rows, so row 1 is selected; an empty list gives -1.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e) {
            if (!CheckServiceVailtActivity()) {
                return;
            }
            if (tabSettings.SelectedIndex == 0) {
                if (lvFolders.SelectedIndex < 0) {
                    return;
                }

                if (lvFolders.SelectedItems.Count == 1) {
                    int itemIndex = lvFolders.SelectedIndex;

                    selectedDrive.VC.folders.RemoveAt(lvFolders.SelectedIndex);
                    selectedDrive.VC.write();
                    ReloadConfiguration();
                    if (itemIndex < lvFolders.Items.Count) {
                        lvFolders.SelectedIndex = itemIndex;
                    } else {
                        itemIndex = lvFolders.Items.Count - 1;
                        lvFolders.SelectedIndex = itemIndex;
                    }
                    
                }

                // Runs only when several rows are still selected; after a single deletion the
                // reselection leaves one. Walking from the end means each RemoveAt does not shift
                // the indexes still to be checked. Grid rows are matched to VC.folders by
                // position.
                if (lvFolders.SelectedItems.Count > 1) {
                    for (int i = lvFolders.Items.Count - 1; i >= 0; i--) {
                        string item = (string)lvFolders.Items[i];

                        if (lvFolders.SelectedItems.Contains(item)) {
                            selectedDrive.VC.folders.RemoveAt(i);
                        }
                    }
                    selectedDrive.VC.write();
                    ReloadConfiguration();
                }
                
                // Focus goes back to the selected row's first cell. With no selection, GetRow
                // returns null and nothing is focused.
                DataGridCell cell = GetCell(lvFolders.SelectedIndex, 0, lvFolders);
                if (cell != null) {
                    cell.Focus();
                }
            } else {
                if (lvPatterns.SelectedIndex < 0) {
                    return;
                }

                if (lvPatterns.SelectedItems.Count == 1) {
                    // Each parallel list is removed from only when the index is in range for it.
                    // Any exception is caught and ignored.
                    try {
                        int itemIndex = lvPatterns.SelectedIndex;
                        if (itemIndex < selectedDrive.VC.patterns.Count) {
                            selectedDrive.VC.patterns.RemoveAt(itemIndex);
                        }
                        if (itemIndex < selectedDrive.VC.patternFlags.Count) {
                            selectedDrive.VC.patternFlags.RemoveAt(itemIndex);
                        }
                        selectedDrive.VC.write();
                        ReloadConfiguration();
                        if (itemIndex < lvPatterns.Items.Count) {
                            lvPatterns.SelectedIndex = itemIndex;
                        } else {
                            itemIndex = lvPatterns.Items.Count - 1;
                            lvPatterns.SelectedIndex = itemIndex;
                        }
                    } catch (Exception) {
                    }
                }

                if (lvPatterns.SelectedItems.Count > 1) {
                    try {
                        // Reverse order for the same index-shift reason. The write and reload
                        // below still run if an exception stops the loop.
                        for (int i = lvPatterns.Items.Count - 1; i >= 0; i--) {
                            VaultPattern item = (VaultPattern)lvPatterns.Items[i];

                            if (lvPatterns.SelectedItems.Contains(item)) {
                                if (i < selectedDrive.VC.patterns.Count) {
                                    selectedDrive.VC.patterns.RemoveAt(i);
                                }
                                if (i < selectedDrive.VC.patternFlags.Count) {
                                    selectedDrive.VC.patternFlags.RemoveAt(i);
                                }
                            }
                        }
                    } catch (Exception) {
                    }
                    selectedDrive.VC.write();
                    ReloadConfiguration();
                }

                DataGridCell cell = GetCell(lvPatterns.SelectedIndex, 0, lvPatterns);
                if (cell != null) {
                    cell.Focus();
                }
            }

        }

        /// <summary>
        /// After resetRV, VC is re-read from dInfo.vaultConf so that the reload shows the reset
        /// state.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e) {
            if (!CheckServiceVailtActivity()) {
                return;
            }
            selectedDrive.VC.resetRV();
            selectedDrive.VC = selectedDrive.dInfo.vaultConf;
            ReloadConfiguration();
        }

        /// <summary>
        /// Returns true when the vault service is already active. Otherwise it asks the user: Yes
        /// tries activateVaultService and returns its success, showing msg0848 on failure; No
        /// returns false.
        /// </summary>
        public bool CheckServiceVailtActivity() {
            if (DDCore.DisksEnumerator.shared.isVaultServiceActive) {
                return true;
            } else {
                var win = new CustomMessageBoxWindow(msg0846, msg0847, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                win.YesButtonText = msgyes;
                win.NoButtonText = msgno;
                win.ShowDialog();
                if (win.Result == MessageBoxResult.Yes) {
                    if (DDCore.DisksEnumerator.shared.activateVaultService()) {
                        return true;
                    } else {
                        var win1 = new CustomMessageBoxWindow(msg0848, msg0847, MessageBoxButton.OK, MessageBoxImage.Warning);
                        win1.OkButtonText = msgok;
                        win1.ShowDialog();
                        return false;
                    }
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// An indeterminate checkbox (null) counts as unchecked.
        /// </summary>
        private void chkEnable_Click(object sender, RoutedEventArgs e) {
            
            if (chkEnable.IsChecked.GetValueOrDefault()) {
                setActive(true);
            }else {
                setActive(false);
            }
        }
        /// <summary>
        /// Does nothing when no drive is selected or the state is unchanged. If the write fails
        /// while enabling, an error is shown and both the flag and the checkbox are set back to
        /// off. If the write fails while disabling, no message is shown.
        /// </summary>
        private void setActive(bool active) {
            if (selectedDrive != null && selectedDrive.VC.isActive != active) {
                selectedDrive.VC.isActive = active;
                if (!selectedDrive.VC.write()) {
                    if (active) {
                        var win = new CustomMessageBoxWindow(msg2981, msg2980, MessageBoxButton.OK, MessageBoxImage.Error);
                        win.OkButtonText = msgok;
                        win.ShowDialog();
                        selectedDrive.VC.isActive = false;
                        chkEnable.IsChecked = false;
                        Console.WriteLine("can't write VaultConfig");
                    }
                }
                SetActiveControl(selectedDrive.VC.isActive);
            }
        }

        /// <summary>
        /// Switches the caption, icon and stats/state labels, and enables or disables editing.
        /// chkEnable itself is never disabled here, so protection can always be turned back on.
        /// </summary>
        private void SetActiveControl(bool active) {
            if (active) {
                chkEnable.Content = msg0546;
                imgIcon.Source = Properties.Resources.protectGuaranteeOnIconNew_200pct.ImageSourceFromBitmap();
                lblStats.Visibility = Visibility.Visible;
                lblState1.Visibility = Visibility.Collapsed;
            } else {
                chkEnable.Content = msg0547;
                imgIcon.Source = Properties.Resources.protectGuaranteeOffIconNew_200pct.ImageSourceFromBitmap();
                lblStats.Visibility = Visibility.Collapsed;
                lblState1.Visibility = Visibility.Visible;
            }
            btnReset.IsEnabled = active;
            btnAdd.IsEnabled = active;
            btnDel.IsEnabled = active;
            btnResetToDefaults.IsEnabled = active;
            lvFolders.IsEnabled = active;
            lvPatterns.IsEnabled = active;
        }

        private void lvPatterns_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            
        }

        /// <summary>
        /// Returns null for a negative index. If the row container has not been generated because
        /// of virtualization, the row is scrolled into view and looked up once more, so the result
        /// can still be null.
        /// </summary>
        public DataGridRow GetRow(int index, DataGrid grid) {
            if (index < 0) {
                return null;
            }

            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);

            if (row == null) {
                // May be virtualized, bring into view and try again
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return row;
        }

        /// <summary>
        /// Finds the row, searches its visual tree for the cells presenter, then takes the cell by
        /// column index, retrying once after scrolling it into view.
        /// </summary>
        public DataGridCell GetCell(int row, int column, DataGrid grid) {
            DataGridRow rowContainer = GetRow(row, grid);

            if (rowContainer != null) {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                if (presenter == null) {
                    return null;
                }

                // Try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null) {
                    // Now try to bring into view and retreive the cell
                    grid.ScrollIntoView(rowContainer, grid.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first T in child order, or null when none is found.
        /// </summary>
        private static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual {
            T child = default(T);

            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++) {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null) {
                    child = GetVisualChild<T>(v);
                }
                if (child != null) {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Attaches popupFix to the template part named "Popup". WPF calls this callback only when
        /// the popup's Placement is Custom.
        /// </summary>
        private void cbProtectDrives_Loaded(object sender, RoutedEventArgs e) {
            if (cbProtectDrives.Template.FindName("Popup", cbProtectDrives) is Popup popup) {
                popup.CustomPopupPlacementCallback += popupFix;
            }
        }

        /// <summary>
        /// Puts the popup directly under the combo box: X is kept and Y is set to the target's
        /// height. For example, a 30-unit-high box puts the popup's top 30 units below the box's
        /// top.
        /// </summary>
        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p) {
            p.Y = targetSize.Height;
            return new[] {
                new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal),
            };
        }

        /// <summary>
        /// Saves VC whenever a pattern cell edit ends, whether the edit was committed or cancelled.
        /// </summary>
        private void lvPatterns_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            selectedDrive.VC.write();
        }

        private void lvPatterns_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            var grd = (DataGrid)sender;
            // The grid's built-in Delete key is redirected to btnDel_Click when it executes, so
            // that the VC lists and the file stay in sync.
            if (e.Command == DataGrid.DeleteCommand) {
                // Delete is allowed only with a selection. Marking the event handled replaces the
                // grid's own check.
                e.CanExecute = grd.SelectedItems.Count > 0;
                e.Handled = true;
            }
        }

        private void lvPatterns_PreviewExecuted(object sender, ExecutedRoutedEventArgs e) {
            // The event args are null, and btnDel_Click does not read them.
            if (e.Command == DataGrid.DeleteCommand) {
                btnDel_Click(sender, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab 0 restores the default folders; any other tab restores the default extensions. The
        /// view is then reloaded from VC.
        /// </summary>
        private void btnResetToDefaults_Click(object sender, RoutedEventArgs e) {
            if (!CheckServiceVailtActivity()) {
                return;
            }
            if (tabSettings.SelectedIndex == 0) {
                selectedDrive.VC.restoreDefaultFolders();
            } else {
                selectedDrive.VC.restoreDefaultExt();
            }
            ReloadConfiguration();
        }
    }
}
