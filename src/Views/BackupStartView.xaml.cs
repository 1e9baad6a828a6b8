/*
 * Code-behind for the backup start screen's disk tree. When the embedded tree list loads, it hooks
 * the view model's reload callback and the tree's sort-changed event, then rebuilds the tree. A
 * rebuild makes a fresh root item, fills it through the base class's UpdateVisibleDisks, and sorts
 * it by the saved "LastBackupDiskSort" value. It then hands the root to the tree, updates the
 * storage count and reselects the view model's CurrentItem. The view model is taken from
 * DataContext on first use and cached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DD.UserControls;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for BackupStartView.xaml
    /// </summary>
    public partial class BackupStartView : BaseDiskListView
    {
        /// <summary>
        /// Filled lazily by the ViewModel getter; stays null until DataContext holds a
        /// BackupStartViewModel.
        /// </summary>
        private ViewModels.BackupStartViewModel _viewModel;

        public BackupStartView()
        {
            InitializeComponent();
        }

        private ViewModels.BackupStartViewModel ViewModel
        {
            get
            {
                // If DataContext is not yet the expected type, nothing is cached, so the next
                // access tries again.
                if (this._viewModel == null)
                {
                    this._viewModel = this.DataContext as ViewModels.BackupStartViewModel;
                }
                return this._viewModel;
            }
        }

        void tvDiskList_Loaded(object sender, RoutedEventArgs e)
        {
            // The drive list's own context menu is removed, so right-clicking a disk on this
            // screen shows no menu.
            this.tvDiskList.lvDriveList.ContextMenu = null;
            // Removing before adding keeps a single subscription when Loaded fires more than once,
            // so one reload request never rebuilds the tree twice.
            this.ViewModel.ReloadDataAction -= ReloadData;
            this.ViewModel.ReloadDataAction += ReloadData;
            this.tvDiskList.DataContext = this.ViewModel;

            this.tvDiskList.OnSortChanged -= Sort_Changed;
            this.tvDiskList.OnSortChanged += Sort_Changed;

            this.ReloadData();
        }

        void Sort_Changed(object sender, EventArgs e)
        {
            // A stored sort code below 4 sets SortDirection to true: 2 gives true, 6 gives false.
            this.ViewModel.SortDirection = classes.RegistryHelper.GetIntValue("LastBackupDiskSort") < 4;
            ReloadData();
        }

        void ReloadData()
        {
            if (this.ViewModel == null)
                return;

            // This screen always lists hidden devices, whatever the saved preference.
            this.ShowHidden = true;
            // The counts are zeroed before the try, so a failure swallowed below leaves zeros
            // rather than figures from the previous list.
            this.ViewModel.StorageCount = 0;
            this.ViewModel.RaidsCount = 0;
            this.ViewModel.HiddenStorageCount = 0;
            try
            {
                var root = new classes.DiskInfoTreeItem();
                this.UpdateVisibleDisks(root);
                Sort(root, "LastBackupDiskSort");

                this.tvDiskList.RootNode = root;
                this.ViewModel.StorageCount = this.tvDiskList.RootNode.Children.Count();
                if (this.ViewModel.CurrentItem != null)
                {
                    this.tvDiskList.SetSelectedItem(this.ViewModel.CurrentItem);
                }
                this.ViewModel.DiskListReloaded();
            }
            catch (Exception) { }
            // Runs whether or not the rebuild threw, so tips are always hidden after a reload.
            this.ViewModel.TipsVisible = false;
        }

        public override DiskTypeMask VisibleDisksMask => AllMask;

        /// <summary>
        /// Adds no filtering of its own; visibility is exactly what the base class decides.
        /// </summary>
        public override bool shouldDisplayDisk(DDCore.DiskInfo disk)
        {
            if (!base.shouldDisplayDisk(disk))
                return false;
            return true;
        }
        private void StorageInfoView_MainButtonClicked(object sender, EventArgs e)
        {
            // A new HandledEventArgs is created per click and not read afterwards.
            this.ViewModel.MainAction(sender, new HandledEventArgs());
        }

        private void StorageInfoView_LinkedButtonClicked(object sender, EventArgs e)
        {

        }
    }
}
