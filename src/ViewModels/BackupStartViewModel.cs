/*
 * Drives the screen where the user picks a disk to back up: a registry flag decides whether a
 * splash view or the disk list shows first, and the selected tree node is mapped to a disk
 * wrapper. The main action opens a modal parameters dialog, and if it is accepted StartBackup
 * handles an existing target file (overwrite, append or cancel), blocks images of 2^32 bytes or
 * more on a FAT root, and checks free space before handing a BackupParameters object to a new
 * BackupProcessViewModel. The dialog is held in a field only while it is open, so that DiskRemoved
 * can close it if its disk disappears.
 */
using System;
using System.Windows;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.IO;
using DD.classes;
using DD.UserControls;
using DDCore;
using DD.Windows;
namespace DD.ViewModels
{
    public class BackupStartViewModel : StorageStartBaseViewModel
    {
        public
        static DependencyProperty SplashViewVisibleProperty =
        DependencyProperty.Register("SplashViewVisible", typeof(bool), typeof(BackupStartViewModel));

        /// <summary>
        /// MainViewVisible always becomes the opposite of this value. Showing the splash also hides
        /// the main button, but hiding the splash does not show it again.
        /// </summary>
        public bool SplashViewVisible {
            get { return (bool)GetValue(SplashViewVisibleProperty); }
            set
            {
                SetValue(SplashViewVisibleProperty, value);
                OnPropertyChanged("SplashViewVisible");
                MainViewVisible = !SplashViewVisible;
                if (SplashViewVisible)
                    MainButtonVisible = false;
            }
        }
        public 
        static DependencyProperty MainViewVisibleProperty =
        DependencyProperty.Register("MainViewVisible", typeof(bool), typeof(BackupStartViewModel));

        public bool MainViewVisible
        {
            get { return (bool)GetValue(MainViewVisibleProperty); }
            set
            {
                SetValue(MainViewVisibleProperty, value);
                OnPropertyChanged("MainViewVisible");
            }
        }

        private TreeNode _selectedNode;

        public TreeNode SelectedNode
        {
            get { return _selectedNode; }
            // The node's Tag is cast to DiskInfoTreeItem, and SelectedItem follows its DIWrapper.
            // A null node clears SelectedItem.
            set { 
                _selectedNode = value;
                if (_selectedNode == null)
                    SelectedItem = null;
                else
                    SelectedItem = (_selectedNode.Tag as DiskInfoTreeItem).DIWrapper;
                OnPropertyChanged("SelectedNode");
            }
        }

        /// <summary>
        /// di may be a DiskInfoWrapper or a raw disk object. A raw object is matched by reference
        /// against the global disk list; if several entries match, the last one wins, and if none
        /// match, SelectedItem keeps its earlier value.
        /// </summary>
        public BackupStartViewModel(HomeViewModel home, object di)
        {
            homeViewModel = home;
            int so= RegistryHelper.GetIntValue("LastBackupDiskSort", 0);
            // Stored sort values below 4 give true. For example, 0 through 3 give true and 4 gives
            // false.
            SortDirection = so < 4;
            MainButtonVisible = MainButtonEnable = false;
            SecondaryButtonVisible = SecondaryButtonEnable = false;

            // The splash shows until OKAction writes 1 to this flag; any nonzero value skips it.
            if (RegistryHelper.GetIntValue("DontShowSplashBackup", 0) == 0)
            {
                SplashViewVisible = true;
            }
            else {
                SplashViewVisible = false;
            }

            if (di is DiskInfoWrapper)
            {
                SelectedItem = (di as DiskInfoWrapper);
            }
            else {
                foreach (DiskInfoWrapper diw in Global.Instance.DisksList)
                {
                    if (diw.dInfo == di)
                    {
                        SelectedItem = diw;
                    }
                }
            }

            CurrentItem = SelectedItem;
            BitlockerPanelVisibility = false;
            DiskInfoVisibility = false;
        }

