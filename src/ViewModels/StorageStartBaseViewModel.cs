/*
 * Backs the storage start screen: it holds the selected disk, exposes WPF dependency properties
 * for the view to bind to, and sets toolbar buttons and the empty, tip and placeholder panels. The
 * base class's disk callbacks (added, removed, changed, enumeration end) re-raise the storage
 * count text and set placeholder visibility. Selecting a tree node sets SelectedItem, which
 * toggles the empty panel and then calls the virtual SelectionChanged hook. For GPRStartViewModel,
 * the outgoing item first receives the current camera and cluster settings. homeViewModel must be
 * set before ShowSMARTCommand runs, and SelectedItem must be set before UpdateLastSessionLabel or
 * LoadLastSession.
 */
using DD.classes;
using DD.Commands;
using DD.Properties;
using DD.Resources.Strings;
using DD.UserControls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Claunia.PropertyList;

namespace DD.ViewModels
{

	/// <summary>
	/// Subclasses can override SelectionChanged and LoadLastSession to react to a selection or to
	/// resume a saved scan.
	/// </summary>
	public class StorageStartBaseViewModel : BaseViewModel
	{
		public DiskInfoWrapper CurrentItem { get; set; }
		private SideMenuItem _selectedSideMenuItem;

		#region Commands

		/// <summary>
		/// ShowHiddenStorages raises this through ReloadData after it saves the new setting, so
		/// subscribers rebuild the list with the new filter.
		/// </summary>
		public event Action ReloadDataAction;
		/// <summary>
		/// Raised from the DiskRemoved(diw) override after the base class has handled the removal.
		/// </summary>
		public event Action DiskRemovedAction;

		public void ReloadData()
		{
			ReloadDataAction?.Invoke();
		}

		public void DiskRemoved()
		{
			DiskRemovedAction?.Invoke();
		}

		/// <summary>
		/// Called last in the SelectedItem setter, after EmptyPanelVisible has been updated, so an
		/// override sees the new selection and panel state.
		/// </summary>
		public virtual void SelectionChanged() { }

		/// <summary>
		/// A new command object is built each time this property is read. The selected item must
		/// not be null when the command runs.
		/// </summary>
		public ICommand ShowSMARTCommand => new DelegateCommand
			{
				CanExecuteFunc = () => true,
				CommandAction = parameter => {
					DiskInfoWrapper di = SelectedItem;
					// For an item outside the hardware-disk group that has at least one parent,
					// SMART data is shown for allParents[0] wrapped in a new DiskInfoWrapper
					// instead of the item itself.
					if(SelectedItem.GroupOrder != DiskTypeGroup.DTGHardwareDisks && SelectedItem.dInfo.allParents.Count() > 0) {
						di = new DiskInfoWrapper(SelectedItem.dInfo.allParents[0]);
					}
					homeViewModel.SwitchToExtras(MainViewMode.mSMART, di);
				}
			};
		#endregion

		public void DiskListReloaded()
		{
			// StorageCount has a plain auto-property setter that raises no notification, so each
			// disk-list event raises StorageCountString itself to make bound text recompute.
			OnPropertyChanged("StorageCountString");
		}

		public override void DiskAdded(DiskInfoWrapper diw)
		{
			base.DiskAdded(diw);
			OnPropertyChanged("StorageCountString");
		}

		public override void DiskRemoved(DiskInfoWrapper diw)
		{
			base.DiskRemoved(diw);
			// Notifies DiskRemovedAction subscribers only after the base class has processed the
			// removal.
			DiskRemoved();
			OnPropertyChanged("StorageCountString");
		}

		public override void DiskChanged(DiskInfoWrapper diw)
		{
			base.DiskChanged(diw);
			OnPropertyChanged("StorageCountString");
		}

		public override void DiskEnumEnd()
		{
			base.DiskEnumEnd();

			// After enumeration ends, the placeholder is requested only when no disks were found.
			// Its setter also hides tips and forces it off on the SSH side menu.
			EmptyPlaceHolderVisible = Global.Instance.DisksList.Count() == 0;
			TipsVisible = false;
		}

		/// <summary>
		/// Empty override, so SMART reload events change nothing on this screen unless a subclass
		/// overrides it again.
		/// </summary>
		public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
		{
		}

