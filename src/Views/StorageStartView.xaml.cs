/*
 * Code-behind for the storage start page, which lists disks in a tree filtered by the selected
 * side-menu mode. On load it subscribes to the view model's reload and disk-removed actions and to
 * the tree's sort event, then calls ReloadData. ReloadData builds a new root node through
 * UpdateVisibleDisks and Sort, updates the counters, restores the current selection, and decides
 * whether the empty placeholder or the tips show. VisibleDisksMask maps the current mode to a
 * disk-type mask. The view model is taken lazily from DataContext, and ReloadData returns early
 * while it is null.
 */
#nullable enable
using DD.classes;
using DD.Resources.Strings;
using DD.UserControls;
using DD.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for StorageStartView.xaml
    /// </summary>
    public partial class StorageStartView : BaseDiskListView
    {
        private StorageStartViewModel viewModel;
        public StorageStartView()
        {
            InitializeComponent();
        }

        private StorageStartViewModel ViewModel
        {
            // Cached on first read, so a DataContext assigned later is not picked up.
            get => viewModel ??= (StorageStartViewModel)DataContext;
        }

        private MainViewMode ViewMode
        {
            // The mode is the Type of the selected side-menu item, cast to MainViewMode.
            get => (MainViewMode)ViewModel?.SelectedSideMenuItem.Type;
        }
        private void StorageInfoView_MainButtonClicked(object sender, EventArgs e)
        {
            ViewModel?.MainAction(sender, new System.ComponentModel.HandledEventArgs());
        }

        private void StorageInfoView_LinkedButtonClicked(object sender, EventArgs e)
        {
            ViewModel?.LoadLastSession();
        }

        private void panEmptyPlaceHolder_Click(object sender, RoutedEventArgs e)
        {
            // Selects the second side-menu entry, the same entry ReloadData checks to choose
            // between the placeholder and the tips.
            ViewModel.homeViewModel.SideMenuCollection[1].IsSelected = true;
        }

        private void btnSSHConnect_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.NewNetworkConnection();
        }

        // Hyperlink event
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Utils.OpenUrl(e.Uri.ToString());
        }

        private void tvDiskList_Loaded(object sender, RoutedEventArgs e)
        {

            setHyperLinkText();

            // Each subscription is removed before it is added, so repeated Loaded events never
            // attach a handler twice.
            ViewModel.ReloadDataAction -= ReloadData;
            ViewModel.ReloadDataAction += ReloadData;

            ViewModel.DiskRemovedAction -= DiskRemoved;
            ViewModel.DiskRemovedAction += DiskRemoved;

            // The tree list binds against the same view model as this page.
            tvDiskList.DataContext = ViewModel;
            tvDiskList.OnSortChanged -= Sort_Changed;
            tvDiskList.OnSortChanged += Sort_Changed;

            ReloadData();
        }

        void Sort_Changed(object sender, EventArgs e)
        {
            // A stored LastDiskSort below 4 means ascending: 2 gives true and 5 gives false.
            ViewModel.SortDirection = RegistryHelper.GetIntValue("LastDiskSort", 0) < 4;
            ReloadData();
        }

        void DiskRemoved()
        {
            // An open context menu on the drive list is closed once a disk is removed.
            if (tvDiskList.lvDriveList.ContextMenu.IsOpen)
            {
                tvDiskList.lvDriveList.ContextMenu.IsOpen = false;
            }
        }

        void ReloadData()
        {
            if (ViewModel == null)
                return;

            ShowHidden = RegistryHelper.GetIntValue("ShowHiddenDevices", 0) == 1;

            // The counters are reset before the rebuild. If the rebuild throws, the exception is
            // swallowed and the counters keep whatever was set before the failure.
            ViewModel.StorageCount = 0;
            ViewModel.RaidsCount = 0;
            ViewModel.HiddenStorageCount = 0;
            try
            {
                var root = new DiskInfoTreeItem();
                UpdateVisibleDisks(root);

                Sort(root, "LastDiskSort");

                tvDiskList.RootNode = root;
                // StorageCount counts only the top-level children of the new root.
                ViewModel.StorageCount = tvDiskList.RootNode.Children.Count();

                // select same item after Re-Import or another link session
                if (ViewModel.CurrentItem != null)
                {
                    // Restores the previously selected item in the rebuilt tree.
                    tvDiskList.SetSelectedItem(ViewModel.CurrentItem);
                }

                ViewModel.DiskListReloaded();
            }
            catch (Exception)
            {
            }
            // handle tips and place holder
            if (!ViewModel.homeViewModel.SideMenuCollection[1].IsSelected && tvDiskList.lvDriveList.Nodes.Count == 0)
            {
                ViewModel.EmptyPlaceHolderVisible = true;
            }
            else
            {
                ViewModel.EmptyPlaceHolderVisible = false;
                if (ViewModel.homeViewModel.SideMenuCollection[1].IsSelected && tvDiskList.lvDriveList.Nodes.Count == 0 && ((Global)DD.Global.Instance).IsDiskEnumProcess)
                {
                    ViewModel.TipsVisible = true;
                }
                else
                {
                    ViewModel.TipsVisible = false;
                }
            }
        }

        public override DiskTypeMask VisibleDisksMask
        {
            get
            {
                switch (ViewMode)
                {
                    case MainViewMode.mStorage:
                        return BaseDiskListView.AllMask;
                    case MainViewMode.mStorageHW:
                        // The hardware view combines three masks; any mode not listed yields
                        // DTUnknowMask.
                        return DiskTypeMask.DTHWDiskMask | DiskTypeMask.DTHWRaidMask | DiskTypeMask.DTHardwareScriptMask;
                    case MainViewMode.mStorageLV:
                        return DiskTypeMask.DTVolumeMask;
                    case MainViewMode.mStorageRaids:
                        return BaseDiskListView.RAID_MASK;
                    case MainViewMode.mStorageSSH:
                        return BaseDiskListView.NAS_MASK;
                    default:
                        return DiskTypeMask.DTUnknowMask;
                }
            }
        }

        private void setHyperLinkText()
        {
            txtSSHConnect.Inlines.Clear();
            Hyperlink? link = null;
            var linkText = Default_aspx.msg3676;
            // Same parsing as above: text1 becomes plain text, link builds the Hyperlink, and
            // text2 becomes its content. Anything after the closing tag is dropped.
            Regex r = new Regex("(?<text1>.*?)\\<a\\s+href=\"(?<link>.*?)\"\\>(?<text2>.*)<\\/a>");
            Match m = r.Match(linkText);
            if (m.Success)
            {
                foreach (var grName in m.Groups.Cast<Group>())
                {
                    if (grName.Name == "link")
                    {
                        link = new Hyperlink
                        {
                            NavigateUri = new Uri(grName.Value)
                        };
                    }
                    else if (link != null && grName.Name == "text2")
                    {
                        link.Inlines.Add(grName.Value);
                        link.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(Hyperlink_RequestNavigate);

                        txtSSHConnect.Inlines.Add(link);
                        link = null;
                    }
                    else if (grName.Name.StartsWith("text"))
                    {
                        txtSSHConnect.Inlines.Add(grName.Value);
                    }
                }
            }
        }

        private void DiskListTips_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DiskListTips.IsVisible)
            {
                // The tips rotate each time they become visible.
                DiskListTips.RotateTips();
            }
        }

        private void BaseDiskListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes are forwarded unchanged to the view model.
            ViewModel.SizeChanged(sender, e);
        }
    }
}
