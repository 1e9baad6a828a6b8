/*
 * Backs the protection settings screen for protectable disks. UpdateAvailDrives collects disks
 * that allow protection from Global.Instance.DisksList, sorts them by volume path and selects one.
 * Selecting a disk copies its active state, folders and patterns into this view model. The toggle,
 * add, remove, defaults and reset actions edit the selected disk's VC object and save it with
 * write. Most edit actions return at once when Utils.CheckServiceVailtActivity is false. A splash
 * view is shown until the user confirms it once, after which a registry flag skips it on later
 * visits.
 */
using DD.classes;
using DD.Resources.Strings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Security.Principal;
using DD.Properties;

namespace DD.ViewModels
{
    public class ProtectViewModel : BaseViewModel
    {
        #region properties

        bool protectInfoLabelVisible = false;
        public bool ProtectInfoLabelVisible
        {
            get { return protectInfoLabelVisible; }
            set
            {
                protectInfoLabelVisible = value; 
                OnPropertyChanged("ProtectInfoLabelVisible");
            }
        }
        bool protectInfoSecondLabelVisible = false;
        public bool ProtectInfoSecondLabelVisible
        {
            get { return protectInfoSecondLabelVisible; }
            set
            {
                protectInfoSecondLabelVisible = value;
                OnPropertyChanged("ProtectInfoSecondLabelVisible");
            }
        }
        bool sourceSelectorVisible = false;
        public bool SourceSelectorVisible
        {
            get { return sourceSelectorVisible; }
            set
            {
                sourceSelectorVisible = value;
                OnPropertyChanged("SourceSelectorVisible");
                // The unsupported view is always the inverse of the source selector, so an empty
                // disk list shows it.
                UnsupportedVisible = !sourceSelectorVisible;
            }
        }

        bool unsupportedVisible = false;
        public bool UnsupportedVisible
        {
            get { return unsupportedVisible; }
            set
            {
                unsupportedVisible = value;
                OnPropertyChanged("UnsupportedVisible");
            }
        }

        public static DependencyProperty ItemsSourceProperty =
                    DependencyProperty.Register("ItemsSource", typeof(List<DiskInfoWrapper>), typeof(ProtectViewModel));

        public List<DiskInfoWrapper> ItemsSource
        {
            get { return (List<DiskInfoWrapper>)GetValue(ItemsSourceProperty); }
            set
            {
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged("ItemsSource");
            }
        }
        string protectStateLabel = null;
        public string ProtectStateLabel
        { 
            get {return protectStateLabel;} 
            set
            {
                protectStateLabel = value;
                OnPropertyChanged("ProtectStateLabel");
            }
        }
        ImageSource protectStateImage = null;

        public ImageSource ProtectStateImage
        { 
            get { return protectStateImage; }
            set
            {
                protectStateImage = value;
                OnPropertyChanged("ProtectStateImage");
            }
        }

        public static DependencyProperty SplashViewVisibleProperty =
            DependencyProperty.Register("SplashViewVisible", typeof(bool), typeof(ProtectViewModel));
        public bool SplashViewVisible
        {
            get { return (bool)GetValue(SplashViewVisibleProperty); }
            set
            {
                SetValue(SplashViewVisibleProperty, value);
                OnPropertyChanged("SplashViewVisible");
               
                // Keeps splash and main views opposite, as in the unsupported/selector pair above.
                MainViewVisible = !SplashViewVisible;
            }
        }