		/// <summary>
		/// Hides and disables every toolbar button and the tips panel, so the next view starts from
		/// a blank toolbar.
		/// </summary>
		public override void WillClosingView()
		{
			base.WillClosingView();
			HomeButtonVisible = HomeButtonEnable = false;
			BackButtonEnable = BackButtonVisible = false;
			ForwardButtonEnable = ForwardButtonVisible = false;
			HelpButtonEnable = HelpButtonVisible = false;
			MainButtonVisible = MainButtonEnable = false;
			StartStopButtonEnable = StartStopButtonVisible = false;
			SaveButtonVisible = SaveButtonEnable = false;
			SecondaryButtonVisible = SecondaryButtonEnable = false;
			TipsVisible = false;
		}

		/// <summary>
		/// Several flags are assigned more than once. The final state is: help shown and enabled;
		/// back, forward, home and start/stop hidden and disabled; save, secondary and main hidden.
		/// </summary>
		public override void UpdateNaviControls()
		{
			base.UpdateNaviControls();
			BackButtonEnable = false;
			HomeButtonVisible = HomeButtonEnable = false;
			HelpButtonEnable = HelpButtonVisible = true;
			Title = "Disk Drill";

			BackButtonEnable = BackButtonVisible = false;
			ForwardButtonEnable = ForwardButtonVisible = false;
			HomeButtonEnable = false;
			HomeButtonVisible = false;
			StartStopButtonEnable = StartStopButtonVisible = false;
			StartStopButtonArg = MainCommands.cmdStop;

			SaveButtonVisible = false;
			SecondaryButtonVisible = false;
			MainButtonVisible = false;

			ScanButtonLabel = Default_aspx.msg2706;
			// Clears the scan method choices to an empty list rather than null.
			ScanMethods = new List<StorageScanMethod>();
			// While disks are still being enumerated and none has arrived yet, tips replace the
			// placeholder. Once disks exist or enumeration has finished, tips are hidden and
			// DiskEnumEnd decides the placeholder.
			if (Global.Instance.IsDiskEnumProcess && Global.Instance.DisksList.Count() == 0)
			{
				EmptyPlaceHolderVisible = false;
				TipsVisible = true;	//Refresh tips
			}
			else
			{
				TipsVisible = false;
			}
			TutorialLinkVisible = true;
			EmptyLabel = Default_aspx.msg2695;
			EmptySubLabel = Default_aspx.msg2780;
		}

		public override void UpdateControls()
		{
			base.UpdateControls();
			// With no selection, the caption and disk info panel are left unchanged.
			if (SelectedItem == null) return;
			CaptionLabel = "";
			DiskInfoVisibility = true;
		}


		/// <summary>
		/// Opens settings, then closes the notification and clears the reference so that a later
		/// close does not act on the same notification again.
		/// </summary>
		public override void NotificationMainAction(object sender, HandledEventArgs args)
		{
			Global.Instance.MainCommand.Execute(MainMenuCommands.mmSettings);
			Global.Instance.CloseNotification(AppstatNotification);
			AppstatNotification = null;
		}

		public override void NotificationCloseAction(object sender, HandledEventArgs args)
		{
			Global.Instance.CloseNotification(AppstatNotification);
			AppstatNotification = null;
		}

		public override void StartAction(object sender, HandledEventArgs args)
		{
			base.StartAction(sender, args);
		}

		#region Props

		public StorageCommand DiskListCmd { get; set; }
		public HomeViewModel homeViewModel { get; set; }
		public List<PropertiesItem> CameraTypeList { get; set; }
		public List<PropertiesItem> ClusterStartList { get; set; }
		public List<PropertiesItem> ClusterSizeList { get; set; }
		/// <summary>
		/// In a GPRStartViewModel, the SelectedItem setter reads these three selections while an
		/// item is selected, so they must be non-null then.
		/// </summary>
		public PropertiesItem SelectedCameraType { get; set; }
		public PropertiesItem SelectedClusterStart { get; set; }
		public PropertiesItem SelectedClusterSize { get; set; }
		public SideMenuItem SelectedSideMenuItem
		{
			get => _selectedSideMenuItem;
			set
			{
				_selectedSideMenuItem = value;
				OnPropertyChanged(nameof(SelectedSideMenuItem));
			}
		}

		/// <summary>
		/// Each dependency property below stores its value through SetValue, and its wrapper also
		/// raises OnPropertyChanged. Registered without metadata, strings default to null and bools
		/// to false.
		/// </summary>
		public static DependencyProperty AttachButtonLabelProperty =
			DependencyProperty.Register("AttachButtonLabel", typeof(string), typeof(StorageStartBaseViewModel));

