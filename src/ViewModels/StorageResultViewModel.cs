/*
 * Drives the scan-results screen by running scans and sessions through the shared Scanner,
 * SessionManager and Mounter and mirroring their state into bindable properties for the toolbar,
 * labels, side menu, dashboard tiles and an in-scan notification panel. A scan starts in
 * StartAction, goes through StartScan to Scanner.beginScan, reports through ScannerProgress and
 * ends in ScanComplete, which refreshes everything and may auto-save. Filters live in
 * SessionManager's filter fields. ApplyFilter, ResetFilter and ClearFilters change them, then
 * UpdateFileListWithProgress rebuilds the list and UpdateFilesComplete refreshes counters on the
 * dispatcher. Quit and home requests that need a stop or save first are parked in
 * Global.Instance.FinalizationCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using DD.Resources;
using Claunia.PropertyList;
using System.Linq;
using System.Windows.Shell;
using DataVirtualization;
using DiskDrill.GA;
using DDCore;
using DD.classes;
using DD.Commands;
using DD.Views;
using DD.UserControls;
using static DiskDrill.GA.Telemetry;
using Strings = DD.Resources.Strings.Default_aspx;

namespace DD.ViewModels
{
    /// <summary>
    /// Derives from BaseViewModel and registers many dependency properties, so GetValue and
    /// SetValue come from the base type. Every dependency-backed setter also raises
    /// OnPropertyChanged, so bindings through either mechanism see the new value.
    /// </summary>
    public class StorageResultViewModel : BaseViewModel
    {
      /// <summary>
      /// Set only by StartBackupAfterScanComplete. While it is non-null, the completion of
      /// SaveSessionAndComplite sends the app home with this object instead of restoring the
      /// pending finalization command.
      /// </summary>
      private ScanObject backupObject;

      /// <summary>
      /// Plain delegate fields assigned by the views. Callers here invoke ApplySort, ResetFolders
      /// and SelectedItemChanged with ?. and check ResetFiltersAction for null, so leaving any of
      /// them unset is tolerated.
      /// </summary>
      public Action SelectedItemChanged;
      public Action ApplySort;
      public Action ResetFolders;
      public Action ResetFiltersAction;
      /// <summary>
      /// Raised by ApplyFilter only when the filter came from the side menu, with the FilterObject
      /// as sender and null arguments, so the filter controls can show the same state.
      /// </summary>
      public EventHandler SetFilterControl;

      /// <summary>
      /// Set by ValidateScannerStage when stored statistics say the scan was both completed and
      /// cancelled, and cleared when a resume is possible. DiskAdded reads it so the start/stop
      /// button still offers a restart after a finished but cancelled scan.
      /// </summary>
      private bool mustRestart;
      /// <summary>
      /// Copies Scanner.shared.canPaused while a scan runs. It is cleared when a scan can only be
      /// restarted or a GPR limit stops it. It chooses the suffix in SetStoppedLabel, gates the
      /// pause prompt in HomeAction and gates the scan-abort notification in CheckForContinueScan.
      /// </summary>
      private bool canPaused = true;
      /// <summary>
      /// -1 means no suggestion. CheckForGprVideoSectionsNonAligned fills both values from the
      /// candidate with the most matching files, and ReScanDisk passes them into a new GPR scan.
      /// </summary>
      private long ClusterStartSectorSuggested = -1L;
      private long ClusterSizeSectorsSuggested = -1L;

      /// <summary>
      /// InitModelWithScanObject runs first, so the toolbar and side menu exist before the sort is
      /// restored. SortDirection is true when the numeric value of the saved sort does not exceed
      /// UserPreferences.SortCount.
      /// </summary>
      public StorageResultViewModel() : base()
      {
          InitModelWithScanObject();
          Sort = classes.FSObjectBase.CurrentSort;
          SortDirection = (int)Sort <= UserPreferences.SortCount;
      }
  
      /// <summary>
      /// Puts the screen into its dashboard state. It hides the detailed list, sets every toolbar
      /// flag, rebuilds the side menu and rebinds the SessionManager callbacks. Both the
      /// constructor and ScanEntireDisk call it, the latter before a fresh scan, so it has to
      /// overwrite whatever the previous session left behind. ShowDetailedView(false) runs before
      /// the button flags below, so the explicit assignments after it win.
      /// </summary>
      private void InitModelWithScanObject()
      {
          Global.Instance.AciveProcesses = ProcessActivity.None;
          ResultsCommand = new StorageCommand(this);
          ShowDetailedView(false);
  
          MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2960;
          MountResultsButtonEnable = MountResultsButtonVisible = false;
          FiltersButtonChecked = FiltersButtonVisible = false;
          FiltersButtonTitle = DD.Resources.Strings.Default_aspx.msg2685;
          PreviewButtonVisible = PreviewButtonEnable = true;
          PreviewButtonChecked = true;
          SortButtonVisible = SortButtonEnable = true;
          TableViewButtonVisible = TableViewButtonEnable = true;
          IconsViewButtonVisible= IconsViewButtonEnable = true;
          PlainViewButtonVisible = PlainViewButtonEnable = true;
          StructViewButtonVisible = StructViewButtonEnable = true;
          IsLostPartintionLabelVisible = false;
          MainButtonVisible = MainButtonEnable = false;
          SecondaryButtonEnable = SecondaryButtonVisible = false;
          MainButtonTitle = DD.Resources.Strings.Default_aspx.msg2624;
          SecondaryButtonTitle = DD.Resources.Strings.Default_aspx.msg2625;
          HomeButtonTitle = DD.Resources.Strings.Default_aspx.msg3290;
          HelpButtonEnable = HelpButtonVisible = false;
          
          HexButtonVisible = true;
          HexButtonEnable = false;
          MainToolbar.Instance.PreviewVisible = true;
          TableViewButtonChecked = true;
          IconsViewButtonChecked = false;
          StructViewButtonChecked = true;
          PlainViewButtonChecked = false;
          HomeButtonVisible = StartStopButtonVisible = true;
          HomeButtonEnable = StartStopButtonEnable = false;
          SelectedCountLabel = "";
          CreateSideMenuCollection();
          // Each SessionManager callback is cleared and then set to this instance's handler, so
          // file-list, selection and autosave notifications reach only this view model. StartScan
          // and ResumeScan repeat the same binding before a scan begins.
          SessionManager.shared.fileListChangedCallback = null;
          SessionManager.shared.fileListChangedCallback = FileListChangedHandler;
          SessionManager.shared.selectionChangedCallback = null;
          SessionManager.shared.selectionChangedCallback = SelectionChangedHandler;
          SessionManager.shared.autosaveRequiredCallback = null;
          SessionManager.shared.autosaveRequiredCallback = AutoSaveHandler;
          // IsRecoveryChancesVisible reads SessionManager's flag, so the chance filter is shown
          // only when the current session computes recovery chances.
          ChanceFilterVisible = IsRecoveryChancesVisible;
          
          ScanNotificationVisible = false;
      }
  
      public DetailedResultsView DetailedResultsView { get; set; }
      public SimpleResultsView SimpleResultsView { get; set; }
      /// <summary>
      /// A folder picked through the Show filter. RootFolder substitutes it for the structured tree
      /// while it still contains items, and filterChanged counts it as an active filter in
      /// structured view.
      /// </summary>
      public DDCore.AbstractFolder ShowFolder { get; set; }
      private DDCore.AbstractFolder rootFolder;
  
      /// <summary>
      /// Lazily built and cached root of the file list. Plain view uses
      /// SessionManager.plainFiles(). Structured view uses structuredFiles(), replaced by
      /// ShowFolder when that folder has items, and then by adaptiveRoot when
      /// Global.UseAdaptiveIgnoreStructure is on. A null result is not cached, so the next read
      /// tries again. Assigning null (ResetSession) is the way to force a rebuild.
      /// </summary>
      public DDCore.AbstractFolder RootFolder
      {
          get
          {
              if (rootFolder == null)
              {
                  if (MainToolbar.Instance.PlainViewButtonChecked)
                  {
                      rootFolder = SessionManager.shared.plainFiles();
                  }
                  else
                  {
                      var r = SessionManager.shared.structuredFiles();
                      if (r == null)
                      {
                          rootFolder = null;
                      }
  
                      // A ShowFolder whose allCount is 0 is dropped here, so an emptied folder
                      // falls back to the full structured tree instead of showing nothing.
                      if (ShowFolder != null)
                      {
                          if (ShowFolder != null && ShowFolder.allCount > 0)
                          {
                              r = ShowFolder;
                          }
                          else
                          {
                              ShowFolder = null;
                          }
                      }
                      if (r != null)
                      {
                          rootFolder = Global.Instance.UseAdaptiveIgnoreStructure ? r.adaptiveRoot : r;
                      }
                      else
                      {
                          rootFolder = null;
                      }
                  }
              }
              return rootFolder;
          }
          set
          {
              rootFolder = value;
          }
      }
  
      /// <summary>
      /// Label used in captions: the selected disk's label, or the main side-menu group's title
      /// when no disk is selected, which ContinueSession sets to the saved disk name for sessions
      /// loaded without their device.
      /// </summary>
      private string CurrentStorageLabel
      {
          get
          {
              if (DisksEnumerator.shared.selected == null)
              {
                  return MainFolderGroup.Title;
              }
              return DisksEnumerator.shared.selected.label;
          }
      }

      public StorageCommand ResultsCommand { get; set; }
      public bool IgnoreSideMenuSelection { get; set; }
      public bool IgnoreRefilter { get; set; }
      public bool ExpandDeleted { get; set; }
      public bool CanRestartOrResume { get; set; }

      /// <summary>
      /// Returns true while the scanner is idle, as the negation of Scanner.shared.isBusy.
      /// </summary>
      public bool IsBuisy
      {
          get
          {
              return !DDCore.Scanner.shared.isBusy;
          }
      }

      /// <summary>
      /// Defaults to true. StartScan, ResumeScan and ValidateScannerStage turn it off while
      /// scanning and back on when idle, and a cancelled-but-completed scan enables it only if the
      /// scanner cannot resume.
      /// </summary>
      public static readonly DependencyProperty ShowDuplicateEnabledProperty = DependencyProperty.Register("ShowDuplicateEnabled", typeof(bool), typeof(StorageResultViewModel), new PropertyMetadata(true));
      public bool ShowDuplicateEnabled
      {
          get { return (bool)GetValue(ShowDuplicateEnabledProperty); }
          set { SetValue(ShowDuplicateEnabledProperty, value); OnPropertyChanged("ShowDuplicateEnabled"); }
      }
  
      /// <summary>
      /// Cleared by UpdateFileListWithProgress and set again at the end of the dispatched part of
      /// UpdateFilesComplete, so the sidebar is locked while the file list is being rebuilt.
      /// </summary>
      public static readonly DependencyProperty SideBarEnabledProperty = DependencyProperty.Register("SideBarEnabled", typeof(bool), typeof(StorageResultViewModel), new PropertyMetadata(true));
      public bool SideBarEnabled
      {
          get { return (bool)GetValue(SideBarEnabledProperty); }
          set { SetValue(SideBarEnabledProperty, value); OnPropertyChanged("SideBarEnabled"); }
      }
  
      /// <summary>
      /// ResultsViewModeChange keeps IconViewVisible and TableViewVisible opposite. The table
      /// control is visible only for the structured table mode.
      /// </summary>
      public static readonly DependencyProperty IconViewVisibleProperty = DependencyProperty.Register("IconViewVisible", typeof(bool), typeof(StorageResultViewModel), new PropertyMetadata(false));
      public bool IconViewVisible
      {
          get { return (bool)GetValue(IconViewVisibleProperty); }
          set { SetValue(IconViewVisibleProperty, value); OnPropertyChanged("IconViewVisible"); }
      }
  
      public static readonly DependencyProperty TableViewVisibleProperty = DependencyProperty.Register("TableViewVisible", typeof(bool), typeof(StorageResultViewModel), new PropertyMetadata(true));
      public bool TableViewVisible
      {
          get { return (bool)GetValue(TableViewVisibleProperty); }
          set { SetValue(TableViewVisibleProperty, value); OnPropertyChanged("TableViewVisible"); }
      }
  
      /// <summary>
      /// ShowPreview and ClosePreview are raised by the preview actions, and ClosePreview also by
      /// ShowDetailedView(false). ResetPreview fires when a rebuilt list is empty, and MarkChanged
      /// fires on each selection change. OnProgressCompleteEvent is raised at the end of
      /// ScanComplete while online, with the selected DiskInfo as sender. StartScan and ResumeScan
      /// clear its subscribers.
      /// </summary>
      public event Action ShowPreview;
      public event Action ClosePreview;
      public event Action ResetPreview;
      public event Action MarkChanged;
      public event EventHandler OnProgressCompleteEvent;
  
      public static readonly DependencyProperty ItemProviderProperty = DependencyProperty.Register("ItemProvider", typeof(FSObjectProvider), typeof(StorageResultViewModel));
      public FSObjectProvider ItemProvider
      {
          get { return (FSObjectProvider)GetValue(ItemProviderProperty); }
          set { SetValue(ItemProviderProperty, value); OnPropertyChanged("ItemProvider"); }
      }
  
      /// <summary>
      /// Progress text written by ScannerProgress on every progress callback and cleared to empty
      /// by ScanComplete.
      /// </summary>
      public static readonly DependencyProperty BottomProgressLabelProperty = DependencyProperty.Register("BottomProgressLabel", typeof(string), typeof(StorageResultViewModel));
      public string BottomProgressLabel
      {
          get { return (string)GetValue(BottomProgressLabelProperty); }
          set { SetValue(BottomProgressLabelProperty, value); OnPropertyChanged("BottomProgressLabel"); }
      }
  
      /// <summary>
      /// "\\" stands for the root. ApplyFilter puts a ShowFolder's fileName here, and plain view
      /// forces the root again.
      /// </summary>
      public static readonly DependencyProperty CurrentPathProperty = DependencyProperty.Register("CurrentPath", typeof(string), typeof(StorageResultViewModel));
      public string CurrentPath
      {
          get { return (string)GetValue(CurrentPathProperty); }
          set { SetValue(CurrentPathProperty, value); OnPropertyChanged("CurrentPath"); }
      }
  
      /// <summary>
      /// Written by UpdateCounters: both selection labels are filled when at least one file is
      /// selected and set to empty otherwise.
      /// </summary>
      public static readonly DependencyProperty SelectedCountLabelProperty = DependencyProperty.Register("SelectedCountLabel", typeof(string), typeof(StorageResultViewModel));
      public string SelectedCountLabel
      {
          get { return (string)GetValue(SelectedCountLabelProperty); }
          set { SetValue(SelectedCountLabelProperty, value); OnPropertyChanged("SelectedCountLabel"); }
      }
  
      public static readonly DependencyProperty SelectedSizeLabelProperty = DependencyProperty.Register("SelectedSizeLabel", typeof(string), typeof(StorageResultViewModel));
      public string SelectedSizeLabel
      {
          get { return (string)GetValue(SelectedSizeLabelProperty); }
          set { SetValue(SelectedSizeLabelProperty, value); OnPropertyChanged("SelectedSizeLabel"); }
      }
  
      public static readonly DependencyProperty CaptionLabelProperty = DependencyProperty.Register("CaptionLabel", typeof(string), typeof(StorageResultViewModel));
      public string CaptionLabel
      {
          get { return (string)GetValue(CaptionLabelProperty); }
          set { SetValue(CaptionLabelProperty, value); OnPropertyChanged("CaptionLabel"); }
      }
  
      /// <summary>
      /// Filled by UpdateCounters from the current RootFolder's allCount and size, so it reflects
      /// the filtered list, not the whole session.
      /// </summary>
      public static readonly DependencyProperty FilteredCountLabelProperty = DependencyProperty.Register("FilteredCountLabel", typeof(string), typeof(StorageResultViewModel));
      public string FilteredCountLabel
      {
          get { return (string)GetValue(FilteredCountLabelProperty); }
          set { SetValue(FilteredCountLabelProperty, value); OnPropertyChanged("FilteredCountLabel"); }
      }
  
      public static readonly DependencyProperty GenerateThumbsLabelProperty = DependencyProperty.Register("GenerateThumbsLabel", typeof(string), typeof(StorageResultViewModel));
      public string GenerateThumbsLabel
      {
          get { return (string)GetValue(GenerateThumbsLabelProperty); }
          set { SetValue(GenerateThumbsLabelProperty, value); OnPropertyChanged("GenerateThumbsLabel"); }
      }
  
      /// <summary>
      /// Set from side-menu selections and from UpdateCounters(label), which passes the selected
      /// side-menu item's title.
      /// </summary>
      public static readonly DependencyProperty FilterTypeLabelProperty = DependencyProperty.Register("FilterTypeLabel", typeof(string), typeof(StorageResultViewModel));
      public string FilterTypeLabel
      {
          get { return (string)GetValue(FilterTypeLabelProperty); }
          set { SetValue(FilterTypeLabelProperty, value); OnPropertyChanged("FilterTypeLabel"); }
      }
  
      public static readonly DependencyProperty OtherFilesLabelProperty = DependencyProperty.Register("OtherFilesLabel", typeof(string), typeof(StorageResultViewModel));
      public string OtherFilesLabel
      {
          get { return (string)GetValue(OtherFilesLabelProperty); }
          set { SetValue(OtherFilesLabelProperty, value); OnPropertyChanged("OtherFilesLabel"); }
      }
  
      /// <summary>
      /// Kept equal to ToolbarInfoSubLabel wherever either is set in this class, so the view and
      /// the toolbar show the same state text.
      /// </summary>
      public static readonly DependencyProperty CurrentStateLabelProperty = DependencyProperty.Register("CurrentStateLabel", typeof(string), typeof(StorageResultViewModel));
      public string CurrentStateLabel
      {
          get { return (string)GetValue(CurrentStateLabelProperty); }
          set { SetValue(CurrentStateLabelProperty, value); OnPropertyChanged("CurrentStateLabel"); }
      }
  
      /// <summary>
      /// ShowDetailedView sets SimpleResultsVisible to the opposite of DetailedResultsVisible, so
      /// exactly one of the dashboard and the detailed list is shown.
      /// </summary>
      public static readonly DependencyProperty SimpleResultsVisibleProperty = DependencyProperty.Register("SimpleResultsVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool SimpleResultsVisible
      {
          get { return (bool)GetValue(SimpleResultsVisibleProperty); }
          set { SetValue(SimpleResultsVisibleProperty, value); OnPropertyChanged("SimpleResultsVisible"); }
      }
  
      public static readonly DependencyProperty PathSelectorVisibleProperty = DependencyProperty.Register("PathSelectorVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool PathSelectorVisible
      {
          get { return (bool)GetValue(PathSelectorVisibleProperty); }
          set { SetValue(PathSelectorVisibleProperty, value); OnPropertyChanged("PathSelectorVisible"); }
      }
  
      public static readonly DependencyProperty PreviewPanelVisibleProperty = DependencyProperty.Register("PreviewPanelVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool PreviewPanelVisible
      {
          get { return (bool)GetValue(PreviewPanelVisibleProperty); }
          set { SetValue(PreviewPanelVisibleProperty, value); OnPropertyChanged("PreviewPanelVisible"); }
      }
  
      public static readonly DependencyProperty DetailedResultsVisibleProperty = DependencyProperty.Register("DetailedResultsVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool DetailedResultsVisible
      {
          get { return (bool)GetValue(DetailedResultsVisibleProperty); }
          set { SetValue(DetailedResultsVisibleProperty, value); OnPropertyChanged("DetailedResultsVisible"); }
      }
  
      /// <summary>
      /// Recomputed from filterChanged after every filter or view change so the reset button
      /// appears only when some filter differs from its default.
      /// </summary>
      public static readonly DependencyProperty ResetFiltersVisibleProperty = DependencyProperty.Register("ResetFiltersVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool ResetFiltersVisible
      {
          get { return (bool)GetValue(ResetFiltersVisibleProperty); }
          set { SetValue(ResetFiltersVisibleProperty, value); OnPropertyChanged("ResetFiltersVisible"); }
      }

      /// <summary>
      /// Both chance-filter flags are written by RecoveryChancesEnabled. Visible follows whether
      /// recovery chances are calculated, and Enabled additionally needs the caller to allow it,
      /// which only happens after a completed scan.
      /// </summary>
      public static readonly DependencyProperty ChanceFilterVisibleProperty = DependencyProperty.Register("ChanceFilterVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool ChanceFilterVisible
      {
          get { return (bool)GetValue(ChanceFilterVisibleProperty); }
          set { SetValue(ChanceFilterVisibleProperty, value); OnPropertyChanged("ChanceFilterVisible"); }
      }
      
      public static readonly DependencyProperty ChanceFilterEnabledProperty = DependencyProperty.Register("ChanceFilterEnabled", typeof(bool), typeof(StorageResultViewModel));
      public bool ChanceFilterEnabled
      {
          get { return (bool)GetValue(ChanceFilterEnabledProperty); }
          set { SetValue(ChanceFilterEnabledProperty, value); OnPropertyChanged("ChanceFilterEnabled"); }
      }
  
      /// <summary>
      /// Registered under the name HeaderCheck. The nullable bool lets a binding hold a third,
      /// undetermined value besides true and false.
      /// </summary>
      public static readonly DependencyProperty HeaderCheckroperty = DependencyProperty.Register("HeaderCheck", typeof(bool?), typeof(StorageResultViewModel));
      public bool? HeaderCheck
      {
          get { return (bool?)GetValue(HeaderCheckroperty); }
          set { SetValue(HeaderCheckroperty, value); OnPropertyChanged("HeaderCheck"); }
      }
  
      /// <summary>
      /// Breadcrumbs are hidden whenever plain view is on, since plain view has no folder path to
      /// show.
      /// </summary>
      public static readonly DependencyProperty BreadCrumbsVisibleProperty = DependencyProperty.Register("BreadCrumbsVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool BreadCrumbsVisible
      {
          get { return (bool)GetValue(BreadCrumbsVisibleProperty); }
          set { SetValue(BreadCrumbsVisibleProperty, value); OnPropertyChanged("BreadCrumbsVisible"); }
      }
  
      /// <summary>
      /// Bound to a dashboard tile. A non-null value switches to the detailed view and marks the
      /// matching side-menu item selected: by FolderPath among the main group's children when the
      /// tile has one, otherwise by FileGroupType among top-level items. The setter then assigns
      /// null to itself, and that nested call only raises the change and returns. As a result,
      /// picking the same tile again is again a change.
      /// </summary>
      FileTypeItem selectedGroupTypeItem;
      public FileTypeItem SelectedGroupTypeItem
      {
          get { return selectedGroupTypeItem; }
          set
          {
              selectedGroupTypeItem = value;
              OnPropertyChanged("SelectedGroupTypeItem");
              if (selectedGroupTypeItem == null) { return; }
              ShowDetailedView(true);
              if (SelectedGroupTypeItem.FolderPath != null)
              {
                  foreach (SideMenuItem item in MainFolderGroup.Children)
                  {
                      if (item.FolderPath == SelectedGroupTypeItem.FolderPath)
                      {
                          item.IsSelected = true;
                          break;
                      }
                  }
              }
              else
              {
                  foreach (SideMenuItem item in SideMenuCollection)
                  {
                      if (item.Type is DDCore.FileGroupType)
                      {
                          DDCore.FileGroupType type = (DDCore.FileGroupType)item.Type;
                          if (type == SelectedGroupTypeItem.FileType)
                          {
                              item.IsSelected = true;
                              break;
                          }
                      }
                  }
              }
              SelectedGroupTypeItem = null;
          }
      }

      /// <summary>
      /// Same flow as SelectedGroupTypeItem but matches only top-level side-menu items by
      /// FileGroupType, then clears itself so the next click on the same tile is seen.
      /// </summary>
      FileTypeItem selectedFileTypeItem;
      public FileTypeItem SelectedFileTypeItem
      {
          get { return selectedFileTypeItem; }
          set
          {
              selectedFileTypeItem = value;
              OnPropertyChanged("SelectedFileTypeItem");
              if (value == null) { return; }
              ShowDetailedView(true);
              foreach (SideMenuItem item in SideMenuCollection)
              {
                  if (item.Type is DDCore.FileGroupType)
                  {
                      DDCore.FileGroupType type = (DDCore.FileGroupType)item.Type;
                      if (type == SelectedFileTypeItem.FileType)
                      {
                          item.IsSelected = true;
                          break;
                      }
                  }
              }
              SelectedFileTypeItem = null;
          }
      }

      /// <summary>
      /// Matches a lost-partition side-menu item whose Title equals the tile's Label, selects it,
      /// and clears itself like the other tile selectors.
      /// </summary>
      FileTypeItem selectedLostPartitionItem;
      public FileTypeItem SelectedLostPartitionItem
      {
          get { return selectedLostPartitionItem; }
          set
          {
              selectedLostPartitionItem = value;
              OnPropertyChanged("SelectedLostPartitionItem");
              if (value == null) { return; }
              ShowDetailedView(true);
              foreach (SideMenuItem item in SideMenuCollection)
              {
                  if (item.IsLostPartition && item.Title == SelectedLostPartitionItem.Label)
                  {
                      item.IsSelected = true;
                      break;
                  }
              }
              SelectedLostPartitionItem = null;
          }
      }

    SideMenuItem _selectedSideMenuItem; 
    SideMenuItem prevSideMenuItem = null;
    /// <summary>
    /// The previous value is kept in prevSideMenuItem. A smDefault item reselects the first
    /// side-menu entry, the dashboard item built first in CreateSideMenuCollection, and shows the
    /// dashboard. Any other action type shows the detailed list. For example, picking the pictures
    /// group (smFileGroupType) makes statistic true and calls ShowDetailedView(true).
    /// </summary>
    public SideMenuItem SelectedSideMenuItem
    {
        set {
            prevSideMenuItem = _selectedSideMenuItem;
            _selectedSideMenuItem = value;
            bool statistic = false;
            if (_selectedSideMenuItem.ActionType == SideMenuActionType.smDefault)
            {
                SideMenuCollection[0].IsSelected = true;
            }
            else
            {
                statistic = true;
            }
            ShowDetailedView(statistic);
            OnPropertyChanged("SelectedSideMenuItem");
        }
        get { return _selectedSideMenuItem; }
    }

      TreeNode _selectedNode;
      /// <summary>
      /// A tree node's Tag is cast to AbstractFSObject, so a node whose Tag is another type, or a
      /// null node, leaves SelectedItem null.
      /// </summary>
      public TreeNode SelectedNode
      {
          set
          {
              _selectedNode = value;
              if (_selectedNode == null)
              {
                  SelectedItem = null;
              }
              else
              {
                  SelectedItem =  _selectedNode.Tag as DDCore.AbstractFSObject;
              }
              OnPropertyChanged("SelectedNode");
          }
          get { return _selectedNode; }
      }

    DDCore.AbstractFSObject _selectedItem;
    /// <summary>
    /// The hex button is enabled only for a selected non-folder item. SelectedItemChanged runs
    /// after the property change so listeners see the new value.
    /// </summary>
    public DDCore.AbstractFSObject SelectedItem
    {
      set
      {
        _selectedItem = value;
        if (_selectedItem != null && !SelectedItem.IsFolder)
          {
              HexButtonEnable = true;
          }
          else
          {
              HexButtonEnable = false;
          }
        OnPropertyChanged("SelectedItem");
          SelectedItemChanged?.Invoke();
      }
      get
      {
        return _selectedItem;
      }
    }

    public string _mountResultsButtonTitle;
    /// <summary>
    /// Holds the mount button's label, which MountResults and the two mount callbacks switch
    /// between the idle and in-progress strings.
    /// </summary>
    public string MountResultsButtonTitle
    {
        set
        {
            _mountResultsButtonTitle = value;
            OnPropertyChanged("MountResultsButtonTitle");
        }
        get
        {
            return _mountResultsButtonTitle;
        }
    }

    public bool _mountResultsButtonEnable;
    /// <summary>
    /// Also written by the MainButtonEnable override, so mounting is enabled exactly when the main
    /// recover button is.
    /// </summary>
    public bool MountResultsButtonEnable
    {
        set
        {
            _mountResultsButtonEnable = value;
            OnPropertyChanged("MountResultsButtonEnable");
        }
        get
        {
            return _mountResultsButtonEnable;
        }
    }

    public bool _mountResultsButtonVisible;
    public bool MountResultsButtonVisible
    {
        set
        {
            _mountResultsButtonVisible = value;
            OnPropertyChanged("MountResultsButtonVisible");
        }
        get
        {
            return _mountResultsButtonVisible;
        }
    }

    public static readonly DependencyProperty MainFolderGroupProperty = DependencyProperty.Register("MainFolderGroup", typeof(DD.classes.SideMenuItem), typeof(StorageResultViewModel));
    /// <summary>
    /// The "all files" group item. CreateSideMenuCollection replaces it with a new instance,
    /// UpdateSideMenu and ContinueSession retitle it, and ClearFilters and ResetFilter select it to
    /// return to the unfiltered list.
    /// </summary>
    public SideMenuItem MainFolderGroup
    {
      get { return (SideMenuItem)GetValue(MainFolderGroupProperty); }
      set { SetValue(MainFolderGroupProperty, value); OnPropertyChanged("MainFolderGroup"); }
    }

  /// <summary>
  /// Gets the same items that are added to FileTypesListSimpleView, so the count updates in
  /// UpdateSimpleViewResults also show on the dashboard tiles.
  /// </summary>
  public List<FileTypeItem> AllTypesList { get; set; }

  public static readonly DependencyProperty FileTypesListSimpleViewProperty = DependencyProperty.Register("FileTypesListSimpleView", typeof(ObservableCollection<FileTypeItem>), typeof(StorageResultViewModel));
  public ObservableCollection<FileTypeItem> FileTypesListSimpleView
  {
      get { return (ObservableCollection<FileTypeItem>)GetValue(FileTypesListSimpleViewProperty); }
      set { SetValue(FileTypesListSimpleViewProperty, value); OnPropertyChanged("FileTypesListSimpleView"); }
  }

  public static readonly DependencyProperty LostPartitionListProperty = DependencyProperty.Register("LostPartitionList", typeof(ObservableCollection<SideMenuItem>), typeof(StorageResultViewModel));
  public ObservableCollection<SideMenuItem> LostPartitionList
  {
      get { return (ObservableCollection<SideMenuItem>)GetValue(LostPartitionListProperty); }
      set { SetValue(LostPartitionListProperty, value); OnPropertyChanged("LostPartitionList"); }
  }

  /// <summary>
  /// Created on first use by UpdateLostPartitions. While it is null, the lost-partitions header has
  /// not been added to the side menu yet.
  /// </summary>
  public static readonly DependencyProperty LostPartitionsListSimpleViewProperty = DependencyProperty.Register("LostPartitionsListSimpleView", typeof(ObservableCollection<FileTypeItem>), typeof(StorageResultViewModel));
  public ObservableCollection<FileTypeItem> LostPartitionsListSimpleView
  {
      get { return (ObservableCollection<FileTypeItem>)GetValue(LostPartitionsListSimpleViewProperty); }
      set { SetValue(LostPartitionsListSimpleViewProperty, value); OnPropertyChanged("LostPartitionsListSimpleView"); }
  }

    public static readonly DependencyProperty IsLostPartintionLabelVisibleProperty = DependencyProperty.Register("IsLostPartintionLabelVisible", typeof(bool), typeof(StorageResultViewModel));
    public bool IsLostPartintionLabelVisible
    {
        get { return (bool)GetValue(IsLostPartintionLabelVisibleProperty); }
        set { SetValue(IsLostPartintionLabelVisibleProperty, value); OnPropertyChanged("IsLostPartintionLabelVisible"); }
    }

    public DiskInfoWrapper ScanItem { get; set; }

    SessionInfo sessionInfo { get; set; }

    /// <summary>
    /// Set by StartAction. stNone means no scan was started from this instance, for example after
    /// loading a session, and RecoveryChancesEnabled then takes SessionManager's scan type.
    /// </summary>
    private DDCore.ScanType TypeOfScan { get; set; }

      /// <summary>
      /// True as soon as any filter differs from its default, checked in order with the first hit
      /// returning. In structured view a ShowFolder or an active Show filter counts as well. For
      /// example, a filterGroup of fgPicture gives true, while plain view with only a ShowFolder
      /// set gives false. The search text and the extension lists are not checked here.
      /// </summary>
      private bool filterChanged
      {
          get
          {
              if (!PlainViewButtonChecked)
              {
                  if (ShowFolder != null || FilterViewProperties.isActive)
                  {
                      return true;
                  }
              }
              if (SessionManager.shared.filterGroup != DDCore.FileGroupType.fgAll)
              {
                  return true;
              }
              if (SessionManager.shared.filterDateMin != null)
              {
                  return true;
              }
              if (SessionManager.shared.filterDateMax != null)
              {
                  return true;
              }
              if (SessionManager.shared.filterLostPartition != null)
              {
                  return true;
              }
              if (SessionManager.shared.filterSizeMin != null)
              {
                  return true;
              }
              if (SessionManager.shared.filterSizeMax != null)
              {
                  return true;
              }
              if (SessionManager.shared.filterSystem)
              {
                  return true;
              }
              if (SessionManager.shared.filterPossibleDuplicates)
              {
                  return true;
              }
              if (SessionManager.shared.filterRecoveryChance != DDCore.RecoveryChanceFilter.None)
              {
                  return true;
              }
              return false;
          }
      }

      /// <summary>
      /// Kept while the recovery-destination dialog is open, so DiskAdded and DiskRemoved can
      /// reload its destination list or close it when the source goes offline.
      /// </summary>
      private DD.Windows.RecoveryPathSelectorWindow RecoveryPathSelector { get; set; }

      /// <summary>
      /// One FilterObject per filter mode. FilterTypeProperties is also rewritten by side-menu
      /// selections before ApplyFilter runs it.
      /// </summary>
      public FilterObject FilterViewProperties { get; set; } = new FilterObject(FilterMode.fmShow);
      public FilterObject FilterTypeProperties { get; set; } = new FilterObject(FilterMode.fmFileType);
      public FilterObject FilterSizeProperties { get; set; } = new FilterObject(FilterMode.fmSize);
      public FilterObject FilterDateProperties { get; set; } = new FilterObject(FilterMode.fmDate);
      public FilterObject FilterChanceProperties { get; set; } = new FilterObject(FilterMode.fmChances);

      /// <summary>
      /// Besides the base flag, this turns the selected in-scan notification's main button off in
      /// read-only (offline) mode and raises its change notification directly on that object.
      /// </summary>
      public override bool ReadOnlyMode
      {
          get
          {
              return base.ReadOnlyMode;
          }
          set
          {
              base.ReadOnlyMode = value;
              if (SelectedScanNotification != null)
              {
                  SelectedScanNotification.ScanNotificationMainBtnEnabled = !value;
                  SelectedScanNotification.OnPropertyChanged("ScanNotificationMainBtnEnabled");
              }
          }
      }

    /// <summary>
    /// Marks the open request handled so nothing else acts on it.
    /// </summary>
    public override void OpenFileAction(object sender, HandledEventArgs args)
    {
      args.Handled = true;
    }

    /// <summary>
    /// Saves a copy of an already saved session under a new name. Nothing happens unless a session
    /// record exists for SaveSessionPath and its file is on disk. The suggested name is the disk
    /// name plus the session time, and the copy is refused when free space is short. A target equal
    /// to the current file or an existing file returns silently. On success, the record is
    /// repointed to the new file and stored.
    /// </summary>
    public override void SaveAction(object sender, HandledEventArgs args)
    {
        bool doOverwrite = true;

        args.Handled = true;

        SessionInfo si = SessionHelper.FindSession(SaveSessionPath);
        if (si != null && File.Exists(si.SessionFile))
        {
            // Previously saved session
            var dlg = new Microsoft.Win32.SaveFileDialog ();
            dlg.Filter = "DiskDrill Scan (*.ddscan)|*.ddscan";

            var now = DateTime.Now;
            // doOverwrite is always true here, so the suggested name uses the session's saved time
            // unless that time is DateTime.MinValue. Colons from the short time pattern are
            // replaced, so a time of 14:30 becomes 14_30, which file names accept.
            if (doOverwrite && si.DateTime != DateTime.MinValue)
            {
                now = si.DateTime;
            }

            string pattern = System.Globalization.CultureInfo.InstalledUICulture.DateTimeFormat.ShortTimePattern;
            string dt = now.ToString("MMMM-dd " + pattern);
            dt = dt.Replace(":", "_");
      
            dlg.FileName = DiskInfo.fixFileName(si.DiskName + " " + dt) + ".ddscan";

            if (dlg.ShowDialog().GetValueOrDefault())
            {
                try
                {
                    
                    var ddi = new System.IO.FileInfo(si.SessionFile);
                    ulong availableStorage = 0;
                    // Compares the size of the existing session file with the free bytes of the
                    // chosen folder's drive. If space is short, a Yes on the warning restarts the
                    // whole SaveAction with a new dialog, and this call returns either way.
                    FSObjectBase.DriveFreeBytes(System.IO.Path.GetDirectoryName(dlg.FileName), out availableStorage);
                    if ((ulong)ddi.Length > availableStorage)
                    {
                        CustomMessageBoxWindow window = new CustomMessageBoxWindow(Strings.msg0369, Strings.msg0150, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        window.YesButtonText = Strings.msgyes;
                        window.NoButtonText = Strings.msgno;
                        window.ShowDialog();
                        if (window.Result == MessageBoxResult.Yes)
                        {
                            SaveAction(sender, args);
                        }
                        return;
                    }

                    string savePath = dlg.FileName;
                    // Any other extension typed in the dialog is replaced with .ddscan.
                    if (System.IO.Path.GetExtension(savePath) != ".ddscan")
                    {
                        savePath = System.IO.Path.ChangeExtension (savePath, ".ddscan");
                    }

                    if (savePath == si.SessionFile || System.IO.File.Exists (savePath))
                    {
                        return;
                    }

                    ProgressCaption = DD.Resources.Strings.Default_aspx.msg0453;
                    OverlayVisible = true;
                    WindowProgressVisible = true;
                    WindowProgressIsIndeterminate = true;

                    // The progress callback always returns true, so the save is never stopped from
                    // here. The completion argument is null on success and error text otherwise.
                    // Only success updates the record's SessionFile and AutoSaveFile before
                    // SessionHelper persists it.
                    SessionManager.shared.saveSession(savePath, (range) =>
                    {
                        return true;
                    }, (complete) =>
                    {
                      Global.Instance.CloseProgressWindow();
                      if (complete != null)
                      {
                        Console.WriteLine("Save session error: " + complete);
                      }
                      else
                      {
                        si.SessionFile = savePath;
                            if (DisksEnumerator.shared.selected != null &&
                                DisksEnumerator.shared.selected.autosavedScanFileName != null)
                            {
                                si.AutoSaveFile = DisksEnumerator.shared.selected.autosavedScanFileName;
                            }
                        SessionHelper.SaveSession(si);
                      }
                    });

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Save session error:" + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Order matters. A quit already in progress passes through unhandled. During a load, the quit
    /// is parked in FinalizationCommand and the close is held. During a scan, the user is asked,
    /// and Yes stops the scan with quit parked. Otherwise the buttons are disabled, and an unsaved
    /// session is saved first with quit as the finalization command. Only a saved, idle session is
    /// reset and handed to the base quit.
    /// </summary>
    public override void QuitAction(object sender, HandledEventArgs args)
    {
        if (Global.Instance.FinalizationCommand == MainCommands.cmdQuit)
        {
            return;
        }

        if (Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Load))
        {
            args.Handled = true;
            Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
            return;
        }

        if (Scanner.shared.isBusy)
        {
            args.Handled = true;
            if (Utils.ShowInterruptMessage(Strings.msg2781, Strings.msg0868) == MessageBoxResult.Yes)
            {
                MainButtonEnable = false;
                StopScan();
                Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
            }
            return;
        }

        StartStopButtonEnable = MainButtonEnable = HomeButtonEnable = false;

        if (SessionManager.shared.saveRequired)
        {
            args.Handled = true;
            Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
            SaveSessionAndComplite(Global.Instance.FinalizationCommand);
            return;
        }
        ResetSession();
        base.QuitAction(sender, args);
    }

    /// <summary>
    /// The base value is set first and then forced back to false while offline, so recovery cannot
    /// start without the source. The mount button always copies the final value.
    /// </summary>
    public override bool MainButtonEnable
    {
        get
        {
            return base.MainButtonEnable;
        }
        set
        {
            base.MainButtonEnable = value;

            if (IsOffline && MainButtonEnable)
            {
                base.MainButtonEnable = false;
            }
            MountResultsButtonEnable = MainButtonEnable;
        }
    }

    /// <summary>
    /// Without activation, this records telemetry with the mounting source, shows the limit alert
    /// and stops. Only activated copies mount.
    /// </summary>
    public override void MountResultsAction(object sender, HandledEventArgs args)
    {
      args.Handled = true;
      base.MountResultsAction(sender, args);
              if (!ActivationHelper.IsActivated)
              {
                  DiskDrill.GA.Telemetry.setActivationSource(DiskDrill.GA.Telemetry.ActivationSource.MountingScanResults);
                  (Application.Current as App).ShowLimitAlert(MainCommands.cmdMountResults);
                  return;
              }
      MountResults();
    }

    /// <summary>
    /// The sender carries the scan request: a ScanObject gives the disk and, in Args, the scan
    /// type, while GPRScanProperties gives the disk and forces stGpr and is kept in GPRProperties
    /// for later rescans. With neither, item stays null and nothing starts. If updating the side
    /// menu throws, the user is sent home instead of scanning.
    /// </summary>
    public override void StartAction(object sender, HandledEventArgs args)
    {
      base.StartAction(sender, args);

      DiskInfoWrapper item = null;
      DDCore.ScanType t = DDCore.ScanType.stMega;

      ScanObject scanObject = sender as ScanObject;
      if (scanObject != null)
      {
        item = scanObject.Item;
        t = (DDCore.ScanType)scanObject.Args;
      }

              GPRScanProperties openParams = sender as GPRScanProperties;
              if (openParams != null)
              {
                  GPRProperties = openParams;
                  item = openParams.Disk;
                  t = DDCore.ScanType.stGpr;
              }

      if (item == null) 
            { 
                return; 
            }

      HomeButtonEnable = true;
      HomeButtonVisible = true;
      BackButtonEnable = false;
      try
      {
        ScanItem = item;
        UpdateSideMenu();
        TypeOfScan = t;
      }
      catch (Exception ex)
      {
        Console.WriteLine("StartAction exception");
        Console.WriteLine(ex.Message);
        HomeAction(sender, args);
        return;
      }
          
      StartScan(GPRProperties);
    }

    /// <summary>
    /// The confirmation wording depends on whether recovery chances are being calculated right now.
    /// The scan is stopped only on Yes, and only if the scanner is still busy after the modal
    /// dialog closes.
    /// </summary>
    public override void StopAction(object sender, HandledEventArgs args)
    {
      args.Handled = true;

              CustomMessageBoxWindow confirmationBox = null;
              
              if (SessionManager.shared.isCalculateRecoveryChances && SessionManager.shared.isCalculateRecoveryChancesNow)
              {
                  confirmationBox = new CustomMessageBoxWindow(Strings.msg3478, Strings.msg2080, MessageBoxButton.YesNo, MessageBoxImage.Warning);
              }
              else
              {
                  confirmationBox = new CustomMessageBoxWindow(Strings.msg3395, Strings.msg2080, MessageBoxButton.YesNo, MessageBoxImage.Warning);
              }
              confirmationBox.YesButtonText = Strings.msgyes;
              confirmationBox.NoButtonText = Strings.msgno;
              confirmationBox.ShowDialog();
              if (confirmationBox.Result == MessageBoxResult.Yes)
              {
                  if (Scanner.shared.isBusy)
                  {
                      StopScan();
                  }
              }
    }

    public override void ResumeAction(object sender, HandledEventArgs args)
    {
        base.ResumeAction(sender, args);
        ResumeScan();
    }

    /// <summary>
    /// After confirmation, this rebuilds a scan request for the selected disk with the session's
    /// current scan type, wipes the session and the in-scan notifications, and starts over through
    /// ScanEntireDisk(object).
    /// </summary>
    public override void RestartAction(object sender, HandledEventArgs args)
    {
        CustomMessageBoxWindow window = new CustomMessageBoxWindow(Strings.msg3248, Strings.msg3247, MessageBoxButton.YesNo, MessageBoxImage.Warning);
        window.YesButtonText = Strings.msgyes;
        window.NoButtonText = Strings.msgno;
        window.ShowDialog();
        if (window.Result != MessageBoxResult.Yes) return;
      ScanObject so = new ScanObject();
      so.Item = new DiskInfoWrapper(DisksEnumerator.shared.selected);
          so.ActionType = NotificationActionType.ntScanAbort;
      so.Args = SessionManager.shared.scanType;
        
          ResetSession();
          ScanNotificationInfoList.Clear();
          ScanNotificationVisible = false;
          ScanEntireDisk(so);
    }

    /// <summary>
    /// Back from the detailed list returns to the dashboard and consumes the event. On the
    /// dashboard the event is left to other handlers.
    /// </summary>
    public override void BackAction(object sender, HandledEventArgs args)
    {
        base.BackAction(sender, args);
        if (DetailedResultsVisible)
        {
            ShowDetailedView(false);
            args.Handled = true;
        }
    }

    public override void InterruptCurrentOperation(object sender, HandledEventArgs args)
    {
      StopScan();
    }

    /// <summary>
    /// Set once the pause prompt has been answered Yes or a stop is under way. A later HomeAction
    /// call while it is set skips both prompts and goes straight to the leave path. It is reset on
    /// No and after reaching the home screen.
    /// </summary>
    bool homeActionAlertShowed = false;
    /// <summary>
    /// An unfinished mega or GPR scan that can pause, on a connected device, is confirmed first.
    /// Yes while busy stops the scan with home parked in FinalizationCommand, and No cancels. A
    /// still-busy scanner then gets the interrupt prompt: Yes stops it with home parked, and if the
    /// scan has meanwhile ended, leaving continues. An unsaved session is saved with home as the
    /// finalization command. Otherwise the session is reset and the base goes home.
    /// </summary>
    public override void HomeAction(object sender, HandledEventArgs args)
    {
        if (!homeActionAlertShowed)
        {
            if (canPaused)
            {
                if (DDCore.SessionManager.shared.scanType == DDCore.ScanType.stMega || DDCore.SessionManager.shared.scanType == DDCore.ScanType.stGpr)
                {
                    if (!DDCore.SessionManager.shared.scanComplete && !IsOffline)
                    {
                        string caption = Strings.msg3273;
                        var window = new CustomMessageBoxWindow(Strings.msg3274, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        window.YesButtonText = Strings.msgyes;
                        window.NoButtonText = Strings.msgno;
                        homeActionAlertShowed = true;
                        window.ShowDialog();
                        if (window.Result == MessageBoxResult.Yes)
                        {
                            if (DDCore.Scanner.shared.isBusy)
                            {
                                args.Handled = true;
                                Global.Instance.FinalizationCommand = MainCommands.cmdHome;
                                MainButtonEnable = StartStopButtonEnable = HomeButtonEnable = SecondaryButtonEnable = false;
                                homeActionAlertShowed = true;
                                StopScan();
                                return;
                            }
                            
                        }
                        else
                        {
                            homeActionAlertShowed = false;
                            args.Handled = true;
                            return;
                        }
                    }
                }
            }
            if (Scanner.shared.isBusy)
            {
                args.Handled = true;

                bool isHandled = true;
                if (Utils.ShowInterruptMessage(Strings.msg3395) == MessageBoxResult.Yes)
                {
                    if (DDCore.Scanner.shared.isBusy)
                    {
                        Global.Instance.FinalizationCommand = MainCommands.cmdHome;
                        MainButtonEnable = StartStopButtonEnable = HomeButtonEnable = SecondaryButtonEnable = false;
                        homeActionAlertShowed = true;
                        StopScan();
                    }
                    else
                    {
                        args.Handled = false;
                        isHandled = false;
                    }
                }
                if (isHandled)
                return;
            }
        }
        MainButtonEnable = StartStopButtonEnable = HomeButtonEnable = SecondaryButtonEnable = false;

        Global.Instance.CloseNotification();
        CompleteNotification = null;
        OfflineNotification = null;

        if (SessionManager.shared.saveRequired)
        {
            args.Handled = true;
            Global.Instance.FinalizationCommand = MainCommands.cmdHome;

            SaveSessionAndComplite(Global.Instance.FinalizationCommand);
            return;
        }

        ResetSession();

        // Return to home screen
        homeActionAlertShowed = false;
        SaveButtonVisible = SaveButtonEnable = false;
        Global.Instance.CompleteNotification = null;
        base.HomeAction(sender, args);
    }

    /// <summary>
    /// Selects the main group, which shows every found file. Back stays enabled only while the scan
    /// is unfinished.
    /// </summary>
    public override void SecondaryAction(object sender, HandledEventArgs args)
    {
      base.SecondaryAction(sender, args);

      MainFolderGroup.IsSelected = true;
      if (!SessionManager.shared.scanComplete)
      {
        BackButtonEnable = true;
      }
      else
      {
        BackButtonEnable = false;
      }

      UpdateMainActionButton();
      args.Handled = true;
    }

    /// <summary>
    /// Only the detailed list filters by search. The list is rebuilt when the box was cleared while
    /// a search filter was set, or when the text differs from the stored filter. For example, empty
    /// text with a stored "abc" clears the filter and rebuilds, while "abc" against a stored "abc"
    /// does nothing.
    /// </summary>
    public override void SearchAction(object sender, HandledEventArgs args)
    {
      base.SearchAction(sender, args);
      if (DetailedResultsVisible)
      {
        bool rebuild = false;
        if (SearchBoxText.Length == 0 && SessionManager.shared.filterSearch != null)
        {
          rebuild = true;
          SessionManager.shared.filterSearch = null;
        }

        if (SearchBoxText.Length > 0)
        {
          if (SessionManager.shared.filterSearch != SearchBoxText)
          {
            rebuild = true;
            SessionManager.shared.filterSearch = SearchBoxText;
          }
        }

        if (rebuild)
        {
          UpdateFileListWithProgress(true);
        }
      }
    }

    public override void ResetAction(object sender, HandledEventArgs args)
    {
      base.ResetAction(sender, args);
      ClearFilters();
    }

    /// <summary>
    /// Ignored unless this is the current view model. A null sender or the IgnoreSideMenuSelection
    /// flag only refreshes counters with the current item's title. Otherwise the chosen item's
    /// action type decides the work: the dashboard clears filters, type and extension items rebuild
    /// FilterTypeProperties and apply it, and lost-partition items filter by partition title.
    /// </summary>
    public override void SideMenuSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (ParentModel.CurrentViewModel != this) { return; }

      base.SideMenuSelectedItemChanged(sender, e);

      if (sender == null || IgnoreSideMenuSelection)
      {
        if (sender != null && sender is SideMenuItem)
        {
          UpdateCounters(SelectedSideMenuItem.Title);
        }
        return;
      }

      SideMenuItem item = sender as SideMenuItem;
      if (item != null)
      {
        SelectedSideMenuItem = item;

        switch (SelectedSideMenuItem.ActionType)
        {
          case SideMenuActionType.smDefault:
            ClearFilters(true);
            break;
          case SideMenuActionType.smCustom:break;
          case SideMenuActionType.smExtension:
          case SideMenuActionType.smFileGroupType:
          {
            // IgnoreRefilter is a one-shot flag: when set, the existing FilterTypeProperties are
            // applied unchanged and the flag is cleared.
            if (!IgnoreRefilter)
            {
              FilterTypeProperties.FileType = (DDCore.FileGroupType)SelectedSideMenuItem.Type;
              FilterTypeProperties.ActiveIcon = Utils.GetFilterActiveIcon(FilterTypeProperties.FileType);
              if (SelectedSideMenuItem.ActionType == SideMenuActionType.smExtension)
              {
                // For an extension item, the item title is the extension itself, used as the
                // filter value and shown upper-cased as the filter title.
                FilterTypeProperties.Extension = SelectedSideMenuItem.Title;
                FilterTypeLabel = FilterTypeProperties.Extension;
                FilterTypeProperties.FilterTitle = FilterTypeLabel.ToUpper();
              }
              else
              {
                // The "other" child carries the group's listed extensions in exts. Passed as
                // ExcludeExt, they make ApplyFilter show the group minus those extensions.
                if (SelectedSideMenuItem.IsOther)
                {
                  FilterTypeProperties.ExcludeExt = SelectedSideMenuItem.exts;
                }
                else
                {
                  FilterTypeProperties.ExcludeExt = null;
                }
                FilterTypeProperties.Extension = null;
                // For fgAll the label keeps its previous text.
                if (FilterTypeProperties.FileType != DDCore.FileGroupType.fgAll)
                {
                  FilterTypeLabel = Utils.FileGroupTypeToString(FilterTypeProperties.FileType);
                }
                FilterTypeProperties.FilterTitle = FilterTypeLabel;
              }
              if (FilterTypeProperties.FileType != DDCore.FileGroupType.fgAll)
              {
                FilterTypeProperties.isActive = true;
              }
              else
              {
                FilterTypeProperties.isActive = false;
              }
              // A type or extension filter replaces any lost-partition filter.
              SessionManager.shared.filterLostPartition = null;
            }
            else
            {
              IgnoreRefilter = false;
            }
            ApplyFilter(FilterTypeProperties, true);
          }
            break;
            case SideMenuActionType.smLostPart:
                {
                    SessionManager.shared.filterLostPartition = SelectedSideMenuItem.Title;
                    ProgressBarVisible = true;
                    UpdateFileListWithProgress(true);
                    break;
                }
        }
      }
    }

    public void CloseAllWindowsIfNeed()
    {
        // Walks the window list from the end, so closing a window, which removes it from
        // Application.Windows, does not shift the indexes still to be visited.
        for (int i = Application.Current.Windows.Count - 1; i >= 0; i--)
        {
            Window w = Application.Current.Windows[i];
            if (w != null)
            {
                if (w is HexViewerWindow || w is PreviewWindow)
                {
                    w.Close();
                }
            }
        }
    }

    /// <summary>
    /// Only files open in the hex viewer. The window is read-only, and copy and the context menu
    /// are allowed only when activated. The stream is attached after Show and wrapped in a 64 KiB
    /// buffer over the file's DDIOStream.
    /// </summary>
    public override void ShowHexAction(object sender, HandledEventArgs args)
    {
      base.ShowHexAction(sender, args);

      AbstractFile file = SelectedItem as AbstractFile;
      if (file != null)
      {
        try
        {
          DDIOStream io = new DDIOStream(file);
          var hexWin = new HexViewerWindow
          {
            Owner = Global.Instance.MainWindow,
            HexEdit = 
            {
              ReadOnlyMode = true,
                        AllowBuildinCtrlc = ActivationHelper.IsActivated,
                        AllowContextMenu = ActivationHelper.IsActivated
            },
            Title = Strings.msg0903 + " - " + SelectedItem.Name,
          };
          hexWin.Show();
          hexWin.HexEdit.Stream = new System.IO.BufferedStream(io, 65536);
        }
        catch (System.Runtime.CompilerServices.RuntimeWrappedException wrapped)
        {
          // Objects thrown that do not derive from Exception reach here wrapped by the runtime.
          // Only a wrapped string message is logged.
          string message = wrapped.WrappedException as string;
          if (message != null)
          {
            Console.WriteLine(message);
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("OnShow_HexView");
          Console.WriteLine(ex.Message);
        }
      }
    }

    public override void ClosePreviewAction(object sender, HandledEventArgs args)
    {
      args.Handled = true;
      base.ClosePreviewAction(sender, args);

      // Views subscribed to ClosePreview hide the panel. The notification offset is recomputed
      // because the list area changed width.
      if (ClosePreview != null) { ClosePreview(); }
      PreviewButtonChecked = false;

      ChangeMainNotificationPosition();
    }

    public override void ShowPreviewAction(object sender, HandledEventArgs args)
    {
      base.ShowPreviewAction(sender, args);
      args.Handled = true;

      if (ShowPreview != null) { ShowPreview(); }
      PreviewButtonChecked = true;

      ChangeMainNotificationPosition();
    }

    public override void WillClosingView()
    {
      base.WillClosingView();
      // MainButtonEnable has just been set to false, so every following line copies false and
      // hides or disables all remaining toolbar buttons and both result views.
      MainButtonEnable = MainButtonVisible = false;
      SecondaryButtonEnable = SecondaryButtonVisible = false;
      PreviewButtonVisible = PreviewButtonEnable = MainButtonEnable;
      TableViewButtonEnable = TableViewButtonVisible = MainButtonEnable;
      IconsViewButtonEnable = IconsViewButtonVisible = MainButtonEnable;
      PlainViewButtonEnable = PlainViewButtonVisible = MainButtonEnable;
      StructViewButtonEnable = StructViewButtonVisible = MainButtonEnable;
      SortButtonEnable = SortButtonVisible = MainButtonEnable;
      DetailedResultsVisible = MainButtonEnable;
      SimpleResultsVisible = MainButtonEnable;
      SearchBoxVisible = MainButtonEnable;
      InfoBoxVisible = MainButtonEnable;

      if (PreviewNotification != null)
      {
        ShowPreviewTip(false);
      }
    }

    /// <summary>
    /// Restores this screen's state when it is shown again: the one-shot refilter flag is cleared,
    /// button states saved by MainAction are restored, the scanner stage is re-read, the global
    /// progress bar comes back if a scan still runs, and the pending completion notification and
    /// preview tip are shown again.
    /// </summary>
    public override void UpdateControls()
    {
      base.UpdateControls();
      IgnoreRefilter = false;
        
        UpdateMainActionButton();
      RestoreButtonStates();
      ValidateScannerStage();
      SecondaryButtonTitle = Strings.msg2625;
      if (Scanner.shared.isBusy && !Global.Instance.ProgressBarVisible)
      {
        Global.Instance.ProgressBarVisible = true;
      }

      ReadOnlyMode = IsOffline;
      if (StartStopButtonEnable && ReadOnlyMode) { StartStopButtonEnable = false; }

      if (CompleteNotification != null)
      {
        Global.Instance.ShowNotification(CompleteNotification);
      }

      if (PreviewNotification != null)
      {
        ShowPreviewTip(true);
      }

      if (Global.Instance.NotificationsSource.Count > 0)
      {
        Global.Instance.NotificationVisible = true;
      }
    }

    public override void ReloadAction(object sender, HandledEventArgs args)
    {
      args.Handled = true;
      base.ReloadAction(sender, args);
      ReloadData();
    }

    public override void TableViewAction(object sender, HandledEventArgs args)
    {
      base.TableViewAction(sender, args);
      // Table/icons and plain/structured are two independent pairs. Each action checks its own
      // button and unchecks its partner, then ResultsViewModeChange combines both pairs.
      TableViewButtonChecked = true;
      IconsViewButtonChecked = !TableViewButtonChecked;
      ResultsViewModeChange();
    }

    public override void IconViewAction(object sender, HandledEventArgs args)
    {
      base.IconViewAction(sender, args);
      IconsViewButtonChecked = true;
      TableViewButtonChecked = !IconsViewButtonChecked;
      ResultsViewModeChange();
    }

    public override void PlainViewAction(object sender, HandledEventArgs args)
    {
      base.PlainViewAction(sender, args);
      PlainViewButtonChecked = true;
      BreadCrumbsVisible = !PlainViewButtonChecked;
      StructViewButtonChecked = !PlainViewButtonChecked;
      ResultsViewModeChange();
    }

    public override void StructViewAction(object sender, HandledEventArgs args)
    {
      base.StructViewAction(sender, args);
      StructViewButtonChecked = true;
      PlainViewButtonChecked = !StructViewButtonChecked;
      BreadCrumbsVisible = !PlainViewButtonChecked;
      ResultsViewModeChange();
    }

    public void ResultsViewModeChange()
    {
        ResultsViewModeChange(true);
    }

      /// <summary>
      /// Maps the two button pairs to one of four modes, with structured table as the default. Only
      /// the structured table mode shows the table control, and the other three show the icon
      /// control, even plain table. Show-filter items are disabled in plain view, the list is
      /// reloaded, and telemetry is sent unless sendstat is false.
      /// </summary>
      public void ResultsViewModeChange(bool sendstat)
    {
        FilterViewProperties.EnableItems = !PlainViewButtonChecked;
      ResultsViewMode viewMode = ResultsViewMode.rmStructTableView;
      if (StructViewButtonChecked && TableViewButtonChecked)
      {
        viewMode = ResultsViewMode.rmStructTableView;
        IconViewVisible = false;
        TableViewVisible = true;
      }
      else
      {
        if (StructViewButtonChecked && IconsViewButtonChecked)
        {
          viewMode = ResultsViewMode.rmStructIconView;
        }
        if (PlainViewButtonChecked && IconsViewButtonChecked)
        {
          viewMode = ResultsViewMode.rmPlainIconView;
        }
        if (PlainViewButtonChecked && TableViewButtonChecked)
        {
          viewMode = ResultsViewMode.rmPlainTableView;
        }
        TableViewVisible = false;
        IconViewVisible = true;
      }

      ResetFiltersVisible = filterChanged;
      DetailedResultsView.ChangeViewMode(viewMode);
      ReloadData();

      ChangeMainNotificationPosition();

            if (sendstat)
            {
                SendViewModeTelemetry();
            }
    }

        /// <summary>
        /// Encodes the pairs as 0 plain table, 1 plain icons, 2 structured table, 3 structured
        /// icons. 0 falls into the default branch and is reported as Files. For example, structured
        /// icons gives 3 and reports FoldersIcons.
        /// </summary>
        private void SendViewModeTelemetry()
        {
            FileViewMode viewMode = FileViewMode.Default;

            int vm = PlainViewButtonChecked? (IconsViewButtonChecked ? 1 : 0) : (TableViewButtonChecked ? 2 : 3);
            switch (vm)
            {
                default:
                    viewMode = FileViewMode.Files;
                    break;
                case 1:
                    viewMode = FileViewMode.FilesIcons;
                    break;
                case 2:
                    viewMode = FileViewMode.Folders;
                    break;
                case 3:
                    viewMode = FileViewMode.FoldersIcons;
                    break;
            }

            Telemetry.setVisitedFileViewMode(viewMode);
        }

        /// <summary>
        /// Starts recovery. Toolbar states are saved first for UpdateControls to restore, and
        /// nothing happens without found files or a root. With nothing selected, the current root
        /// gets Mark set. The destination dialog runs modally under an overlay, and any exception
        /// from it counts as a cancel. A cancelled dialog or a failed restore-limit check stops
        /// here.
        /// </summary>
        public override void MainAction(object sender, HandledEventArgs args)
    {
      SaveButtonStates();
      base.MainAction(sender, args);

      if (SessionManager.shared.totalFiles == 0 || RootFolder == null)
      {
        return;
      }

      if (SessionManager.shared.selectedFiles == 0)
      {
        RootFolder.Mark = true;
      }

      OverlayVisible = true;
      RecoveryPathSelector = new DD.Windows.RecoveryPathSelectorWindow();
      RecoveryPathSelector.Owner = Global.Instance.MainWindow;

      bool? result = false;
      try
      {
        result = RecoveryPathSelector.ShowDialog();
      }
      catch (Exception e)
      {
        result = false;
        if (Logger.IsVerbose)
        {
          Logger.Info("RecoveryPathSelector.ShowDialog exception: {0}", e.Message);
        }
      }

      OverlayVisible = false;

      if (result != true)
      {
        return;
      }
      var app = (Application.Current as App);
      if (!app.CheckAvailableRestoreLimt())
      {
          return;
      }
      // The IgnoreStructure registry value defaults to 0, which gives false.
      SessionManager.ignoreDirStructure = Convert.ToBoolean(RegistryHelper.GetIntValue("IgnoreStructure",0));
      Global.Instance.CloseNotification();
      Console.WriteLine("recover " + RecoveryPathSelector.SelectedPathForRestore);
      // The recovery view model gets the chosen destination and a wrapper of the selected disk,
      // and is started through the main command. The dialog reference is dropped so disk events
      // stop reloading it.
      RecoverProcessViewModel rModel = new RecoverProcessViewModel(new RecoverParameters() { RecoverPath = RecoveryPathSelector.SelectedPathForRestore, DiskItem = new DiskInfoWrapper(DisksEnumerator.shared.selected)});
      RecoveryPathSelector = null;
      Global.Instance.MainCommand.StartProcessWithView(rModel);
      
    }

    public override void SortAction(object sender, HandledEventArgs args)
    {
      base.SortAction(sender, args);
      ApplySort?.Invoke();
    }

  private FolderObjectSort _sort;
  public FolderObjectSort Sort
  {
    get
    {
      return _sort;
    }
    // Sort values that share a column, the descending and the picture variant, map to the same
    // display name. Values not listed leave SortName unchanged.
    set
    {
      _sort = value;
      switch (_sort)
      {
        case FolderObjectSort.fsNameDesc:
        case FolderObjectSort.fsNamePicture:
          SortName = Strings.msg0079;
          break;
        case FolderObjectSort.fsSizeDesc:
        case FolderObjectSort.fsSizeScreen:
          SortName = Strings.msg2753;
          break;
        case FolderObjectSort.fsFileTypeDesc:
        case FolderObjectSort.fsTypePicture:
          SortName =  Strings.msg0089;
          break;
        case FolderObjectSort.fsDateDesc:
        case FolderObjectSort.fsDatePicture:
          SortName =  Strings.msg0081;
          break;
        case FolderObjectSort.fsRecoveryChanceDesc:
        case FolderObjectSort.fsRecoveryChancePicture:
          SortName =  Strings.msg3364;
          break;
        case FolderObjectSort.fsPathDesc:
        case FolderObjectSort.fsPathPicture:
          SortName = Strings.msg2779;
          break;
      }
    }
  }

  /// <summary>
  /// Clears whichever stored notification matches the sender. Closing the preview tip stores 1
  /// under PreviewTipShowed, and ShowDetailedView stops showing the tip once that value is
  /// non-zero.
  /// </summary>
  public override void NotificationCloseAction(object sender, HandledEventArgs args)
  {
        if (OfflineNotification == sender)
        {
            OfflineNotification = null;
        }
        if (CompleteNotification == sender)
        {
            CompleteNotification = null;
        }
        if (PreviewNotification == sender)
        {
            RegistryHelper.SaveIntValue(1, "PreviewTipShowed");
            PreviewNotification = null;
        }
        Global.Instance.CloseNotification(sender);
        base.NotificationCloseAction(sender, args);
    }

    /// <summary>
    /// The main button of the completion or offline notification takes the user home after dropping
    /// the stored reference.
    /// </summary>
    public override void NotificationMainAction(object sender, HandledEventArgs args)
    {
        if (OfflineNotification == sender)
        {
            OfflineNotification = null;
        }
        if (CompleteNotification == sender)
        {
            CompleteNotification = null;
        }
        base.NotificationMainAction(sender, args);
        Global.Instance.MainCommand.Execute(MainCommands.cmdHome);
    }

      public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
      {
          base.ReloadSmartInfoAction(sender, args);
          CheckForOverHeating();
      }


    #region scanner

    /// <summary>
    /// Highest bad-block count seen. StartScan and DiskAdded reset it to 0, while ResumeScan and
    /// CheckForBadBlock raise it to the disk's count when that is larger. The two ignore flags are
    /// set by the notifications' second buttons, and nothing in this class sets them back to false.
    /// </summary>
    public ulong BadBlocksCount { get; set; }
    public bool IgnoredBadBlocks { get; set; }
    public bool IgnoredOverheating { get; set; }

      /// <summary>
      /// Kept from StartAction so ReScanDisk can start a GPR scan again with new cluster values.
      /// </summary>
      GPRScanProperties GPRProperties { get; set; }

    /// <summary>
    /// Clears per-session state: thumbnail cache, unmount button, selection, the SessionManager
    /// session via Utils.ResetSession and the cached RootFolder. Nulling the root after the session
    /// reset makes the next read build it from the new, empty session.
    /// </summary>
    private void ResetSession()
    {
      AbstractFSObjectExtension.ClearThumbCache();
      UnmountResultsButtonVisible = false;
      HomeButtonEnable = false;
      ToolbarInfoSubLabel = CurrentStateLabel = Strings.msg2862;
      SelectedNode = null;
      Utils.ResetSession();
      RootFolder = null;
      ResetFolders?.Invoke();
      UserCancelProcess = false;
    }

      /// <summary>
      /// This one-argument form is what the Scanner calls on completion, so a finished scan is
      /// treated as a fresh one.
      /// </summary>
      private void ScanComplete(string error)
      {
          ScanComplete(error, false);
      }

      DateTime SaveSessionBegin { get; set; }


      /// <summary>
      /// Runs when a scan ends and, with afterLoadSession true, after a loaded session's file
      /// update. It resets progress and buttons and refreshes counters, tiles and side menu. It
      /// then records errors and telemetry, enables the chance filter, shows the completion notice
      /// and re-reads the scanner stage. GPR warnings are raised next, followed by the entire-disk
      /// and continue-scan notices. Last come OnProgressCompleteEvent and an auto-save.
      /// </summary>
      private void ScanComplete(string error, bool afterLoadSession)
    {
      if (SelectedItem != null)
      {
        OnPropertyChanged("SelectedItem");
      }
      // DateTime.MinValue makes the next FileListChangedHandler call refresh at once instead of
      // waiting out its two-second window.
      lastRefresh = DateTime.MinValue;
      BottomProgressLabel = "";
      Global.Instance.ResetProgress();

      SideMenuCollection[0].IsShowProgress = false;
      ToolbarInfoLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2942"), CurrentStorageLabel);
      HomeButtonEnable = true;
      StartStopButtonEnable = false;
      ReadOnlyMode = IsOffline;
      SaveButtonVisible = SaveButtonEnable = SessionManager.shared.totalFiles > 0;

      if (ParentModel.CurrentViewModel == this)
      {
          StartStopButtonVisible = HomeButtonVisible = HomeButtonEnable;
      }

      Global.Instance.CompleteProcess(ProcessActivity.Scan);
      UpdateCounters();
      UpdateSimpleViewResults();
      UpdateFileListTypes();
      UpdateSummaryLabels();
      ReloadData();

      // An error or user cancel skips telemetry and the completion notice. After a cancel,
      // isNeedContinueScan is cleared so reconnecting the device does not offer to resume.
      if (error != null || DDCore.Scanner.shared.userCancelled == true)
      {
          if (error != null)
          {
              Console.WriteLine(DD.classes.Utils.ScanTypeToString(SessionManager.shared.scanType) + " - " + error);
              Telemetry.setScanError(error);
          }
          if (DDCore.Scanner.shared.userCancelled == true && isNeedContinueScan)
          {
              isNeedContinueScan = false;
          }
      }
      else if (!afterLoadSession && 
          !IsOffline && 
          !Telemetry.isScannResumed())
      {
          // Duration telemetry is sent only for new, online, non-resumed mega, deep or GPR scans
          // longer than 10 in Scanner.shared.elapsedTime units, on a disk that is not memory, has
          // a type and reports a bus. Any exception here is swallowed so telemetry cannot block
          // completion.
          if (SessionManager.shared.scanType == DDCore.ScanType.stMega ||
              SessionManager.shared.scanType == DDCore.ScanType.stDeep ||
              SessionManager.shared.scanType == DDCore.ScanType.stGpr)
          {
            try
            {
                double scanDuration = DDCore.Scanner.shared.elapsedTime;
                if (scanDuration > 10 &&
                    !IsOffline &&
                    DisksEnumerator.shared.selected.disk != null &&
                    DisksEnumerator.shared.selected.disk.diskType != DiskType.Memory &&
                    DisksEnumerator.shared.selected.disk.diskType != DiskType.None &&
                    !String.IsNullOrEmpty(DisksEnumerator.shared.selected.disk.bus))
                {
                  DiskDrill.GA.Telemetry.SendScanDuration(DisksEnumerator.shared.selected, scanDuration);
                }
            }
            catch
            {
            }

          }
      }

      // Only a completed, non-cancelled scan enables the chance filter. The completion
      // notification is shown only online and not for loaded sessions, with the scan type, file
      // count and size.
      if (SessionManager.shared.scanComplete == true && DDCore.Scanner.shared.userCancelled == false)
      {
          RecoveryChancesEnabled(true);
          if (!IsOffline)
          {
              Console.WriteLine(DD.classes.Utils.ScanTypeToString(SessionManager.shared.scanType) + " - complete");
              if (!afterLoadSession)
              {
                      CompleteNotification = Global.Instance.ShowNotification(AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2642"), DD.classes.Utils.ScanTypeToString(SessionManager.shared.scanType)), AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2724"), SessionManager.shared.totalFiles, DD.classes.StringExtension.StringFromSize(SessionManager.shared.totalSize)), null, DD.classes.Utils.FindImageByName("ScanDoneIcon"), DD.classes.NotificationActionType.ntScanComplete);
              }
          }
      }

      ValidateScannerStage(afterLoadSession);

      // A cancel or a lost device leaves the stopped label with counts for fresh scans.
      if (!afterLoadSession)
      {
        if (DDCore.Scanner.shared.userCancelled || IsOffline)
        {
          SetStoppedLabel();
        }
      }


      // Each GPR condition raises at most one notification, and its scanner flag is cleared so a
      // later completion does not repeat it. A memory limit takes precedence over a frame limit.
      // The non-aligned warning is skipped once the user chose to continue despite it.
      if (SessionManager.shared.scanType == DDCore.ScanType.stGpr)
      {
          GprScanner scanner = Scanner.shared.gprScanner;
          if (scanner != null)
          {
              if (scanner.IsNeedToNotifyAboutMemoryLimitExceeded || scanner.IsNeedToNotifyAboutFrameLimitExceeded)
              {
                  Logger.Info("[GoPro]: {0}. Scanning is stoped to notify the user.",
                              (scanner.IsNeedToNotifyAboutMemoryLimitExceeded) ? "Memory could not be allocated for searching new frames" : "Too many frames detected for further processing");
                  if (scanner.IsNeedToNotifyAboutMemoryLimitExceeded)
                  {
                      CheckForGprMemoryLimitExceeded(scanner);
                  }
                  else
                  {
                      CheckForGprFrameLimitExceeded(scanner);
                  }
                  scanner.IsNeedToNotifyAboutMemoryLimitExceeded = false;
                  scanner.IsNeedToNotifyAboutFrameLimitExceeded = false;
              }
              if (scanner.IsNeedToNotifyAboutVideoSectionsMissing)
              {
                  Logger.Info("[GoPro]:  No video sections found - probably it is not a memory device from camera. Scan has stopped");
                  CheckForGprVideoSectionsMissing(); 
                  scanner.IsNeedToNotifyAboutVideoSectionsMissing = false;
              }
              if (scanner.IsNeedToNotifyAboutFtypNonAligned && !scanner.IgnoreFtypNonAligned)
              {
                  Logger.Info("[GoPro]: FTYP video sections ({0}) not aligned with the cluster boundary have been detected.", scanner.ftypNonAlignedFound);
                  CheckForGprVideoSectionsNonAligned(scanner);
                  scanner.IsNeedToNotifyAboutFtypNonAligned = false;
              }
              if (scanner.IsNeedToNotifyAboutCameraType)
              {
                  Logger.Info("[GoPro]: Issues with camera type detection");
                  CheckForGprCameraType(scanner);
                  scanner.IsNeedToNotifyAboutCameraType = false;
              }
          }
          // An unfinished GPR session after load gets the stopped state text and loses pausing,
          // leaving restart as the only option. The early return skips the continue notices, the
          // completion event and the auto-save.
          if (afterLoadSession)
          {
              if (!SessionManager.shared.scanComplete)
              {
                  ToolbarInfoSubLabel = CurrentStateLabel = Strings.msg3271;
                  canPaused = false;
              }
              return;
          }
              CloseOrModifyGprNotification(afterLoadSession);
      }

      CheckForScanEntireDisk();
      CheckForContinueScan();
      if (!IsOffline)
      {
        if (OnProgressCompleteEvent != null)
        {
          OnProgressCompleteEvent(DisksEnumerator.shared.selected, new EventArgs());
        }
      }

          // Auto-save is skipped while a save is already running, and SaveSessionAndComplite
          // repeats the same check itself.
          if (!Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Save))
          {
          SaveSessionAndComplite(Global.Instance.FinalizationCommand);
          }
    }

    void CloseOrModifyGprNotification(bool afterLoadSession)
    {
        
    }

    /// <summary>
    /// Ends a scan in an error state: the stopped label and the completion image are shown, and
    /// both restart/resume and the start/stop button are turned off.
    /// </summary>
    private void ScanStoppedWithError(string err)
    {
      Logger.Info("{0}: {1}", Utils.ScanTypeToString(SessionManager.shared.scanType), err);
      SetStoppedLabel();
      StartStopButtonImage = Utils.FindImageByName("GlobalNavButtonComplete");
      CanRestartOrResume = false;
      StartStopButtonEnable = false;
    }

    /// <summary>
    /// Needs a selected disk. It puts the toolbar back into scanning state, rebinds the
    /// SessionManager callbacks and restarts the Scanner with the same progress and completion
    /// callbacks. Only GPR resumes as GPR, and every other type resumes as a deep scan, so an
    /// stMega session continues with stDeep. A pending GPR non-aligned notice is closed first.
    /// </summary>
    private void ResumeScan()
    {
      if (DisksEnumerator.shared.selected == null)
      {
        return;
      }
          ShowDuplicateEnabled = false;
      SaveButtonVisible = SaveButtonEnable = false;

      OnProgressCompleteEvent = null;
      SideMenuCollection[0].IsShowProgress = true;
      Global.Instance.AciveProcesses |= ProcessActivity.Scan;
      ProgressBarVisible = true;
      StartStopButtonArg = MainCommands.cmdStop;
      StartStopButtonEnable = true;
      StartStopButtonTitle = Strings.stopScan;
      CanRestartOrResume = true;
      StartStopButtonImage = DD.classes.Utils.FindImageByName("GlobalNavButtonStop");
      HomeButtonEnable = true;
      isNeedContinueScan = true;
      UserCancelProcess = false;
      if (!SimpleResultsVisible)
      {
        BackButtonEnable = true;
      }

      SessionManager.shared.fileListChangedCallback = null;
      SessionManager.shared.fileListChangedCallback = FileListChangedHandler;
      SessionManager.shared.selectionChangedCallback = null;
      SessionManager.shared.selectionChangedCallback = SelectionChangedHandler;
      SessionManager.shared.autosaveRequiredCallback = null;
      SessionManager.shared.autosaveRequiredCallback = AutoSaveHandler;

      ToolbarInfoLabel = CaptionLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2942"), CurrentStorageLabel);
      // Keeps the larger of the stored count and the disk's current count.
      BadBlocksCount = DisksEnumerator.shared.selected.badBlocks > BadBlocksCount ? DisksEnumerator.shared.selected.badBlocks : BadBlocksCount;
      Console.WriteLine("Bad blocks count before resume scan: " + BadBlocksCount.ToString());

      ReadOnlyMode = IsOffline;

      DiskDrill.GA.Telemetry.setResumeScan();

          if (SessionManager.shared.scanType == DDCore.ScanType.stGpr && FindNotification(NotificationActionType.ntGprFtypNonAligned) != null)
          {
              CloseScanInformer(NotificationActionType.ntGprFtypNonAligned);
          }

      Scanner.shared.beginScan(SessionManager.shared.scanType == DDCore.ScanType.stGpr ? DDCore.ScanType.stGpr : DDCore.ScanType.stDeep, ScannerProgress, ScanComplete);
      CheckForOverHeating();

      if (SelectedItem != null)
      {
        OnPropertyChanged("SelectedItem");
      }
    }

    /// <summary>
    /// UserCancelProcess makes the next ScannerProgress call return false, and cancelScan asks the
    /// scanner to stop. ScanComplete runs later through the completion callback.
    /// </summary>
    private void StopScan()
    {
      StartStopButtonArg = MainCommands.cmdStart;
      StartStopButtonEnable = HomeButtonEnable = false;
      UserCancelProcess = true;
      Scanner.shared.cancelScan();
      UpdateSummaryLabels();
      if (!IsOffline)
      {
        DiskDrill.GA.Telemetry.setScanCancelledByUser();
      }
    }

      /// <summary>
      /// Puts the UI into scanning state and binds callbacks. Without a scan item or disk info it
      /// goes home. It makes the scan item the selected disk and stops quietly when that disk is
      /// offline, then starts the scan kind named by TypeOfScan. Photo shares the deep path, and
      /// SessionScan shares the vault path. Exceptions are only logged.
      /// </summary>
      private void StartScan(GPRScanProperties properties)
    {
      try
      {
        RecoveryChancesEnabled(false);
        Global.Instance.AciveProcesses |= ProcessActivity.Scan;
        Global.Instance.ProgressState = TaskbarItemProgressState.Normal;
        if (ScanNotificationVisible) { ScanNotificationVisible = false; }
        SaveButtonEnable = SaveButtonVisible = false;
        ProgressBarVisible = true;
        OnProgressCompleteEvent = null;
        SideMenuCollection[0].IsShowProgress = true;
        UserCancelProcess = false;
        isNeedContinueScan = true;

        StartStopButtonArg = MainCommands.cmdStop;
        CanRestartOrResume = true;
        StartStopButtonVisible = StartStopButtonEnable = true;
        ShowDuplicateEnabled = false;
        SessionManager.shared.fileListChangedCallback = null;
        SessionManager.shared.fileListChangedCallback = FileListChangedHandler;
        SessionManager.shared.selectionChangedCallback = null;
        SessionManager.shared.selectionChangedCallback = SelectionChangedHandler;
        SessionManager.shared.autosaveRequiredCallback = null;
        SessionManager.shared.autosaveRequiredCallback = AutoSaveHandler;
        // Copied to SessionManager before the scan begins. RootFolder reads the same Global flag
        // when choosing adaptiveRoot.
        SessionManager.adaptiveIgnoreDirStructure = Global.Instance.UseAdaptiveIgnoreStructure;
        Console.WriteLine("UseAdaptiveIgnoreStructure: " + Global.Instance.UseAdaptiveIgnoreStructure);

        StartStopButtonTitle = Strings.stopScan;
        StartStopButtonImage = DD.classes.Utils.FindImageByName("GlobalNavButtonStop");

        ToolbarInfoSubLabel = CurrentStateLabel = Strings.msg2862;
        BadBlocksCount = 0;
        if (ScanItem == null || ScanItem.dInfo == null)
        {
            Global.Instance.MainCommand.Execute(MainCommands.cmdHome);
            return;
        }
        DisksEnumerator.shared.selected = ScanItem.dInfo;
        ReadOnlyMode = IsOffline;
        if (IsOffline)
        {
          return;
        }
        ToolbarInfoLabel = CaptionLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2942"), CurrentStorageLabel);
        Console.WriteLine("Bad blocks count before start scan: " + DisksEnumerator.shared.selected.badBlocks.ToString());

        DiskDrill.GA.Telemetry.resetRecoveryChancesFiltersAndSortUsed();
        DiskDrill.GA.Telemetry.setStartNewScan();

        switch (TypeOfScan)
        {
          case DDCore.ScanType.stMega:
            StartMegaScan();
            break;
          case DDCore.ScanType.stQuick:
            StartQuickScan();
            break;
          case DDCore.ScanType.stLive:
            StartLiveScan();
            break;
          case DDCore.ScanType.stDeep:
          case DDCore.ScanType.Photo:
            StartDeepScan();
            break;
          case DDCore.ScanType.stLost:
            StartLostPartitionsScan();
            break;
          case DDCore.ScanType.stVault:
          case DDCore.ScanType.SessionScan:
            StartVaultScan();
            break;
                    case DDCore.ScanType.stGpr:
                        StartGPRScan(properties);
                        break;
        }
        CheckForOverHeating();
      }
      catch (Exception ex)
      {
        if (IsOffline)
        {
          Console.WriteLine("unable start scan: source was not selected");
        }
        else
        {
          Console.WriteLine("unable start scan: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Each starter sends its telemetry label for the selected disk and begins the scan with the
    /// shared ScannerProgress and ScanComplete callbacks.
    /// </summary>
    private void StartMegaScan()
    {
      DiskDrill.GA.Telemetry.ScanDisk("mega", DisksEnumerator.shared.selected);
      Scanner.shared.beginScan(DDCore.ScanType.stMega, ScannerProgress, ScanComplete);
    }

    private void StartQuickScan()
    {
      DiskDrill.GA.Telemetry.ScanDisk("quick", DisksEnumerator.shared.selected);
      Scanner.shared.beginScan(DDCore.ScanType.stQuick, ScannerProgress, ScanComplete);
    }

    private void StartLiveScan()
    {
      DiskDrill.GA.Telemetry.ScanDisk("live-only", DisksEnumerator.shared.selected);
      Scanner.shared.beginScan(DDCore.ScanType.stLive, ScannerProgress, ScanComplete);
    }

    /// <summary>
    /// Photo and deep requests share this method. The Scanner is given Photo for a photo request
    /// and stDeep otherwise.
    /// </summary>
    private void StartDeepScan()
    {
      DiskDrill.GA.Telemetry.ScanDisk("deep", DisksEnumerator.shared.selected);
      Scanner.shared.beginScan(TypeOfScan == DDCore.ScanType.Photo ? DDCore.ScanType.Photo : DDCore.ScanType.stDeep, ScannerProgress, ScanComplete);
    }

    private void StartLostPartitionsScan()
    {
      DiskDrill.GA.Telemetry.ScanDisk("partitions", DisksEnumerator.shared.selected);
      Scanner.shared.beginScan(DDCore.ScanType.stLost, ScannerProgress, ScanComplete);
    }

    private void StartVaultScan()
    {
      DiskDrill.GA.Telemetry.ScanDisk("vault", DisksEnumerator.shared.selected);
      Scanner.shared.beginScan(DDCore.ScanType.stVault, ScannerProgress, ScanComplete);
    }

        /// <summary>
        /// Writes camera type, cluster size and cluster start into the disk's extraInfo as an
        /// NSDictionary under ExtraGprDiskInfo, each Value cast to int and widened to long, and
        /// then begins the GPR scan. With null properties, no scan is started.
        /// </summary>
        private void StartGPRScan(GPRScanProperties properties)
        {
            DiskDrill.GA.Telemetry.ScanDisk("gpr", DisksEnumerator.shared.selected);
            if (properties != null)
            {
                try
                {
                    DisksEnumerator.shared.selected.extraInfo["ExtraGprDiskInfo"] = new NSDictionary
                    {
                        {"CameraType",   (long)(int)properties.CameraType.Value},
                        {"ClusterSize",  (long)(int)properties.ClusterSize.Value},
                        {"ClusterStart", (long)(int)properties.ClusterStart.Value}
                    };
                    Scanner.shared.beginScan(DDCore.ScanType.stGpr, ScannerProgress, ScanComplete);

                }
                catch (Exception ex)
                {
                    if (IsOffline)
                    {
                        Console.WriteLine("unable start scan: source was not selected");
                    }
                    else
                    {
                        Console.WriteLine("unable start scan: " + ex.Message);
                    }
                }
            }
        }


    /// <summary>
    /// The session's current save file, or the selected disk's autosave file when no save name
    /// exists yet. It is null if neither is available.
    /// </summary>
    string SaveSessionPath
    {
      get
      {
        string f = SessionManager.shared.currentSaveFilename;
        if (f == null && DisksEnumerator.shared.selected != null)
        {
          f = DisksEnumerator.shared.selected.autosavedScanFileName;
        }
        return f;
      }
    }

    private void ValidateScannerStage()
    {
      ValidateScannerStage(false);
    }

    /// <summary>
    /// While scanning, the start/stop button shows pause or stop depending on whether the scanner
    /// can pause. When idle, the completion look is set. Stored session statistics override the
    /// completed and cancelled flags. Completed-and-cancelled turns the button into restart and
    /// forbids pausing, while an unfinished scan that can resume turns it into resume. The button
    /// stays off while offline.
    /// </summary>
    private void ValidateScannerStage(bool afterLoadSession)
    {
      if (Scanner.shared.isBusy == true)
      {
        canPaused = Scanner.shared.canPaused;
        StartStopButtonImage = Scanner.shared.canPaused? Utils.FindImageByName("GlobalNavButtonPause") : Utils.FindImageByName("GlobalNavButtonStop");
        StartStopButtonTitle = Scanner.shared.canPaused ? Strings.msg2081 : Strings.stopScan;
        CanRestartOrResume = true;
        ShowDuplicateEnabled = false;
      }
      else
      {
        StartStopButtonImage = Utils.FindImageByName("GlobalNavButtonComplete");
        CanRestartOrResume = false;
        StartStopButtonEnable = false;
        ShowDuplicateEnabled = true;
        
        bool completed = SessionManager.shared.scanComplete;
        bool isCancelled = Scanner.shared.userCancelled;

        // An unfinished or cancelled GPR session after load keeps the plain completion look and
        // offers neither restart nor resume.
        if (afterLoadSession && (SessionManager.shared.scanType == DDCore.ScanType.stGpr && (!completed | isCancelled)))
        {
            return;
        }
        if (SessionManager.shared.statistics != null)
        {
          NSDictionary s = SessionManager.shared.statistics;
          completed = ((NSNumber)s.Get("completed")).ToBool();
          isCancelled = ((NSNumber)s.Get("isCancelled")).ToBool();
        }

        if (completed && isCancelled)
        {
          ShowDuplicateEnabled = !Scanner.shared.canResume;
            StartStopButtonImage = Utils.FindImageByName("GlobalNavButtonRestart");
            StartStopButtonTitle = Strings.msg3296;
                        
            CanRestartOrResume = true;
            StartStopButtonEnable =!IsOffline;
            StartStopButtonArg = MainCommands.cmdRestart;
          isNeedContinueScan = false;
            mustRestart = true;
            canPaused = false;
            SetStoppedLabel();
        }
        else if (!completed && Scanner.shared.canResume)
        {
            ShowDuplicateEnabled = false;
            StartStopButtonImage = Utils.FindImageByName("GlobalNavButtonStart");
            StartStopButtonTitle = Strings.msg2752;
            CanRestartOrResume = true;
            StartStopButtonEnable = !IsOffline;
            StartStopButtonArg = MainCommands.cmdResume;
            mustRestart = false;
        }
      }
    }

    DateTime lastRefresh { get; set; }

    /// <summary>
    /// Progress callback from the Scanner. It returns false to ask the scan to stop once
    /// UserCancelProcess is set. An exception returns true, so the scan continues. A positive range
    /// length drives determinate progress, otherwise progress becomes indeterminate. The displayed
    /// elapsed time comes from the wall clock minus Scanner.startScan, while the estimate uses
    /// Scanner.elapsedTime.
    /// </summary>
    private bool ScannerProgress(DDCore.Range range)
    {
      try
      {
        ValidateScannerStage();
        if (range == null) { Console.WriteLine("ScannerProgress error, range is NULL");return true; }
        if (range.length > 0)
        {
          Global.Instance.SetProgressValue(range);
        }
        else
        {
          if (Global.Instance.ProgressState != TaskbarItemProgressState.Indeterminate)
          {
            Global.Instance.ProgressState = TaskbarItemProgressState.Indeterminate;
          }
        }

        UpdateSummaryLabels();
        UpdateCounters();

        double elapsedTime = new System.DateTimeOffset(System.DateTime.Now).ToUnixTimeSeconds() - Scanner.shared.startScan;
        string elapsedTimeString = StringExtension.stringTimeFromTime(elapsedTime);
        DDCore.RangeWithStageDeep r = range as DDCore.RangeWithStageDeep;
        if (r != null)
        {
          elapsedTime = DDCore.Scanner.shared.elapsedTime;
          double location = r.location;
          double timeLeft = 0;
          if (location > 0)
          {
            // Remaining time scales elapsed time by the work left. With elapsedTime 120, location
            // 30 and length 100, the estimate is 120 / 30 × 70 = 280. At location 0 the estimate
            // stays 0.
            timeLeft = ((double)elapsedTime / location) * (r.length - location);
          }
          string timeleftString = StringExtension.stringTimeFromTime(timeLeft);

          string progress = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg0132"), elapsedTimeString, timeleftString);
          BottomProgressLabel = string.Format("{0}{1}", progress, r.stage);
        }
        else
        {
                    RangeWithGprScanStat rangeWithGprStat = range as RangeWithGprScanStat;
                    if (rangeWithGprStat != null)
                    {
                        string progress = string.Empty;
                        // Only GPR stage 1 gets a time-left estimate. Later stages show elapsed
                        // time only, followed by the stage number and the stage text.
                        if (rangeWithGprStat.gprScanner.CurrentStage == 1)
                        {
                            elapsedTime = DDCore.Scanner.shared.elapsedTime;
                            double location = rangeWithGprStat.location;
                            double timeLeft = 0;
                            if (location > 0)
                            {
                                timeLeft = ((double)elapsedTime / location) * (rangeWithGprStat.length - location);
                            }
                            string timeleftString = StringExtension.stringTimeFromTime(timeLeft);

                            progress = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg0132"), elapsedTimeString, timeleftString);
                        }
                        else
                        {
                            progress = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg0324"), elapsedTimeString);
                        }

            string progressStat = string.Format("Stage {0}: {1}", rangeWithGprStat.gprScanner.CurrentStage, (rangeWithGprStat.stage == null) ? "" : rangeWithGprStat.stage);

                        BottomProgressLabel = string.Format("{0}. {1}", progress, progressStat);
                    }
                    else
                    {
          DDCore.RangeWithStage rs = range as DDCore.RangeWithStage;
          string progress = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg0324"), elapsedTimeString);
          // A range with stage text shows that text, and a null stage falls back to a fixed
          // resource string.
          string progressStat = (rs.stage == null) ? Strings.msg3048 : rs.stage;
          BottomProgressLabel = string.Format("{0}. {1}", progress, progressStat);
        }
              }

        if (UserCancelProcess)
        {
          return false;
        }
        return true;
      }
      catch (Exception)
      {
        return true;
      }
    }

    /// <summary>
    /// Set when a scan starts or resumes. It is cleared by a user cancel, the restart state,
    /// showing the continue prompt and a No on it, so the prompt appears at most once per scan.
    /// </summary>
    bool isNeedContinueScan { get; set; }
    /// <summary>
    /// Called when the selected device comes back. It does nothing for a finished, running or
    /// cancelled scan or when not wanted. The flag is cleared before the non-modal box is shown,
    /// and the overlay stays until one of the handlers below hides it. Yes runs the resume command.
    /// </summary>
    void ContinueScanIfPossible()
    {
        if (SessionManager.shared.scanComplete || Scanner.shared.isBusy || Scanner.shared.isCancelled || !isNeedContinueScan)
        {
            return;
        }
        isNeedContinueScan = false;
        CustomMessageBoxWindow window = new CustomMessageBoxWindow(Localizer.LocalizeString(@"msg3256"), Localizer.LocalizeString(@"msg3257"),
                                                                      MessageBoxButton.YesNo, MessageBoxImage.Information, 20);
        window.YesLabel = Localizer.LocalizeString(@"msgyes");
        window.YesButtonText = Localizer.LocalizeString(@"msgyes");
        window.NoButtonText = Localizer.LocalizeString(@"msgno");
        window.Owner = Global.Instance.MainWindow;
        window.ButtonYesClickEvent += MessageBoxButtonYesClick;
        window.ButtonNOClickEvent += MessageBoxButtonNOClick;
        window.Closing += MessageBoxClosing;
        window.RunDelay();
        OverlayVisible = true;
        window.Show();
    }
    void MessageBoxButtonYesClick(object sender, EventArgs e)
    {
        OverlayVisible = false;
        Global.Instance.MainCommand.Execute(MainCommands.cmdResume);
    }

    void MessageBoxButtonNOClick(Object sender, EventArgs e)
    {
        OverlayVisible = false;
        isNeedContinueScan = false;
    }

    void MessageBoxClosing(object sender, EventArgs e)
    {
        OverlayVisible = false;
    }

    /// <summary>
    /// SessionManager may call this off the UI thread, so the refresh is posted to the dispatcher
    /// and throttled to once per two seconds. With changes every half second, refreshes happen at 0
    /// s and 2 s and the calls in between are dropped. ScanComplete resets lastRefresh and reloads,
    /// so the final state is shown.
    /// </summary>
    private void FileListChangedHandler()
      {
        Action actionRefresh = () =>
        {
          TimeSpan ts = DateTime.Now - lastRefresh;
          if (ts.TotalSeconds >= 2)
          {
            lastRefresh = DateTime.Now;
            UpdateSimpleViewResults();
            UpdateFileListTypes();
            UpdateSummaryLabels();
            if (DetailedResultsView != null)
            {
              DetailedResultsView?.ReloadData(false);
            }
          }
        };
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, actionRefresh);
      }

    /// <summary>
    /// Posted to the dispatcher so counters and mark listeners update on the UI thread after each
    /// selection change.
    /// </summary>
    private void SelectionChangedHandler()
    {
      Action actionRefresh = () =>
      {
        UpdateCounters();
        MarkChanged?.Invoke();
      };
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, actionRefresh);
    }

    /// <summary>
    /// The save runs later on the dispatcher, so the try block covers only the scheduling, not the
    /// save itself.
    /// </summary>
    private void AutoSaveHandler()
      {
          try
          {
              Action actionAutoSave = () =>
              {
                  Utils.SaveSession(SaveSessionPath, null);
              };

              Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, actionAutoSave);
          }
          catch (Exception) { }
      }

    public static readonly DependencyProperty ScanNotificationVisibleProperty = DependencyProperty.Register("ScanNotificationVisible", typeof(bool), typeof(StorageResultViewModel));
    /// <summary>
    /// The scan notification panel shows SelectedScanNotification. The header, which switches
    /// between entries, appears only when more than one entry is queued.
    /// </summary>
    public bool ScanNotificationVisible
    {
        get { return (bool)GetValue(ScanNotificationVisibleProperty); }
        set { SetValue(ScanNotificationVisibleProperty, value); OnPropertyChanged("ScanNotificationVisible"); }
    }
    

    public static readonly DependencyProperty ScanNotificationLabelProperty = DependencyProperty.Register("ScanNotificationLabel", typeof(string), typeof(StorageResultViewModel));
      public string ScanNotificationLabel
    {
        get { return (string)GetValue(ScanNotificationLabelProperty); }
            set { SetValue(ScanNotificationLabelProperty, value); OnPropertyChanged("ScanNotificationLabel"); }
    }

    public static readonly DependencyProperty ScanNotificationDescrProperty = DependencyProperty.Register("ScanNotificationDescr", typeof(string), typeof(StorageResultViewModel));
      public string ScanNotificationDescr
    {
        get { return (string)GetValue(ScanNotificationDescrProperty); }
          set { SetValue(ScanNotificationDescrProperty, value); OnPropertyChanged("ScanNotificationDescr"); }
      }

    public static readonly DependencyProperty ScanNotificationMainActionLabelProperty = DependencyProperty.Register("ScanNotificationMainActionLabel", typeof(string), typeof(StorageResultViewModel));
      public string ScanNotificationMainActionLabel
    {
        get { return (string)GetValue(ScanNotificationMainActionLabelProperty); }
            set { SetValue(ScanNotificationMainActionLabelProperty, value); OnPropertyChanged("ScanNotificationMainActionLabel"); }
    }

    public static readonly DependencyProperty ScanNotificationSecondActionLabelProperty = DependencyProperty.Register("ScanNotificationSecondActionLabel", typeof(string), typeof(StorageResultViewModel));
      public string ScanNotificationSecondActionLabel
    {
        get { return (string)GetValue(ScanNotificationSecondActionLabelProperty); }
          set { SetValue(ScanNotificationSecondActionLabelProperty, value); OnPropertyChanged("ScanNotificationSecondActionLabel"); }
      }

    public static readonly DependencyProperty ScanNotificationMainBtnVisibleProperty = DependencyProperty.Register("ScanNotificationMainBtnVisible", typeof(bool), typeof(StorageResultViewModel));
    public bool ScanNotificationMainBtnVisible
    {
        get { return (bool)GetValue(ScanNotificationMainBtnVisibleProperty); }
            set { SetValue(ScanNotificationMainBtnVisibleProperty, value); OnPropertyChanged("ScanNotificationMainBtnVisible"); }
    }

    public static readonly DependencyProperty ScanNotificationSecondBtnVisibleProperty = DependencyProperty.Register("ScanNotificationSecondBtnVisible", typeof(bool), typeof(StorageResultViewModel));
      public bool ScanNotificationSecondBtnVisible
    {
        get { return (bool)GetValue(ScanNotificationSecondBtnVisibleProperty); }
          set { SetValue(ScanNotificationSecondBtnVisibleProperty, value); OnPropertyChanged("ScanNotificationSecondBtnVisible"); }
  }

    public static readonly DependencyProperty ScanNotificationHeaderVisibleProperty = DependencyProperty.Register("ScanNotificationHeaderVisible", typeof(bool), typeof(StorageResultViewModel));
    public bool ScanNotificationHeaderVisible
    {
        get { return (bool)GetValue(ScanNotificationHeaderVisibleProperty); }
            set { SetValue(ScanNotificationHeaderVisibleProperty, value); OnPropertyChanged("ScanNotificationHeaderVisible"); }
    }

    public static readonly DependencyProperty SelectedScanNotificationProperty = DependencyProperty.Register("SelectedScanNotification", typeof(ScanNotificationInfo), typeof(StorageResultViewModel));
      public ScanNotificationInfo SelectedScanNotification
      {
          get { return (ScanNotificationInfo)GetValue(SelectedScanNotificationProperty); }
          set { SetValue(SelectedScanNotificationProperty, value); OnPropertyChanged("SelectedScanNotification"); }
}
      /// <summary>
      /// Each CheckFor method first looks up its type and adds only when none exists, so the list
      /// holds at most one entry per NotificationActionType. RestartAction empties it.
      /// </summary>
      public ObservableCollection<ScanNotificationInfo> ScanNotificationInfoList { get; set; } = new ObservableCollection<ScanNotificationInfo>();

      /// <summary>
      /// Linear search returning the first entry of the given type, or null.
      /// </summary>
      private ScanNotificationInfo FindNotification(NotificationActionType t)
      {
          foreach (ScanNotificationInfo info in ScanNotificationInfoList)
          {
              if (info.NotificationType == t)
              {
                  return info;
              }
          }
          return null;
      }

    /// <summary>
    /// Runs only while scanning and until the user ignores it. When the disk's SMART data reports
    /// overheating, the notice is created once and inserted at the front, ahead of the other
    /// notices. insert stays true when an entry already exists, so only a new entry is added.
    /// </summary>
    public void CheckForOverHeating()
    {
        if (IgnoredOverheating || !Scanner.shared.isBusy)
        {
            return;
        }

        if (DisksEnumerator.shared.selected != null)
        {
            var context = new DiskInfoWrapper(DisksEnumerator.shared.selected);
            if (context.dInfo.smartInfo != null && context.IsOverHeating)
            {
                bool insert = true;

                var notificationInScan = FindNotification(NotificationActionType.ntSmartProblem);
                if (notificationInScan == null)
                {
                    insert = false;
                    notificationInScan = new ScanNotificationInfo();
                    notificationInScan.Title                     = Strings.msg3438;
                    notificationInScan.ScanNotificationLabel     = Strings.msg2761;
                    notificationInScan.ScanNotificationDescr     = Strings.msg3451;
                    notificationInScan.ScanNotificationMainBtnVisible    = true;
                    notificationInScan.ScanNotificationSecondBtnVisible  = true;
                    notificationInScan.ScanNotificationMainActionLabel   = Strings.msg0238;
                    notificationInScan.ScanNotificationSecondActionLabel = Strings.msg3225;
                    notificationInScan.NotificationType                  = NotificationActionType.ntSmartProblem;
                }

                if (!insert)
                {
                    ScanNotificationInfoList.Insert(0, notificationInScan);
                }
                SelectedScanNotification = notificationInScan;
                ScanNotificationVisible = true;
                ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
            }

        }
    }

      /// <summary>
      /// Runs only while scanning and until ignored. A notice appears once the disk or the stored
      /// count reports bad blocks. Unlike the text of other notices, the label is rewritten on
      /// every call with the highest count so far, even for an existing entry. New entries go to
      /// the front.
      /// </summary>
      public void CheckForBadBlock()
      {
          if (IgnoredBadBlocks || !Scanner.shared.isBusy)
          {
              return;
          }

          if (DisksEnumerator.shared.selected != null &&
              (DisksEnumerator.shared.selected.badBlocks > 0 || BadBlocksCount != 0))
          {
              bool insert = true;

              var notificationInScan = FindNotification(NotificationActionType.ntBackup);
              if (notificationInScan == null)
              {
                  insert = false;
                  notificationInScan = new ScanNotificationInfo();
                  notificationInScan.Title = Strings.msg3221;
                  notificationInScan.ScanNotificationDescr = Strings.msg0601;
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msg3224;
                  notificationInScan.ScanNotificationSecondActionLabel = Strings.msg3225;
                  notificationInScan.ScanNotificationMainBtnVisible = true;
                  notificationInScan.ScanNotificationSecondBtnVisible = true;
                  notificationInScan.NotificationType = NotificationActionType.ntBackup;

              }

              BadBlocksCount = (DisksEnumerator.shared.selected.badBlocks > BadBlocksCount) ? DisksEnumerator.shared.selected.badBlocks : BadBlocksCount;
              notificationInScan.ScanNotificationLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg0513"), BadBlocksCount.ToString());
              if (!insert)
              {
                  ScanNotificationInfoList.Insert(0, notificationInScan);
              }
              
              SelectedScanNotification = notificationInScan;
              ScanNotificationVisible = true;
              ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
          }
      }

      /// <summary>
      /// Appended when a cancelled or offline scan cannot pause and must restart. Its main button
      /// rescans through ReScanDisk, and its second button resumes.
      /// </summary>
      public void CheckForContinueScan()
      {
          if ((Scanner.shared.userCancelled && !canPaused) || (IsOffline && !canPaused))
          {
              bool insert = true;

              var notificationInScan = FindNotification(NotificationActionType.ntScanAbort);
              if (notificationInScan == null)
              {
                  insert = false;
                  notificationInScan = new ScanNotificationInfo();
                  notificationInScan.Title = Strings.msg3249;
                  notificationInScan.ScanNotificationLabel = Strings.msg3249;
                  notificationInScan.ScanNotificationDescr = Strings.msg3245;
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msg3246;
                  notificationInScan.ScanNotificationSecondActionLabel = Strings.msg3000;
                  notificationInScan.ScanNotificationMainBtnVisible = true;
                  notificationInScan.ScanNotificationSecondBtnVisible = true;
                  notificationInScan.NotificationType = NotificationActionType.ntScanAbort;
              }
              if (!insert)
              {
                  ScanNotificationInfoList.Add(notificationInScan);
              }

              SelectedScanNotification = notificationInScan;
              ScanNotificationVisible = true;
              ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
          }
      }

      /// <summary>
      /// Appended when the Scanner asks to suggest scanning the whole disk, unless the user
      /// cancelled. Its main button runs ScanEntireDisk.
      /// </summary>
      public void CheckForScanEntireDisk()
      {
          if (Scanner.shared.needNotifyAboutDiskScan && !Scanner.shared.userCancelled)
          {
              bool insert = true;

              var notificationInScan = FindNotification(NotificationActionType.ntScanDisk);
              if (notificationInScan == null)
              {
                  insert = false;
                  notificationInScan = new ScanNotificationInfo();
                  notificationInScan.Title = Strings.msg3222;
                  notificationInScan.ScanNotificationLabel = Strings.msg2490;
                  notificationInScan.ScanNotificationDescr = Strings.msg2491;
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msg2492;
                  notificationInScan.ScanNotificationSecondActionLabel = Strings.msg3000;
                  notificationInScan.ScanNotificationMainBtnVisible = true;
                  notificationInScan.ScanNotificationSecondBtnVisible = true;
                  notificationInScan.NotificationType = NotificationActionType.ntScanDisk;
              }
              if (!insert)
              {
                  ScanNotificationInfoList.Add(notificationInScan);
              }

              SelectedScanNotification = notificationInScan;
              ScanNotificationVisible = true;
              ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
          }
      }

      /// <summary>
      /// Texts and buttons are built only when the entry is first created, and an existing entry
      /// keeps them. When no video sections were found, the scan is ended as an error right here
      /// and only a close-labelled main button is offered. Otherwise the main button stops and the
      /// second one continues.
      /// </summary>
      public void CheckForGprMemoryLimitExceeded(GprScanner gprScanner)
      {
          bool insert = true;


          var notificationInScan = FindNotification(NotificationActionType.ntGprMemoryLimitExceeded);
          if (notificationInScan == null)
          {
              insert = false;
              notificationInScan = new ScanNotificationInfo();
              notificationInScan.Title = "Memory Limit Exceeded";
              notificationInScan.ScanNotificationLabel = "Memory Limit Exceeded";
              notificationInScan.ScanNotificationDescr = "Приложению не удалось выделить память для продолжения сканирования.";
              if (gprScanner.IsVideoSectionMissing)
              {
                  canPaused = false;
                  ScanStoppedWithError("Memory limit exceeded");
                  notificationInScan.ScanNotificationDescr += " There are no video sections found for reconstruction";
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msgclose;
              }
              else
              {
                  notificationInScan.ScanNotificationDescr += " Нажмите 'Continue' для перехода к следующему этапу сканирования или 'Stop' для его остановки. Рекомендуем завершить другие приложения для освобождения оперативной памяти и повторить сканирование";
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msgstop;
                  notificationInScan.ScanNotificationSecondActionLabel = Strings.msgcontinue;
              }
              notificationInScan.ScanNotificationDescr += "\n\nРекомендуется завершить другие приложения для освобождения оперативной памяти и повторить сканирование";
              notificationInScan.ScanNotificationSecondBtnVisible = !gprScanner.IsVideoSectionMissing;
              notificationInScan.ScanNotificationMainBtnVisible = true;
              notificationInScan.NotificationType = NotificationActionType.ntGprMemoryLimitExceeded;
          }
          if (!insert)
          {
              ScanNotificationInfoList.Add(notificationInScan);
          }

          SelectedScanNotification = notificationInScan;
          ScanNotificationVisible = true;
          ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
      }

      /// <summary>
      /// Same structure as the memory notice, but nothing is stopped here. With no video sections,
      /// only the main button is shown. The stop happens in ScanNotificationMainCommand when
      /// restart or resume is still possible.
      /// </summary>
      public void CheckForGprFrameLimitExceeded(GprScanner gprScanner)
      {
          bool insert = true;


          var notificationInScan = FindNotification(NotificationActionType.ntGprFrameLimitExceeded);
          if (notificationInScan == null)
          {
              insert = false;
              notificationInScan = new ScanNotificationInfo();
              notificationInScan.Title = "Video Frame Limit Exceeded";
              notificationInScan.ScanNotificationLabel = "Video Frame Limit Exceeded";
              notificationInScan.ScanNotificationDescr = "Превышен лимит выделенной оперативной памяти.";
              if (gprScanner.IsVideoSectionMissing)
              {
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msgclose;
              }
              else
              {
                  notificationInScan.ScanNotificationDescr += " Нажмите 'Continue' для перехода к следующему этапу сканирования или 'Stop' для его остановки. Рекомендуем завершить другие приложения для освобождения оперативной памяти и повторить сканирование";
                  notificationInScan.ScanNotificationMainActionLabel = Strings.msgstop;
                  notificationInScan.ScanNotificationSecondActionLabel = Strings.msgcontinue;
              }
              notificationInScan.ScanNotificationDescr += "\n\nРекомендуется завершить другие приложения для освобождения оперативной памяти и повторить сканирование";
              notificationInScan.ScanNotificationSecondBtnVisible = !gprScanner.IsVideoSectionMissing;
              notificationInScan.ScanNotificationMainBtnVisible = true;
              notificationInScan.NotificationType = NotificationActionType.ntGprFrameLimitExceeded;
          }
          if (!insert)
          {
              ScanNotificationInfoList.Add(notificationInScan);
          }

          SelectedScanNotification = notificationInScan;
          ScanNotificationVisible = true;
          ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
      }

      /// <summary>
      /// Offers only the second button, labelled close, because the scan has already ended.
      /// ScanNotificationSecondCommand only removes the entry for this type.
      /// </summary>
      public void CheckForGprVideoSectionsMissing()
      {
          bool insert = true;

          var notificationInScan = FindNotification(NotificationActionType.ntGprVideoSectionsMissing);
          if (notificationInScan == null)
          {
              insert = false;
              notificationInScan = new ScanNotificationInfo();
              notificationInScan.Title = "No video sections found";
              notificationInScan.ScanNotificationLabel = "No video sections found";
              notificationInScan.ScanNotificationDescr = "There are no video sections found. Probably not a video memory chip. Scan has stopped";
              notificationInScan.ScanNotificationSecondActionLabel = Strings.msgclose;
              notificationInScan.ScanNotificationMainBtnVisible = false;
              notificationInScan.ScanNotificationSecondBtnVisible = true;
              notificationInScan.NotificationType = NotificationActionType.ntGprVideoSectionsMissing;
          }
          if (!insert)
          {
              ScanNotificationInfoList.Add(notificationInScan);
          }

          SelectedScanNotification = notificationInScan;
          ScanNotificationVisible = true;
          ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
      }

      /// <summary>
      /// The description is rebuilt on every call from the counts. For example, 10 found with 4
      /// non-aligned reports 6 of 10 matching, 1 found that is not aligned uses the single-fragment
      /// text, and 3 found all non-aligned reports none of 3. The best suggestion by matching files
      /// fills the suggested cluster fields, or -1 when the list is empty. An existing entry keeps
      /// its old text even though the suggested values change.
      /// </summary>
      public void CheckForGprVideoSectionsNonAligned(GprScanner gprScanner)
      {
          bool insert = true;

          var notificationInScan = FindNotification(NotificationActionType.ntGprFtypNonAligned);
          string descriptionMessage = string.Empty;

          if (gprScanner.ftypFound > gprScanner.ftypNonAlignedFound)
          {
            descriptionMessage = $"Текущим параметрам кластера (размер в секторах - {gprScanner.clusterSizeSectorsDetected}, начальное смещение - {gprScanner.clusterStartSectorDetected})" +
                                 $" соответствуют {gprScanner.ftypFound - gprScanner.ftypNonAlignedFound} из {gprScanner.ftypFound} найденных начальных фрагментов видеофайлов.";
          }
          else if (gprScanner.ftypFound == 1)
          {
            descriptionMessage = $"Найденный начальный фрагмент видеофайла не соответствует текущим параметрам кластера (размер - {gprScanner.clusterSizeSectorsDetected} секторов, начальное смещение - {gprScanner.clusterStartSectorDetected})";
          }
          else
          {
            descriptionMessage = $"Текущим параметрам кластера (размер в секторах - {gprScanner.clusterSizeSectorsDetected}, начальное смещение - {gprScanner.clusterStartSectorDetected})" +
                                 $" не соответствуют ни один из {gprScanner.ftypFound} найденных начальных фрагментов видеофайлов.";
          }

          descriptionMessage += "\n\nДля дальнейшей реконструкции выберите один из следующих вариантов:\n";
          ClusterParametersSuggested best = gprScanner.SuggestedClusterParameters.OrderByDescending(p => p.numberOfMatchingFiles).FirstOrDefault();
          // These values are what ReScanDisk later passes into the next GPR scan.
          ClusterStartSectorSuggested = best != null ? (long)best.start : -1L;
          ClusterSizeSectorsSuggested = best != null ? (long)best.size : -1L;
          foreach (ClusterParametersSuggested v in gprScanner.SuggestedClusterParameters)
          {
            descriptionMessage += $"\nразмер {v.size}, смещение {v.start} -\t{v.numberOfMatchingFiles} начальных фрагмента видеофайлов";
          }

          if (notificationInScan == null)
          {
              insert = false;
              notificationInScan = new ScanNotificationInfo();
              notificationInScan.Title = "Video files not aligned";
              notificationInScan.ScanNotificationLabel = "Video files not aligned";
              notificationInScan.ScanNotificationDescr = descriptionMessage;
              notificationInScan.NotificationType = NotificationActionType.ntGprFtypNonAligned;
              notificationInScan.ScanNotificationMainActionLabel = "Продолжить реконструкцию";
              notificationInScan.ScanNotificationMainBtnVisible = true;
          }
          if (!insert)
          {
              ScanNotificationInfoList.Add(notificationInScan);
          }

          SelectedScanNotification = notificationInScan;
          ScanNotificationVisible = true;
          ScanNotificationHeaderVisible = ScanNotificationInfoList.Count() > 1;
      }

      /// <summary>
      /// Caption and description come from the scanner's issue case, and unlisted cases leave both
      /// empty. The Reconstruct button is hidden only when the camera was chosen by the user and
      /// still not detected. As with the other notices, an existing entry keeps its text.
      /// </summary>
      public void CheckForGprCameraType(GprScanner gprScanner)
      {
        string caption = string.Empty;
        string description = string.Empty;
        switch (gprScanner.cameraTypeIssueCase)
        {
          case GprCameraTypeIssue.CamerNotFoundDisplayComboAllCameras:
            caption = "Не удалось определить тип камеры"; 
            description = $"\n\nУкажите тип камеры: [ComboBox: {gprScanner.CameraTypesAllString}]";
            break;
          case GprCameraTypeIssue.CamerNotFoundTypeSelectedByUser:
            caption = "Не удалось определить тип камеры"; 
            description = $"\n\nБыла выполнена попытка реконструкции для указанной вами камеры '{gprScanner.cameraTypeSelectedByUser}'. При анализе накопителя не удалось определить тип камеры, использованной для записи видео. Высокое качество реконструкции не гарантировано.";
            break;
          case GprCameraTypeIssue.CameraTypeDetectedDisplayComboDetectedCameras:
            caption = "Reconstruct with other camera type"; 
            description = $"\n\nТип камеры для повторной реконструкции: [ComboBox: {gprScanner.CameraTypesDetectedString}]";
            break;
          case GprCameraTypeIssue.VideoParamsDetectedTypeSelectedByUser:
            caption = "Reconstruct with other camera type";
            description = $"\n\nТип камеры для повторной реконструкции: [ComboBox: {gprScanner.CameraTypesDetectedString}]";
            break;
        }

        bool insert = true;

        var notificationInScan = FindNotification(NotificationActionType.ntGprCameraTypeIssues);
        if (notificationInScan == null)
        {
            insert = false;
            notificationInScan = new ScanNotificationInfo();
            notificationInScan.Title = "Camera type issue";
            notificationInScan.ScanNotificationLabel = caption;
            notificationInScan.ScanNotificationDescr = description;

            notificationInScan.ScanNotificationMainActionLabel = "Reconstruct";
            notificationInScan.ScanNotificationMainBtnVisible = (gprScanner.cameraTypeIssueCase != GprCameraTypeIssue.CamerNotFoundTypeSelectedByUser);

            notificationInScan.ScanNotificationSecondActionLabel = Strings.msgclose;
            notificationInScan.ScanNotificationSecondBtnVisible = true;

            notificationInScan.NotificationType = NotificationActionType.ntGprCameraTypeIssues;
        }
        if (!insert)
        {
            ScanNotificationInfoList.Add(notificationInScan);
        }
        SelectedScanNotification = notificationInScan;
        ScanNotificationVisible = true;
        ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
      }

      /// <summary>
      /// Same create-once pattern, appended at the end with a reconstruct main button and a close
      /// second button.
      /// </summary>
      public void CheckForGprSkipEmptyClusters(GprScanner gprScanner)
      {
          bool insert = true;

          var notificationInScan = FindNotification(NotificationActionType.ntGprSkipEmptyClusters);
          if (notificationInScan == null)
          {
              insert = false;
              notificationInScan = new ScanNotificationInfo();
              notificationInScan.Title = "Empty clusters";
              notificationInScan.ScanNotificationLabel = "Empty clusters";
              notificationInScan.ScanNotificationDescr = "Обнаружено {0} непрервыных кластеров ({1} секторов), которые содержат только нули. Если вы уверены, что оставшаяся часть накопитенля не сродержит полезных данных, вы можете перейти к следующему этапу - реконстркуции файлов";
              notificationInScan.ScanNotificationMainActionLabel = "Перейти к рекострукции";
              notificationInScan.ScanNotificationSecondActionLabel = Strings.msgclose;
              notificationInScan.ScanNotificationMainBtnVisible = true;
              notificationInScan.ScanNotificationSecondBtnVisible = true;
              notificationInScan.NotificationType = NotificationActionType.ntGprSkipEmptyClusters;
          }
          if (!insert)
          {
              ScanNotificationInfoList.Add(notificationInScan);
          }
          SelectedScanNotification = notificationInScan;
          ScanNotificationVisible = true;
          ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
      }

      /// <summary>
      /// A new command object is built on each read. It acts on the selected notice's type: abort
      /// rescans, disk scan widens to the whole disk, and backup either stops the scan with the
      /// backup deferred to OnProgressCompleteEvent or starts it at once. SMART opens the help
      /// link, non-aligned and camera issues resume, and GPR limits end the scan as an error. A
      /// declined rescan returns early and keeps the notice. Otherwise the entry of that type is
      /// closed.
      /// </summary>
      public ICommand ScanNotificationMainCommand
      {
          get
          {
              return new DelegateCommand
              {
                  CanExecuteFunc = () => { return true; },
                  CommandAction = (parameter) =>
                  {
                      switch (SelectedScanNotification.NotificationType)
                      {
                          case NotificationActionType.ntScanAbort:
                            if (!ReScanDisk()) 
                            { 
                                return;
                            }
                            break;

                          case NotificationActionType.ntScanDisk:

                            if (!ScanEntireDisk())
                            {
                                return;
                            }

                            break;
                          case NotificationActionType.ntBackup:
                            if (DDCore.Scanner.shared.isBusy)
                            {
                                if (Utils.ShowInterruptMessage(Strings.msg3395) == MessageBoxResult.Yes)
                                {
                                    // The backup must wait for the scan to finish.
                                    // StartBackupAfterScanComplete runs from ScanComplete's
                                    // OnProgressCompleteEvent once the cancelled scan has
                                    // completed.
                                    OnProgressCompleteEvent += new EventHandler(StartBackupAfterScanComplete);
                                    DiskDrill.GA.Telemetry.setScanCancledByUserForBackup();
                                    UserCancelProcess = true;
                                    DDCore.Scanner.shared.cancelScan();
                                    StartStopButtonEnable = false;
                                }
                            }
                            else
                            {
                                StartBackupAfterScanComplete(DisksEnumerator.shared.selected, new EventArgs());
                            }
                              break;
                            case NotificationActionType.ntSmartProblem:
                                Utils.OpenUrl(Strings.msg3234);
                                break;

                            case NotificationActionType.ntGprFtypNonAligned:
                              GprScanner s = DDCore.Scanner.shared.gprScanner;
                            if (s != null)
                            {
                                s.IgnoreFtypNonAligned = true;
                            }
                            ResumeScan();
                             break;
                            case NotificationActionType.ntGprMemoryLimitExceeded:
                            case NotificationActionType.ntGprFrameLimitExceeded:
                            if (CanRestartOrResume)
                            {
                                canPaused = false;
                                ScanStoppedWithError(SelectedScanNotification.NotificationType == NotificationActionType.ntGprFrameLimitExceeded ? "Video frame limit exceeded" : "Memory limit exceeded");
                            }
                            break;
                            case NotificationActionType.ntGprCameraTypeIssues:
                            ResumeScan();
                            break;
                      }

                      if (SelectedScanNotification != null)
                      {
                        CloseScanInformer(SelectedScanNotification.NotificationType);
                      }
                  }
              };
          }
      }

      /// <summary>
      /// Bad-block and SMART notices set their ignore flags, which silences their checks for the
      /// rest of this instance. Abort and empty-cluster notices resume the scan, and the remaining
      /// types only close their entry.
      /// </summary>
      public ICommand ScanNotificationSecondCommand
      {
          get
          {
              return new DelegateCommand
              {
                  CanExecuteFunc = () => { return true; },
                  CommandAction = (parameter) =>
                  {
                      switch (SelectedScanNotification.NotificationType)
                      {
                          case NotificationActionType.ntBackup:
                              IgnoredBadBlocks = true;
                              break;
                          case NotificationActionType.ntSmartProblem:
                              IgnoredOverheating = true;
                              break;
                          case NotificationActionType.ntScanDisk:
                              break;

                          case NotificationActionType.ntGprCameraTypeIssues:
                            break;

                          case NotificationActionType.ntScanAbort:
                          case NotificationActionType.ntGprSkipEmptyClusters:
                            ResumeScan();
                            break;
                      }

                      if (SelectedScanNotification != null)
                      {
                          CloseScanInformer(SelectedScanNotification.NotificationType);
                      }
                  }
              };
          }
      }

      /// <summary>
      /// Removes the entry of the given type. An emptied list hides the panel, otherwise the first
      /// entry becomes selected. When no entry of that type exists, the panel is hidden even if
      /// others remain queued.
      /// </summary>
      private void CloseScanInformer(NotificationActionType t)
      {
          var notification = FindNotification(t);
          if (notification != null)
          {
              ScanNotificationInfoList.Remove(notification);
              if (ScanNotificationInfoList.Count() == 0)
              {
                  ScanNotificationVisible = false;
              }
              else
              {
                  SelectedScanNotification = ScanNotificationInfoList[0];
              }
          }
          else
          {
              ScanNotificationVisible = false;
          }
          ScanNotificationHeaderVisible = (ScanNotificationInfoList.Count() > 1);
      }

      /// <summary>
      /// After confirmation, and only online, this builds a mega-scan request for the whole
      /// physical disk behind the selected one. Unsaved results are saved first, and the reset and
      /// start then happen in the save's completion. Returns false only on decline or offline.
      /// </summary>
      private bool ScanEntireDisk()
      {
          CustomMessageBoxWindow window = new CustomMessageBoxWindow(Strings.msg3248, Strings.msg3247, MessageBoxButton.YesNo, MessageBoxImage.Warning);
          window.YesButtonText = Strings.msgyes;
          window.NoButtonText = Strings.msgno;
          window.ShowDialog();
          if (window.Result != MessageBoxResult.Yes) return false;

          if (IsOffline) { return false; }


          ScanObject so = new ScanObject();
          so.Item = new DiskInfoWrapper(DisksEnumerator.shared.selected.disk);
          so.ActionType = NotificationActionType.ntScanDisk;
          so.Args = DDCore.ScanType.stMega;
          if (SessionManager.shared.saveRequired &&
              !Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Save))
          {
              ProgressCaption = DD.Resources.Strings.Default_aspx.msg0453;
              OverlayVisible = true;
              WindowProgressVisible = true;
              WindowProgressIsIndeterminate = true;

              SessionManager.shared.saveSession(SaveSessionPath, (progress) =>
              {
                  return true;
              }, (complete) =>
              {
                  Global.Instance.CloseProgressWindow();
                  ResetSession();
                  ScanEntireDisk(so);
              });
              return true;
          }
          ResetSession();
          ScanEntireDisk(so);
          return true;
      }

      /// <summary>
      /// Closes the global notification, restores the dashboard state and starts a scan with the
      /// given sender, which may be a ScanObject or GPRScanProperties.
      /// </summary>
      private void ScanEntireDisk(object so)
      {
            Global.Instance.CloseNotification();
            InitModelWithScanObject();
            StartAction(so, new System.ComponentModel.HandledEventArgs());
        }

      /// <summary>
      /// A GPR session with no files rescans without asking. GPR rescans use the disk again with
      /// the suggested cluster start and size. Other scans repeat the session's scan type on the
      /// selected disk. The session is reset before each new start.
      /// </summary>
      private bool ReScanDisk()
      {
          bool showConfirmation = true;
          
          if (SessionManager.shared.scanType == DDCore.ScanType.stGpr && SessionManager.shared.totalFiles == 0)
          {
                showConfirmation = false; 
          }
          if (showConfirmation)
          {
            CustomMessageBoxWindow window = new CustomMessageBoxWindow(Strings.msg3248, Strings.msg3247, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            window.YesButtonText = Strings.msgyes;
            window.NoButtonText = Strings.msgno;
            window.ShowDialog();
            if (window.Result != MessageBoxResult.Yes) return false;
          }
          
          if (SessionManager.shared.scanType == DDCore.ScanType.stGpr)
          {
            DiskDrill.GA.Telemetry.setScanCancledByUserForNewClusterParams();
            GPRProperties.Disk = new DiskInfoWrapper(DisksEnumerator.shared.selected);
            // Uses the suggested cluster values that match the most video files.
            GPRProperties.ClusterStart = new PropertiesItem { Label = ClusterStartSectorSuggested.ToString(), Value = Convert.ToInt32(ClusterStartSectorSuggested) };
            GPRProperties.ClusterSize  = new PropertiesItem { Label = ClusterSizeSectorsSuggested.ToString(),  Value = Convert.ToInt32(ClusterSizeSectorsSuggested) };
            ResetSession();
            ScanEntireDisk(GPRProperties);
          }
          else
          {
            ScanObject so = new ScanObject();
            so.Item = new DiskInfoWrapper(DisksEnumerator.shared.selected);
            so.ActionType = NotificationActionType.ntScanAbort;
            so.Args = SessionManager.shared.scanType;
            ResetSession();
            ScanEntireDisk(so);
          }

          return true;
      }
        
       /// <summary>
       /// Clears all subscribers so the backup starts once. When the disk has parents, the first
       /// parent is used, so a partition's backup targets its containing disk. The request is kept
       /// in backupObject, which SaveSessionAndComplite also checks, and sent with the home
       /// command.
       /// </summary>
       private void StartBackupAfterScanComplete(object sender, EventArgs e)
       {
           OnProgressCompleteEvent = null;
           var di = (DiskInfo)sender;
           if (di.allParents.Count() > 0)
           {
               di = di.allParents[0];
           }
           backupObject = new ScanObject();
           backupObject.Item = new DiskInfoWrapper(di);
           backupObject.Args = NotificationActionType.ntBackup;
           backupObject.ActionType = NotificationActionType.ntBackup;

           Global.Instance.MainCommand.Execute(MainCommands.cmdHome, backupObject);
       }
        
       #endregion

        #region !!!RECOVER PROCESS!!!


      /// <summary>
      /// The unmount callback is registered every time. When nothing is mounted yet, mounting
      /// starts and the button waits for sessionMountCompleteCallback. An existing mount just
      /// re-enables the button and shows the mount path in Explorer.
      /// </summary>
      public void MountResults()
      {
        MountResultsButtonEnable = false;
        MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2961;
        Mounter.shared.sessionUnmountedCallback = sessionUMountCompleteCallback;
        if (Mounter.shared.sessionMountPath == null)
        {
          Mounter.shared.sessionMountCompleteCallback = sessionMountCompleteCallback;
          Mounter.shared.mountSession();
        }
        else
        {
          MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2960;
          MountResultsButtonEnable = true;
          Utils.ShowInExplorer(Mounter.shared.sessionMountPath);
        }
      }

      /// <summary>
      /// Mounter callbacks may come from another thread, so button updates are posted to the
      /// dispatcher.
      /// </summary>
      private void sessionUMountCompleteCallback()
      {
        Action lAction = () =>
        {
          MountResultsButtonEnable = true;
          MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2960;
          UnmountResultsButtonVisible = false;
        };
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, lAction);
      }

      private void sessionMountCompleteCallback()
      {
          Action lAction = () =>
          {
              MountResultsButtonEnable = true;
              MountResultsButtonTitle = DD.Resources.Strings.Default_aspx.msg2960;
              UnmountResultsButtonVisible = true;
              Utils.ShowInExplorer(Mounter.shared.sessionMountPath);
          };
          Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, lAction);
      }

#endregion 

        #region !!!Session!!!

        /// <summary>
        /// Titles the main group with the saved disk name and keeps the record, so labels still
        /// work when the session's device is not connected.
        /// </summary>
        public void ContinueSession(SessionInfo si)
        {
            MainFolderGroup.Title = si.DiskName;
            sessionInfo = si;
            LoadSession(si.SessionFile);
        }

        public void ContinueSession(string file)
        {
            LoadSession(file);
        }

        /// <summary>
        /// Read-only mode follows the connection state, and the offline notice closes once back
        /// online. When the reconnected device is the selected one, the main button is refreshed,
        /// the bad-block count restarts and a resume is offered. Start/stop is enabled for
        /// unfinished scans and, through mustRestart, for restartable ones. An open recovery dialog
        /// reloads its destinations.
        /// </summary>
        public override void DiskAdded(DiskInfoWrapper diw)
        {
            ReadOnlyMode = IsOffline;
            if (!IsOffline)
            {
                if (OfflineNotification != null)
                {
                    Global.Instance.CloseNotification(OfflineNotification);
                    OfflineNotification = null;
                }
            }
            if (!IsOffline && DisksEnumerator.shared.selected == diw.dInfo)
            {
                UpdateMainActionButton();
                BadBlocksCount = 0;
                ContinueScanIfPossible();
                StartStopButtonEnable = !SessionManager.shared.scanComplete;
                if (mustRestart && !StartStopButtonEnable)
                {
                    StartStopButtonEnable = true;
                }
            }

            if (RecoveryPathSelector != null)
            {
                RecoveryPathSelector.LoadDestinations();
            }
            base.DiskAdded(diw);
        }

        /// <summary>
        /// Removing another disk while online only refreshes recovery destinations. Otherwise
        /// start/stop stays enabled only with results, no restart/resume state and a live source.
        /// Going offline also clears thumbnails, shows the offline notice and closes the recovery
        /// dialog, hex and preview windows, message boxes and popups.
        /// </summary>
        public override void DiskRemoved(DiskInfoWrapper diw)
        {
            ReadOnlyMode = IsOffline;
            if (!IsOffline && DisksEnumerator.shared.selected != diw.dInfo)
            {
                if (RecoveryPathSelector != null)
                {
                    RecoveryPathSelector.LoadDestinations();
                }
                base.DiskRemoved(diw);
                return;
            }

            StartStopButtonEnable = (SessionManager.shared.totalFiles > 0 && !CanRestartOrResume && !IsOffline);
            if (IsOffline)
            {
                AbstractFSObjectExtension.ClearThumbCache();
                UpdateMainActionButton();
                OfflineNotification = Global.Instance.ShowNotification(Strings.msg3233, Strings.msg3232, Strings.msg3231, Utils.FindImageByName("YellowAlert"), NotificationActionType.ntOfflineMode);
                if (RecoveryPathSelector != null)
                {
                    RecoveryPathSelector.Close();
                    RecoveryPathSelector = null;
                }

                CloseAllWindowsIfNeed();
                Utils.CloseAllMessageBoxes();
                Utils.CloseAllPopups();
            }
            if (RecoveryPathSelector != null)
            {
                RecoveryPathSelector.LoadDestinations();
            }
            base.DiskRemoved(diw);
        }

        /// <summary>
        /// Disk changes for the selected device re-run the bad-block check. Exceptions are logged
        /// only in verbose mode.
        /// </summary>
        public override void DiskChanged(DiskInfoWrapper diw)
        {
            try
            {
                base.DiskChanged(diw);
                if (diw != null && diw.dInfo != null && DDCore.DisksEnumerator.shared.selected != null
                    && DisksEnumerator.shared.selected == diw.dInfo)
                {
                    CheckForBadBlock();
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsVerbose)
                {
                    Logger.Info("StorageResultViewModel.DiskChanged exception: {0}", ex.Message);
                }
            }
        }

        

        /// <summary>
        /// Returns at once if a save is already flagged in AciveProcesses, then sets that flag.
        /// Sessions over 10000 files get a modal progress overlay, while one with 5000 files saves
        /// under only the global caption. On completion the progress window closes. With a pending
        /// backup, the finalization command is cleared and the app goes home with it. Otherwise cmd
        /// is stored as the finalization command. Either way the Save process is completed.
        /// </summary>
        private void SaveSessionAndComplite(MainCommands cmd)
        {
            if (Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Save))
            {
                return;
            }
            Console.WriteLine("Save session: " + SaveSessionPath);
            SaveSessionBegin = DateTime.Now;
            Global.Instance.ProgressCaption = DD.Resources.Strings.Default_aspx.msg0452;
            if (!Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Save))
            {
                Global.Instance.AciveProcesses |= ProcessActivity.Save;
            }
            if (DDCore.SessionManager.shared.totalFiles > 10000)
            {
                ProgressCaption = DD.Resources.Strings.Default_aspx.msg0453;
                OverlayVisible = true;
                WindowProgressVisible = true;
                WindowProgressIsIndeterminate = true;
            }

            SessionManager.shared.saveSession(SaveSessionPath, (range) =>
            {
                return true;
            }, (complete) =>
            {
                if (complete == null)
                {
                    Utils.WriteToLogCompleteTime(SaveSessionBegin, "Save session complete");
                    SessionHelper.SaveCurrentSession();
                }
                else
                {
                    Console.WriteLine("Save session: " + complete);
                }
                Global.Instance.CloseProgressWindow();

                if (backupObject != null)
                {
                  Global.Instance.FinalizationCommand = MainCommands.cmdNone;
                  Global.Instance.CompleteProcess(ProcessActivity.Save);
                  Global.Instance.MainCommand.Execute(MainCommands.cmdHome, backupObject);
                }
                else
                {
                  Global.Instance.FinalizationCommand = cmd;
                  Global.Instance.CompleteProcess(ProcessActivity.Save);
                }
            });
        }

        private void SaveSessionComplete(object sender, EventArgs e)
        {
            ResetSession();
        }

        /// <summary>
        /// Locks the screen under a progress overlay and flags Load in AciveProcesses, which
        /// QuitAction, ClearFilters and UpdateFileListTypes all respect, before SessionManager
        /// loads the file.
        /// </summary>
        private void LoadSession(string file)
        {
            SaveButtonVisible = (SaveButtonEnable = false);

            ProgressCaption = DD.Resources.Strings.Default_aspx.msg0454;
            OverlayVisible = true;
            WindowProgressVisible = true;
            WindowProgressIsIndeterminate = true;
            Global.Instance.AciveProcesses |= ProcessActivity.Load;
            SessionManager.shared.loadSession(file, LoadProgress, LoadComplete);
        }

        /// <summary>
        /// Shared by loading and the later file update. It moves the window progress, refreshes
        /// tiles and labels and always returns true, so loading continues.
        /// </summary>
        private bool LoadProgress(DDCore.Range range)
        {
            Global.Instance.SetWindowProgressValue(range);
            UpdateFileListTypes();
            UpdateSimpleViewResults();
            UpdateSummaryLabels();
            return true;
        }

        /// <summary>
        /// A quit parked during loading only completes the Load process and stops. A load error
        /// shows a message and goes home. A found partition becomes the selection with preview
        /// mounted, and otherwise labels come from the saved record. The file update that follows
        /// runs UpdateFilesComplete and ScanComplete(err, true), then clears the Load flag.
        /// </summary>
        private void LoadComplete(string error)
        {
            if (Global.Instance.FinalizationCommand == MainCommands.cmdQuit)
            {
                Global.Instance.CompleteProcess(ProcessActivity.Load);
                return;
            }
            Global.Instance.CloseProgressWindow();

            if (error != null)
            {
                Console.WriteLine(error);
                DD.classes.CustomMessageBoxWindow w = new DD.classes.CustomMessageBoxWindow(Strings.msg0576, Strings.msg0575,
                                                              System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                w.OkButtonText = Strings.msgok;
                w.ShowDialog();
                Global.Instance.MainCommand.Execute(MainCommands.cmdHome);
                return;
            }

            DiskInfo scanPartition = SessionManager.shared.partitionForLoadedSession();

            if (scanPartition != null)
            {
                DisksEnumerator.shared.selected = scanPartition; 
                Mounter.shared.mountPreview();

                if (DisksEnumerator.shared.selected != null)
                {
                    ScanItem = new  DiskInfoWrapper(DisksEnumerator.shared.selected);
                }
                UpdateSideMenu();
                ToolbarInfoLabel = CaptionLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2942"), CurrentStorageLabel);
                UpdateSummaryLabels();
                UpdateCounters();
            } 
            else
            {
                Console.WriteLine("offline session");
                if (sessionInfo != null)
                {
                    ToolbarInfoLabel = CaptionLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2942"), sessionInfo.DiskName);
                }
                else
                {
                    ToolbarInfoLabel = CaptionLabel = "";
                }
            }

            DiskDrill.GA.Telemetry.resetRecoveryChancesFiltersAndSortUsed();
            DiskDrill.GA.Telemetry.setSessionLoaded();
            ChanceFilterVisible = IsRecoveryChancesVisible; 
            ReadOnlyMode = IsOffline;

            Global.Instance.ProgressCaption = DD.Resources.Strings.Default_aspx.msg0464;
            SessionManager.shared.updateFiles(LoadProgress, (err) =>
            {
                UpdateFilesComplete(err);
                ScanComplete(err, true);
                if (err != null)
                {
                    Console.WriteLine("Load Session Update file list error: " + err);
                }
                if (IsOffline)
                {
                    OfflineNotification = Global.Instance.ShowNotification(Strings.msg3233, Strings.msg3232, Strings.msg3231, Utils.FindImageByName("YellowAlert"), NotificationActionType.ntOfflineMode);
                }
                Global.Instance.RemoveAciveProcess(ProcessActivity.Load);
                UpdateFileListTypes();
            });
        }

        #endregion

        #region !!Filtering!!

        private void ClearFilters()
        {
          ClearFilters(false);
        }

      /// <summary>
      /// Skipped while loading. In structured view a ShowFolder already makes filterChanged true,
      /// so the first branch only runs in plain view. The dashboard path also clears the search.
      /// Each SessionManager filter is reset only when it differs from its default. While
      /// IgnoreSideMenuSelection is set, reselecting the main group only refreshes counters instead
      /// of filtering again.
      /// </summary>
      private void ClearFilters(bool dashboard)
      {
        if (Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Load))
        {
          return;
        }

        if (ResetFiltersAction != null)
        {
          ResetFiltersAction();
        }

        if (ShowFolder != null && !filterChanged)
        {
          ShowFolder = null;
          ReloadData();
          UpdateCounters();
        }

        if (dashboard && SessionManager.shared.filterSearch != null)
        {
          SessionManager.shared.filterSearch = null;
        }
        if (filterChanged || dashboard)
        {
          if (SessionManager.shared.filterGroup != DDCore.FileGroupType.fgAll)
          {
            SessionManager.shared.filterGroup = DDCore.FileGroupType.fgAll;
          }

          if (SessionManager.shared.filterExts != null)
          {
            SessionManager.shared.filterExts = null;
          }

          if (SessionManager.shared.filterExtsExclude != false)
          {
            SessionManager.shared.filterExtsExclude = false;
          }

          if (SessionManager.shared.filterDateMin != null)
          {
            SessionManager.shared.filterDateMin = null;
          }

          if (SessionManager.shared.filterDateMax != null)
          {
            SessionManager.shared.filterDateMax = null;
          }

          if (SessionManager.shared.filterLostPartition != null)
          {
            SessionManager.shared.filterLostPartition = null;
          }

          if (SessionManager.shared.filterSizeMin != null)
          {
            SessionManager.shared.filterSizeMin = null;
          }

          if (SessionManager.shared.filterSizeMax != null)
          {
            SessionManager.shared.filterSizeMax = null;
          }
          if (SessionManager.shared.filterSystem != false)
          {
            SessionManager.shared.filterSystem = false;
          }
          if (SessionManager.shared.filterPossibleDuplicates != false)
          {
            SessionManager.shared.filterPossibleDuplicates = false;
          }
          if (SessionManager.shared.filterRecoveryChance != DDCore.RecoveryChanceFilter.None)
          {
            SessionManager.shared.filterRecoveryChance = DDCore.RecoveryChanceFilter.None;
          }

          if (ShowFolder != null)
          {
            ShowFolder = null;
          }
          IgnoreSideMenuSelection = true;

          UpdateFileListWithProgress(true);
          if (!dashboard)
          {
            SelectedSideMenuItem = MainFolderGroup;
            MainFolderGroup.IsSelected = true;
          }
          IgnoreSideMenuSelection = false;
        }
        ResetFiltersVisible = filterChanged;
      }

        public void CancelFilter(DD.Views.FilterObject properties)
        {
          
        }

        /// <summary>
        /// Resets one filter mode. The list is rebuilt only when a value actually changed. The
        /// file-type reset also clears extensions and the lost-partition filter, and it reselects
        /// the main group even when nothing changed.
        /// </summary>
        public void ResetFilter(DD.Views.FilterObject properties)
        {
            bool applyNeeded = false;
            switch (properties.mode)
            {
                case FilterMode.fmChances:
                    if (SessionManager.shared.filterRecoveryChance != DDCore.RecoveryChanceFilter.None)
                    {
                        SessionManager.shared.filterRecoveryChance = DDCore.RecoveryChanceFilter.None;
                        applyNeeded = true;
                    }
                    break;
                case FilterMode.fmDate:
                    if (SessionManager.shared.filterDateMax != null || SessionManager.shared.filterDateMin != null)
                    {
                        SessionManager.shared.filterDateMax = null;
                        SessionManager.shared.filterDateMin = null;
                        applyNeeded = true;
                    }
                    break;
                case FilterMode.fmSize:
                    if (SessionManager.shared.filterSizeMax != null || SessionManager.shared.filterSizeMin != null)
                    {
                        SessionManager.shared.filterSizeMax = null;
                        SessionManager.shared.filterSizeMin = null;
                        applyNeeded = true;
                    }
                    break;
                case FilterMode.fmFileType:
                    if (SessionManager.shared.filterGroup != DDCore.FileGroupType.fgAll || SessionManager.shared.filterExts != null)
                    {
                        SessionManager.shared.filterGroup = DDCore.FileGroupType.fgAll;
                        SessionManager.shared.filterExts = null;
                        SessionManager.shared.filterExtsExclude = false;
                        SessionManager.shared.filterLostPartition = null;
                        applyNeeded = true;
                    }
                    IgnoreSideMenuSelection = true;
                    MainFolderGroup.IsSelected = true;
                    SelectedSideMenuItem = MainFolderGroup;
                    IgnoreSideMenuSelection = false;
                    break;
            }

            if (applyNeeded)
            {
                UpdateFileListWithProgress(true);
            }
        }

        public void ApplyFilter(FilterObject properties)
        {
            ApplyFilter(properties, false);
        }

        /// <summary>
        /// Resets the list scroll, then writes the mode's values into SessionManager. Show inverts
        /// isHideSystem into filterSystem, sets the folder and path, and only reloads when no flag
        /// changed. The other modes rebuild every time. For file types, an Extension overrides
        /// ExcludeExt: "JPG" becomes an inclusive list holding "jpg". With setFilterContol true the
        /// filter controls are notified, otherwise the side menu is synchronised.
        /// </summary>
        public void ApplyFilter(FilterObject properties, bool setFilterContol)
        {
            bool applyNeeded = false;
            DetailedResultsView.ResetScroll = true;

            switch (properties.mode)
            {
                case FilterMode.fmShow:
                    if (SessionManager.shared.filterSystem != !properties.isHideSystem)
                    {
                        applyNeeded = true;
                        SessionManager.shared.filterSystem = !properties.isHideSystem;
                    }
                    if (SessionManager.shared.filterPossibleDuplicates != properties.isHideDuplicates)
                    {
                        applyNeeded = true;
                        SessionManager.shared.filterPossibleDuplicates = properties.isHideDuplicates;
                    }
                    if (properties.ObjectValue != null)
                    {
                        ShowItem f = (ShowItem)properties.ObjectValue;
                        if (f.ObjectValue != null)
                        {
                            var folder = (DDCore.AbstractFolder)f.ObjectValue;
                            ShowFolder = folder;
                            CurrentPath = ShowFolder.fileName;
                        }
                        else
                        {
                            ShowFolder = null;
                            CurrentPath = "\\";
                        }
                    }
                    else
                    {
                        ShowFolder = null;
                        CurrentPath = "\\";
                    }
                    // Plain view has no folder hierarchy, so its path always stays at the root.
                    if (PlainViewButtonChecked)
                    {
                        CurrentPath = "\\";
                    }
                    if (!applyNeeded)
                    {
                        ReloadData();
                    }
                    UpdateCounters();
                    ResetFiltersVisible = filterChanged;
                    break;
                case FilterMode.fmChances:

                    DiskDrill.GA.Telemetry.SendRecoveryChancesFiltersUsed();
                    SessionManager.shared.filterRecoveryChance = properties.ChanceFilter;
                    applyNeeded = true;
                    break;
                case FilterMode.fmDate:
                    SessionManager.shared.filterDateMin = properties.FromDate;
                    SessionManager.shared.filterDateMax = properties.ToDate;
                    applyNeeded = true;
                    break;
                case FilterMode.fmSize:
                    SessionManager.shared.filterSizeMin = properties.FromSize;
                    SessionManager.shared.filterSizeMax = properties.ToSize;
                    applyNeeded = true;
                    break;
                case FilterMode.fmFileType:
                    if (properties.ExcludeExt != null)
                    {
                        SessionManager.shared.filterExts = properties.ExcludeExt;
                        SessionManager.shared.filterExtsExclude = true;
                    }
                    else
                    {
                        SessionManager.shared.filterExts = null;
                        SessionManager.shared.filterExtsExclude = false;
                    }

                    SessionManager.shared.filterGroup = properties.FileType;
                    if (properties.Extension != null)
                    {
                        string[] exts = { properties.Extension.ToLower() };
                        SessionManager.shared.filterExts = exts;
                        SessionManager.shared.filterExtsExclude = false;
                    }
                    applyNeeded = true;
                    if (!setFilterContol)
                    {
                        SelectSideMenuItem(properties);
                    }
                    break;
            }

            if (setFilterContol)
            {
                SetFilterControl?.Invoke(properties, null);
            }

            if (applyNeeded)
            {
                UpdateFileListWithProgress(true);
            }
        }

        /// <summary>
        /// Depth-first search. A group whose type matches is searched for a matching child, and the
        /// group itself is returned when none matches. A found child also expands the group.
        /// Extension items match case-insensitively. For example, fgPicture with "png" returns the
        /// PNG child and expands the picture group. Returns null when nothing matches.
        /// </summary>
        private SideMenuItem FindSideMenuItem(ObservableCollection<SideMenuItem> items, FilterObject properties)
        {
            SideMenuItem found = null;
            foreach (SideMenuItem item in items)
            {
                if (item.ActionType == SideMenuActionType.smFileGroupType && (DDCore.FileGroupType)item.Type == properties.FileType)
                {
                    found = FindSideMenuItem(item.Children, properties);
                    if (found == null)
                    {
                        found = item;
                        break;
                    }
                    item.IsExpanded = true;
                    break;
                }
                // Extension items match only when the filter names an extension.
                if (item.ActionType == SideMenuActionType.smExtension && properties.Extension != null && item.Title.ToUpper() == properties.Extension.ToUpper())
                {
                    found = item;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// IgnoreSideMenuSelection keeps the programmatic selection from triggering another filter
        /// pass.
        /// </summary>
        private void SelectSideMenuItem(FilterObject properties)
        {
            IgnoreSideMenuSelection = true;
            FindSideMenuItem(SideMenuCollection, properties).IsSelected = true;
            IgnoreSideMenuSelection = false;
        }

        #endregion

        #region !!FileListControl!!
        /// <summary>
        /// Recovery chances are calculated when the CalculateRecoveryChances registry value
        /// (default 1) is non-zero and the scan type needs them. The filter is visible under the
        /// same condition but enabled only when the caller allows it: StartScan passes false, so it
        /// shows disabled while scanning, and ScanComplete passes true.
        /// </summary>
        void RecoveryChancesEnabled(bool enabled)
        {
            if (TypeOfScan == DDCore.ScanType.stNone)
            {
                TypeOfScan = DDCore.SessionManager.shared.scanType;
            }
            DDCore.Scanner.shared.isCalculateRecoveryChances = (Convert.ToBoolean(RegistryHelper.GetIntValue("CalculateRecoveryChances", 1)) &&
                                                                DDCore.SessionManager.shared.isScanTypeRequireRecoveryChances(TypeOfScan));
            ChanceFilterVisible = DDCore.Scanner.shared.isCalculateRecoveryChances;
            ChanceFilterEnabled = enabled && ChanceFilterVisible;
        }

        public bool IsRecoveryChancesVisible
        {
            get
            {
                return DDCore.SessionManager.shared.isCalculateRecoveryChances == true;
            }
        }

        /// <summary>
        /// Builds the dashboard entry first, then a header, the all-files group and six type
        /// groups, each group with a matching dashboard tile counted from SessionManager. Groups
        /// start disabled until UpdateFileListTypes finds files for them. Other code relies on
        /// index 0 being the dashboard entry. The collection is replaced, not edited.
        /// </summary>
        private void CreateSideMenuCollection()
        {
            if (FileTypesListSimpleView != null)
            {
                FileTypesListSimpleView.Clear();
            }
            else
            {
                FileTypesListSimpleView = new ObservableCollection<FileTypeItem>();
            }

            if (AllTypesList != null)
            {
                AllTypesList.Clear();
            }
            else
            {
                AllTypesList = new List<FileTypeItem>();
            }

            ObservableCollection<SideMenuItem> items = new ObservableCollection<SideMenuItem>();
            
            items.Add(new SideMenuItem
            {
                Title = Strings.msg3515,
                Type = MainViewMode.None,
                ActionType = SideMenuActionType.smDefault,
                IsEnabled = true,
                IsShowCount = false,
                IsSelected = true,
                IsShowProgress = false,
                IsBoldItem = false,
                IconKey = "SideBarDashboardIcon",
                Icon = Utils.FindImageByName("SideBarDashboardIcon")
            });

            items.Add(new SideMenuItem { Title = Strings.msg2633, Type = MainViewMode.None, ActionType = SideMenuActionType.smDefault, IsEnabled = false, IsGroupItem = true, IsExpandable = false, IsBoldItem = true});
            if (MainFolderGroup != null)
            {
                MainFolderGroup = null;
            }
            MainFolderGroup = new SideMenuItem()
            {
                Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgAll),
                Type = DDCore.FileGroupType.fgAll,
                IsEnabled = false,
                IsShowCount = true,
                IsSelected = false,
                IsExpandable = false,
                IsExpanded = false,
                IsBoldItem = false,
                ActionType = SideMenuActionType.smFileGroupType,
                IconKey = "SideBarStorageIcon",
                Icon = Utils.FindImageByName("SideBarStorageIcon")
            };

            items.Add(MainFolderGroup);

            FileTypeItem ft = new FileTypeItem(DDCore.FileGroupType.fgPicture, (int)DDCore.SessionManager.shared.countForFileGroup(DDCore.FileGroupType.fgPicture));
            FileTypesListSimpleView.Add(ft);
            items.Add(new SideMenuItem
                {
                    Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgPicture),
                    Type = DDCore.FileGroupType.fgPicture,
                    IsEnabled = false,
                    IsShowCount = false,
                    ActionType = SideMenuActionType.smFileGroupType,
                    IconKey = "FileIconPictures",
                    Icon = Utils.FindImageByName("FileIconPictures")
                });
            ft = new FileTypeItem(DDCore.FileGroupType.fgVideo, (int)DDCore.SessionManager.shared.countForFileGroup(DDCore.FileGroupType.fgVideo));
            FileTypesListSimpleView.Add(ft);
            items.Add(new SideMenuItem
                {
                    Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgVideo),
                    Type = DDCore.FileGroupType.fgVideo,
                    IsEnabled = false,
                    IsShowCount = false,
                    ActionType = SideMenuActionType.smFileGroupType,
                    IconKey = "FileIconVideo",
                    Icon = Utils.FindImageByName("FileIconVideo")
                });
            ft = new FileTypeItem(DDCore.FileGroupType.fgAudio, (int)DDCore.SessionManager.shared.countForFileGroup(DDCore.FileGroupType.fgAudio));
            FileTypesListSimpleView.Add(ft);
            items.Add(new SideMenuItem
                { 
                    Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgAudio),
                    Type = DDCore.FileGroupType.fgAudio,
                    IsEnabled = false,
                    IsShowCount = false,
                    ActionType = SideMenuActionType.smFileGroupType,
                    IconKey = "FileIconAudio",
                    Icon = Utils.FindImageByName("FileIconAudio")
                });
            ft = new FileTypeItem(DDCore.FileGroupType.fgDocument, (int)DDCore.SessionManager.shared.countForFileGroup(DDCore.FileGroupType.fgDocument));
            FileTypesListSimpleView.Add(ft);
            items.Add(new SideMenuItem
                { 
                    Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgDocument),
                    Type = DDCore.FileGroupType.fgDocument,
                    IsEnabled = false,
                    IsShowCount = false,
                    ActionType = SideMenuActionType.smFileGroupType,
                    IconKey = "FileIconDocument",
                    Icon = Utils.FindImageByName("FileIconDocument")
                });
            ft = new FileTypeItem(DDCore.FileGroupType.fgArchive, (int)DDCore.SessionManager.shared.countForFileGroup(DDCore.FileGroupType.fgArchive));
            FileTypesListSimpleView.Add(ft);
            items.Add(new SideMenuItem
                {
                    Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgArchive),
                    Type = DDCore.FileGroupType.fgArchive,
                    IsEnabled = false,
                    IsShowCount = false,
                    ActionType = SideMenuActionType.smFileGroupType,
                    IconKey = "FileIconArchive",
                    Icon = Utils.FindImageByName("FileIconArchive")
                });
            ft = new FileTypeItem(DDCore.FileGroupType.fgOther, (int)DDCore.SessionManager.shared.countForFileGroup(DDCore.FileGroupType.fgOther));
            FileTypesListSimpleView.Add(ft);
            items.Add(new SideMenuItem
                { 
                    Title = Utils.FileGroupTypeToString(DDCore.FileGroupType.fgOther),
                    Type = DDCore.FileGroupType.fgOther,
                    IsEnabled = false,
                    IsShowCount = false,
                    ActionType = SideMenuActionType.smFileGroupType,
                    IconKey = "FileIconOther",
                    Icon = Utils.FindImageByName("FileIconOther")
                });

            AllTypesList.AddRange(FileTypesListSimpleView);
            CurrentPath = "\\";
            if (SideMenuCollection != null)
            {
                SideMenuCollection.Clear();
                SideMenuCollection = null;
            }
            SideMenuCollection = items;
        }

        private void ReloadData()
        {
            if (DetailedResultsView != null)
            {
                DetailedResultsView.ReloadData();
            }
        }

        /// <summary>
        /// Shows the scan item's label on the all-files group.
        /// </summary>
        private void UpdateSideMenu()
        {
            MainFolderGroup.Title = ScanItem.Label;
        }

        /// <summary>
        /// Switches between the dashboard and the detailed list, and returns early when the list is
        /// already shown. Hiding it closes the preview, clears the search text and the selected
        /// node. The preview tip keeps appearing until its registry flag is set. Main and secondary
        /// buttons exist only on a dashboard with results.
        /// </summary>
        private void ShowDetailedView(bool show)
        {
            if (show && DetailedResultsVisible)
            {
                return;
            }
            if (!show)
            {
                if (ClosePreview != null) { ClosePreview(); }

            }
            
            PreviewButtonVisible = PreviewButtonEnable = show;
            TableViewButtonEnable = TableViewButtonVisible = show;
            IconsViewButtonEnable = IconsViewButtonVisible = show;
            PlainViewButtonEnable = PlainViewButtonVisible = show;
            StructViewButtonEnable = StructViewButtonVisible = show;
            SortButtonEnable = SortButtonVisible = show;
            DetailedResultsVisible = show;
            SimpleResultsVisible = !show;
            SearchBoxVisible = show;
            InfoBoxVisible = show;
            if (!DetailedResultsVisible && SearchBoxText.Length > 0)
            {
                SearchBoxText = "";
            }
            MainToolbar.Instance.PreviewVisible = PreviewButtonChecked;
            if (RegistryHelper.GetIntValue("PreviewTipShowed",0) == 0)
            {
                ShowPreviewTip(DetailedResultsVisible);
            }

            if (DetailedResultsVisible)
            {
                MainButtonVisible = SecondaryButtonEnable = SecondaryButtonVisible = false;
            }
            else
            {
                BreadCrumbsVisible = !PlainViewButtonChecked;
                MainButtonVisible = SecondaryButtonEnable = SecondaryButtonVisible = (SessionManager.shared.totalFiles > 0);
                SelectedNode = null;
            }

            ChangeMainNotificationPosition();
        }

        /// <summary>
        /// Default margin is 280 left and 63 bottom. Structured icon view raises the bottom to 93.
        /// When a width is known, the left edge comes from NotificationLeftOffset so notices sit
        /// near the middle of the list area.
        /// </summary>
        private void ChangeMainNotificationPosition()
        {
            double width = 0;
            Thickness margin = new Thickness(280, 0, 0, 63);
            if (DetailedResultsVisible)
            {
                width = DetailedResultsView.DataColumn.ActualWidth;
                if (!PlainViewButtonChecked && IconsViewButtonChecked)
                {
                    margin.Bottom = 93;
                }
            }
            else if (SimpleResultsView != null)
            {
                width = SimpleResultsView.ActualWidth;
            }
            if (width > 0)
            {
                margin.Left = NotificationLeftOffset(width);
            }
            Global.Instance.NotificationsOffset = margin;
        }

        /// <summary>
        /// The label switches depending on whether files are selected. Recovery is enabled only
        /// with results, a non-empty current root and a live source. The property is written only
        /// when its value changes.
        /// </summary>
        private void UpdateMainActionButton()
        {
            if (SessionManager.shared.selectedFiles > 0)
            {
                MainButtonTitle = Localizer.LocalizeString(@"msg0019");
            }
            else
            {
                MainButtonTitle = Localizer.LocalizeString(@"msg2624");
            }
            bool enable = SessionManager.shared.totalFiles > 0 && RootFolder.allCount > 0 && !IsOffline;
            if (MainButtonEnable != enable)
            {
                MainButtonEnable = enable;
            }
        }

        /// <summary>
        /// Writes fresh per-group counts into the shared tile items, so the dashboard updates
        /// without rebuilding its collection.
        /// </summary>
        private void UpdateSimpleViewResults()
        {
            for(int i=0;i<AllTypesList.Count;i++)
            {
                FileTypeItem ft = AllTypesList[i];
                ulong v = SessionManager.shared.countForFileGroup(ft.FileType);
                ft.Count = v;
            }
        }

        private void UpdateCounters()
        {
            UpdateCounters(null);
        }

        /// <summary>
        /// Does nothing before a root exists. The label argument, usually the selected side-menu
        /// title, replaces the filter label. Main and secondary buttons are shown only on the
        /// dashboard with results. Selection labels are filled when files are selected and emptied
        /// otherwise.
        /// </summary>
        private void UpdateCounters(string label)
        {
            if (RootFolder == null)
            {
                return;
            }
            if (label != null)
            {
                FilterTypeLabel = label;
            }
            FilteredCountLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2637"), RootFolder.allCount, StringExtension.StringFromSize(RootFolder.size));
            MainButtonVisible = SecondaryButtonEnable = SecondaryButtonVisible = (SessionManager.shared.totalFiles > 0 && SimpleResultsVisible);
            UpdateMainActionButton();
            if (SessionManager.shared.selectedFiles > 0)
            {
                SelectedCountLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2647"), SessionManager.shared.selectedFiles);
                SelectedSizeLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg3539"), SessionManager.shared.selectedFiles, SessionManager.shared.totalFiles, StringExtension.StringFromSize(SessionManager.shared.selectedSize));
                return;
            }
            SelectedCountLabel = "";
            SelectedSizeLabel = "";
        }


        /// <summary>
        /// Starts with the total count and size. A pausable scan adds one suffix, and one that must
        /// restart adds another and also refreshes the caption with the storage label.
        /// </summary>
        private void SetStoppedLabel()
        {
            ToolbarInfoSubLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2637"), SessionManager.shared.totalFiles, StringExtension.StringFromSize(SessionManager.shared.totalSize));
            
            if (canPaused)
            {
                ToolbarInfoSubLabel += " - " + Strings.msg3536;
            }
            else
            {
                ToolbarInfoSubLabel += " - " + Strings.msg3353;
                ToolbarInfoLabel = CaptionLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2942"), CurrentStorageLabel);
            }
            CurrentStateLabel = ToolbarInfoSubLabel;
        }

        /// <summary>
        /// Chooses the state text. A completed, idle scan shows the stopped text after a cancel,
        /// the restart-only text when offline and unable to pause, and otherwise the finished text
        /// with disk name and totals. An idle, unfinished scan shows the stopped text. During a
        /// scan, the percentage uses Convert.ToInt32, which rounds halves to even, so a
        /// ProgressValue of 0.625 shows 62. Indeterminate progress with no files yet leaves the
        /// labels alone.
        /// </summary>
        private void UpdateSummaryLabels()
        {
            if (DDCore.SessionManager.shared.scanComplete && DDCore.Scanner.shared.isBusy == false)
            {
                if (Scanner.shared.userCancelled)
                {
                    SetStoppedLabel();
                    return;
                }
                if ((Scanner.shared.userCancelled && !canPaused) || (IsOffline && !canPaused))
                {
                    ToolbarInfoSubLabel = CurrentStateLabel = Strings.msg3271;
                    return;
                }
                ToolbarInfoSubLabel = CurrentStateLabel = Strings.msg3531;
                if (DisksEnumerator.shared.selected == null && sessionInfo != null)
                {
                    ToolbarInfoLabel = sessionInfo.DiskName;
                }
                if (DisksEnumerator.shared.selected != null)
                {
                    ToolbarInfoLabel = DisksEnumerator.shared.selected.label;
                }
                CaptionLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg3534"), SessionManager.shared.totalFiles.ToString(), StringExtension.StringFromSize(SessionManager.shared.totalSize));
            }
            else if (Scanner.shared.isBusy == false)
            {
                SetStoppedLabel();
            }
            else
            {
                if (Scanner.shared.userCancelled)
                {
                    ToolbarInfoSubLabel = CurrentStateLabel = Strings.msg0839;
                }
                else
                {
                    if (DDCore.SessionManager.shared.totalFiles == 0 && Global.Instance.ProgressBarIsIndeterminate)
                    {
                      return;
                    }
                  else if (!Global.Instance.ProgressBarIsIndeterminate)
                    {
                        int progress = System.Convert.ToInt32(Global.Instance.ProgressValue * (double)100);
                        ToolbarInfoSubLabel = CurrentStateLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg3533"), progress, SessionManager.shared.totalFiles.ToString(), StringExtension.StringFromSize(SessionManager.shared.totalSize));
                    }
                    else
                    {
                        ToolbarInfoSubLabel = CurrentStateLabel = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg2637"), SessionManager.shared.totalFiles, StringExtension.StringFromSize(SessionManager.shared.totalSize));
                    }
                }
            }
        }

        /// <summary>
        /// Mounting is offered only with results, when Mounter.isDokanInstalled reports true and
        /// the app is not portable. Offline it stays visible but disabled. Then the side-menu
        /// counts and lost partitions are refreshed.
        /// </summary>
        private void UpdateFileListTypes()
        {
            MountResultsButtonEnable = MountResultsButtonVisible = SessionManager.shared.totalFiles > 0 && Mounter.isDokanInstalled && !Global.Instance.IsPortable;
              
            if (IsOffline) MountResultsButtonEnable = false;

            UpdateFileListTypes(null);
            UpdateLostPartitions();
        }

        /// <summary>
        /// Keeps at most five extension children plus an "other" entry. Existing children get new
        /// counts, and new ones are created only while fewer than five exist. The "other" entry
        /// gets the group total minus the listed counts, with the listed names as its exclusion
        /// list. For example, a group of 100 with seven extensions counting 40, 30, 10, 5, 3, 2 and
        /// 1 lists the first five (88) and gives "other" 12. reset rebuilds the children from
        /// scratch.
        /// </summary>
        private void UpdateExtensionsForType(SideMenuItem item, string[] exts, bool reset)
        {
            if (reset)
            {
                item.Children.Clear();
                item.OtherItem = null;
            }
            List<string> mExts = new List<string>();
            ulong usedCount = 0;
            ulong currentTypeCount = SessionManager.shared.countForFileGroup((DDCore.FileGroupType)item.Type);
            if (item.OtherItem != null)
            {
                item.Children.Remove(item.OtherItem);
            }
            foreach (string ext in exts)
            {
                ulong extCount = SessionManager.shared.countForFileExt(ext);
                SideMenuItem children = item.Children.FirstOrDefault(x => x.Title.ToUpper().Equals(ext.ToUpper()), null);
                if (children == null)
                {
                    if (item.Children.Count >= 5)
                    {
                        continue;
                    }
                    item.CreateExt(ext, extCount);
                }
                else
                {
                    children.CountItems = extCount;
                }
                mExts.Add(ext);
                usedCount += extCount;
            }
            while (item.Children.Count > 5)
            {
                item.Children.RemoveAt(item.Children.Count - 1);
            }
            if (mExts.Count() > 0 && exts.Count() > 5)
            {
                if (item.OtherItem == null)
                {
                    item.OtherItem = new SideMenuItem() 
                    {
                        Title = Localizer.LocalizeString(@"msg2276")
                    };
                    item.OtherItem.Icon = item.Icon;
                    item.OtherItem.IsExtension = true;
                    item.OtherItem.IsShowCount = true;
                    item.OtherItem.Type = item.Type;
                    item.OtherItem.IsOther = true;
                    item.OtherItem.ActionType = SideMenuActionType.smFileGroupType;
                }
                item.OtherItem.CountItems = (currentTypeCount - usedCount);
                item.OtherItem.exts = mExts.ToArray();
                item.Children.Add(item.OtherItem);
            }
        }

        /// <summary>
        /// Recursively refreshes group counts. Groups without files are disabled and collapsed.
        /// Extension children are built only when the scanner is idle and no load runs, and
        /// otherwise they are cleared and expanding is blocked. "Other" entries are skipped because
        /// UpdateExtensionsForType sets their counts.
        /// </summary>
        private void UpdateFileListTypes(ObservableCollection<SideMenuItem> items)
        {
            if (items == null)
            {
                items = SideMenuCollection;
            }
            foreach (SideMenuItem item in items)
            {
                if (item.ActionType == SideMenuActionType.smFileGroupType && !item.IsOther)
                {
                    if (item.Type is DDCore.FileGroupType)
                    {
                    DDCore.FileGroupType fileGroupType = (DDCore.FileGroupType)item.Type;
                    ulong totalCount = SessionManager.shared.countForFileGroup(fileGroupType);
                    item.CountItems = totalCount;
                    if (totalCount == 0)
                    {
                        item.IsEnabled = false;
                        if (item.IsExpanded)
                        {
                            item.IsExpanded = false;
                        }
                    }
                    else
                    {
                        item.IsEnabled = true;
                    }
                    if (fileGroupType != DDCore.FileGroupType.fgAll)
                    {
                        if (!Scanner.shared.isBusy && !Global.Instance.AciveProcesses.HasFlag(ProcessActivity.Load))
                        {
                            item.AllowExpand = true;
                            string[] exts = DDCore.SessionManager.shared.extFor(fileGroupType);
                            if (exts != null && exts.Count() > 0)
                            {
                                UpdateExtensionsForType(item, exts, SessionManager.shared.filterSearch != null);
                            }
                        }
                        else
                        {
                            item.Children.Clear();
                            item.AllowExpand = false;
                        }
                    }
                    }
                    if (item.Children.Count > 0)
                    {
                        UpdateFileListTypes(item.Children);
                    }
                }
            }
        }
        
        /// <summary>
        /// The first non-empty result creates the tile list and adds a lost-partitions header to
        /// the side menu. CreateLostPartitionSideMenuItem skips names already present.
        /// </summary>
        private void UpdateLostPartitions()
        {
            string[] lp = SessionManager.shared.foundLostPartitions;
      
            if (lp.Count() > 0)
            {
                IsLostPartintionLabelVisible = true;
                if (LostPartitionsListSimpleView == null)
                {
                    LostPartitionsListSimpleView = new ObservableCollection<FileTypeItem>();
                    SideMenuCollection.Add(new SideMenuItem { Title = Strings.msg2727, Type = MainViewMode.None, ActionType = SideMenuActionType.smLostPart, IsEnabled = false, IsGroupItem = true, IsExpandable = false, IsBoldItem = true});
                }

                foreach (string p in lp)
                {
                    CreateLostPartitionSideMenuItem(p);
                }
            }
        }

        /// <summary>
        /// Shows up to six tiles. When more than six partitions exist and six tiles are filled, the
        /// last tile becomes a counter. With 9 partitions, its size label reads "+4", which is 9
        /// minus the 5 tiles that still show a partition. An empty size shows a dash.
        /// </summary>
        private void CreateLostPartitionSimpleViewItem(string lp, string fs, string tooltip, string size)
        {
            bool found = false;
            foreach (FileTypeItem ft in LostPartitionsListSimpleView)
            {
                if (ft.Label == lp)
                {
                    found = true;
                    break;
                }
            }

            int count = SessionManager.shared.foundLostPartitions.Count();
            bool add = (LostPartitionsListSimpleView.Count < 6);
            if (count > 6 && LostPartitionsListSimpleView.Count == 6)
            {
                add = false;
            }
            
            if (add)
            {
                if (found == false)
                {
                    FileTypeItem ft = new FileTypeItem
                    {
                        Label = lp,
                        Title = lp,
                        IsLostPartition = true,
                        FileType = DDCore.FileGroupType.fgAll
                    };
                    ft.ToolTip = tooltip;
                    if (size == null || size.Length == 0)
                    {
                        ft.SizeLabel = "—";
                    }
                    else
                    {
                        ft.SizeLabel = size;
                    }
                    ft.SubLabel = fs;
                    LostPartitionsListSimpleView.Add(ft);
                }
            }
            else
            {
                FileTypeItem ft = LostPartitionsListSimpleView.Last();
                ft.SizeLabel = "+" + (count - (LostPartitionsListSimpleView.Count - 1)).ToString();
                ft.IsLast = true;
            }
        }

        /// <summary>
        /// The file system is first taken from the first parenthesised part of the name, so "Part
        /// (NTFS)" gives NTFS. When the loaded session's partition is known, a child whose label
        /// matches the name, ignoring quotes and case, supplies the file system and size, and the
        /// tooltip becomes "&lt;fs&gt; &lt;size&gt; - &lt;label&gt;". Otherwise the name itself is
        /// the tooltip.
        /// </summary>
        private string GetToolTipForLostPartition(string lp, out string fs, out string size)
        {
            fs = null;
            size = null;
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\(.*?\)");
            System.Text.RegularExpressions.Match match = regex.Match(lp);
            if (match.Success)
            {
                fs = match.Value;
                fs = fs.Replace("(", "");
                fs = fs.Replace(")", "");
            }
            if (SessionManager.shared.partitionForLoadedSession() != null)
            {
                foreach (DiskInfo dk in SessionManager.shared.partitionForLoadedSession().allChildren)
                {
                    if (dk.label.Replace("\"", "").ToLower() == lp.ToLower())
                    {
                        fs = dk.fsType.ToString();
                        size = StringExtension.StringFromSize(dk.size);
                        return dk.fsType.ToString() + " " + size + " - " + dk.label;
                    }
                }
            }
            else
            {
                return lp;
            }
            return lp;
        }

        /// <summary>
        /// Adds a side-menu entry and a tile once per partition name. Names already in the side
        /// menu are skipped.
        /// </summary>
        private void CreateLostPartitionSideMenuItem(string lp)
        {
            bool isFound = false;
            foreach (SideMenuItem item in SideMenuCollection)
            {
                if (item.IsLostPartition && item.Title == lp)
                {
                    isFound = true;
                    break;
                }
            }
            if (isFound == false)
            {
                string fs, size;
                string toolTip = GetToolTipForLostPartition(lp, out fs, out size);
                SideMenuCollection.Add(new SideMenuItem { Title = lp, Type = MainViewMode.None, ActionType = SideMenuActionType.smLostPart, IsEnabled = true, IsGroupItem = false, IsExpandable = false, IsBoldItem = false, IsLostPartition = true, ToolTipLabel = toolTip, IconKey = "SideBarLostPartitionIcon", Icon = Utils.FindImageByName("SideBarLostPartitionIcon") });
                CreateLostPartitionSimpleViewItem(lp, fs, toolTip, size);
            }
        }

        /// <summary>
        /// Locks the sidebar and asks SessionManager to rebuild the file list with window progress.
        /// UpdateFilesComplete unlocks the sidebar afterwards.
        /// </summary>
        private void UpdateFileListWithProgress(bool showProgress)
        {
            Global.Instance.ProgressCaption = DD.Resources.Strings.Default_aspx.msg0464;
            SideBarEnabled = false;
            SessionManager.shared.updateFiles(UpdateFilesProgressWithProgressWindow, UpdateFilesComplete);
        }

        private bool UpdateFilesProgress(DDCore.Range range)
        {
            Global.Instance.SetProgressValue(range);
            return true;
        }

        private bool UpdateFilesProgressWithProgressWindow(DDCore.Range range)
        {
            Global.Instance.SetWindowProgressValue(range);
            return true;
        }

        /// <summary>
        /// The progress window closes on the calling thread, and the rest runs on the dispatcher.
        /// While IgnoreSideMenuSelection is set, selection changes caused by the count refresh only
        /// update counters. The empty-list preview reset happens before the sidebar is enabled
        /// again.
        /// </summary>
        private void UpdateFilesComplete(string error)
        {
            Global.Instance.CloseProgressWindow();
            Action lAction = () =>
            {
                IgnoreSideMenuSelection = true;
                ReloadData();
                if (SelectedSideMenuItem != null && SelectedSideMenuItem.Title != null)
                {
                    UpdateCounters(SelectedSideMenuItem.Title);
                }
                else
                {
                    UpdateCounters();
                }
                UpdateFileListTypes();
                UpdateSimpleViewResults();
                ResetFiltersVisible = filterChanged;
                if (RootFolder != null && RootFolder.allCount == 0)
                {
                    ResetPreview?.Invoke();
                }
                IgnoreSideMenuSelection = false;
                SideBarEnabled = true;
            };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, lAction);
        }

        /// <summary>
        /// Recentres notifications whenever the list control changes width, keeping the other
        /// margins.
        /// </summary>
        public void FileListControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Thickness t = Global.Instance.NotificationsOffset;
            t.Left = NotificationLeftOffset(e.NewSize.Width);
            Global.Instance.NotificationsOffset = t;
        }

        /// <summary>
        /// Half the width minus 200 plus the toolbar padding, taken as an absolute value. Width
        /// 1000 with padding 0 gives 300, and width 300 gives |150 − 200| = 50.
        /// </summary>
        private double NotificationLeftOffset(double w)
        {
            return Math.Abs(w / 2 - 200 + MainToolbar.Instance.ToolBarLeftPadding);
        }
        #endregion
      
      /// <summary>
      /// Reuses a preview-tip notification already known to Global, or creates one when showing, so
      /// only one tip instance exists. Hiding closes whatever was found.
      /// </summary>
      void ShowPreviewTip(bool show)
      {
        PreviewNotification = Global.Instance.FindNoification(NotificationActionType.ntPreviewTip);
        if (show)
        {
          if (PreviewNotification == null)
          {
            string t = AT.MIN.Tools.sprintf(Localizer.LocalizeString(@"msg3235"), Strings.msg2772);
            PreviewNotification = Global.Instance.CreateNotification(t, Strings.msg2773, null, Utils.FindImageByName("NotificationsPreviewIcon"), NotificationActionType.ntPreviewTip);
          }
          Global.Instance.ShowNotification(PreviewNotification);
        }
        else
        {
          Global.Instance.CloseNotification(PreviewNotification);
        }
      }
    }
}
