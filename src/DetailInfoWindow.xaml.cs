/*
 * Shows the details of one disk, partition or volume held in CurrentItem, which the caller must
 * set before calling UpdateInfo. UpdateInfo fills the header text, icon and title, then
 * SetGeneralInfo builds a list of expandable DetailedInfo groups and binds it to lvInfo. The first
 * group describes the disk itself, or the first parent disk when the item is a partition or
 * logical volume. RAID metadata, when present, replaces the hardware rows through
 * SetRaidExtraInfo. MoreInfo adds one collapsed group for each child or for the volume itself, and
 * closing the window raises CloseEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using AT.MIN;
using DD.classes;
using DD.Properties;
using DD.Resources.Strings;
using DDCore;
using DiskDrill;
using Strings = DD.Resources.Strings.Default_aspx;

namespace DD
{
    public partial class DetailInfoWindow : Window
    {
        /// <summary>
        /// Raised from Window_Closing with CurrentItem as the sender, so a subscriber can tell
        /// which item's window is closing.
        /// </summary>
        public System.EventHandler? CloseEvent;

        public DetailInfoWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Read without a null check by UpdateInfo and SetGeneralInfo, so it has to be assigned
        /// before either one runs.
        /// </summary>
        public DiskInfoWrapper CurrentItem { get; set; }

        /// <summary>
        /// Rebuilds every visible field from CurrentItem, so calling it again after changing
        /// CurrentItem refreshes the whole window.
        /// </summary>
        public void UpdateInfo()
        {
            this.lblName.Text = CurrentItem.dInfo.label;
            this.lblName.ToolTip = CurrentItem.dInfo.label;
            this.imgIcon.Source = CurrentItem.ImageJumbo;

            // The localized format gets two arguments in order: the item's group name, then its
            // size string.
            string FoundIn = Localizer.LocalizeString("msg3505").sprintf(new object[]
                {
                    CurrentItem.GroupName,
                    CurrentItem.DiskSizeStr
                });
            lblInfo.Text = FoundIn;

            // Builds the grouped list before the title is set; the title depends only on the group
            // name.
            SetGeneralInfo();

            string title = Localizer.LocalizeString("msg2778").sprintf(new object[] { CurrentItem.GroupName });
            this.Title = title;
        }

        /// <summary>
        /// Appends RAID rows to the given group from the dictionary stored under
        /// "ExtraInfoRaidKey". The cast requires that value to be a ConcurrentDictionary&lt;string,
        /// object&gt;. The first two rows are always added, and every later row appears only when
        /// its key exists.
        /// </summary>
        private void SetRaidExtraInfo(DetailedInfo element, DiskInfo info)
        {
            ConcurrentDictionary<string, object> info2 = (ConcurrentDictionary<string, object>)info.extraInfo["ExtraInfoRaidKey"];
            element.Children.Add(new DetailedInfo()
            {
                Caption = Strings.msg2585,
                Value = Strings.msg2604,
                BorderLines = new Thickness(0, 0, 0, 1)
            });
            element.Children.Add(new DetailedInfo()
            {
                Caption = Strings.msg0055,
                Value = info.fsType.ToString(),
                BorderLines = new Thickness(0, 0, 0, 1)
            });
            // Each optional key adds its own row, so a dictionary holding only "uuid" gives three
            // rows: the two fixed ones and the UUID.
            if (info2.ContainsKey("level"))
            {
                element.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg3401,
                    Value = info2["level"].ToString(),
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            if (info2.ContainsKey("type"))
            {
                element.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg2584,
                    Value = info2["type"].ToString(),
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            if (info2.ContainsKey("state"))
            {
                element.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg0359 + ":",
                    Value = info2["state"].ToString(),
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            // A count row needs both keys; if either one is missing, neither number is shown.
            if (info2.ContainsKey("foundDisks") && info2.ContainsKey("totalDisks"))
            {
                // For example, foundDisks 3 and totalDisks 4 give the text "3(4)".
                string strCount = $"{info2["foundDisks"]}({info2["totalDisks"]})";
                element.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg2830 + ":",
                    Value = strCount,
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            if (info2.ContainsKey("uuid"))
            {
                element.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg3500,
                    Value = info2["uuid"].ToString(),
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            // The size row is meant to close the group, so it is built with no bottom border,
            // unlike the rows above it that use a one-pixel bottom line as a divider.
            if (info.size > 0UL)
            {
                element.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg0051,
                    Value = info.size.StringFromSize(),
                    BorderLines = new Thickness(0)
                });
            }
        }

        /// <summary>
        /// Builds the list bound to lvInfo: first an expanded "General" group, then collapsed
        /// groups from MoreInfo that depend on CurrentItem.GroupOrder.
        /// </summary>
        private void SetGeneralInfo()
        {
            List<DetailedInfo> source = new List<DetailedInfo>();
            DiskInfo diskInfo = CurrentItem.dInfo;
            // This group carries CurrentItem in Info and hides the button that opens an info
            // window, since it already describes the current item.
            DetailedInfo rootInfo = new()
            {
                Caption = "General",
                IsExpanded = true,
                IsInfoRow = false,
                ButtonShowInfoWindowVisible = false,
                Info = CurrentItem
            };
            // For partitions and logical volumes with at least one parent, the General group
            // describes the first parent disk. The volume's own details are added later by
            // MoreInfo.
            if (CurrentItem.dInfo != null && CurrentItem.dInfo.parents != null && CurrentItem.dInfo.parents.Count<DiskInfo>() > 0 && (CurrentItem.GroupOrder == DiskTypeGroup.DTGLogicalVolumes || CurrentItem.GroupOrder == DiskTypeGroup.DTGPartitions))
            {
                diskInfo = CurrentItem.dInfo.parents.First<DiskInfo>();
            }
            // When RAID metadata is present, it replaces all the hardware fields below; the two
            // cases are never mixed.
            if (diskInfo.extraInfo.ContainsKey("ExtraInfoRaidKey"))
            {
                SetRaidExtraInfo(rootInfo, diskInfo);
            }
            else
            {
                // Each hardware property adds a row only when it is non-null, so the number of
                // rows differs from one device to another.
                if (diskInfo.productId != null)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg0046,
                        Value = diskInfo.productId,
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                if (diskInfo.serial != null)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg2095,
                        Value = diskInfo.serial,
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                if (diskInfo.vendor != null)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg0058,
                        Value = diskInfo.vendor,
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                if (diskInfo.bus != null)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg0048,
                        Value = diskInfo.bus,
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                if (diskInfo.productRevision != null)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg0049,
                        Value = diskInfo.productRevision,
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                if (diskInfo.size > 0UL)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg0051,
                        Value = diskInfo.size.StringFromSize(),
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                // A negative physical number is treated as "none" and left out; zero is shown.
                if (diskInfo.physicalNumber >= 0)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg2582,
                        Value = diskInfo.physicalNumber.ToString(),
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
                // Shows how many children the disk has, not their details; those come from
                // MoreInfo for hardware disks and images.
                if (diskInfo.children.Length != 0)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg0056,
                        Value = diskInfo.children.Length.ToString(),
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
            }
            // Removes the divider from whichever row ended up last, because optional rows make the
            // last one unknown in advance.
            rootInfo.Children[rootInfo.Children.Count - 1].BorderLines = new Thickness(0);
            source.Add(rootInfo);
            // Hardware disks and mounted images get one collapsed group per child, each captioned
            // with that child's label.
            if (CurrentItem.GroupOrder == DiskTypeGroup.DTGHardwareDisks || CurrentItem.GroupOrder == DiskTypeGroup.DTGMountedImages)
            {
                for (int i = 0; i < CurrentItem.dInfo.children.Count<DiskInfo>(); i++)
                {
                    source.Add(MoreInfo(CurrentItem.dInfo.children[i], CurrentItem.dInfo.children[i].label));
                }
            }
            // Partitions and volumes add one group for the item itself. The empty label makes
            // MoreInfo use its default caption.
            if (CurrentItem.GroupOrder == DiskTypeGroup.DTGLogicalVolumes || CurrentItem.GroupOrder == DiskTypeGroup.DTGPartitions)
            {
                source.Add(MoreInfo(CurrentItem.dInfo, ""));
            }
            lvInfo.ItemsSource = source;
        }

        /// <summary>
        /// Builds a collapsed group for one DiskInfo. The file system type and offset are always
        /// shown, and the path, size and free space are shown when they apply.
        /// </summary>
        private DetailedInfo MoreInfo(DiskInfo info, string label)
        {
            DetailedInfo rootInfo = new()
            {
                Caption = label,
                IsExpanded = false,
                IsInfoRow = false
            };
            // An empty label falls back to a localized default caption. A null label would fail at
            // the Length check.
            if (rootInfo.Caption.Length == 0)
            {
                rootInfo.Caption = Strings.msg2712;
            }
            // A RAID member shows only its RAID rows and returns before the last-row border fix
            // below.
            if (info.extraInfo.ContainsKey("ExtraInfoRaidKey"))
            {
                this.SetRaidExtraInfo(rootInfo, info);
                return rootInfo;
            }
            rootInfo.Children.Add(new DetailedInfo()
            {
                Caption = Strings.msg0055,
                Value = info.fsType.ToString(),
                BorderLines = new Thickness(0, 0, 0, 1)
            });
            rootInfo.Children.Add(new DetailedInfo()
            {
                Caption = Strings.msg0641,
                Value = info.offset.ToString(),
                BorderLines = new Thickness(0, 0, 0, 1)
            });
            // DTSLR items show DevicePath, and all other types show VolumeDosPath, under the same
            // caption. An empty or null path adds no row.
            if (info.diskType == DiskType.DTSLR)
            {
                if (info.DevicePath != null && info.DevicePath.Length > 0)
                {
                    rootInfo.Children.Add(new DetailedInfo()
                    {
                        Caption = Strings.msg2489,
                        Value = info.DevicePath,
                        BorderLines = new Thickness(0, 0, 0, 1)
                    });
                }
            }
            else if (info.VolumeDosPath != null && info.VolumeDosPath.Length > 0)
            {
                rootInfo.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg2489,
                    Value = info.VolumeDosPath,
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            if (info.size > 0UL)
            {
                rootInfo.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg0051,
                    Value = info.size.StringFromSize(),
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            // Free space appears only when it differs from the size. For example, size 500 GB with
            // freeSize 500 GB omits the row, while freeSize 0 with size 500 GB shows it.
            if (info.freeSize != info.size)
            {
                rootInfo.Children.Add(new DetailedInfo()
                {
                    Caption = Strings.msg0052,
                    Value = info.freeSize.StringFromSize(),
                    BorderLines = new Thickness(0, 0, 0, 1)
                });
            }
            // Same last-row divider removal as in SetGeneralInfo; the fixed file system and offset
            // rows make sure at least one row exists here.
            rootInfo.Children[rootInfo.Children.Count - 1].BorderLines = new Thickness(0);
            return rootInfo;
        }

        /// <summary>
        /// Never cancels the close; it only notifies subscribers, passing a new EventArgs each
        /// time.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.CloseEvent?.Invoke(CurrentItem, new EventArgs());
        }
    }
}
