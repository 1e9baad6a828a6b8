/*
 * A filter panel that lists the root of the session's structured file tree as an "all" entry
 * followed by one entry per top-level folder, plus two check boxes for hiding system files and
 * duplicates. Each time the panel is shown, UpdateControls rebuilds the list and restores the
 * previous choice from the shared FilterObject. Selection and check-box changes write into that
 * FilterObject and call ApplyAction at once, which decides whether the filter counts as active.
 * Event handlers are detached while controls are filled in code and again on closing, so only user
 * changes trigger ApplyAction.
 */
using Microsoft.Win32;
using System;
using DD.Views;
using DDCore;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace DD.UserControls
{
    /// <summary>
    /// Логика взаимодействия для FilterShow.xaml
    /// </summary>
    public partial class FilterShow : FilterBaseView
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(ShowItem), typeof(FilterShow));
        public static readonly DependencyProperty ItemsCollectionProperty = DependencyProperty.Register("ItemsCollection", typeof(ObservableCollection<ShowItem>), typeof(FilterShow));

        /// <summary>
        /// The FilterObject is kept as FilterProperties; every handler below reads and writes its
        /// state through it.
        /// </summary>
        public FilterShow(FilterObject obj) : base()
        {
            InitializeComponent();
            FilterProperties = obj;
        }

        public override void ShowingControl(object sender, EventArgs args)
        {
            base.ShowingControl(sender,args);
            // The list is rebuilt on every show, so folder counts and names reflect the current
            // tree.
            UpdateControls();
        }

        public override void ClosingControl(object sender, EventArgs args)
        {
            base.ClosingControl(sender,args);
            // Detaching here keeps ListBox_SelectionChanged and CheckBox_Checked from running
            // while the panel is closed.
            lvMethods.SelectionChanged -= new SelectionChangedEventHandler(ListBox_SelectionChanged);
            chkSystemFiles.Checked -= new RoutedEventHandler(CheckBox_Checked);
            chkSystemFiles.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
            chkDuplicates.Checked -= new RoutedEventHandler(CheckBox_Checked);
            chkDuplicates.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
        }

        public ShowItem SelectedItem
        {
            get { return (ShowItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); OnPropertyChanged("SelectedItem"); }
        }

        public ObservableCollection<ShowItem> ItemsCollection
        {
            get { return (ObservableCollection<ShowItem>)GetValue(ItemsCollectionProperty); }
            set { SetValue(ItemsCollectionProperty, value); OnPropertyChanged("ItemsCollection"); }
        }

        private void UpdateControls()
        {
            // Handlers are removed first so that setting SelectedIndex, SelectedItem and IsChecked
            // below does not fire ApplyAction; removing before re-adding also keeps repeated shows
            // from attaching the same handler twice.
            chkSystemFiles.Checked -= new RoutedEventHandler(CheckBox_Checked);
            chkSystemFiles.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
            chkDuplicates.Checked -= new RoutedEventHandler(CheckBox_Checked);
            chkDuplicates.Unchecked -= new RoutedEventHandler(CheckBox_Checked);

            lvMethods.SelectionChanged -= new SelectionChangedEventHandler(ListBox_SelectionChanged);

            ItemsCollection = new ObservableCollection<ShowItem>();
            // The first entry stands for all files: it has no ObjectValue, and its count is the
            // root's allCount.
            ShowItem li = new ShowItem();
            li.Label = DD.Resources.Strings.Default_aspx.msg1001;
            li.Count = DDCore.SessionManager.shared.structuredFiles().allCount.ToString();
            li.IsEnabled = FilterProperties.EnableItems;
            ItemsCollection.Add(li);

            AbstractFolder Afold = DDCore.SessionManager.shared.structuredFiles();
            // Defaults to the "all" entry; the loop may replace this with a folder that matches
            // the stored choice.
            lvMethods.SelectedIndex = 0;
            for (int i = 0; i < Afold.childrenCount; i++)
            {
                AbstractFSObject fso = Afold.childAtIndex(i);
                // Only folder children of the root become entries; backslashes are stripped from
                // their names for display.
                if (fso.IsFolder)
                {
                    AbstractFolder fld = fso as AbstractFolder;
                    li = new ShowItem();
                    string s = fld.fileName;
                    s = s.Replace("\\", "");
                    li.Label = s;
                    li.ObjectValue = fld;
                    li.Count = fld.allCount.ToString();
                    li.IsEnabled = FilterProperties.EnableItems;
                    ItemsCollection.Add(li);
                    if (FilterProperties.ObjectValue != null)
                    {
                        if (FilterProperties.EnableItems)
                        {
                            ShowItem fvalue = (ShowItem)FilterProperties.ObjectValue;
                            if (fvalue.ObjectValue != null)
                            {
                                // Items are matched by folder fileName, not by reference, because
                                // every show creates new ShowItem objects; a match reselects the
                                // folder and marks the filter active.
                                if (((AbstractFolder)fvalue.ObjectValue).fileName == fso.fileName)
                                {
                                    lvMethods.SelectedItem = li;
                                    if (!FilterProperties.isActive)
                                    {
                                        FilterProperties.isActive = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            chkSystemFiles.IsChecked = FilterProperties.isHideSystem;
            chkDuplicates.IsChecked = FilterProperties.isHideDuplicates;

            lvMethods.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            chkDuplicates.Checked += new RoutedEventHandler(CheckBox_Checked);
            chkDuplicates.Unchecked += new RoutedEventHandler(CheckBox_Checked);
            chkSystemFiles.Checked += new RoutedEventHandler(CheckBox_Checked);
            chkSystemFiles.Unchecked += new RoutedEventHandler(CheckBox_Checked);
        }

        public override void ApplyAction(object sender, EventArgs args)
        {
            // The filter is active when duplicates are hidden, when system files are shown (reset
            // makes hiding the default), or when a folder entry is selected; the "all" entry has a
            // null ObjectValue and does not count.
            if (FilterProperties.isHideDuplicates || !FilterProperties.isHideSystem || (SelectedItem != null && SelectedItem.ObjectValue != null))
            {
                FilterProperties.isActive = true;
            }
            else
            {
                FilterProperties.isActive = false;
            }
            base.ApplyAction(sender, args);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void ResetControl(object sender, EventArgs args)
        {
            lvMethods.SelectedIndex = 0;
            if (ItemsCollection != null && ItemsCollection.Count > 0)
            {
                SelectedItem = ItemsCollection[0];
            }
            // ObjectValue is cleared after the selection change above, so any value stored by
            // ListBox_SelectionChanged during reset is overwritten with null.
            FilterProperties.isHideSystem = true;
            FilterProperties.isHideDuplicates = false;
            FilterProperties.isActive = false;
            FilterProperties.ObjectValue = null;
            chkSystemFiles.IsChecked = FilterProperties.isHideSystem;
            chkDuplicates.IsChecked = FilterProperties.isHideDuplicates;
            base.ResetControl(sender, args);
        }

        public override void ResetAction(object sender, EventArgs args)
        {
            base.ResetAction(sender,args);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Both Checked and Unchecked go to this handler, so the new state is read from the
            // sender and routed to the matching flag.
            Boolean ischecked = (Boolean)((CheckBox)sender).IsChecked;
            if (sender == chkDuplicates)
            {
                FilterProperties.isHideDuplicates = ischecked;
            }
            if (sender == chkSystemFiles)
            {
                FilterProperties.isHideSystem = ischecked;
            }
            this.ApplyAction(this, e);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The whole ShowItem is stored, not the folder; UpdateControls casts it back to
            // ShowItem and compares the folder in its ObjectValue.
            FilterProperties.ObjectValue = lvMethods.SelectedItem;
            ApplyAction(this, e);
        }
    }
}
