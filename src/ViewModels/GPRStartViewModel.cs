/*
 * Backs the start screen for a GPR scan of a storage device. The constructor reads sort and
 * hidden-device settings from the registry and builds three option lists: camera type, cluster
 * start and cluster size. Each selection change runs UpdateControls, which points the three
 * selected options at the values stored on the chosen disk's dInfo, and may add a cluster start
 * value the list lacks. MainAction packs the disk and the three chosen PropertiesItem objects into
 * GPRScanProperties and hands them to a new result view.
 */
using DD.classes;
using DD.Commands;
using DD.Resources.Strings;
using DDCore;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace DD.ViewModels
{
    public class GPRStartViewModel : StorageStartBaseViewModel
    {
        #region life cycle

        public GPRStartViewModel(HomeViewModel home) : base()
        {
            GPRProprtiesVisible = true;
            BitlockerPanelVisibility = false;
            homeViewModel = home;
            DiskListCmd = new StorageCommand(this);
            AttachButtonLabel = Default_aspx.msg2775;
            int i = RegistryHelper.GetIntValue("LastDiskSort", 0);
            // Stored sort values 0 to 3 give true; 4 or more give false.
            SortDirection = i < 4 ? true : false;

            ShowHiddenStoragesVisible = true;
            // Only a stored 1 shows hidden devices; the default 0 or any other value hides them.
            ShowHiddenStorages = RegistryHelper.GetIntValue("ShowHiddenDevices", 0) == 1 ? true : false;

            InitGPRProperties();
        }

        private void InitGPRProperties()
        {
            // The values are sorted before filtering, so the default picked below is the
            // lowest-valued camera type that isShown, which means at least one type must be
            // visible.
            Array values = Enum.GetValues(typeof(GprCameraType));
            Array.Sort(values);

            CameraTypeList = new List<PropertiesItem>();

            foreach (GprCameraType val in values)
                if (!GprScanner.isCameraTypeHidden(val))
                    CameraTypeList.Add(new PropertiesItem { Label = GprScanner.cameraType2Name(val), Value = val });

            // "Auto" (-1) is always first, so index 0 is the default start. The list then holds 0
            // to 40 and seven larger steps, 49 entries in all.
            ClusterStartList = new List<PropertiesItem> { new PropertiesItem { Label = "Auto", Value = -1 } };
            int clusterStart = 0;
            for (clusterStart = 0; clusterStart <= 40; clusterStart++)
            {
                // Only 16 and 32 in this range get a hex suffix, e.g. "16 0x10".
                if (((clusterStart == 16) || (clusterStart == 32)))
                    ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
                else
                    ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString(), Value = clusterStart });
            }

            clusterStart = 48;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
            clusterStart = 64;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
            clusterStart = 80;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
            clusterStart = 96;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
            clusterStart = 112;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
            clusterStart = 128;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });
            clusterStart = 192;
            ClusterStartList.Add(new PropertiesItem { Label = clusterStart.ToString() + " 0x" + clusterStart.ToString("X"), Value = clusterStart });

            // Yields Auto, 1, then ten doublings from 2 to 1024, twelve entries in all. Values of
            // 16 and up carry a hex suffix, e.g. "1024 0x400".
            ClusterSizeList = new List<PropertiesItem> { new PropertiesItem { Label = "Auto", Value = -1 },
                                                           new PropertiesItem {Label = 1.ToString(), Value = 1}};
            int clusterSizes = 1;
            clusterStart = 1;
            for (clusterStart = 1; clusterStart <= 10; clusterStart++)
            {
                clusterSizes *= 2;
                if (clusterSizes <= 8)
                    ClusterSizeList.Add(new PropertiesItem { Label = clusterSizes.ToString(), Value = clusterSizes });
                else
                    ClusterSizeList.Add(new PropertiesItem { Label = clusterSizes.ToString() + " 0x" + clusterSizes.ToString("X"), Value = clusterSizes });
            }

            SelectedCameraType = CameraTypeList[0];
            SelectedClusterStart = ClusterStartList[0];
            SelectedClusterSize = ClusterSizeList[0];
        }

        public override void UpdateNaviControls()
        {
            base.UpdateNaviControls();
            ShowHiddenStorages = RegistryHelper.GetIntValue("ShowHiddenDevices", 0) == 1 ? true : false;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Overridden with an empty body, so the base behaviour does not run for this screen.
        /// </summary>
        public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
        {

        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            if (SelectedItem is null)
                return;
            UpdateLastSessionLabel();

            
            // Single throws unless the disk's stored sectors-per-cluster is exactly one of -1, 1,
            // 2, 4 … 1024.
            SelectedClusterSize = ClusterSizeList.Single(v => (int)v.Value == SelectedItem.dInfo.GprSectorsPerCluster);
            OnPropertyChanged("SelectedClusterSize");
            PropertiesItem curClustorStart = ClusterStartList.SingleOrDefault(v => (int)v.Value == SelectedItem.dInfo.GprClusterStartSector);
            // A stored start absent from the list is inserted before the first larger value, or
            // appended if none is larger. For example, 50 goes just before 64 with the plain label
            // "50". Inserted entries stay in the list for later selections.
            if (curClustorStart is null)
            {
                int newClusterStart = SelectedItem.dInfo.GprClusterStartSector;
                PropertiesItem nextClusterStart = ClusterStartList.FirstOrDefault(v => (int)v.Value > newClusterStart);
                int index = nextClusterStart is null ? ClusterStartList.Count : ClusterStartList.IndexOf(nextClusterStart);
                curClustorStart = new PropertiesItem { Label = newClusterStart.ToString(), Value = newClusterStart };
                ClusterStartList.Insert(index, curClustorStart);
            }
            SelectedClusterStart = curClustorStart;
            OnPropertyChanged("SelectedClusterStart");
            // Like the cluster size, the stored camera type must match exactly one listed entry,
            // so a hidden type would make Single throw.
            SelectedCameraType = CameraTypeList.Single(v => (int)v.Value == SelectedItem.dInfo.GprCameraType);
            OnPropertyChanged("SelectedCameraType");
        }

        public override void SelectionChanged()
        {
            base.SelectionChanged();
            UpdateControls();
        }

        public override void MainAction(object sender, HandledEventArgs args)
        {
            // The event is marked handled here, so callers of this override see it as consumed.
            args.Handled = true;

            GPRScanProperties prop = new GPRScanProperties
            {
                Disk = SelectedItem,
                CameraType = SelectedCameraType,
                ClusterStart = SelectedClusterStart,
                ClusterSize = SelectedClusterSize
            };

            CurrentItem = SelectedItem;
            // The result view is shown first, and StartAction is then called on that same instance
            // with the same args.
            StorageResultViewModel mvm = new StorageResultViewModel();

            Global.Instance.MainCommand.ShowResultsWithView(mvm);
            mvm.StartAction(prop, args);
        }

        public override void LoadSessionAction(object sender, HandledEventArgs args)
        {
            args.Handled = true;
            LoadLastSession();
            // The last session is loaded before the base action runs.
            base.LoadSessionAction(sender, args);
        }

        public override void ValidateContextMenu(ContextMenu menu, DiskInfoWrapper obj, HandledEventArgs args)
        {
            args.Handled = true;
            // The loop below then collapses every top-level MenuItem, including any of these three
            // that sit at top level. It makes visible only tags 5, 2 and 105.
            Utils.MenuItemWithTag(menu, 11).Visibility = System.Windows.Visibility.Collapsed;
            Utils.MenuItemWithTag(menu, 12).Visibility = System.Windows.Visibility.Collapsed;
            Utils.MenuItemWithTag(menu, 13).Visibility = System.Windows.Visibility.Visible;
            foreach (object o in menu.Items)
            {
                MenuItem item = o as MenuItem;
                if (item is null)
                    continue;
                item.Visibility = System.Windows.Visibility.Collapsed;
                // Convert.ToInt32 maps a null Tag to 0, which falls to the default branch. A
                // non-numeric Tag would throw.
                switch (Convert.ToInt32(item.Tag))
                {
                    case 5:
                        // Enabled for mounted images, or when dInfo's extra info holds a true
                        // removable flag.
                        item.IsEnabled = (obj.GroupOrder == DiskTypeGroup.DTGMountedImages) || (obj.dInfo.extraInfo.ContainsKey("ExtraInfoIsRemovableKey") && (bool)obj.dInfo.extraInfo["ExtraInfoIsRemovableKey"]);
                        item.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 2:
                        item.Visibility = System.Windows.Visibility.Visible;
                        // Shows the disk's label as a disabled, non-clickable entry.
                        item.Header = obj.Label;
                        item.IsEnabled = false;
                        break;
                    case 105:
                        item.Visibility = System.Windows.Visibility.Visible;
                        break;
                    default:
                        continue;
                }
            }
        }

        #endregion

        #region sidemenu

        public override void SideMenuSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            base.SideMenuSelectedItemChanged(sender, e);
            // The sender is kept only when it is a SideMenuItem; other senders leave the selection
            // unchanged.
            if(sender is DD.classes.SideMenuItem)
                SelectedSideMenuItem = (DD.classes.SideMenuItem)sender;
        }

        #endregion

        #region event handlers

        public override void ReloadDiskListAction()
        {
            // Data is reloaded before the base action, and the count string is refreshed last so
            // it reflects the reloaded list.
            ReloadData();
            base.ReloadDiskListAction();
            OnPropertyChanged("StorageCountString");
        }

        private void miSearchLostData_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs the scan with a fresh unhandled args object, since this is not coming from the
            // normal command path.
            MainAction(sender, new HandledEventArgs(false));
        }
        #endregion

    }

}
