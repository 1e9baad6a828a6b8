/*
 * Shows a selected disk's details as a list of expandable DetailedInfo sections. Four dependency
 * properties share one change callback that reruns UpdateDataInfo, which takes CurrentItem from
 * SelectedItem when needed and then collapses the panel or calls SetGeneralInfo. That method adds
 * sections in order: the item itself (RAID, SSH or plain disk rows, chosen by extraInfo keys), its
 * parents, its descendants depth first, and a MoreInfo section for partitions and logical volumes.
 * Clicks go to two public events or to the StorageStartViewModel taken from DataContext.
 */
using DD.classes;
using DD.ViewModels;
using DD.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for StorageInfoView.xaml
    /// </summary>
    public partial class StorageInfoView : BaseView
    {
        /// <summary>
        /// Registered as object but exposed as SideMenuItem. Any change runs the shared callback
        /// and rebuilds the panel, and btnShowTutorial_Click reads the value to pick its URL.
        /// </summary>
        public static DependencyProperty selectedSideMenuItemProperty = DependencyProperty.Register("SelectedSideMenuItem", typeof(object), typeof(StorageInfoView), new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemChanged)));


        DD.classes.SideMenuItem selectedSideMenuItem = null;



        public DD.classes.SideMenuItem SelectedSideMenuItem
        {
            // The registered type is object, so the getter goes through object before the cast; a
            // value of any other type throws InvalidCastException, while null passes through.
            get { return (DD.classes.SideMenuItem)(object)GetValue(selectedSideMenuItemProperty); }
            set
            {
                SetValue(selectedSideMenuItemProperty, value);
                OnPropertyChanged("SelectedSideMenuItem");
            }
        }

        private DD.ViewModels.StorageStartViewModel _viewModel;


        public event EventHandler MainButtonClicked;

        public event EventHandler LinkedButtonClicked;

        /// <summary>
        /// Shared by SelectedSideMenuItem, SelectedItem, CurrentItem and ShowHidden, so a change to
        /// any of them rebuilds the whole details list. ShowTabs and CaptionLabel have no callback
        /// and never trigger a rebuild.
        /// </summary>
        private static void OnCurrentItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StorageInfoView c = obj as StorageInfoView;
            c.UpdateDataInfo();
        }

        public static DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(StorageInfoView), new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemChanged)));
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                SetValue(SelectedItemProperty, value);

                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Holds the disk whose details are shown; UpdateDataInfo fills it from SelectedItem only
        /// while it is null.
        /// </summary>
        public static DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(DiskInfoWrapper), typeof(StorageInfoView), new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemChanged)));
        public DiskInfoWrapper CurrentItem
        {
            get { return (DiskInfoWrapper)GetValue(CurrentItemProperty); }
            set
            {
                SetValue(CurrentItemProperty, value); OnPropertyChanged("CurrentItem");
            }
        }

        public static DependencyProperty ShowTabsProperty = DependencyProperty.Register("ShowTabs", typeof(bool), typeof(StorageInfoView));
        public bool ShowTabs
        {
            get { return (bool)GetValue(ShowTabsProperty); }
            set { SetValue(ShowTabsProperty, value); OnPropertyChanged("ShowTabs"); }
        }

        /// <summary>
        /// Changing this reruns the rebuild, because parent and child sections are filtered by each
        /// disk's isHidden flag against this value.
        /// </summary>
        public static DependencyProperty ShowHiddenProperty = DependencyProperty.Register("ShowHidden", typeof(bool), typeof(StorageInfoView), new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemChanged)));
        public bool ShowHidden
        {
            get { return (bool)GetValue(ShowHiddenProperty); }
            set
            {
                SetValue(ShowHiddenProperty, value);
                OnPropertyChanged("ShowHidden");
            }
        }

        public static DependencyProperty CaptionLabelProperty = DependencyProperty.Register("CaptionLabel", typeof(string), typeof(StorageInfoView));
        public string CaptionLabel
        {
            get { return (string)GetValue(CaptionLabelProperty); }
            set { SetValue(CaptionLabelProperty, value); OnPropertyChanged("CaptionLabel"); }
        }

        DD.ViewModels.StorageStartViewModel ViewModel
        {
            get
            {
                // DataContext is cast on first use and the result cached, so a later DataContext
                // change is not seen, and a DataContext of another type throws on that first use.
                if (_viewModel == null)
                {
                    _viewModel = (DD.ViewModels.StorageStartViewModel)DataContext;
                }
                return _viewModel;
            }
        }


        public StorageInfoView()
        {
            InitializeComponent();

            // InitializeComponent must run first because this call touches PanelInfo and lvInfo,
            // which it creates. With no item set yet, the call collapses the panel and empties the
            // list.
            UpdateDataInfo();
        }

        public void UpdateDataInfo()
        {
            // SelectedItem is consulted only while CurrentItem is null, so once a disk is current,
            // a new SelectedItem does not replace it.
            if (CurrentItem == null && SelectedItem != null)
            {
                // create CurrentItem
                if (SelectedItem is DiskInfoWrapper)
                {
                    // Assigning CurrentItem fires the shared callback, which re-enters
                    // UpdateDataInfo. The nested call builds the list, and when it returns, this
                    // call continues and builds it again for the same item.
                    CurrentItem = (DiskInfoWrapper)SelectedItem;
                }

                if (SelectedItem is CustomFolder folder)
                {
                    // A folder shows the panel and returns before the disk branch, leaving
                    // lvInfo's contents as they were.
                    PanelInfo.Visibility = Visibility.Visible;

                    SetCustomFolderInfo(folder);
                    return;
                }
            }

            if (CurrentItem == null)
            {
                // Both ItemsSource and Items are cleared, so no rows remain whether the list was
                // bound or filled directly.
                PanelInfo.Visibility = Visibility.Collapsed;
                lvInfo.ItemsSource = null;
                lvInfo.Items.Clear();
                return;
            }

            PanelInfo.Visibility = Visibility.Visible;

            SetGeneralInfo();
        }

        #region UI Events
        /// <summary>
        /// Both click handlers pass the original sender and arguments on to subscribers, and do
        /// nothing when none are attached.
        /// </summary>
        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            MainButtonClicked?.Invoke(sender, e);
        }

        private void LinkedButton_Click(object sender, RoutedEventArgs e)
        {
            LinkedButtonClicked?.Invoke(sender, e);
        }

        private void BtnBitlockerUnlock_Click(object sender, RoutedEventArgs e)
        {
            // Goes through ViewModel, so it needs DataContext to be a StorageStartViewModel.
            ViewModel.BitlockerUnlockAction(sender, e);
        }
        #endregion

        /// <summary>
        /// Starts with a fixed group row, then adds one row per readable-info dictionary that has
        /// exactly two entries, read through its title and value keys; dictionaries of any other
        /// size are skipped. Bus and size rows close the section, the size row with no bottom line.
        /// </summary>
        private void SetSSHExtraInfo(DetailedInfo element, DDCore.DiskInfo info)
        {

            element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2585, Value = "NAS", BorderLines = new Thickness(0, 0, 0, 1) });

            Dictionary<string, string>[] ssh_readable_info_dicts = ((System.Collections.Concurrent.ConcurrentDictionary<string, object>)info.extraInfo)["ExtraSSHReadableInfo"] as Dictionary<string, string>[];
            foreach (Dictionary<string, string> ssh_readable_info in ssh_readable_info_dicts)
            {
                if (ssh_readable_info.Count == 2)
                {
                    string label = ssh_readable_info["title"];
                    string value = ssh_readable_info["value"];
                    element.Children.Add(new DetailedInfo() { Caption = label, Value = value, BorderLines = new Thickness(0, 0, 0, 1) });
                }

            }

            element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0048, Value = info.bus, BorderLines = new Thickness(0, 0, 0, 1) });

            element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0051, Value = StringExtension.StringFromSize(info.size), BorderLines = new Thickness(0, 0, 0, 0) });
        }


        private void SetRaidExtraInfo(DetailedInfo element, DDCore.DiskInfo info)
        {
            // Reads the nested dictionary stored under ExtraInfoRaidKey. After two fixed rows
            // (group and file system type), each later row appears only when its key is present.
            System.Collections.Concurrent.ConcurrentDictionary<string, object> extraInfoRaidKey = (System.Collections.Concurrent.ConcurrentDictionary<string, object>)((System.Collections.Concurrent.ConcurrentDictionary<string, object>)info.extraInfo)["ExtraInfoRaidKey"];

            element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2585, Value = DD.Resources.Strings.Default_aspx.msg2604, BorderLines = new Thickness(0, 0, 0, 1) });

            element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0055, Value = info.fsType.ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            if (extraInfoRaidKey.ContainsKey("level"))
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg3401, Value = extraInfoRaidKey["level"].ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            if (extraInfoRaidKey.ContainsKey("type"))
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2584, Value = extraInfoRaidKey["type"].ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            if (extraInfoRaidKey.ContainsKey("state"))
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0359 + ":", Value = extraInfoRaidKey["state"].ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            // The disk count needs both keys and is written as the found count followed by the
            // total in parentheses; foundDisks 3 and totalDisks 4 give "3(4)".
            if (extraInfoRaidKey.ContainsKey("foundDisks") && extraInfoRaidKey.ContainsKey("totalDisks"))
            {
                string value = extraInfoRaidKey["foundDisks"].ToString() + "(" + extraInfoRaidKey["totalDisks"].ToString() + ")";
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2830 + ":", Value = value, BorderLines = new Thickness(0, 0, 0, 1) });
            }

            if (extraInfoRaidKey.ContainsKey("uuid"))
            {
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg3500, Value = extraInfoRaidKey["uuid"].ToString(), BorderLines = new Thickness(0, 0, 0, 1) });
            }

            // Size is shown only when positive, as a row with no bottom line. When it is absent,
            // SetGeneralInfo still clears the border of whatever row ends up last.
            if (info.size > 0)
            {
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0051, Value = StringExtension.StringFromSize(info.size), BorderLines = new Thickness(0, 0, 0, 0) });
            }
        }

        private void SetCustomFolderInfo(CustomFolder folder)
        {

        }

        private void SetGeneralInfo()
        {

            // The list is built completely and assigned to lvInfo.ItemsSource in one step at the
            // end.
            List<DetailedInfo> details = new List<DetailedInfo>();

            DDCore.DiskInfo info = CurrentItem.dInfo;

            // The separate-window button is offered only when DataContext is a
            // StorageStartViewModel, the same type that ViewModel casts to when the button's
            // action is forwarded.
            var itemDetails = new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0045, IsExpanded = true, IsInfoRow = false, ButtonShowInfoWindowVisible = DataContext is StorageStartViewModel };
            itemDetails.Info = CurrentItem;
            itemDetails.ShowSeparateWindowAction += ShowSeparateWindowDiskInfo;

            // For a partition or logical volume with at least one parent, the first section
            // describes its first parent instead; the item's own details appear in the MoreInfo
            // section added at the end.
            if ((CurrentItem.dInfo != null) && ((CurrentItem.dInfo.parents != null) && (CurrentItem.dInfo.parents.Count() > 0)))
            {
                if ((CurrentItem.GroupOrder == DiskTypeGroup.DTGLogicalVolumes) || (CurrentItem.GroupOrder == DiskTypeGroup.DTGPartitions))
                {
                    info = CurrentItem.dInfo.parents.First();
                }
            }

            // The section kind is chosen by extraInfo keys in priority order: RAID data wins over
            // SSH readable info, and plain disk rows are the fallback.
            if (((System.Collections.Concurrent.ConcurrentDictionary<string, object>)info.extraInfo).ContainsKey("ExtraInfoRaidKey"))
            {
                SetRaidExtraInfo(itemDetails, info);
            }
            else
            {
                if (((System.Collections.Concurrent.ConcurrentDictionary<string, object>)info.extraInfo).ContainsKey("ExtraSSHReadableInfo"))
                {
                    SetSSHExtraInfo(itemDetails, info);
                }
                else
                {
                    SetDiskInfo(itemDetails, info);
                }
            }

            // Each of the three builders adds at least one row, so this index is valid; clearing
            // the border leaves no line under the section's final row.
            itemDetails.Children[itemDetails.Children.Count - 1].BorderLines = new Thickness(0, 0, 0, 0);

            details.Add(itemDetails);

            // Every entry in allParents gets a collapsed section, except hidden parents when
            // ShowHidden is false.
            for (int i = 0; i < CurrentItem.dInfo.allParents.Count(); i++)
            {
                DDCore.DiskInfo parentInfo = CurrentItem.dInfo.allParents[i];

                if (ShowHidden || !parentInfo.isHidden)
                {
                    // The localized format string is filled with the parent's label.
                    string parentLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString("msg3164"), parentInfo.label);
                    var parentItem = new DetailedInfo() { Caption = parentLabel, IsExpanded = false, IsInfoRow = false };
                    SetDiskInfo(parentItem, parentInfo);

                    parentItem.Children[parentItem.Children.Count - 1].BorderLines = new Thickness(0, 0, 0, 0);

                    details.Add(parentItem);
                }
            }

            // Descendants follow the parents. The trailing section for partitions and logical
            // volumes passes an empty label, so MoreInfo supplies its default caption.
            AddRecurciveChildren(details, CurrentItem.dInfo);

            if (((CurrentItem.GroupOrder == DiskTypeGroup.DTGLogicalVolumes) || (CurrentItem.GroupOrder == DiskTypeGroup.DTGPartitions)))
                details.Add(MoreInfo(CurrentItem.dInfo, ""));

            lvInfo.ItemsSource = details;
        }

        private void AddRecurciveChildren(List<DetailedInfo> details, DDCore.DiskInfo di)
        {
            // Walks the tree depth first, adding each child before its own descendants. A hidden
            // child is skipped when ShowHidden is false, but its children are still visited, so
            // for disk, hidden partition, visible volume only the volume's section is added.
            for (int i = 0; i < di.children.Count(); i++)
            {
                DDCore.DiskInfo ChildInfo = di.children[i];

                string childLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString("msg3165"), ChildInfo.label);
                bool show = true;

                if (!ShowHidden && ChildInfo.isHidden)
                {
                    show = false;
                }

                if (show)
                    details.Add(MoreInfo(ChildInfo, childLabel));

                AddRecurciveChildren(details, ChildInfo);
            }
        }

        /// <summary>
        /// Rows for null strings, zero sizes, a negative physical number or no children are left
        /// out. The first row is always added, which keeps the last-row index used by callers
        /// valid.
        /// </summary>
        private void SetDiskInfo(DetailedInfo element, DDCore.DiskInfo info)
        {
            // The group and file system rows come from info itself, so each parent row shows its own values.
            DiskInfoWrapper wrapper = new DiskInfoWrapper(info);
            element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2585, Value = wrapper.GroupName, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.fsType != DDCore.FSType.FS_Partitional)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0055, Value = wrapper.FileSystemString, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.productId != null)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0046, Value = info.productId, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.serial != null)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2095, Value = info.serial, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.vendor != null)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0058, Value = info.vendor, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.bus != null)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0048, Value = info.bus, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.productRevision != null)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0049, Value = info.productRevision, BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.size > 0)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0051, Value = StringExtension.StringFromSize(info.size), BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.freeSize > 0)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0052, Value = StringExtension.StringFromSize(info.freeSize), BorderLines = new Thickness(0, 0, 0, 1) });

            // A physicalNumber of 0 is shown; only negative values are omitted.
            if (info.physicalNumber >= 0)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2582, Value = info.physicalNumber.ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            if (info.children.Length > 0)
                element.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0056, Value = info.children.Length.ToString(), BorderLines = new Thickness(0, 0, 0, 1) });
        }

        /// <summary>
        /// Used for each child and for the trailing section; an empty label falls back to a default
        /// caption.
        /// </summary>
        private DetailedInfo MoreInfo(DDCore.DiskInfo info, string label)
        {
            DetailedInfo item = new DetailedInfo() { Caption = label, IsExpanded = false, IsInfoRow = false };
            if (item.Caption.Length == 0)
            {
                item.Caption = DD.Resources.Strings.Default_aspx.msg2712;
            }

            // RAID members get only the RAID rows and return early, so the border reset at the end
            // is not applied to them.
            if (((System.Collections.Concurrent.ConcurrentDictionary<string, object>)info.extraInfo).ContainsKey("ExtraInfoRaidKey"))
            {
                SetRaidExtraInfo(item, info);
                return item;
            }

            item.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0055, Value = info.fsType.ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            item.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0641, Value = info.offset.ToString(), BorderLines = new Thickness(0, 0, 0, 1) });

            // Virtual disks show DevicePath and all others VolumeDosPath, both under the same
            // caption and only when non-empty.
            if (info.diskType == DDCore.DiskType.Virtual)
            {
                if ((info.DevicePath != null) && (info.DevicePath.Length > 0))
                {
                    item.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2489, Value = info.DevicePath, BorderLines = new Thickness(0, 0, 0, 1) });
                }
            }
            else
            {
                if ((info.VolumeDosPath != null) && (info.VolumeDosPath.Length > 0))
                {
                    item.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg2489, Value = info.VolumeDosPath, BorderLines = new Thickness(0, 0, 0, 1) });
                }
            }

            if (info.size > 0)
                item.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0051, Value = StringExtension.StringFromSize(info.size), BorderLines = new Thickness(0, 0, 0, 1) });

            // Free space is shown whenever it differs from size, including zero: size 100 with
            // freeSize 0 adds the row, while equal values omit it. SetDiskInfo instead requires
            // freeSize greater than zero.
            if (info.freeSize != info.size)
                item.Children.Add(new DetailedInfo() { Caption = DD.Resources.Strings.Default_aspx.msg0052, Value = StringExtension.StringFromSize(info.freeSize), BorderLines = new Thickness(0, 0, 0, 1) });

            // The file system and offset rows are always added above, so there is always a last
            // row to reset.
            item.Children[item.Children.Count-1].BorderLines = new Thickness(0, 0, 0, 0);

            return item;
        }

        public void ShowSeparateWindowDiskInfo(object sender, EventArgs args)
        {
            // Hooked to the main section's ShowSeparateWindowAction in SetGeneralInfo, and
            // forwarded to the view model with the same sender and arguments.
            ViewModel.ShowSeparateWindowDiskInfo(sender, args);
        }

        private void btnShowTutorial_Click(object sender, RoutedEventArgs e)
        {
            // A null side menu item, or any type other than mStorageRaids, takes the second URL.
            if (SelectedSideMenuItem != null && (MainViewMode)SelectedSideMenuItem.Type == MainViewMode.mStorageRaids)
            {
                DD.classes.Utils.OpenUrl("https://www.vendor.example/raidrcvr/");
            }
            else
            {
                DD.classes.Utils.OpenUrl("https://www.vendor.example/dd4wspldtrcvr/");
            }
        }

        private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            ComboBox cmbo = (ComboBox)sender;
            // Looks up the template part named Popup. The null check attaches popupFix only once,
            // although MouseEnter fires repeatedly. WPF calls this callback only when the popup's
            // Placement is Custom.
            var button = (Popup)cmbo.Template.FindName("Popup", cmbo);

            if (button != null && button.CustomPopupPlacementCallback == null)
            {
                button.CustomPopupPlacementCallback += this.popupFix;
            }

        }

        /// <summary>
        /// Ignores the incoming point and places the popup below the target with right edges
        /// aligned. Popup width 200 and target 100 by 30 give X = -200 + 100 + 4 = -96 and Y = 30.
        /// Targets 44 wide or narrower get no extra 4, so a target width of 40 gives X = -160.
        /// </summary>
        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            p.Y = targetSize.Height;
            p.X = popupSize.Width * -1;
            p.X += targetSize.Width;

            if (targetSize.Width > 44)
            {
                p.X += 4;
            }

            return new CustomPopupPlacement[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }

    }
}