		public string AttachButtonLabel
		{
			get => (string)GetValue(AttachButtonLabelProperty);
			set {
				SetValue(AttachButtonLabelProperty, value);
				OnPropertyChanged(nameof(AttachButtonLabel)); }
		}

		public static DependencyProperty LastSessionLabelProperty =
			DependencyProperty.Register("LastSessionLabel", typeof(string), typeof(StorageStartBaseViewModel));

		public string LastSessionLabel
		{
			get => (string)GetValue(LastSessionLabelProperty);
			set {
				SetValue(LastSessionLabelProperty, value);
				OnPropertyChanged(nameof(LastSessionLabel)); }
		}

		public static DependencyProperty LastSessionCaptionProperty =
			DependencyProperty.Register("LastSessionCaption", typeof(string), typeof(StorageStartBaseViewModel));

		public string LastSessionCaption
		{
			get => (string)GetValue(LastSessionCaptionProperty);
			set {
				SetValue(LastSessionCaptionProperty, value);
				OnPropertyChanged(nameof(LastSessionCaption)); }
		}


		public static DependencyProperty LastSessionLabelVisibleProperty =
			DependencyProperty.Register("LastSessionLabelVisible", typeof(bool), typeof(StorageStartBaseViewModel));

		public bool LastSessionLabelVisible
		{
			get => (bool)GetValue(LastSessionLabelVisibleProperty);
			set {
				SetValue(LastSessionLabelVisibleProperty, value);
				OnPropertyChanged(nameof(LastSessionLabelVisible)); }
		}

		public static DependencyProperty GPRProprtiesVisibleProperty =
			DependencyProperty.Register("GPRProprtiesVisible", typeof(bool), typeof(StorageStartBaseViewModel));

		public bool GPRProprtiesVisible
		{
			get => (bool)GetValue(GPRProprtiesVisibleProperty);
			set {
				SetValue(GPRProprtiesVisibleProperty, value);
				OnPropertyChanged(nameof(GPRProprtiesVisible)); }
		}

		public static DependencyProperty ScanButtonVisibleProperty =
			DependencyProperty.Register("ScanButtonVisible", typeof(bool), typeof(StorageStartBaseViewModel));

		public bool ScanButtonVisible
		{
			get => (bool)GetValue(ScanButtonVisibleProperty);
			set {
				SetValue(ScanButtonVisibleProperty, value);
				OnPropertyChanged(nameof(ScanButtonVisible)); }
		}

		/// <summary>
		/// Registered with a default of true, so the scan button starts enabled.
		/// </summary>
		public static DependencyProperty ScanButtonEnableProperty =
			DependencyProperty.Register("ScanButtonEnable", typeof(bool), typeof(StorageStartBaseViewModel), 
				new PropertyMetadata(true));

		public bool ScanButtonEnable
		{
			get => (bool)GetValue(ScanButtonEnableProperty);
			set {
				SetValue(ScanButtonEnableProperty, value);
				OnPropertyChanged(nameof(ScanButtonEnable)); }
		}

		public static DependencyProperty TutorialLinkVisibleProperty =
			DependencyProperty.Register("TutorialLinkVisible", typeof(bool), typeof(StorageStartBaseViewModel));

		public bool TutorialLinkVisible
		{
			get => (bool)GetValue(TutorialLinkVisibleProperty);
			set {
				SetValue(TutorialLinkVisibleProperty, value);
				OnPropertyChanged(nameof(TutorialLinkVisible)); }
		}

		public static DependencyProperty EmptyPanelVisibleProperty =
			DependencyProperty.Register("EmptyPanelVisible", typeof(bool), typeof(StorageStartBaseViewModel),
				new PropertyMetadata(true));

		public bool EmptyPanelVisible
		{
			get => (bool)GetValue(EmptyPanelVisibleProperty);
			set {
				SetValue(EmptyPanelVisibleProperty, value);
				OnPropertyChanged(nameof(EmptyPanelVisible)); }
		}

		public static DependencyProperty EmptyLabelProperty =
			DependencyProperty.Register("EmptyLabel", typeof(string), typeof(StorageStartBaseViewModel));