        /// <summary>
        /// Sets only the splash and button state. It sets no home view model, sort order or
        /// selection.
        /// </summary>
        public BackupStartViewModel()
        {
            MainButtonVisible = MainButtonEnable = false;
            if (RegistryHelper.GetIntValue("DontShowSplashBackup", 0) == 0)
            {
                SplashViewVisible = true;
            }
            else {
                SplashViewVisible = false;
            }
            BitlockerPanelVisibility = false;
            DiskInfoVisibility = false;
        }

        private BackupParamsWindow backupParamsWindow {get;set;}
        private string RemoveIllegalChars(string fName)
        {
            // Strips backslash, slash, colon, asterisk, question mark, double quote, angle
            // brackets and pipe. For example, "Data: C/1" becomes "Data C1".
            Regex r = new Regex("[\\\\/:*?\"<>|]");
            return r.Replace(fName, "");
        }
        public override void MainAction(object sender, HandledEventArgs args)
        {
            base.MainAction(sender, args);

            if (SelectedItem == null || SelectedItem.dInfo == null) return;

            // Falls back to a random file name when the disk has no label.
            string fName = (SelectedItem.dInfo.label!=null) ? SelectedItem.dInfo.label: Path.GetRandomFileName();
            fName = fName.Replace(":", "");
            fName = RemoveIllegalChars(fName);

            backupParamsWindow = new BackupParamsWindow();
            backupParamsWindow.FileName = fName;
            backupParamsWindow.SelectedDisk = SelectedItem;
            backupParamsWindow.Owner = Global.Instance.MainWindow;
            // The overlay stays up for as long as the modal dialog blocks.
            OverlayVisible = true;

            bool? res = backupParamsWindow.ShowDialog();
            OverlayVisible = false;
            // The event is marked handled whether the dialog was accepted or cancelled.
            args.Handled = true;

            if(res == true)
            {
                StartBackup(backupParamsWindow.SelectedDisk, backupParamsWindow.FilePath, backupParamsWindow.PartialRange);
            }
            // StartBackup can re-enter MainAction after a low-space prompt, which replaces and
            // then clears this field. Clearing it here once more leaves it null after both calls.
            backupParamsWindow = null;
        }

        public override void DiskRemoved(DiskInfoWrapper diw)
        {
            base.DiskRemoved(diw);
            // The disk is matched by reference on dInfo, the same way the constructor matches it.
            if (backupParamsWindow != null && backupParamsWindow.SelectedDisk.dInfo == diw.dInfo)
            {
                backupParamsWindow.Close();
                backupParamsWindow = null;
                Utils.CloseAllMessageBoxes();
            }
        }

        public override void ReloadDiskListAction()
        {
            base.ReloadDiskListAction();
            ReloadData();
            OnPropertyChanged("StorageCountString");
        }

        public override void UpdateNaviControls()
        {
            base.UpdateNaviControls();
            BackButtonEnable = false;
            Title = "Disk Drill";
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = true;
            ScanButtonLabel = Resources.Strings.Default_aspx.msg2007;
            ScanButtonVisible = true;
            TutorialLinkVisible = false; 
            EmptyLabel = Resources.Strings.Default_aspx.msg3100;
            EmptySubLabel = Resources.Strings.Default_aspx.msg2714;
        }

        public override void WillClosingView()
        {
            base.WillClosingView();
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = false;
        }

        /// <summary>
        /// The flag is saved only if the splash was showing, so later screens start on the disk
        /// list.
        /// </summary>
        public override void OKAction(object sender, HandledEventArgs args)
        {
            base.OKAction(sender, args);
            if (SplashViewVisible)
                RegistryHelper.SaveIntValue(1, "DontShowSplashBackup");
            SplashViewVisible = false;
            UpdateControls();
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            DiskInfoVisibility = false;
        }

