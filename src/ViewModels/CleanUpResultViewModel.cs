/*
 * Backs the cleanup scan results screen: WPF dependency properties hold the folder shown in the
 * treemap, the current selection, the preview sidebar, the legend colours and the large-file
 * categories, and the view binds to them. Setting RootFolder is the central step. It resets the
 * selection, refreshes labels and colours through UpdateProperties, syncs the sidebar list and
 * breadcrumb control on ResultView, and redraws the treemap tiles. Scan data comes from
 * Global.Instance.CleanupScanner, and back and forward history lives in the base class's
 * BackwardFolders and ForwardFolders lists, with the current folder pushed before each
 * ResultView.SwitchToFolder call. ResultView must be assigned before RootFolder, SelectedItem or a
 * null PreviewFolder is set, because those setters reach into the view.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DD.classes.Cleanup;
using DD.classes;
using DDCore;
using System.Windows.Media;
using DD.Resources.Strings;
using DiskDrill.GA;
using DD.Views;

namespace DD.ViewModels;

public class CleanUpResultViewModel : BaseViewModel {
    /// <summary>
    /// Each field registers a dependency property with this class as owner; the CLR wrappers
    /// further down store values through SetValue and then raise the base class's OnPropertyChanged
    /// with a name string.
    /// </summary>
    public static DependencyProperty MenuShowInExplorerEnabledProperty = DependencyProperty.Register("MenuShowInExplorerEnabled", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty MenuMoveToTrashEnabledProperty = DependencyProperty.Register("MenuMoveToTrashEnabled", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty MenuShowPreviewEnabledProperty = DependencyProperty.Register("MenuShowPreviewEnabled", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty RootFolderNameProperty = DependencyProperty.Register("RootFolderName", typeof(string), typeof(CleanUpResultViewModel));
    public static DependencyProperty RootFolderImageProperty = DependencyProperty.Register("RootFolderImage", typeof(ImageSource), typeof(CleanUpResultViewModel));
    public static DependencyProperty RootFolderInfoProperty = DependencyProperty.Register("RootFolderInfo", typeof(string), typeof(CleanUpResultViewModel));
    public static DependencyProperty RootFolderProperty = DependencyProperty.Register("RootFolder", typeof(ExistingFolder), typeof(CleanUpResultViewModel));
    /// <summary>
    /// The default List is one instance created at registration, so every instance that never
    /// assigns SelectedItems reads and mutates that same list through Clear, Add and Remove.
    /// </summary>
    public static DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(List<AbstractFSObject>), typeof(CleanUpResultViewModel), new PropertyMetadata(new List<AbstractFSObject>()));
    public static DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(AbstractFSObject), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewFolderInfoProperty = DependencyProperty.Register("PreviewFolderInfo", typeof(string), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewFolderProperty = DependencyProperty.Register("PreviewFolder", typeof(ExistingFolder), typeof(CleanUpResultViewModel));
    public static DependencyProperty SelectedProgressValueProperty = DependencyProperty.Register("SelectedProgressValue", typeof(double), typeof(CleanUpResultViewModel));
    public static DependencyProperty DropPanelActiveProperty = DependencyProperty.Register("DropPanelActive", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty SelectedInfoStringProperty = DependencyProperty.Register("SelectedInfoString", typeof(string), typeof(CleanUpResultViewModel));
    public static DependencyProperty DragDropTargetLabelProperty = DependencyProperty.Register("DragDropTargetLabel", typeof(string), typeof(CleanUpResultViewModel));
    public static DependencyProperty RemoveEnabledProperty = DependencyProperty.Register("RemoveEnabled", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty RemoveTitleProperty = DependencyProperty.Register("RemoveTitle", typeof(string), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewImageProperty = DependencyProperty.Register("PreviewImage", typeof(ImageSource), typeof(CleanUpResultViewModel));
    public static DependencyProperty HasParentdProperty = DependencyProperty.Register("HasParent", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty BreadCrumbsVisibilityProperty = DependencyProperty.Register("BreadCrumbsVisibility", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty LargeItemsControlVisibilityProperty = DependencyProperty.Register("LargeItemsControlVisibility", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty MoreLargeVisibilityProperty = DependencyProperty.Register("MoreLargeVisibility", typeof(bool), typeof(CleanUpResultViewModel));
    public static DependencyProperty LargeFoldersProperty = DependencyProperty.Register("LargeFolders", typeof(List<ExistingFolder>), typeof(CleanUpResultViewModel));
    /// <summary>
    /// A change to SelectedLargeFolder runs OnSelectedLargeFolderChanged, which moves the treemap
    /// root to the chosen category while in large-files mode.
    /// </summary>
    public static DependencyProperty SelectedLargeFolderProperty = DependencyProperty.Register("SelectedLargeFolder", typeof(ExistingFolder), typeof(CleanUpResultViewModel), new PropertyMetadata(null, OnSelectedLargeFolderChanged));
    public static DependencyProperty EmptyFolderVisibilityProperty = DependencyProperty.Register("EmptyFolderVisibility", typeof(bool), typeof(CleanUpResultViewModel));
    /// <summary>
    /// Starts as msg3618, the same string MainSegmentedControlSelectionChanged restores for index
    /// 0; any other index switches it to msg3654.
    /// </summary>
    public static DependencyProperty EmptyFolderLabelProperty = DependencyProperty.Register("EmptyFolderLabel", typeof(string), typeof(CleanUpResultViewModel), new PropertyMetadata(Default_aspx.msg3618));
    public static DependencyProperty LargeFoldersMenuCheckedProperty = DependencyProperty.Register("LargeFoldersMenuChecked", typeof(bool), typeof(CleanUpResultViewModel));
    /// <summary>
    /// The six legend colours for the current root are always written together by SetColor.
    /// </summary>
    public static DependencyProperty TopRightColorProperty = DependencyProperty.Register("TopRightColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty MiddleRightColorProperty = DependencyProperty.Register("MiddleRightColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty BottomRightColorProperty = DependencyProperty.Register("BottomRightColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty TopLeftColorProperty = DependencyProperty.Register("TopLeftColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty MiddleLeftColorProperty = DependencyProperty.Register("MiddleLeftColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty BottomLeftColorProperty = DependencyProperty.Register("BottomLeftColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    /// <summary>
    /// The six preview sidebar colours are written together by SetPreviewColor. They are kept apart
    /// from the legend colours so the preview can show a different folder's size class.
    /// </summary>
    public static DependencyProperty PreviewTopRightColorProperty = DependencyProperty.Register("PreviewTopRightColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewMiddleRightColorProperty = DependencyProperty.Register("PreviewMiddleRightColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewBottomRightColorProperty = DependencyProperty.Register("PreviewBottomRightColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewTopLeftColorProperty = DependencyProperty.Register("PreviewTopLeftColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewMiddleLeftColorProperty = DependencyProperty.Register("PreviewMiddleLeftColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));
    public static DependencyProperty PreviewBottomLeftColorProperty = DependencyProperty.Register("PreviewBottomLeftColor", typeof(System.Windows.Media.Color), typeof(CleanUpResultViewModel));

    /// <summary>
    /// Reads the global scanner on every access, so after HomeAction sets
    /// Global.Instance.CleanupScanner to null this property returns null for the rest of this
    /// instance's life.
    /// </summary>
    CleanupScanner scanner { get { return Global.Instance.CleanupScanner; } }
    /// <summary>
    /// One-shot flag: when true, the next RootFolder assignment skips TreeMap.UpdateTiles and
    /// clears the flag, so only that single redraw is suppressed.
    /// </summary>
    bool PreventUpdateTreeMap;
    /// <summary>
    /// Folder shown in the breadcrumb view, saved when the segmented control leaves index 0 and put
    /// back as RootFolder when it returns to 0.
    /// </summary>
    ExistingFolder defaultRootFolder;

    /// <summary>
    /// When false, HomeAction leaves without asking through ShowExitMessage. It is cleared after a
    /// source disconnect or removal of the scanned disk, when the offline message has already been
    /// shown.
    /// </summary>
    bool ShowExitAlert { get; set; } = true;

    public bool MenuShowInExplorerEnabled {
        get => (bool)GetValue(MenuShowInExplorerEnabledProperty);
        set { SetValue(MenuShowInExplorerEnabledProperty, value); OnPropertyChanged("MenuShowInExplorerEnabledProperty"); }
    }

    public bool MenuMoveToTrashEnabled {
        get => (bool)GetValue(MenuMoveToTrashEnabledProperty);
        set { SetValue(MenuMoveToTrashEnabledProperty, value); OnPropertyChanged("MenuShowInExplorerEnabledProperty"); }
    }

    public bool MenuShowPreviewEnabled {
        get => (bool)GetValue(MenuShowPreviewEnabledProperty);
        set { SetValue(MenuShowPreviewEnabledProperty, value); OnPropertyChanged("MenuShowPreviewEnabledProperty"); }
    }

    public string RootFolderName {
        get => (string)GetValue(RootFolderNameProperty);
        set { SetValue(RootFolderNameProperty, value); OnPropertyChanged("RootFolderNameProperty"); }
    }

    public ImageSource RootFolderImage {
        get => (ImageSource)GetValue(RootFolderImageProperty);
        set { SetValue(RootFolderImageProperty, value); OnPropertyChanged("RootFolderImageProperty"); }
    }

    public string RootFolderInfo {
        get => (string)GetValue(RootFolderInfoProperty);
        set { SetValue(RootFolderInfoProperty, value); OnPropertyChanged("RootFolderInfoProperty"); }
    }

    /// <summary>
    /// Assigning a folder drives the whole screen, and the order of the steps below matters: the
    /// old selection is cleared while the treemap still holds the old tiles, the value is stored
    /// before UpdateProperties reads it, and the view's handlers are detached while view state is
    /// rewritten.
    /// </summary>
    public ExistingFolder RootFolder {
        get => (ExistingFolder)GetValue(RootFolderProperty);
        set {
            // Runs the SelectedItem setter: unless Ctrl is held, it clears the sidebar selection
            // and unmarks the old folder's tiles through ResetSelectedItems before the treemap is
            // pointed at the new folder.
            SelectedItem = null;
            // value must not be null: fileName, parent and children are all read from it without
            // checks.
            RootFolderImage = IconReader.GetJumboFolderIcon(value.fileName, false).Icon2ImageSource();
            SetValue(RootFolderProperty, value);
            OnPropertyChanged("RootFolderProperty");
            // UpdateProperties reads RootFolder through GetValue, so it has to follow SetValue.
            UpdateProperties();
            // The view's selection handler is detached so that clearing the sidebar selection and
            // refreshing its items does not feed back into selection logic. It is reattached after
            // the treemap update.
            ResultView.SideBarListView.SelectionChanged -= ResultView.SideBarListView_SelectionChanged;
            ResultView.SideBarListView.SelectedIndex = -1;
            ResultView.bcCurrentPath.SelectedItem = value.fileName;
            SelectedItems.Clear();
            HasParent = (value.parent != null);
            ResultView.SideBarListView.Items.Refresh();
            // The treemap takes the new root as its data, with AlwaysRescale switched off before
            // any redraw.
            ResultView.TreeMap.DataList = RootFolder;
            ResultView.TreeMap.AlwaysRescale = false;
            // Example: on entering large-files mode PreventUpdateTreeMap is true, so this
            // assignment skips the redraw and resets the flag. The next assignment then redraws as
            // usual.
            if (PreventUpdateTreeMap == false)
                ResultView.TreeMap.UpdateTiles();
            else
                PreventUpdateTreeMap = false;
            ResultView.SideBarListView.SelectionChanged += ResultView.SideBarListView_SelectionChanged;
            // The breadcrumb path is written a second time with OnBreadCrumbClicked unsubscribed,
            // so any click event raised during this assignment is not handled as navigation.
            ResultView.bcCurrentPath.OnBreadCrumbClicked -= OnBreadCrumbClicked;
            ResultView.bcCurrentPath.SelectedItem = value.fileName;
            ResultView.bcCurrentPath.OnBreadCrumbClicked += OnBreadCrumbClicked;
            EmptyFolderVisibility = value.children.Count == 0;
        }
    }

    public List<AbstractFSObject> SelectedItems {
        get => (List<AbstractFSObject>)GetValue(SelectedItemsProperty);
        set { SetValue(SelectedItemsProperty, value); OnPropertyChanged("SelectedItemsProperty"); }
    }

    public AbstractFSObject SelectedItem {
        get => (AbstractFSObject)GetValue(SelectedItemProperty);
        // Supports multi-select: without either Ctrl key the previous selection is dropped first.
        // The tile's Mark then decides the result: a marked tile adds the object to SelectedItems
        // and becomes SelectedItem, and an unmarked tile removes it and stores null. When no tile
        // is found for the value, the stored SelectedItem is left unchanged. Example: with Ctrl
        // held, marking tile A and then tile B gives SelectedItems [A, B] and SelectedItem B.
        set {
            const Key keyCTRL = Key.LeftCtrl;
            const Key keyRightCTRL = Key.RightCtrl;
            TileView tileView = null;
            if (!Keyboard.IsKeyDown(keyCTRL) && !Keyboard.IsKeyDown(keyRightCTRL)) {
                ResultView.SideBarListView.SelectedItems.Clear();
                ResetSelectedItems();
            }
            // A null value raises the notifications here and still falls through to the tile
            // lookup and the notifications at the end.
            if (value == null) {
                OnPropertyChanged("SelectedItemsProperty");
                OnPropertyChanged("SelectedItemProperty");
            }
            tileView = TreeMapCanvas.GetViewForFSObject(value);
            if (tileView != null) {
                if (tileView.Mark) {
                    // Find compares references, so clicking an already selected tile does not add
                    // a duplicate.
                    if (SelectedItems.Find(x => x == value) == null) {
                        SelectedItems.Add(value);
                    }
                    // The sidebar selection is rebuilt from SelectedItems so both views show the
                    // same set.
                    foreach (AbstractFSObject item in SelectedItems) {
                        ResultView.SideBarListView.SelectedItems.Add(item);
                    }
                    SetValue(SelectedItemProperty, value);
                }
                else {
                    // Unmarking drops only this object, yet SelectedItem becomes null even when
                    // other items remain in SelectedItems.
                    SelectedItems.Remove(value);
                    value = null;
                    SetValue(SelectedItemProperty, null);
                }
            }
            OnPropertyChanged("SelectedItemsProperty");
            OnPropertyChanged("SelectedItemProperty");
        }
    }

    public string PreviewFolderInfo {
        get => (string)GetValue(PreviewFolderInfoProperty);
        set { SetValue(PreviewFolderInfoProperty, value); OnPropertyChanged("PreviewFolderInfoProperty"); }
    }

    public ExistingFolder PreviewFolder {
        get => (ExistingFolder)GetValue(PreviewFolderProperty);
        // A non-null folder sets the preview colours and info text from that folder's size class
        // and label. Null closes the preview sidebar and leaves PreviewFolderInfo as it was.
        set {
            SetValue(PreviewFolderProperty, value);
            if (value != null) {
                SetPreviewColor(value.SizeColor());
                PreviewFolderInfo = value.LabelInfo();
            }
            else {
                ResultView.ClosePreviewSidbarAnimation();
            }
            OnPropertyChanged("PreviewFolderProperty");
        }
    }

    public double SelectedProgressValue {
        get => (double)GetValue(SelectedProgressValueProperty);
        set { SetValue(SelectedProgressValueProperty, value); OnPropertyChanged("SelectedProgressValueProperty"); }
    }

    public bool DropPanelActive {
        get => (bool)GetValue(DropPanelActiveProperty);
        set { SetValue(DropPanelActiveProperty, value); OnPropertyChanged("DropPanelActive"); }
    }

    public string SelectedInfoString {
        get => (string)GetValue(SelectedInfoStringProperty);
        set { SetValue(SelectedInfoStringProperty, value); OnPropertyChanged("SelectedInfoStringProperty"); }
    }

    public string DragDropTargetLabel {
        get => (string)GetValue(DragDropTargetLabelProperty);
        set { SetValue(DragDropTargetLabelProperty, value); OnPropertyChanged("DragDropTargetLabelProperty"); }
    }

    public bool RemoveEnabled {
        get => (bool)GetValue(RemoveEnabledProperty);
        set { SetValue(RemoveEnabledProperty, value); OnPropertyChanged("SelectedInfoStringProperty"); }
    }

    public string RemoveTitle {
        get => (string)GetValue(RemoveTitleProperty);
        set { SetValue(RemoveTitleProperty, value); OnPropertyChanged("RemoveTitleProperty"); }
    }

    public ImageSource PreviewImage {
        get => (ImageSource)GetValue(PreviewImageProperty);
        set { SetValue(PreviewImageProperty, value); OnPropertyChanged("PreviewImageProperty"); }
    }

    public bool HasParent {
        get => (bool)GetValue(HasParentdProperty);
        set { SetValue(HasParentdProperty, value); OnPropertyChanged("HasParentdProperty"); }
    }

    public bool BreadCrumbsVisibility {
        get => (bool)GetValue(BreadCrumbsVisibilityProperty);
        set { SetValue(BreadCrumbsVisibilityProperty, value); OnPropertyChanged("BreadCrumbsVisibilityProperty"); }
    }

    public bool LargeItemsControlVisibility {
        get => (bool)GetValue(LargeItemsControlVisibilityProperty);
        set { SetValue(LargeItemsControlVisibilityProperty, value); OnPropertyChanged("LargeItemsControlVisibilityProperty"); }
    }

    public bool MoreLargeVisibility {
        get => (bool)GetValue(MoreLargeVisibilityProperty);
        set { SetValue(MoreLargeVisibilityProperty, value); OnPropertyChanged("MoreLargeVisibilityProperty"); }
    }

    public List<ExistingFolder> LargeFolders {
        get => (List<ExistingFolder>)GetValue(LargeFoldersProperty);
        set { SetValue(LargeFoldersProperty, value); OnPropertyChanged("LargeFoldersProperty"); }
    }

    public ExistingFolder SelectedLargeFolder {
        get => (ExistingFolder)GetValue(SelectedLargeFolderProperty);
        set { SetValue(SelectedLargeFolderProperty, value); OnPropertyChanged("SelectedLargeFolderProperty"); }
    }
    /// <summary>
    /// Switches the root only in large-files mode (viewMode 1) and only when the chosen category
    /// differs from the current root, which avoids reassigning and redrawing the same folder. In
    /// mode 0 a change of category is stored without affecting the treemap.
    /// </summary>
    public static void OnSelectedLargeFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        CleanUpResultViewModel vm = d as CleanUpResultViewModel;
        if (vm.viewMode == 1 && vm.SelectedLargeFolder != null && vm.RootFolder != vm.SelectedLargeFolder) {
            vm.RootFolder = vm.SelectedLargeFolder;
        }
    }

    public bool EmptyFolderVisibility
    {
        get => (bool)GetValue(EmptyFolderVisibilityProperty);
        set { SetValue(EmptyFolderVisibilityProperty, value); OnPropertyChanged("EmptyFolderVisibilityProperty"); }
    }

    public string EmptyFolderLabel
    {
        get => (string)GetValue(EmptyFolderLabelProperty);
        set { SetValue(EmptyFolderLabelProperty, value); OnPropertyChanged("EmptyFolderLabelProperty"); }
    }
    
    public bool LargeFoldersMenuChecked {
        get => (bool)GetValue(LargeFoldersMenuCheckedProperty);
        set { SetValue(LargeFoldersMenuCheckedProperty, value); OnPropertyChanged("LargeFoldersMenuCheckedProperty"); }
    }

    #region Colors LegendView
    public System.Windows.Media.Color TopRightColor {
        get => (System.Windows.Media.Color)GetValue(TopRightColorProperty);
        set { SetValue(TopRightColorProperty, value); OnPropertyChanged("TopRightColorProperty"); }
    }
    public System.Windows.Media.Color MiddleRightColor {
        get => (System.Windows.Media.Color)GetValue(MiddleRightColorProperty);
        set { SetValue(MiddleRightColorProperty, value); OnPropertyChanged("MiddleRightColorProperty"); }
    }
    public System.Windows.Media.Color BottomRightColor {
        get => (System.Windows.Media.Color)GetValue(BottomRightColorProperty);
        set { SetValue(BottomRightColorProperty, value); OnPropertyChanged("BottomRightColorProperty"); }
    }
    public System.Windows.Media.Color TopLeftColor {
        get => (System.Windows.Media.Color)GetValue(TopLeftColorProperty);
        set { SetValue(TopLeftColorProperty, value); OnPropertyChanged("TopLeftColorProperty"); }
    }
    public System.Windows.Media.Color MiddleLeftColor {
        get => (System.Windows.Media.Color)GetValue(MiddleLeftColorProperty);
        set { SetValue(MiddleLeftColorProperty, value); OnPropertyChanged("MiddleLeftColorProperty"); }
    }
    public System.Windows.Media.Color BottomLeftColor {
        get => (System.Windows.Media.Color)GetValue(BottomLeftColorProperty);
        set { SetValue(BottomLeftColorProperty, value); OnPropertyChanged("BottomLeftColorProperty"); }
    }
    #endregion

    #region Colors PreviewSidebar
    public System.Windows.Media.Color PreviewTopRightColor {
        get => (System.Windows.Media.Color)GetValue(PreviewTopRightColorProperty);
        set { SetValue(PreviewTopRightColorProperty, value); OnPropertyChanged("PreviewTopRightColorProperty"); }
    }
    public System.Windows.Media.Color PreviewMiddleRightColor {
        get => (System.Windows.Media.Color)GetValue(PreviewMiddleRightColorProperty);
        set { SetValue(PreviewMiddleRightColorProperty, value); OnPropertyChanged("PreviewMiddleRightColorProperty"); }
    }
    public System.Windows.Media.Color PreviewBottomRightColor {
        get => (System.Windows.Media.Color)GetValue(PreviewBottomRightColorProperty);
        set { SetValue(PreviewBottomRightColorProperty, value); OnPropertyChanged("PreviewBottomRightColorProperty"); }
    }
    public System.Windows.Media.Color PreviewTopLeftColor {
        get => (System.Windows.Media.Color)GetValue(PreviewTopLeftColorProperty);
        set { SetValue(PreviewTopLeftColorProperty, value); OnPropertyChanged("PreviewTopLeftColorProperty"); }
    }
    public System.Windows.Media.Color PreviewMiddleLeftColor {
        get => (System.Windows.Media.Color)GetValue(PreviewMiddleLeftColorProperty);
        set { SetValue(PreviewMiddleLeftColorProperty, value); OnPropertyChanged("PreviewMiddleLeftColorProperty"); }
    }
    public System.Windows.Media.Color PreviewBottomLeftColor {
        get => (System.Windows.Media.Color)GetValue(PreviewBottomLeftColorProperty);
        set { SetValue(PreviewBottomLeftColorProperty, value); OnPropertyChanged("PreviewBottomLeftColorProperty"); }
    }

    #endregion

    /// <summary>
    /// Returns null for ColorSize.Lite, which callers read as "no colour". Every other listed size
    /// maps to its enum name, so for example ColorSize.Large gives "Large", and the lookup becomes
    /// "TopLeftLargeColor". Resource keys must follow that exact pattern.
    /// </summary>
    string ColorKey(ColorSize SizeColor) {
        // The switch has no default, so any ColorSize not listed below also leaves Key null and is
        // treated like Lite.
        string Key = null;
        switch (SizeColor) {
            case (ColorSize.Lite): { Key = null; break; }
            case (ColorSize.Normal):
            case (ColorSize.Medium):
            case (ColorSize.Large):
            case (ColorSize.Heavy): {
                Key = SizeColor.ToString();
                break;
            }
        }
        return Key;
    }

    /// <summary>
    /// Looks up six resources named position + key + "Color"; for ColorSize.Heavy these are
    /// "TopLeftHeavyColor" through "BottomRightHeavyColor". Each resource must hold a Color because
    /// every result is unboxed directly.
    /// </summary>
    public void SetColor(ColorSize SizeColor) {
        string Key = ColorKey(SizeColor);
        // For Lite folders all six legend colours become fully transparent instead of being
        // looked up.
        if (Key == null) {
            BottomLeftColor = MiddleLeftColor = TopLeftColor = BottomRightColor = MiddleRightColor = TopRightColor = System.Windows.Media.Color.FromArgb(0,0,0,0);
            return;
        }
        TopLeftColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("TopLeft" + Key + "Color");
        MiddleLeftColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("MiddleLeft" + Key + "Color");
        BottomLeftColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("BottomLeft" + Key + "Color");
        TopRightColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("TopRight" + Key + "Color");
        MiddleRightColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("MiddleRight" + Key + "Color");
        BottomRightColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("BottomRight" + Key + "Color");
    }

    /// <summary>
    /// Uses the same resource names as SetColor but writes the Preview* properties, so the legend
    /// and the preview sidebar can show different size classes at once. Lite or an unlisted size
    /// makes all six transparent.
    /// </summary>
    public void SetPreviewColor(ColorSize SizeColor) {
        string Key = ColorKey(SizeColor);
        if (Key == null) {
            PreviewBottomLeftColor = PreviewMiddleLeftColor = PreviewTopLeftColor = PreviewBottomRightColor = PreviewMiddleRightColor = PreviewTopRightColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            return;
        }
        PreviewTopLeftColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("TopLeft" + Key + "Color");
        PreviewMiddleLeftColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("MiddleLeft" + Key + "Color");
        PreviewBottomLeftColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("BottomLeft" + Key + "Color");
        PreviewTopRightColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("TopRight" + Key + "Color");
        PreviewMiddleRightColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("MiddleRight" + Key + "Color");
        PreviewBottomRightColor = (System.Windows.Media.Color)Utils.FindObjectResourceByName("BottomRight" + Key + "Color");
    }
    
    /// <summary>
    /// Set by the constructor when the scanned root lies on a known local, user or network disk.
    /// When it is null, the ResultView setter titles the breadcrumb from the scanner's path or
    /// folder instead.
    /// </summary>
    public DiskInfoWrapper RootDisk { get; set; }

    CleanUpResultView _resultView;
    /// <summary>
    /// Mirrors the segmented control index: 0 is the folder view with breadcrumbs, and any other
    /// index shows the large-file categories. LargeFilesMode and OnSelectedLargeFolderChanged check
    /// specifically for 1.
    /// </summary>
    public int viewMode;

    public CleanUpResultView ResultView {
        get => _resultView;
        // The view is initialised only when both the constructor's root and the new view are
        // non-null. _resultView is stored first because the RootFolder setter called below works
        // through ResultView.
        set {
            _resultView = value;
            if (_root != null && _resultView != null) {
                _resultView.Reset();
                if (RootDisk != null) {
                    // On a known disk, the breadcrumb root shows the volume label and the disk
                    // image.
                    _resultView.bcCurrentPath.RootFolderTitle = this.RootDisk.dInfo.label;
                    _resultView.bcCurrentPath.RootFolderIcon = RootDisk.Image;
                }
                else {
                    var scanName = scanner.scannedPath;
                    // Example: a scanned path "\\\\server\\share\\dir" loses its two leading
                    // backslashes to become "server\\share\\dir", and Path.GetDirectoryName gives
                    // "server\\share". For a drive root such as "C:\\", GetDirectoryName returns
                    // null and the title falls back to "NoName".
                    if (scanName.StartsWith("\\\\")) {
                        scanName = scanName.Remove(0, 2);
                    }
                    var name = scanner.scannedFolder != null ? scanner.scannedFolder.Label : Path.GetDirectoryName(scanName);
                    _resultView.bcCurrentPath.RootFolderTitle = name ?? "NoName";
                    _resultView.bcCurrentPath.RootFolderIcon = IconReader.GetPathIcon(scanner.scannedPath).Icon2ImageSource();
                }
                // The breadcrumb root path comes from the constructor's root, while the treemap
                // root set just below is the scanner's rootFolder.
                _resultView.bcCurrentPath.RootPath = _root.fileName;
                MainToolbar.Instance.MainSegmentedSelectedIndex = 0;
                RootFolder = scanner.rootFolder;

                // Fills the category list. Its SelectedLargeFolder change only moves the root if
                // viewMode is already 1.
                UpdateLargeFolders();

                ResultView.TreeMap.LargeFilesMode = viewMode == 1;
            }
            // Checked on every assignment, including a null view, so a source that went offline
            // ends the screen as soon as a view is attached or detached.
            if (scanner.IsOffline) {
                scanner.ShowOfflineMessageAndExit();
            }
        }
    }

    public ulong RootSize { get; set; }

    ExistingFolder _root;

    /// <summary>
    /// root must be non-null, since its fileName is read without a check. Each disk whose DOS path
    /// prefixes the root path and whose type is Local, User or Network overwrites RootDisk, so the
    /// last match in DisksList wins. RootSize is taken from the scanner's rootFolder after
    /// ResetFSObjects, not from root.
    /// </summary>
    public CleanUpResultViewModel(ExistingFolder root) {
        LargeItemsControlVisibility = false;
        BreadCrumbsVisibility = true;
        foreach (DiskInfoWrapper dw in Global.Instance.DisksList) {
            if (dw.dInfo.VolumeDosPath != null) {
                if (root.fileName.StartsWith(dw.dInfo.VolumeDosPath)) {
                    if ((dw.DiskType == DiskType.Local) || (dw.DiskType == DiskType.User) || (dw.DiskType == DiskType.Network)) {
                        RootDisk = dw;
                    }
                }
            }
        }
        _root = root;
        scanner.ResetFSObjects();
        RootSize = scanner.rootFolder.size;
    }

    /// <summary>
    /// Derives the header from RootFolder. In mode 0 the name is the last segment of the full path
    /// with one trailing separator trimmed: "C:\\Users\\Docs\\" gives "Docs", while "C:\\" gives
    /// "C:" and then an empty name. An empty name falls back in turn to the scanned disk's label
    /// and jumbo image, then to the scanned folder's label and icon, then to the UNC directory
    /// name. Each fallback applies only if the name is still empty.
    /// </summary>
    public void UpdateProperties() {
        RootFolderName = Path.GetFileName(RootFolder.Label);
        RootFolderName = (viewMode == 0) ? Path.GetFileName(Path.GetFullPath(RootFolder.Label).TrimEnd(Path.DirectorySeparatorChar)) : RootFolder.FolderGroupName();
        if ((RootFolderName.Length <= 0) && (scanner.scannedDisk != null)) {
            RootFolderName = scanner.scannedDisk.label;
            var wrapper = new DiskInfoWrapper(scanner.scannedDisk);
            RootFolderImage = wrapper.ImageJumbo;
        }
        if ((RootFolderName.Length <= 0) && (scanner.scannedFolder != null)) {
            RootFolderName = scanner.scannedFolder.Label;
            RootFolderImage = IconReader.GetJumboFolderIcon(scanner.scannedFolder.FullPath, false).Icon2ImageSource();
        }
        if ((RootFolderName.Length <= 0) && scanner.IsUNC) {
            RootFolderName = Utils.GetDirectoryNameUNC(RootFolder.Label);
        }
        RootFolderInfo = RootFolder.LabelInfo();
        // The toolbar title is cleared while this screen is shown.
        Title = "";
        // The original padding is saved only while it differs from 45. Repeated calls therefore
        // never overwrite the saved value with 45, and HomeAction can restore the original.
        if (ToolBarLeftPadding != 45) {
            ToolBarLeftPaddingStored = ToolBarLeftPadding;
            ToolBarLeftPadding = 45;
        }
        SetColor(RootFolder.SizeColor());
        EmptyFolderVisibility = RootFolder.children.Count == 0;
    }

    /// <summary>
    /// sender is the clicked path string, with trailing separators trimmed before comparison. The
    /// walk climbs parents until a folder's fileName matches or the top is reached, so a path
    /// matching no ancestor lands on the topmost folder. The current root is pushed onto the back
    /// stack and the forward stack is cleared, as in browser-style navigation.
    /// </summary>
    private void OnBreadCrumbClicked(object sender, EventArgs e) {
        var path = (string) sender;
        path = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        if(path == RootFolder.fileName || RootFolder.parent == null)
        {
            return;
        }
        var folder = RootFolder.parent as ExistingFolder; // RootFolder != scanner.rootFolder
        while (true) {
            if (folder.fileName == path || folder.parent == null) {
                break;
            }
            folder = folder.parent as ExistingFolder;
        }
        BackwardFolders.Insert(0, RootFolder);
        ResetForwardStack();
        ResultView.SwitchToFolder(sender, folder);
    }

    /// <summary>
    /// The seven categories are listed in a fixed order with the all-files category first, and that
    /// first entry becomes the selected category.
    /// </summary>
    public void UpdateLargeFolders() {
        LargeFolders = new List<ExistingFolder> {
            scanner.largeObjectsAll,
            scanner.largeObjectsPictures,
            scanner.largeObjectsVideo,
            scanner.largeObjectsArchives,
            scanner.largeObjectsDocuments,
            scanner.largeObjectsAudio,
            scanner.largeObjectsOther,
        };
        SelectedLargeFolder = LargeFolders.Count()>0 ? LargeFolders.First() : RootFolder;
    }

    /// <summary>
    /// The event is marked handled before the base call. The exit alert is then turned off because
    /// the offline message already closes the screen.
    /// </summary>
    public override void SourceDisconnectedAction(object sender, HandledEventArgs args) {
        args.Handled = true;
        base.SourceDisconnectedAction(sender, args);
        ShowExitAlert = false;
        scanner.ShowOfflineMessageAndExit();
    }

    /// <summary>
    /// When the scanner exists and Caddy holds items, ShowExitMessage decides. A false result marks
    /// the event handled and cancels the quit. Otherwise telemetry is sent and the scanner is reset
    /// before the base quit runs.
    /// </summary>
    public override void QuitAction(object sender, HandledEventArgs args) {
        if (scanner.IsExists && scanner.Caddy.Count > 0 && !scanner.ShowExitMessage()) {
            args.Handled = true;
            return;
        }
        Telemetry.ga4ExtraTilesScanEffect();
        scanner.ResetScaner();
        base.QuitAction(sender, args);
    }

    /// <summary>
    /// Asks for confirmation in the same way as QuitAction, except when ShowExitAlert is false.
    /// After telemetry and a scanner reset, it hides the navigation controls, restores the padding
    /// saved by UpdateProperties, and disposes and clears the global scanner. The scanner property
    /// on this instance is null from then on.
    /// </summary>
    public override void HomeAction(object sender, HandledEventArgs args) {
        if (scanner.IsExists && ShowExitAlert && scanner.Caddy.Count > 0 && !scanner.ShowExitMessage()) {
            args.Handled = true;
            return;
        }
        Telemetry.ga4ExtraTilesScanEffect();
        scanner.ResetScaner();
        HomeButtonVisible = false;
        HomeButtonEnable = false;
        BackwardButtonVisible = false;
        ForwardButtonVisible = false;
        BackwardButtonEnable = false;
        ForwardButtonEnable = false;
        MainSegmentedControlVisible = false;
        ToolBarLeftPadding = ToolBarLeftPaddingStored;
        MainToolbar.Instance.MainSegmentedSelectedIndex = 0;
        Global.Instance.CleanupScanner.Dispose();
        Global.Instance.CleanupScanner = null;
        base.HomeAction(sender, args);
    }

    /// <summary>
    /// Back and forward start disabled. UpdateNavButtons enables them once the history lists hold
    /// entries.
    /// </summary>
    public override void UpdateNaviControls() {
        base.UpdateNaviControls();
        HomeButtonVisible = HomeButtonEnable = true;
        MainSegmentedControlVisible = true;
        BackwardButtonVisible = ForwardButtonVisible = true;
        BackwardButtonEnable = ForwardButtonEnable = false;
        HelpButtonVisible = HelpButtonEnable = true;
    }

    /// <summary>
    /// The current root goes onto the back stack, the first forward entry is popped, and further
    /// copies of that same folder at the front of the forward stack are dropped. Example: forward
    /// [B, B, C] navigates to B and leaves forward as [C].
    /// </summary>
    public override void ForwardAction(object sender, HandledEventArgs args) {
        if (ForwardFolders.Count > 0) {
            BackwardFolders.Insert(0, RootFolder);
            var folder = (ExistingFolder)ForwardFolders.First();
            ForwardFolders.RemoveAt(0);                
            checkHistoryFoldes(ForwardFolders, folder);
            ResultView.SwitchToFolder(null, folder);
        }
        UpdateNavButtons();
        args.Handled = true;
        base.ForwardAction(sender, args);
    }

    /// <summary>
    /// Removes entries equal by reference to folder only while they lead the list, stopping at the
    /// first different one: [B, C, B] with B becomes [C, B].
    /// </summary>
    private void checkHistoryFoldes(List<AbstractFolder> folders, ExistingFolder folder)
    {
        while(folders.Count > 0 && folders.First() == folder) {
            folders.RemoveAt(0);
        }
    }

    /// <summary>
    /// The current root is offered for Forward only when RootFolder.Count() is above zero. The back
    /// stack is then popped and leading duplicates are removed, as in ForwardAction.
    /// </summary>
    public override void BackAction(object sender, HandledEventArgs args) {
        if(BackwardFolders.Count > 0) {
            if (RootFolder.Count() > 0) {
                ForwardFolders.Insert(0, RootFolder);
            }
            var folder = (ExistingFolder) BackwardFolders.First();
            BackwardFolders.RemoveAt(0);
            checkHistoryFoldes(BackwardFolders, folder);
            ResultView.SwitchToFolder(null, folder);
        }
        UpdateNavButtons();
        args.Handled = true;
        base.BackAction(sender, args);
    }

    /// <summary>
    /// The preview is closed and viewMode updated before any root change. Index 0 restores the
    /// folder saved when large-files mode was entered and re-enables back and forward from the
    /// history lists. Any other index saves the current root, suppresses the next treemap redraw,
    /// shows the selected category, and disables back and forward while leaving the history lists
    /// intact.
    /// </summary>
    public override void MainSegmentedControlSelectionChanged(int selectedIndex, HandledEventArgs args) {
        ResultView.ClosePreviewSidbarAnimation();
        viewMode = selectedIndex;
        if (selectedIndex == 0) {
            MoreLargeVisibility = LargeItemsControlVisibility = false;
            BreadCrumbsVisibility = true;
            RootFolder = defaultRootFolder;
            UpdateNavButtons();
            EmptyFolderLabel = Default_aspx.msg3618;
        }
        else {
            LargeItemsControlVisibility = true;
            BreadCrumbsVisibility = false;
            defaultRootFolder = RootFolder;
            PreventUpdateTreeMap = true;
            // The list's filter clears the choice when no category has files, so All stands in.
            RootFolder = SelectedLargeFolder ?? LargeFolders.First();
            ResultView.UpdateVisibilityLargeFolders(false);
            BackwardButtonEnable = ForwardButtonEnable = false;
            EmptyFolderLabel = Default_aspx.msg3654;
        }
        ResultView.TreeMap.LargeFilesMode = viewMode == 1;
        args.Handled = true;
        base.MainSegmentedControlSelectionChanged(selectedIndex, args);
    }

    /// <summary>
    /// Replaces the history lists with new empty ones, removes all treemap tiles, hides the
    /// navigation controls and closes the disk info and remove selector windows.
    /// </summary>
    public override void WillClosingView() {
        base.WillClosingView();
        ForwardFolders = new List<AbstractFolder>();
        BackwardFolders = new List<AbstractFolder>();
        ResultView.TreeMap.Children.Clear();
        HomeButtonVisible = HomeButtonEnable = false;
        MainSegmentedControlVisible = false;
        BackwardButtonVisible = false;
        ForwardButtonVisible = false;
        BackwardButtonEnable = false;
        ForwardButtonEnable = false;
        HelpButtonVisible = HelpButtonEnable = false;
        ResultView.CloseDiskInfoWindow();
        ResultView.CloseRemoveSelectorWindow();
    }

    /// <summary>
    /// Acts only when the removed disk's info is the very object the scanner scanned, compared by
    /// reference.
    /// </summary>
    public override void DiskRemoved(DiskInfoWrapper diw) {
        base.DiskRemoved(diw);
        if(scanner.scannedDisk != null && scanner.scannedDisk == diw.dInfo) {
            ShowExitAlert = false;
            scanner.ShowOfflineMessageAndExit();
        }
    }

    /// <summary>
    /// Cancels any drag in progress when the window loses focus.
    /// </summary>
    public override void WindowDeactivated(object sender, EventArgs e) {
        DD.classes.DragDrop.Instance.CancelDragging();
        base.WindowDeactivated(sender, e);
    }

    /// <summary>
    /// Очищение списка выделеных FileSystemObject
    /// </summary>
    public void ResetSelectedItems() {
        // Each selected object's tile is unmarked and deselected, and the Mark on its file or
        // folder data is cleared as well. Objects with no tile are only dropped from the list by
        // the final Clear.
        foreach (AbstractFSObject item in this.SelectedItems) {
            TileView tileView = TreeMapCanvas.GetViewForFSObject(item);
            if (tileView != null) {
                tileView.Mark = false;
                tileView.Selected = false;
                ExistingFile exFile = tileView.DataObject as ExistingFile;
                if (exFile != null) {
                    exFile.Mark = false;
                }
                ExistingFolder exFolder = tileView.DataObject as ExistingFolder;
                if (exFolder != null) {
                    exFolder.Mark = false;
                }
            }
        }
        SelectedItems.Clear();
    }

    /// <summary>
    /// Clears the back history and refreshes the enabled state of the navigation buttons to match.
    /// </summary>
    public void ResetBakwardStack() {
        BackwardFolders.Clear();
        UpdateNavButtons();
    }

    public void ResetForwardStack() {
        ForwardFolders.Clear();
        UpdateNavButtons();
    }

    /// <summary>
    /// Each button is enabled exactly when its history list is non-empty.
    /// </summary>
    public void UpdateNavButtons() {
        ForwardButtonEnable = ForwardFolders.Count > 0;
        BackwardButtonEnable = BackwardFolders.Count > 0;
    }

    /// <summary>
    /// List.Remove drops only the first occurrence of folder in each stack. Entries whose parent is
    /// in the trash are then pruned. A back stack left holding only the folder already on screen is
    /// cleared, so Back would not just reload the current folder.
    /// </summary>
    public void RemoveFolderFromHistory(ExistingFolder folder) {
        if (ForwardFolders.Contains(folder)) {
            ForwardFolders.Remove(folder);
        }
        RemoveChildrenFromHistory(ForwardFolders);
        if (BackwardFolders.Contains(folder)) {
            BackwardFolders.Remove(folder);
        }
        RemoveChildrenFromHistory(BackwardFolders);
        if (BackwardFolders.Count == 1 && BackwardFolders.First() == RootFolder) {
            BackwardFolders.Clear();
        }
        UpdateNavButtons();
    }

    /// <summary>
    /// Matches are collected first and removed afterwards, because removing from a List while
    /// enumerating it with foreach throws InvalidOperationException. Every entry is cast to
    /// ExistingFolder by the loop.
    /// </summary>
    private void RemoveChildrenFromHistory(List<AbstractFolder> history) {
        var removelist = new List<AbstractFolder>();
        foreach (ExistingFolder item in history) {
            if (ResultView.IsParentInTrash(item)) {
                removelist.Add(item);
            }
        }
        removelist.ForEach(item => {
            history.Remove(item);
        });
    }
}