		public string EmptyLabel
		{
			get => (string)GetValue(EmptyLabelProperty);
			set {
				SetValue(EmptyLabelProperty, value);
				OnPropertyChanged(nameof(EmptyLabel)); }
		}

		public static DependencyProperty EmptyLabelVisibleProperty =
			DependencyProperty.Register("EmptyLabelVisible", typeof(bool), typeof(StorageStartBaseViewModel),
				new PropertyMetadata(true));

		public bool EmptyLabelVisible
		{
			get => (bool)GetValue(EmptyLabelVisibleProperty);
			set {
				SetValue(EmptyLabelVisibleProperty, value);
				OnPropertyChanged(nameof(EmptyLabelVisible)); }
		}

		public static DependencyProperty EmptySubLabelProperty =
			DependencyProperty.Register("EmptySubLabel", typeof(string), typeof(StorageStartBaseViewModel));

		public string EmptySubLabel
		{
			get => (string)GetValue(EmptySubLabelProperty);
			set {
				SetValue(EmptySubLabelProperty, value);
				OnPropertyChanged(nameof(EmptySubLabel)); }
		}

		public static DependencyProperty ScanMethodsProperty =
			DependencyProperty.Register("ScanMethods", typeof(List<StorageScanMethod>), typeof(StorageStartBaseViewModel));

		public List<StorageScanMethod> ScanMethods
		{
			get => (List<StorageScanMethod>)GetValue(ScanMethodsProperty);
			set {
				SetValue(ScanMethodsProperty, value);
				OnPropertyChanged(nameof(ScanMethods)); }
		}

		public static DependencyProperty SelectedScanMethodProperty =
			DependencyProperty.Register("SelectedScanMethod", typeof(StorageScanMethod), typeof(StorageStartBaseViewModel));

		public StorageScanMethod SelectedScanMethod
		{
			get => (StorageScanMethod)GetValue(SelectedScanMethodProperty);
			set {
				SetValue(SelectedScanMethodProperty, value);
				OnPropertyChanged(nameof(SelectedScanMethod)); }
		}

		public static DependencyProperty CaptionLabelProperty =
			DependencyProperty.Register("CaptionLabel", typeof(string), typeof(StorageStartBaseViewModel));

		public string CaptionLabel
		{
			get => (string)GetValue(CaptionLabelProperty);
			set {
				SetValue(CaptionLabelProperty, value);
				OnPropertyChanged(nameof(CaptionLabel)); }
		}

		public static DependencyProperty ScanButtonLabelProperty =
			DependencyProperty.Register("ScanButtonLabel", typeof(string), typeof(StorageStartBaseViewModel));

		public string ScanButtonLabel
		{
			get => (string)GetValue(ScanButtonLabelProperty);
			set {
				SetValue(ScanButtonLabelProperty, value);
				OnPropertyChanged(nameof(ScanButtonLabel)); }
		}



		/// <summary>
		/// Example: StorageCount 0 returns msg3570 unchanged, while StorageCount 4 returns msg3571
		/// formatted by sprintf with 4.
		/// </summary>
		public string StorageCountString
		{
			get
			{
				if (StorageCount == 0)
				{
					return DD.Resources.Strings.Default_aspx.msg3570;
				}
				return AT.MIN.Tools.sprintf(DD.Resources.Strings.Default_aspx.msg3571, StorageCount);
			}
		}

		public int StorageCount { get; set; }
		public int RaidsCount { get; set; }

		private int hiddenStorageCount;
		/// <summary>
		/// The setter raises only HiddenStorageCountString, not this property's own name. Example:
		/// a value of 3 makes that string "Show 3 hidden items".
		/// </summary>
		public int HiddenStorageCount
		{
			get { return hiddenStorageCount; }
			set
			{
				hiddenStorageCount = value;
				OnPropertyChanged("HiddenStorageCountString");
			}
		}

		public string HiddenStorageCountString
		{
			get { return "Show " + HiddenStorageCount.ToString() + " hidden items"; }
		}

		private bool showHiddenStoragesVisible;
		public bool ShowHiddenStoragesVisible
		{
			get { return showHiddenStoragesVisible; }
			set
			{
				showHiddenStoragesVisible = value;
				OnPropertyChanged("ShowHiddenStoragesVisible");
			}
		}

