/*
 * Builds the "show" filter panel: a list with an "All files" entry followed by one entry per
 * top-level folder of the session's structured files, plus two check boxes for hiding system files
 * and duplicates. UpdateControls rebuilds the list each time the control is shown and restores the
 * previous folder selection from FilterProperties.ObjectValue. Selection and check box changes
 * write straight into the shared FilterProperties object, then call ApplyAction, which decides
 * whether the filter counts as active. Event handlers are detached while the controls are filled
 * in code and attached again afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using AT.MIN;
using DD.Resources.Strings;
using DD.Views;
using DDCore;

namespace DD.UserControls;

/*
 * Summary: The filter by drive or folder
 * 
 */

public partial class FilterShow : FilterBaseView
{
    #region Public Defination

    /// <summary>
    /// Backing dependency property for SelectedItem, the list entry that ApplyAction inspects.
    /// </summary>
    public static DependencyProperty SelectedItemProperty =
        DependencyProperty.Register("SelectedItem", typeof(ShowItem), typeof(FilterShow));

    /// <summary>
    /// Backing dependency property holding the list entries that UpdateControls rebuilds.
    /// </summary>
    public static DependencyProperty ItemsCollectionProperty =
        DependencyProperty.Register("ItemsCollection", typeof(ObservableCollection<ShowItem>),
            typeof(FilterShow));

    public ShowItem SelectedItem
    {
        get => (ShowItem)GetValue(SelectedItemProperty);
        set
        {
            SetValue(SelectedItemProperty, value);
            OnPropertyChanged("SelectedItem");
        }
    }

    public ObservableCollection<ShowItem> ItemsCollection
    {
        get => (ObservableCollection<ShowItem>)GetValue(ItemsCollectionProperty);
        set
        {
            SetValue(ItemsCollectionProperty, value);
            OnPropertyChanged("ItemsCollection");
        }
    }

    #endregion

    #region Initializers

    public FilterShow(FilterObject obj)
    {
        InitializeComponent();
        FilterProperties = obj;
    }

    #endregion

    #region Public Methods

    public override void ShowingControl(object sender, EventArgs args)
    {
        base.ShowingControl(sender, args);
        UpdateControls();
    }

    public override void ClosingControl(object sender, EventArgs args)
    {
        base.ClosingControl(sender, args);

        // Detaches the handlers that UpdateControls attached, so a closed control no longer writes
        // into FilterProperties.
        lvMethods.SelectionChanged -= new SelectionChangedEventHandler(ListBox_SelectionChanged);
        chkSystemFiles.Checked -= new RoutedEventHandler(CheckBox_Checked);
        chkSystemFiles.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
        chkDuplicates.Checked -= new RoutedEventHandler(CheckBox_Checked);
        chkDuplicates.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
    }

    // Sets the filter active state and positive filter for the listview content
    public override void ApplyAction(object sender, EventArgs args)
    {
        // The filter is active when it differs from the defaults that ResetControl sets. For
        // example, with "All files" selected (ObjectValue null), hide-system checked and
        // duplicates unchecked, it is inactive. Unchecking hide-system alone makes it active.
        if (FilterProperties.isHideDuplicates || !FilterProperties.isHideSystem || (SelectedItem != null && SelectedItem.ObjectValue != null))
            FilterProperties.isActive = true;
        else
            FilterProperties.isActive = false;

        base.ApplyAction(sender, args);
    }

    public override void Init()
    {
        base.Init();
    }

    #endregion

    #region Internal Methods

    public override void ResetControl(object sender, EventArgs args)
    {
        // Index 0 is always the "All files" entry that UpdateControls adds first.
        lvMethods.SelectedIndex = 0;
        if (ItemsCollection != null && ItemsCollection.Count > 0)
            SelectedItem = ItemsCollection[0];

        // Defaults: hide system files, show duplicates, no folder chosen. ApplyAction treats
        // exactly this combination as inactive.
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
        base.ResetAction(sender, args);
    }

    private void UpdateControls()
    {
        // Handlers are removed first so the code-driven selection and IsChecked changes below do
        // not reach the handlers and call ApplyAction midway through the rebuild. Removing them
        // first also keeps repeated showings from attaching them twice.
        chkSystemFiles.Checked -= new RoutedEventHandler(CheckBox_Checked);
        chkSystemFiles.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
        chkDuplicates.Checked -= new RoutedEventHandler(CheckBox_Checked);
        chkDuplicates.Unchecked -= new RoutedEventHandler(CheckBox_Checked);
        lvMethods.SelectionChanged -= new SelectionChangedEventHandler(ListBox_SelectionChanged);

        ItemsCollection = new ObservableCollection<ShowItem>();

        // All files
        ShowItem item2 = new ShowItem();
        item2.Label = Default_aspx.msg1001;
        item2.Count = SessionManager.shared.structuredFiles().allCount.ToString();
        item2.IsEnabled = FilterProperties.EnableItems;
        ItemsCollection.Add(item2);


        var Folder = SessionManager.shared.structuredFiles();
        lvMethods.SelectedIndex = 0;

        // Only folder children become entries; files at the top level are skipped.
        for (var i = 0L; i < (long)Folder.childrenCount; i++)
        {
            var item = (AbstractFSObject)Folder.childAtIndex(i);
            if (item.IsFolder)
            {
                var fldr = item as AbstractFolder;

                item2 = new ShowItem();
                var s = fldr.fileName;
                // Backslashes are stripped for display, e.g. a name "Docs\" shows as "Docs".
                s = s.Replace("\\", "");
                item2.Label = s;
                item2.ObjectValue = fldr;
                item2.Count = fldr.allCount.ToString();
                item2.IsEnabled = FilterProperties.EnableItems;
                ItemsCollection.Add(item2);

                // ObjectValue holds the ShowItem stored by ListBox_SelectionChanged. Because this
                // list is rebuilt, the old entry is matched to a new one by folder fileName rather
                // than by reference.
                if (FilterProperties.ObjectValue != null && FilterProperties.EnableItems)
                {
                    var sItem = (ShowItem)FilterProperties.ObjectValue;
                    if (sItem.ObjectValue != null &&
                        ((AbstractFolder)sItem.ObjectValue).fileName == item.fileName)
                    {
                        lvMethods.SelectedItem = item2;
                        if (!FilterProperties.isActive)
                            FilterProperties.isActive = true;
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

    #endregion

    #region Event Handlers

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        // Both Checked and Unchecked route here, so IsChecked already holds the new state.
        var val = ((CheckBox)sender).IsChecked.Value;
        if (sender == this.chkDuplicates)
            FilterProperties.isHideDuplicates = val;
        if (sender == this.chkSystemFiles)
            FilterProperties.isHideSystem = val;
        ApplyAction(this, e);
    }

    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Stores the whole selected ShowItem, which UpdateControls later unpacks to restore the
        // selection.
        FilterProperties.ObjectValue = lvMethods.SelectedItem;
        ApplyAction(this, e);
    }

    #endregion
}
