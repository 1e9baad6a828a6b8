/*
 * Code-behind for a disk selection tree. When the tree list loads, it hooks the view model's
 * reload and disk-removed callbacks and the tree's sort change, then rebuilds. A rebuild makes a
 * new root through UpdateVisibleDisks and sorts it by "LastDiskSort". It reselects the view
 * model's SelectedItem, then shows an empty placeholder or rotating tips depending on the second
 * side-menu entry and whether disk enumeration is still running. The shouldDisplayDisk override
 * hides software, oversized, RAID, NAS, boot, system and hidden disks, and disks whose visible
 * storage is negligible.
 */
using DD.classes;
using DD.ViewModels;
using DDCore;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


namespace DD.Views
{
    public partial class GPRStartView : BaseDiskListView
    {
        private GPRStartViewModel viewModel;
        public GPRStartView()
        {
            InitializeComponent();
        }
        private GPRStartViewModel ViewModel
        {
            get
            {
                if (this.viewModel == null)
                {
                    this.viewModel = this.DataContext as GPRStartViewModel;
                }
                return this.viewModel;
            }
        }

        private MainViewMode ViewMode
        {
            get
            {
                return (MainViewMode)(int)(this.ViewModel?.SelectedSideMenuItem.Type);
            }
        }

        private void StorageInfoView_MainButtonClicked(object sender, EventArgs e)
        {
            // The null-conditional call makes clicks before DataContext resolves do nothing.
            this.ViewModel?.MainAction(sender, new System.ComponentModel.HandledEventArgs());
        }

        private void StorageInfoView_LinkedButtonClicked(object sender, EventArgs e)
        {
            this.ViewModel?.LoadLastSession();
        }
        
        private void panEmptyPlaceHolder_Click(object sender, RoutedEventArgs e)
        {
        }

        void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Utils.OpenUrl(e.Uri.ToString());
        }

        void tvDiskList_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler is removed before it is added, so repeated Loaded events leave one
            // subscription apiece.
            this.ViewModel.ReloadDataAction -= ReloadData;
            this.ViewModel.ReloadDataAction += ReloadData;
            this.ViewModel.DiskRemovedAction -= DiskRemoved;
            this.ViewModel.DiskRemovedAction += DiskRemoved;
            this.tvDiskList.DataContext = this.ViewModel;

            this.tvDiskList.OnSortChanged -= Sort_Changed;
            this.tvDiskList.OnSortChanged += Sort_Changed;

            this.ReloadData();
        }

        void Sort_Changed(object sender, EventArgs e)
        {
            // A stored code below 4 sets SortDirection to true; 4 and above set false.
            this.ViewModel.SortDirection = classes.RegistryHelper.GetIntValue("LastDiskSort") < 4;
            ReloadData();
        }

        void DiskRemoved()
        {
            // When a disk disappears, any open context menu on the list is closed.
            if (this.tvDiskList.lvDriveList.ContextMenu != null && this.tvDiskList.lvDriveList.ContextMenu.IsOpen)
            {
                this.tvDiskList.lvDriveList.ContextMenu.IsOpen = false;
            }
        }

        void ReloadData()
        {
            if (this.ViewModel == null)
                return;

            // Hidden devices are shown only when the saved value is exactly 1.
            this.ShowHidden = RegistryHelper.GetIntValue("ShowHiddenDevices") == 1;
            this.ViewModel.StorageCount = 0;
            this.ViewModel.RaidsCount = 0;
            this.ViewModel.HiddenStorageCount = 0;
            try
            {
                var root = new classes.DiskInfoTreeItem();
                this.UpdateVisibleDisks(root);
                Sort(root, "LastDiskSort");

                this.tvDiskList.RootNode = root;
                this.ViewModel.StorageCount = this.tvDiskList.RootNode.Children.Count();
                if (this.ViewModel.SelectedItem != null)
                {
                    this.tvDiskList.SetSelectedItem(this.ViewModel.SelectedItem);
                }
                this.ViewModel.DiskListReloaded();
            }
            catch (Exception) { }
            // The swallowed exception above does not stop this step; it uses whatever nodes the
            // list holds. An empty list shows the placeholder unless side-menu entry 1 is
            // selected. In that case tips appear only while enumeration is in progress, and
            // otherwise neither is shown.
            if (!this.ViewModel.homeViewModel.SideMenuCollection[1].IsSelected && this.tvDiskList.lvDriveList.Nodes.Count == 0)
            {
                this.ViewModel.EmptyPlaceHolderVisible = true;
            }
            else
            {
                this.ViewModel.EmptyPlaceHolderVisible = false;
                if (this.ViewModel.homeViewModel.SideMenuCollection[1].IsSelected && this.tvDiskList.lvDriveList.Nodes.Count == 0 && Global.Instance.IsDiskEnumProcess)
                    this.ViewModel.TipsVisible = true;
                else
                    this.ViewModel.TipsVisible = false;
            }
        }

        public override DiskTypeMask VisibleDisksMask => AllMask;

        public override bool shouldDisplayDisk(DiskInfo disk)
        {
            // Disks with no underlying disk object are always hidden; software disks are hidden
            // unless ShowHidden is on.
            if (disk.disk == null || (disk.disk.diskType == DiskType.SOFTWARE && !this.ShowHidden))
                return false;

            // Hidden outright: disks above the fixed size limit (unless ShowHidden), disks with
            // more than three children, RAID or NAS disks, boot or system disks, and hidden disks
            // when ShowHidden is off.
            if (((disk.size > 1108101562368UL) && !this.ShowHidden) || disk.children.Length > 3 ||
                BaseDiskListView.RAID_MASK.HasFlag(BaseDiskListView.diskMask(disk)) ||
                BaseDiskListView.NAS_MASK.HasFlag(BaseDiskListView.diskMask(disk)) || disk.isBoot() || disk.isSystem() || (!this.ShowHidden && disk.isHidden))
                return false;

            if (disk.children.Length > 0)
            {
                // allPartSize starts at the disk size and loses each child's size, leaving the
                // unpartitioned remainder. It is only fully reduced when no child stops the loop,
                // which is the only case where it is read.
                ulong allPartSize = disk.size;
                bool allStorageHidden = true;

                for (int i = 0; i < disk.children.Length; i++)
                {
                    var child = disk.children[i];
                    allPartSize -= child.size;

                    // The first non-system, non-boot child that is visible under the current
                    // ShowHidden setting ends the scan and keeps the disk listed.
                    if (!(child.isSystem() || child.isBoot()))
                    {
                        if (this.ShowHidden || !child.isHidden)
                        {
                            allStorageHidden = false;
                            break;
                        }
                    }
                }
                // If every child was skipped and under 1073741824 bytes (1 GiB) remain
                // unpartitioned, the disk is hidden. Example: a disk whose only partition is
                // hidden and leaves 512 MiB free is dropped. If the children sum to more than
                // disk.size, the unsigned subtraction wraps to a large value and the disk is kept.
                if (allStorageHidden && allPartSize < 1073741824UL)
                {
                    return false;
                }
            }
            // Disks that pass every check above still go through the base class's filter.
            return base.shouldDisplayDisk(disk);
        }

        private void DiskListTips_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DiskListTips.IsVisible)
            {
                // Tips start rotating each time the panel becomes visible.
                this.DiskListTips.RotateTips();
            }
        }
    }
}