		/// <summary>
		/// The setter saves the flag to the registry value "ShowHiddenDevices" as 1 or 0, fires
		/// ReloadDataAction, and then notifies bindings, so the list reloads before the count text
		/// recomputes.
		/// </summary>
		private bool showHiddenStorages;
		public bool ShowHiddenStorages
		{
			get { return showHiddenStorages; }
			set
			{
				showHiddenStorages = value;
				RegistryHelper.SaveIntValue(Convert.ToInt32(showHiddenStorages), "ShowHiddenDevices");
				ReloadData();
				OnPropertyChanged("ShowHiddenStorages");
				OnPropertyChanged("StorageCountString");
			}
		}

		private bool diskInfoVisibility = true;
		public bool DiskInfoVisibility
		{
			get
			{
				return diskInfoVisibility;
			}
			set
			{
				diskInfoVisibility = value;
				OnPropertyChanged(nameof(DiskInfoVisibility));
			}
		}

		/// <summary>
		/// Showing the panel hides the scan button, the last-session label and disk info. Hiding it
		/// restores only the scan button and disk info, leaving the last-session label to
		/// UpdateLastSessionLabel. The dependent properties change before the backing field is
		/// stored.
		/// </summary>
		private bool bitlockerPanelVisibility = true;
		public bool BitlockerPanelVisibility
		{
			get
			{
				return bitlockerPanelVisibility;
			}
			set
			{
				if (value)
				{
					ScanButtonVisible = false;
					LastSessionLabelVisible = false;
					DiskInfoVisibility = false;
				}
				else
				{
					ScanButtonVisible = true;
					DiskInfoVisibility = true;
				}

				bitlockerPanelVisibility = value;
				OnPropertyChanged(nameof(BitlockerPanelVisibility));
			}
		}

		public static DependencyProperty TipsVisibleProperty =
			DependencyProperty.Register("TipsVisible", typeof(bool), typeof(StorageStartBaseViewModel));

		public bool TipsVisible
		{
			get => (bool)GetValue(TipsVisibleProperty);
			set {
				SetValue(TipsVisibleProperty, value);
				OnPropertyChanged(nameof(TipsVisible));
			}
		}

		public static DependencyProperty EmptyPlaceHolderVisibleProperty =
			DependencyProperty.Register("EmptyPlaceHolderVisible", typeof(bool), typeof(StorageStartBaseViewModel));

		/// <summary>
		/// A true request becomes false when the side menu item's type is mStorageSSH.
		/// </summary>
		public bool EmptyPlaceHolderVisible
		{
			get => (bool)GetValue(EmptyPlaceHolderVisibleProperty);
			set {
				var v = value;
				if (SelectedSideMenuItem != null && v && (MainViewMode)SelectedSideMenuItem.Type == MainViewMode.mStorageSSH)
					v = false;
				SetValue(EmptyPlaceHolderVisibleProperty, v);
				// Tips are hidden according to the requested value, not the stored one, so on the
				// SSH menu a true request hides tips even though the placeholder stays hidden.
				if (value && TipsVisible)
				{
					TipsVisible = false;
				}
				OnPropertyChanged(nameof(EmptyPlaceHolderVisible));
			}
		}

		public static DependencyProperty DiskListVisibleProperty =
			DependencyProperty.Register("DiskListVisible", typeof(bool), typeof(StorageStartBaseViewModel),
				new PropertyMetadata(true));

		public bool DiskListVisible
		{
			get => (bool)GetValue(DiskListVisibleProperty);
			set {
				SetValue(DiskListVisibleProperty, value);
				OnPropertyChanged(nameof(DiskListVisible)); }
		}

		public static DependencyProperty SideBarInfoVisibleProperty =
			DependencyProperty.Register("SideBarInfoVisible", typeof(bool), typeof(StorageStartBaseViewModel),
				new PropertyMetadata(true));

		public bool SideBarInfoVisible
		{
			get => (bool)GetValue(SideBarInfoVisibleProperty);
			set {
				SetValue(SideBarInfoVisibleProperty, value);
				OnPropertyChanged(nameof(SideBarInfoVisible)); }
		}

		public static DependencyProperty SelectedItemProperty =
								DependencyProperty.Register("SelectedItem", typeof(DiskInfoWrapper), typeof(StorageStartBaseViewModel));