        public override void SelectionChanged()
        {
            base.SelectionChanged();
            EmptyPanelVisible = true;
            // The empty label shows only when nothing is selected.
            EmptyLabelVisible = (SelectedItem == null);
            if (SelectedItem != null && SelectedItem.dInfo != null)
            {
                // Scanning is enabled when the disk reports scan methods. With no selection, the
                // previous enable state is left unchanged.
                ScanButtonEnable = SelectedItem.dInfo.availableScanMethods() != null ? true : false;
            }
        }
        private void StartBackup(DiskInfoWrapper diskItem, string backupPath, RangeBackup partialRange)
        {
            // A partial range replaces the full disk size with the range length.
            UInt64 backupSize = diskItem.dInfo.size;
            if (partialRange != null)
            {
                backupSize = partialRange.length;
            }
            Boolean appendToFile = false;
            UInt64 freeBytes = 0, currentBackupFileSize = 0;
            // Yes deletes the file and writes a fresh image. No appends to it and records its
            // current length as the starting position. Cancel or closing the prompt aborts the
            // backup.
            if (System.IO.File.Exists(backupPath))
            {

                CustomMessageBoxWindow questionWindow =
                    new CustomMessageBoxWindow(
                        AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg2346"), Path.GetDirectoryName(backupPath)),
                        AT.MIN.Tools.sprintf(Localizer.LocalizeString("msg2345"), Path.GetFileName(backupPath)),
                            MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                questionWindow.YesButtonText = Resources.Strings.Default_aspx.msg2348;
                questionWindow.NoButtonText = Resources.Strings.Default_aspx.msg2347;
                questionWindow.CancelButtonText = Resources.Strings.Default_aspx.msgcancel;
                questionWindow.ShowDialog();

                if (questionWindow.Result == MessageBoxResult.Yes)
                {
                    try
                    {
                        System.IO.File.Delete(backupPath);
                        appendToFile = false;
                    }
                    catch (Exception ex)
                    {
                        // A failed delete shows the exception text and stops without starting a
                        // backup.
                        MessageBox.Show(ex.Message);
                        return;
                    }
                }
                else if (questionWindow.Result == MessageBoxResult.No)
                {
                    appendToFile = true;
                    currentBackupFileSize = (UInt64)new System.IO.FileInfo(backupPath).Length;
                }
                else return;
            }
            // This check runs in append mode too, and it compares the whole backup size rather
            // than the remaining part.
            if (FSObjectBase.isFAT(System.IO.Path.GetPathRoot(backupPath)) &&
                backupSize >= 4294967296)
            {
                CustomMessageBoxWindow errorWindow = new CustomMessageBoxWindow(Resources.Strings.Default_aspx.msg0832, Resources.Strings.Default_aspx.msg0831, MessageBoxButton.OK, MessageBoxImage.Warning);
                errorWindow.OkButtonText = Resources.Strings.Default_aspx.msgok;
                errorWindow.ShowDialog();
                return;
            }
            FSObjectBase.DriveFreeBytes(System.IO.Path.GetDirectoryName(backupPath), out freeBytes);
            // The free-space check is skipped when appending. For example, a new 500 GB image with
            // 200 GB free on the target triggers this prompt.
            if (!appendToFile && backupSize > freeBytes)
            {
                var messageBox = new CustomMessageBoxWindow(Resources.Strings.Default_aspx.msg0369, Resources.Strings.Default_aspx.msg0150, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                messageBox.YesButtonText = Resources.Strings.Default_aspx.msgyes;
                messageBox.NoButtonText = Resources.Strings.Default_aspx.msgno;
                messageBox.ShowDialog();
                // Yes on the low-space prompt opens the parameters dialog again to pick another
                // place; either answer ends this attempt.
                if (messageBox.Result == MessageBoxResult.Yes)
                {
                    MainAction(this, new HandledEventArgs(false));
                }
                return;
            }
            // Constructing BackupProcessViewModel is what carries the flow forward; the instance
            // is not kept here. A full backup gets Location 0 and Length equal to the disk size.
            CurrentItem = diskItem;
            new BackupProcessViewModel(new BackupParameters { 
                DiskItem = diskItem, 
                BackupPath = backupPath, 
                PartialRange = partialRange,
                StartingPosition = currentBackupFileSize,
                Location = partialRange != null ? partialRange.location : 0,
                Length = partialRange != null ? partialRange.length : backupSize 
            });
        }
    }
}