        public static DependencyProperty MainViewVisibleProperty =
            DependencyProperty.Register("MainViewVisible", typeof(bool), typeof(ProtectViewModel));
        public bool MainViewVisible
        {
            get { return (bool)GetValue(MainViewVisibleProperty); }
            set
            {
                SetValue(MainViewVisibleProperty, value);
                OnPropertyChanged("MainViewVisible");
            }
        }
        DiskInfoWrapper selectedItem = null;
        public DiskInfoWrapper SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                // Assigning the disk's own IsActiveVC means ActivateVC finds no difference and
                // skips the write. It only refreshes the label, image and info flags.
                if (SelectedItem != null)
                {
                    IsActiveVC = SelectedItem.IsActiveVC;
                    VaultFolders = SelectedItem.vaultFolders;
                    VaultPatterns = SelectedItem.vaultPatterns;
                    // PatternStateChanged is attached only when isEventNull returns true; that
                    // handler casts its sender to VaultPattern.
                    if (selectedItem.isEventNull())
                    {
                        selectedItem.PropertyChanged += PatternStateChanged;
                    }
                }
                OnPropertyChanged("SelectedItem");
            }
        }
        public void UpdateAvailDrives()
        {
            List<DiskInfoWrapper> items = new List<DiskInfoWrapper>();
            // Each disk kept here also gets its VC reset from dInfo.vaultConf, so edits work on
            // the current stored configuration.
            for (int i = 0; i < Global.Instance.DisksList.Count; i++)
            {
                DiskInfoWrapper curDiskInfo = Global.Instance.DisksList[i];
                {
                    if (curDiskInfo.CanProtected)
                    {
                        curDiskInfo.VC = curDiskInfo.dInfo.vaultConf;
                        items.Add(curDiskInfo);
                    }
                }
            }
            // Sorting uses string.CompareTo on VolumePath, which is culture-sensitive.
            items.Sort((x, y) => (x.VolumePath.CompareTo(y.VolumePath)));

            ItemsSource = items;
            // An empty result clears the selection and shows the unsupported view with the off
            // icon, so later actions that read SelectedItem need a disk.
            if (ItemsSource.Count > 0)
            {
                SelectedItem = ItemsSource[0];
                SourceSelectorVisible = true;
            }
            else
            {
                SelectedItem = null;
                SourceSelectorVisible = false;
                ProtectStateImage = DD.classes.ImageExtension.ImageSourceFromBitmap(DD.Properties.Resources.protectGuaranteeOffIcon_200pct);
            }
        }
        private bool ActivateVC(bool active)
        {
            // The config is written only when the requested state differs from the disk's current
            // state. Both this method and the IsActiveVC setter need a selected disk.
            if (SelectedItem.IsActiveVC != active)
            {
                SelectedItem.VC.isActive = active;
                // Because & does not short-circuit, write runs in both cases; the error is shown
                // only when turning protection on. On failure both VC.isActive and the returned
                // state fall back to false.
                if(!SelectedItem.VC.write() & active)
                {
                    new CustomMessageBoxWindow(Default_aspx.msg2981, Default_aspx.msg2980, MessageBoxButton.OK, MessageBoxImage.Error)
                    {
                        OkButtonText = DD.Resources.Strings.Default_aspx.msgok
                    }.ShowDialog();
                    Console.WriteLine("can't write VaultConfig");
                    SelectedItem.VC.isActive = active = false;
                }
            }

            // Label, image and the two mutually exclusive info labels follow the final state, so a
            // failed activation shows the off state.
            if (active)
            {
                ProtectStateLabel = Default_aspx.msg0546;
                ProtectStateImage = DD.classes.ImageExtension.ImageSourceFromBitmap(DD.Properties.Resources.protectGuaranteeOnIconNew_200pct);
                ProtectInfoLabelVisible = true;
                ProtectInfoSecondLabelVisible = !ProtectInfoLabelVisible;
            }
            else
            {
                ProtectStateLabel = Default_aspx.msg0547;
                ProtectStateImage = DD.classes.ImageExtension.ImageSourceFromBitmap(DD.Properties.Resources.protectGuaranteeOffIconNew_200pct);
                ProtectInfoLabelVisible = false;
                ProtectInfoSecondLabelVisible = !ProtectInfoLabelVisible;
            }
            return active;
        }
        bool isActiveVC = false;
        public bool IsActiveVC
        {
            get { return isActiveVC; }
            set
            {
                // The stored value is what ActivateVC returns, not the requested one. For example,
                // asking for true with a failed write leaves IsActiveVC false.
                isActiveVC = ActivateVC(value);
                OnPropertyChanged("IsActiveVC");
            }
        }
        #endregion

        public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
        {

        }

        public override void WillClosingView()
        {
            base.WillClosingView();
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = false;
            MainButtonVisible = MainButtonEnable = false;
        }

        public override void UpdateNaviControls()
        {
            base.UpdateNaviControls();
            Title = "Disk Drill";
            BackButtonEnable = false;
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = true;
            SecondaryButtonVisible = SecondaryButtonEnable = false;
        }

        public override void OKAction(object sender, HandledEventArgs args)
        {
            base.OKAction(sender, args);
            // Only a visible splash sets DontShowSplashProtect to 1, which makes both constructors
            // start with the splash hidden from then on.
            if(SplashViewVisible)
                RegistryHelper.SaveIntValue(1, "DontShowSplashProtect");
            SplashViewVisible = false;
        }

        public ProtectViewModel(object di)
        {
            // Any stored value other than 0 skips the splash.
            if (RegistryHelper.GetIntValue("DontShowSplashProtect", 0) == 0)
            {
                SplashViewVisible = true;
            }
            else
            {
                SplashViewVisible = false;
            }
            UpdateAvailDrives();
            // di must be a DiskInfoWrapper or the cast throws. If no listed disk matches its
            // diskUID, Find returns null and the default first-item selection is replaced by no
            // selection.
            if (di != null)
            {
                DiskInfoWrapper curInfo = (DiskInfoWrapper)di;
                DiskInfoWrapper foundInfo = ItemsSource.Find(x => x.dInfo.diskUID == curInfo.dInfo.diskUID);
                SelectedItem = foundInfo;
            }
        }

        public ProtectViewModel()
        {
            if (RegistryHelper.GetIntValue("DontShowSplashProtect", 0) == 0)
            {
                SplashViewVisible = true;
            }
            else
            {
                SplashViewVisible = false;
            }
            UpdateAvailDrives();
        }

        public static DependencyProperty VaultFoldersProperty =
            DependencyProperty.Register("VaultFolders", typeof(List<string>), typeof(ProtectViewModel));
        public List<string> VaultFolders
        {
            get
            {
                // The getter ignores the dependency property value and reads straight from
                // SelectedItem, so it needs a selected disk. The setter only stores the value and
                // raises the change.
                return SelectedItem.vaultFolders;
            }
            set
            {
                SetValue(VaultFoldersProperty, value);
                OnPropertyChanged("VaultFolders");
            }
        }
        public static DependencyProperty VaultPatternsProperty =
           DependencyProperty.Register("VaultPatterns", typeof(List<VaultPattern>), typeof(ProtectViewModel));
        public List<VaultPattern> VaultPatterns
        {
            get
            {
                // Same as VaultFolders: reads from SelectedItem, not from the stored property
                // value.
                return SelectedItem.vaultPatterns;
            }
            set
            {
                SetValue(VaultPatternsProperty, value);
                OnPropertyChanged("VaultPatterns");
            }
        }

        private void PatternStateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Utils.CheckServiceVailtActivity())
                return;

            VaultPattern conf = (VaultPattern)sender;
            // Bit 1 marks Files, 2 Subfolders and 4 Path. For example, Files plus Path gives 5.
            UInt32 flags = 0;
            if(conf.Files)
                flags = 1;
            if (conf.Subfolders)
                flags |= 2;
            if (conf.Path)
                flags |= 4;


            // Clearing the title of a stored, non-empty pattern deletes that pattern and its flags
            // at the same index. It then saves and rebuilds the pattern list. conf.index must be
            // within both lists.
            if((SelectedItem.VC.patterns[conf.index].Length != 0) && (conf.Title.Length == 0))
            {
                SelectedItem.VC.patterns.RemoveAt(conf.index);
                SelectedItem.VC.patternFlags.RemoveAt(conf.index);
                SelectedItem.VC.write();
                VaultPatterns = new List<VaultPattern>();
                VaultPatterns = SelectedItem.vaultPatterns;
                return;
            }

            // Otherwise the title and flags are updated in place and saved on every property
            // change.
            if (SelectedItem.VC.patterns[conf.index] != conf.Title)
            {
                SelectedItem.VC.patterns[conf.index] = conf.Title;
            }
            SelectedItem.VC.patternFlags[conf.index] = flags;
            SelectedItem.VC.write();
        }
        
        public void ResetAction()
        {
            if (!Utils.CheckServiceVailtActivity())
                return;
            
            // After resetRV, VC is re-read from dInfo, and the active state and both lists are
            // reloaded from the disk.
            SelectedItem.VC.resetRV();
            SelectedItem.VC = SelectedItem.dInfo.vaultConf;
            IsActiveVC = SelectedItem.IsActiveVC;
            VaultFolders = new List<string>();
            VaultFolders = SelectedItem.vaultFolders;
            VaultPatterns = new List<VaultPattern>();
            VaultPatterns = SelectedItem.vaultPatterns;
        }

        public void DefaultsAction(int flag)
        {
            if (!Utils.CheckServiceVailtActivity())
                return;
            
            // 0 restores default folders; any other value restores default extension patterns.
            // Either way the result is saved afterwards.
            if(flag == 0)
            {
                VaultFolders = new List<string>();
                SelectedItem.VC.restoreDefaultFolders();
                VaultFolders = SelectedItem.vaultFolders;
            }
            else
            {
                VaultPatterns = new List<VaultPattern>();
                SelectedItem.VC.restoreDefaultExt();
                VaultPatterns = SelectedItem.vaultPatterns;
            }
            SelectedItem.VC.write();
        }

        public void AddAction(int flag, object o)
        {
            if (!Utils.CheckServiceVailtActivity())
                return;

            if (flag == 0)
            {
                // The browser opens at the disk's volume path and returns null on cancel, in which
                // case nothing happens.
                string curVolumePath = FolderBrowser.Show((Application.Current as App).MainWindow, null, null, SelectedItem.dInfo.VolumeDosPath);
                if (curVolumePath != null)
                {
                    if (curVolumePath.StartsWith(SelectedItem.dInfo.VolumeDosPath))
                    {
                        // Removes one character fewer than the volume path, so the path stays
                        // rooted at its separator. For example, if VolumeDosPath is "D:\", then
                        // "D:\Photos\Raw" becomes "\Photos\Raw".
                        curVolumePath = curVolumePath.Remove(0, SelectedItem.dInfo.VolumeDosPath.Length - 1);

                        bool fl = false;
                        // An exact string match with an existing folder means the folder is not
                        // added again and nothing is saved.
                        for (int i = 0; i < SelectedItem.VC.folders.Count; i++)
                        {
                            if (curVolumePath == SelectedItem.VC.folders[i])
                            {
                                fl = true;
                            }
                        }
                        if (!fl)
                        {
                            VaultFolders = new List<string>();
                            SelectedItem.VC.folders.Add(curVolumePath);
                            SelectedItem.VC.write();
                            VaultFolders = SelectedItem.vaultFolders;
                        }
                    }
                    else
                    {
                        string di_path = SelectedItem.dInfo.label + " (" + SelectedItem.dInfo.VolumeDosPath + ")";
                        // The "%@" placeholder in the resource text is turned into "{0}" so
                        // String.Format can insert the disk label and path.
                        new CustomMessageBoxWindow(String.Format(Default_aspx.msg0598.Replace("%@", "{0}"), di_path), Default_aspx.msg0589, MessageBoxButton.OK, MessageBoxImage.Exclamation)
                        {
                            OkButtonText = DD.Resources.Strings.Default_aspx.msgok
                        }.ShowDialog();
                    }
                }
            }
            else
            {
                VaultPatterns = new List<VaultPattern>();
                // A placeholder pattern with zero flags is appended; this branch does not call
                // write.
                SelectedItem.VC.patterns.Add("new exclusion");
                SelectedItem.VC.patternFlags.Add(0);
                VaultPatterns = SelectedItem.vaultPatterns;
            }
        }
        public void RemoveAction(int flag, object o)
        {
            if (!Utils.CheckServiceVailtActivity())
                return;

            List<int> indexes = new List<int>();
            // An int removes one index and a List<int> is used as given. Any other object leaves
            // the list empty, so nothing is removed but the config is still written.
            if(o is Int32)
            {
                int index = (Int32)o;
                indexes.Add(index);
            }
            if(o is List<int>)
            {
                indexes = o as List<int>;
            }

            if (flag == 0)
            {
                VaultFolders = new List<string>();
                foreach (int index in indexes)
                {
                    // Indexes are removed one after another without bounds checks, and each
                    // removal shifts later items. For example, removing [1, 2] from [a, b, c, d]
                    // removes b, then d.
                    SelectedItem.VC.folders.RemoveAt(index);
                }
                SelectedItem.VC.write();
                VaultFolders = SelectedItem.vaultFolders;
            }
            else
            {
                VaultPatterns = new List<VaultPattern>();
                foreach (int index in indexes)
                {
                    // Each list is checked separately, so an index beyond either list is skipped
                    // for that list only.
                    if (index < SelectedItem.VC.patterns.Count)
                        SelectedItem.VC.patterns.RemoveAt(index);
                    if (index < SelectedItem.VC.patternFlags.Count)
                        SelectedItem.VC.patternFlags.RemoveAt(index);
                }
                SelectedItem.VC.write();
                VaultPatterns = SelectedItem.vaultPatterns;
            }
        }

        public void EditEnding()
        {
            // Saves whatever in-place edits the pattern or folder grid made to VC.
            SelectedItem.VC.write();
        }
    }
}