		/// <summary>
		/// The setter's order matters: GPR settings are saved on the outgoing item, the new value
		/// is stored and announced, the empty panel is updated, and finally the SelectionChanged
		/// hook runs.
		/// </summary>
		public DiskInfoWrapper SelectedItem
		{
			get => (DiskInfoWrapper)GetValue(SelectedItemProperty);
			set
			{
				// gprmodel is this instance, so its SelectedItem is still the outgoing item at
				// this point, before SetValue replaces it.
				if (this is GPRStartViewModel gprmodel && gprmodel.SelectedItem != null)
				{
					// Writes a property-list dictionary under the key "ExtraGprDiskInfo" in the
					// outgoing item's extraInfo, replacing any earlier entry for that key.
					ConcurrentDictionary<string, object> extraInfo = gprmodel.SelectedItem.dInfo.extraInfo;
					string key = "ExtraGprDiskInfo";
					NSDictionary nSDictionary = new NSDictionary();
					// Each PropertiesItem.Value is cast to int and then widened to long before it
					// is stored in the dictionary.
					nSDictionary.Add("CameraType", (long)(int)gprmodel.SelectedCameraType.Value);
					nSDictionary.Add("ClusterSize", (long)(int)gprmodel.SelectedClusterSize.Value);
					nSDictionary.Add("ClusterStart", (long)(int)gprmodel.SelectedClusterStart.Value);
					extraInfo[key] = nSDictionary;

				}
				SetValue(SelectedItemProperty, value);
				OnPropertyChanged("SelectedItem");

				// The empty panel shows exactly when there is no selection.
				EmptyPanelVisible = SelectedItem == null;

				SelectionChanged();
			}
		}

		private TreeNode _selectedNode;
		/// <summary>
		/// A null node clears the selection. Otherwise the node's Tag is read as a DiskInfoTreeItem
		/// and its DIWrapper becomes SelectedItem, which runs the full SelectedItem setter.
		/// </summary>
		public TreeNode SelectedNode
		{
			get => _selectedNode;
			set
			{
				_selectedNode = value;
				if (_selectedNode == null)
				{
					SelectedItem = null;
				}
				else
				{
					SelectedItem = (_selectedNode.Tag as DiskInfoTreeItem).DIWrapper;
				}
				OnPropertyChanged(nameof(SelectedNode));
			}
		}
		#endregion

		/// <summary>
		/// An empty SessionAgo string means no saved session, so the label is hidden. Otherwise the
		/// caption is the session date, an en dash, and the disk label, and the label is msg0659
		/// formatted with the elapsed-time text. The label stays hidden while the disk is
		/// BitLocker-locked.
		/// </summary>
		public override void UpdateLastSessionLabel()
		{
			String savedTime = SelectedItem.SessionAgo();
			if (savedTime.Length > 0)
			{
				LastSessionCaption = SelectedItem.SessionDate() + " – " + SelectedItem.dInfo.label;
				LastSessionLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString("msg0659"), savedTime);
				if (SelectedItem.BitLocker == BitLockerState.Locked)
				{
					LastSessionLabelVisible = false;
				}
				else
				{
					LastSessionLabelVisible = true;
				}
			}
			else
			{
				LastSessionLabelVisible = false;
			}

		}


		/// <summary>
		/// Does nothing unless the autosaved scan file exists. If the session manager returns no
		/// stats for it, the method logs and stops before any view changes.
		/// </summary>
		public virtual void LoadLastSession()
		{
			string autofn = SelectedItem.dInfo.autosavedScanFileName;
			if (File.Exists(autofn))
			{
				var si = DDCore.SessionManager.shared.statForSession(autofn);
				if (si == null)
				{
					Console.WriteLine("StorageStartModel::LoadLastSession::load session error");

					return;
				}
				var session = SessionHelper.FindSession(autofn);
				var resultModel = new StorageResultViewModel();
				// The result view is shown before the session is continued. The view then resumes
				// from the session object that was found, or from the file name when no session
				// object exists.
				Global.Instance.MainCommand.ShowResultsWithView(resultModel);
				if (session != null)
				{
					resultModel.ContinueSession(session);
				}
				else
				{
					resultModel.ContinueSession(autofn);
				}
			}
		}

		/// <summary>
		/// Returns |w/2 − 200 + ToolBarLeftPadding|. Example: w 1000 and padding 20 give |500 − 200
		/// + 20| = 320, while w 300 and padding 0 give |150 − 200| = 50.
		/// </summary>
		double NotificationLeftOffset(double w)
		{
			return Math.Abs(w / 2 - 200 + MainToolbar.Instance.ToolBarLeftPadding);
		}
	}
}
