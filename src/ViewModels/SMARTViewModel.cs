/*
 * View model for a S.M.A.R.T. monitoring screen. It keeps the monitoring on/off flag and the
 * temperature unit in the registry, lists the hardware disks whose SMART data is available, and
 * shows the attributes and issue informers of the selected disk. Most control runs through
 * ReloadDiskList, which rebuilds SmartDiskSource and assigns SelectedItem. The SelectedItem setter
 * then calls ReloadAttributes, which refreshes the disk's SMART data, fills SmartAttrSource,
 * re-applies the last sort and adds or removes the overheating and SMART-problem informers.
 * UpdateState reads the "UsageSmart" flag, sets the captions and reloads the list; the commands
 * flip monitoring or the temperature unit, save the choice and reload. The visibility flags are
 * chained: SplashViewVisible drives MainViewVisible, and EmptyPanelVisible drives
 * DataPanelVisible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using DD.classes;
using DD.Resources.Strings;

namespace DD.ViewModels
{
    public class SMARTViewModel : BaseViewModel
    {
        #region INIT

        /// <summary>
        /// Sets the splash the same way as the parameterless constructor, and also accepts a disk
        /// to preselect. When the argument is a DiskInfoWrapper it is parked in SelectedDisk, which
        /// the next ReloadDiskList uses and then clears; any other object, including null, is
        /// ignored. The splash shows unless the registry value "DontShowSplashSMART" is nonzero;
        /// when the value is absent its default 0 shows the splash.
        /// </summary>
        public SMARTViewModel(object di)
        {
            InitTempFormat();

            if (RegistryHelper.GetIntValue("DontShowSplashSMART", 0) == 0)
            {
                SplashViewVisible = true;
            }
            else
            {
                SplashViewVisible = false;
            }

            if (di is DiskInfoWrapper diw)
            {
                SelectedDisk = diw;
            }
        }

        /// <summary>
        /// Runs the same temperature-format seeding and splash setup as the other constructor, but
        /// without preselecting a disk.
        /// </summary>
        public SMARTViewModel()
        {
            InitTempFormat();

            if (RegistryHelper.GetIntValue("DontShowSplashSMART", 0) == 0)
            {
                SplashViewVisible = true;
            }
            else
            {
                SplashViewVisible = false;
            }
        }

        /// <summary>
        /// Seeds "TempFormat" only when the value is missing, which is detected by the default -1
        /// coming back. A value that is already stored is left as it is. The stored encoding is 0
        /// for Celsius and 1 for Fahrenheit, the same one ChangeTempScale writes and UpdateState
        /// reads.
        /// </summary>
        private void InitTempFormat()
        {
            if (RegistryHelper.GetIntValue("TempFormat", -1) < 0)
            {
                // For example, when the current region is metric, 0 is saved, and UpdateState
                // later turns 0 into CelsiumFormatChecked = true.
                int format = RegionInfo.CurrentRegion.IsMetric ? 0 : 1;
                RegistryHelper.SaveIntValue(format, "TempFormat");
            }
        }

        /// <summary>
        /// Closes the splash. If the splash was visible at that moment, 1 is stored under
        /// "DontShowSplashSMART" so that both constructors start with it hidden next time. The
        /// check must come before the flag is cleared, because it reads the current value.
        /// </summary>
        public override void OKAction(object sender, HandledEventArgs args)
        {
            base.OKAction(sender, args);

            if (SplashViewVisible)
            {
                RegistryHelper.SaveIntValue(1, "DontShowSplashSMART");
            }

            SplashViewVisible = false;
        }

        #endregion

        #region Handling actions

        /// <summary>
        /// Sets the buttons this screen uses, then reloads the disk list and the monitoring state,
        /// so each refresh of the controls rebuilds the SMART data.
        /// </summary>
        public override void UpdateControls()
        {
            base.UpdateControls();

            MainButtonVisible = SecondaryButtonVisible = false;
            HelpButtonEnable = HelpButtonVisible = true;

            ReloadDiskList();
            UpdateState();
        }

        /// <summary>
        /// Only forwards to the base. Unlike DiskRemoved and DiskChanged, it triggers no reload of
        /// its own.
        /// </summary>
        public override void DiskAdded(DiskInfoWrapper diw)
        {
            base.DiskAdded(diw);
        }

        /// <summary>
        /// The reload drops the removed disk from SmartDiskSource. If that disk was selected, no
        /// match is found, so SelectedItem becomes null and the empty panel shows.
        /// </summary>
        public override void DiskRemoved(DiskInfoWrapper diw)
        {
            base.DiskRemoved(diw);
            ReloadDiskList();
        }

        public override void ReloadDiskListAction()
        {
            base.ReloadDiskListAction();
        }

        /// <summary>
        /// Rebuilding the list creates new DiskSmartInfo items. The selection is kept by matching
        /// the wrapper or its dInfo.
        /// </summary>
        public override void DiskChanged(DiskInfoWrapper diw)
        {
            base.DiskChanged(diw);
            ReloadDiskList();
        }

        /// <summary>
        /// Runs a full refresh in this order: rebuild the disk list, which reassigns SelectedItem
        /// and so reloads attributes; update the state and captions; reload the attributes once
        /// more. It then raises SelectedItem so bound views read the item again.
        /// </summary>
        public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
        {
            ReloadDiskList();
            UpdateState();
            ReloadAttributes();
            OnPropertyChanged("SelectedItem");
        }

        #endregion

        #region Property

        /// <summary>
        /// One-shot preselection set by the constructor. ReloadDiskList reads it, gives it priority
        /// over the current selection, and sets it back to null.
        /// </summary>
        DiskInfoWrapper SelectedDisk { get; set; }

        #region Data sources

        /// <summary>
        /// Informers shown for the selected disk. ReloadAttributes adds one only when
        /// FindNotification finds none of the same NotificationActionType.
        /// </summary>
        public ObservableCollection<ScanNotificationInfo> IssueInformerList { get; set; } = new();
        
        #endregion

        /// <summary>
        /// Backed by a dependency property and also raises PropertyChanged. Each set makes
        /// MainViewVisible its inverse, and showing the splash also hides the main button.
        /// </summary>
        public bool SplashViewVisible
        {
            get
            {
                return (bool)GetValue(SplashViewVisibleProperty);
            }
            set
            {
                SetValue(SplashViewVisibleProperty, value);
                OnPropertyChanged("SplashViewVisible");
                MainViewVisible = !SplashViewVisible;

                if (SplashViewVisible)
                {
                    MainButtonVisible = false;
                }
            }
        }
        public bool MainViewVisible
        {
            get
            {
                return (bool)(GetValue(MainViewVisibleProperty));
            }
            set
            {
                SetValue(MainViewVisibleProperty, value);
                OnPropertyChanged("MainViewVisible");
            }
        }

        /// <summary>
        /// The registered default is true. UpdateState and SmartOnOff overwrite it from and to the
        /// "UsageSmart" registry value.
        /// </summary>
        public bool SmartMonEnabled
        {
            get
            {
                return (bool)GetValue(SmartMonEnabledProperty);
            }
            set
            {
                SetValue(SmartMonEnabledProperty, value);
                OnPropertyChanged("SmartMonEnabled");
            }
        }

        #region Captions

        string moduleTitle = Default_aspx.msg3430;
        public string ModuleTitle
        {
            get
            {
                return moduleTitle;
            }
            set
            {
                moduleTitle = value;
                OnPropertyChanged("ModuleTitle");
            }
        }

        
        /// <summary>
        /// The initial text is replaced by a localized string the first time UpdateState runs.
        /// </summary>
        string enableButtonTitle = "Turn On";
        public string EnableButtonTitle
        {
            get
            {
                return enableButtonTitle;
            }
            set
            {
                enableButtonTitle = value;
                OnPropertyChanged("EnableButtonTitle");
            }
        }

        string smartStateCaption = "S.M.A.R.T monitoring: Off";
        public string SmartStateCaption
        {
            get
            {
                return smartStateCaption;
            }
            set
            {
                smartStateCaption = value;
                OnPropertyChanged("SmartStateCaption");
            }
        }

        /// <summary>
        /// Each set keeps DataPanelVisible as its inverse. The initial field values, true and
        /// false, already follow this rule.
        /// </summary>
        bool emptyPanelVisible = true;
        public bool EmptyPanelVisible
        {
            get
            {
                return emptyPanelVisible;
            }
            set
            {
                emptyPanelVisible = value;
                DataPanelVisible = !emptyPanelVisible;
                OnPropertyChanged("EmptyPanelVisible");
            }
        }

        bool dataPanelVisible;
        public bool DataPanelVisible
        {
            get
            {
                return dataPanelVisible;
            }
            set
            {
                dataPanelVisible = value;
                OnPropertyChanged("DataPanelVisible");
            }
        }

        /// <summary>
        /// UpdateState and the SelectedItem setter choose this text: msg3433 when monitoring is
        /// off, msg3435 when it is on and disks exist, and msg3532 when it is on with no disks.
        /// </summary>
        string emptyPanelDescription = Default_aspx.msg3433;
        public string EmptyPanelDescription
        {
            get
            {
                return emptyPanelDescription;
            }
            set
            {
                emptyPanelDescription = value;
                OnPropertyChanged("EmptyPanelDescription");
            }
        }

        #endregion

        #region Data sources

        /// <summary>
        /// The three flags are registered with SMARTViewModel as owner. SmartMonEnabled defaults to
        /// true; the other two take the bool default, false.
        /// </summary>
        public static DependencyProperty SplashViewVisibleProperty = DependencyProperty.Register("SplashViewVisible", typeof(bool), typeof(SMARTViewModel));
        public static DependencyProperty MainViewVisibleProperty = DependencyProperty.Register("MainViewVisible", typeof(bool), typeof(SMARTViewModel));
        public static DependencyProperty SmartMonEnabledProperty = DependencyProperty.Register("SmartMonEnabled", typeof(bool), typeof(SMARTViewModel), new PropertyMetadata(true));
        
        /// <summary>
        /// The collection given in the metadata is a single default object for every SMARTViewModel
        /// until the setter assigns a new collection. ReloadDiskList assigns a new one on each
        /// call.
        /// </summary>
        public static DependencyProperty SmartDiskSourceProperty = DependencyProperty.Register("SmartDiskSource", typeof(ObservableCollection<DiskSmartInfo>), typeof(SMARTViewModel), new PropertyMetadata(new ObservableCollection<DiskSmartInfo>()));
        public ObservableCollection<DiskSmartInfo> SmartDiskSource
        {
            get
            {
                return (ObservableCollection<DiskSmartInfo>)GetValue(SmartDiskSourceProperty);
            }
            set
            {
                SetValue(SmartDiskSourceProperty, value);
            }
        }

        /// <summary>
        /// This field has the same name as the element type. Where the name is used as a value, as
        /// in GetValue and SetValue below, it refers to this field; where it is used as a type
        /// argument, it refers to the class. The property is registered under the name
        /// "SmartAttrSource".
        /// </summary>
        public static DependencyProperty SmartAttributeWrapper = DependencyProperty.Register("SmartAttrSource", typeof(ObservableCollection<SmartAttributeWrapper>), typeof(SMARTViewModel), new PropertyMetadata(new ObservableCollection<SmartAttributeWrapper>()));

        public ObservableCollection<SmartAttributeWrapper> SmartAttrSource
        {
            get
            {
                return (ObservableCollection<SmartAttributeWrapper>)GetValue(SmartAttributeWrapper);
            }
            set
            {
                SetValue(SmartAttributeWrapper, value);
            }
        }

        SmartAttributeWrapper selectedAttribute = null;
        public SmartAttributeWrapper SelectedAttribute
        {
            get
            {
                return selectedAttribute;
            }
            set
            {
                selectedAttribute = value;
                OnPropertyChanged("SelectedAttribute");
            }
        }

        /// <summary>
        /// Assigning this runs the main attribute refresh. The field is stored first, because
        /// ReloadAttributes reads SelectedItem. Assigning the same value again still reloads
        /// everything.
        /// </summary>
        DiskSmartInfo _selectedIem = null;
        public DiskSmartInfo SelectedItem
        {
            get
            {
                return _selectedIem;
            }
            set
            {
                _selectedIem = value;

                if(_selectedIem == null)
                {
                    // With no disk selected, the empty panel's text depends on whether monitoring
                    // is on.
                    EmptyPanelDescription = SmartMonEnabled ? Default_aspx.msg3435 : Default_aspx.msg3433;
                    EmptyPanelVisible = true;
                }
                else
                {
                    EmptyPanelVisible = false;
                }
                
                ReloadAttributes();
                OnPropertyChanged("SelectedItem");

                // This reads the property again instead of the assigned value, because the catch
                // path in ReloadAttributes may already have set SelectedItem to null.
                if (SelectedItem != null)
                {
                    SelectedItem.UpdateInfo();
                }
            }
        }

        /// <summary>
        /// The Celsius and Fahrenheit flags are kept as opposites by the two scale commands and by
        /// UpdateState. The defaults select Celsius.
        /// </summary>
        bool celsiumFormatChecked = true;
        public bool CelsiumFormatChecked
        {
            get
            {
                return celsiumFormatChecked;
            }
            set
            {
                celsiumFormatChecked = value;
                OnPropertyChanged("CelsiumFormatChecked");
            }
        }

        bool fahrenheitFormatChecked = false;
        public bool FahrenheitFormatChecked
        {
            get
            {
                return fahrenheitFormatChecked;
            }
            set
            {
                fahrenheitFormatChecked = value;
                OnPropertyChanged("FahrenheitFormatChecked");
            }
        }

        /// <summary>
        /// UpdateState sets this to true only when monitoring is on and at least one disk is
        /// listed.
        /// </summary>
        bool tempFormatEnabled = false;
        public bool TempFormatEnabled
        {
            get
            {
                return tempFormatEnabled;
            }
            set
            {
                tempFormatEnabled = value;
                OnPropertyChanged("TempFormatEnabled");
            }
        }
        
        bool showInTrayChecked = true;
        public bool ShowInTrayChecked
        {
            get
            {
                return showInTrayChecked;
            }
            set
            {
                showInTrayChecked = value;
                OnPropertyChanged("ShowInTrayChecked");
            }
        }

        /// <summary>
        /// Set at the end of ReloadAttributes: the informer panel shows when there is at least one
        /// informer, and its header shows when there are at least two.
        /// </summary>
        bool issueInformerVisible = false;
        public bool IssueInformerVisible
        {
            get
            {
                return issueInformerVisible;
            }
            set
            {
                issueInformerVisible = value;
                OnPropertyChanged("IssueInformerVisible");
            }
        }

        bool issueInformerHeaderVisible = false;
        public bool IssueInformerHeaderVisible
        {
            get
            {
                return issueInformerHeaderVisible;
            }
            set
            {
                issueInformerHeaderVisible = value;
                OnPropertyChanged("IssueInformerHeaderVisible");
            }
        }

        /// <summary>
        /// ReloadAttributes points this at the first informer after it adds one, or after it
        /// removes one and others remain.
        /// </summary>
        public static DependencyProperty SelectedIssueInformerProperty = DependencyProperty.Register("SelectedIssueInformer", typeof(ScanNotificationInfo), typeof(StorageResultViewModel));
        public ScanNotificationInfo SelectedIssueInformer
        {
            get
            {
                return (ScanNotificationInfo)GetValue(SelectedIssueInformerProperty);
            }
            set
            {
                SetValue(SelectedIssueInformerProperty, value);
                OnPropertyChanged("SelectedIssueInformer");
            }
        }
        
        #endregion # Data sources

        #endregion

        #region Handling actions

        /// <summary>
        /// The last column tag and direction passed to Sort. ReloadAttributes reuses them so the
        /// order survives reloads. Both start at 0, and 0 is ListSortDirection.Ascending, so the
        /// first order is Id ascending.
        /// </summary>
        int sort { get; set; }
        ListSortDirection sortDirection { get; set; }

        /// <summary>
        /// Sorts a copy of SmartAttrSource by one column and then publishes it as a new collection.
        /// The tag picks the key: 0 Id, 1 AttributeName, 2 Flag, 3 CurrentValue, 4 RawValue, 5
        /// ThresholdValue, 6 StatusFlagsStrValue. Any other tag sorts by name ascending and ignores
        /// the direction. If an exception is thrown while sorting, it is swallowed before the
        /// collection or the saved sort state changes.
        /// </summary>
        public void Sort(int tag, ListSortDirection direction)
        {
            try
            {
                List<SmartAttributeWrapper> l = new List<SmartAttributeWrapper>(SmartAttrSource);

                switch (tag)
                {
                    case 0:

                        if (direction == ListSortDirection.Ascending)
                        {
                            // Comparing the first argument to the second gives ascending order;
                            // the descending branch swaps the operands. For example, Ids 5, 1, 3
                            // become 1, 3, 5 ascending and 5, 3, 1 descending. List.Sort is not
                            // stable, so items with equal keys may change places.
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return y.Id.CompareTo(x.Id);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.Id.CompareTo(y.Id);
                            });
                        }

                        break;

                    case 1:

                        if (direction == ListSortDirection.Ascending)
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                // String CompareTo compares by the current culture, so names are
                                // ordered by that culture's rules rather than by raw character
                                // codes.
                                return y.AttributeName.CompareTo(x.AttributeName);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.AttributeName.CompareTo(y.AttributeName);
                            });
                        }

                        break;

                    case 2:

                        if (direction == ListSortDirection.Ascending)
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return y.Flag.CompareTo(x.Flag);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.Flag.CompareTo(y.Flag);
                            });
                        }

                        break;

                    case 3:

                        if (direction == ListSortDirection.Ascending)
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return y.CurrentValue.CompareTo(x.CurrentValue);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.CurrentValue.CompareTo(y.CurrentValue);
                            });
                        }

                        break;

                    case 4:

                        if (direction == ListSortDirection.Ascending)
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return y.RawValue.CompareTo(x.RawValue);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.RawValue.CompareTo(y.RawValue);
                            });
                        }

                        break;

                    case 5:

                        if (direction == ListSortDirection.Ascending)
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return y.ThresholdValue.CompareTo(x.ThresholdValue);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.ThresholdValue.CompareTo(y.ThresholdValue);
                            });
                        }

                        break;

                    case 6:

                        if (direction == ListSortDirection.Ascending)
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return y.StatusFlagsStrValue.CompareTo(x.StatusFlagsStrValue);
                            });
                        }
                        else
                        {
                            l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                            {
                                return x.StatusFlagsStrValue.CompareTo(y.StatusFlagsStrValue);
                            });
                        }

                        break;

                    default:

                        // The fallback always sorts ascending, whatever direction was passed in.
                        l.Sort(delegate (SmartAttributeWrapper y, SmartAttributeWrapper x)
                        {
                            return y.AttributeName.CompareTo(x.AttributeName);
                        });

                        break;
                }

                // These are recorded only after a successful sort, so the next ReloadAttributes
                // repeats this order.
                sort = tag;
                sortDirection = direction;

                // The old collection is emptied before it is replaced. Anything still holding the
                // old object sees it empty, and the new object is announced through
                // PropertyChanged.
                SmartAttrSource.Clear();
                SmartAttrSource = new ObservableCollection<SmartAttributeWrapper>(l);
                OnPropertyChanged("SmartAttrSource");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads "UsageSmart" with a default of 1, so monitoring counts as on when the value is
        /// absent; any nonzero value means on. The captions are set before the list is rebuilt, so
        /// the description's disk count is taken from the list as it stood before this call's
        /// ReloadDiskList. That reload can reassign SelectedItem, and its setter may write
        /// EmptyPanelDescription again.
        /// </summary>
        void UpdateState()
        {
            SmartMonEnabled = Convert.ToBoolean(RegistryHelper.GetIntValue("UsageSmart", 1));

            if (SmartMonEnabled)
            {
                EnableButtonTitle = Default_aspx.msg3415;
                SmartStateCaption = Default_aspx.msg3416;

                EmptyPanelDescription = SmartDiskSource.Count > 0 ? Default_aspx.msg3435 : Default_aspx.msg3532;
            }
            else
            {
                EnableButtonTitle = Default_aspx.msg3414;
                SmartStateCaption = Default_aspx.msg3417;
                EmptyPanelDescription = Default_aspx.msg3433;
            }

            ReloadDiskList();

            // This uses the count after the reload above. For example, with monitoring on and no
            // capable disk, the count is 0, so the unit choice is disabled.
            TempFormatEnabled = SmartMonEnabled && SmartDiskSource.Count > 0;
            // A nonzero "TempFormat" means Fahrenheit. Both constructors call InitTempFormat
            // first, so this read normally finds the seeded value rather than the default 0.
            FahrenheitFormatChecked = Convert.ToBoolean(RegistryHelper.GetIntValue("TempFormat", 0));
            CelsiumFormatChecked = !FahrenheitFormatChecked;
        }

        /// <summary>
        /// Flips monitoring, reports the new state to telemetry and saves it to "UsageSmart" as 1
        /// or 0. A toast appears only when monitoring is switched on. UpdateState then reads the
        /// value just saved and rebuilds the list and captions.
        /// </summary>
        void SmartOnOff()
        {
            SmartMonEnabled = !SmartMonEnabled;
            DiskDrill.GA.Telemetry.SendSmartStatusChanged(SmartMonEnabled);
            RegistryHelper.SaveIntValue(Convert.ToInt32(SmartMonEnabled), "UsageSmart");

            if (SmartMonEnabled)
            {
                Global.Instance.ShowToastNotification(Default_aspx.msg3277, "");
            }

            ReloadDiskList();
            UpdateState();
        }

        /// <summary>
        /// Each read of the property returns a new DelegateCommand that can always execute. The
        /// same holds for the two scale commands below.
        /// </summary>
        public ICommand SmartOnOffCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => true,
                    CommandAction = (parameter) => SmartOnOff()
                };
            }
        }

        /// <summary>
        /// Saves the unit as 1 for Fahrenheit or 0 for Celsius, the same encoding InitTempFormat
        /// uses. It then rebuilds the disk list, which creates new DiskSmartInfo items, and raises
        /// SelectedItem so the views read the selected disk again.
        /// </summary>
        void ChangeTempScale()
        {
            RegistryHelper.SaveIntValue(Convert.ToInt32(FahrenheitFormatChecked), "TempFormat");
            ReloadDiskList();
            OnPropertyChanged("SelectedItem");
        }

        public ICommand ChangeTempFScaleCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => true,
                    CommandAction = (parameter) =>
                    {
                        // The chosen flag is set first and the other one is derived from it, so
                        // both are consistent before ChangeTempScale saves
                        // FahrenheitFormatChecked.
                        FahrenheitFormatChecked = true;
                        CelsiumFormatChecked = !FahrenheitFormatChecked;
                        ChangeTempScale();
                    }
                };
            }
        }

        public ICommand ChangeTempCScaleCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => true,
                    CommandAction = (parameter) =>
                    {
                        CelsiumFormatChecked = true;
                        FahrenheitFormatChecked = !CelsiumFormatChecked;
                        ChangeTempScale();
                    }
                };
            }
        }
        
        /// <summary>
        /// Refreshes the SMART data of each listed disk in place, without rebuilding the list, and
        /// then raises one change notification for the whole collection.
        /// </summary>
        void UpdateDisksInfo()
        {
            foreach (DiskSmartInfo item in SmartDiskSource)
            {
                item.DiskInfoWrapper.dInfo.smartInfo.refresh();
                item.DiskInfoWrapper = item.DiskInfoWrapper;
            }

            OnPropertyChanged("SmartDiskSource");
        }

        /// <summary>
        /// Rebuilds the list of disks that support SMART. When monitoring is off, it sets an empty
        /// collection and returns without touching SelectedItem. Otherwise it chooses which disk to
        /// keep selected: the current item's wrapper, overridden by a pending SelectedDisk. It
        /// keeps only DTGHardwareDisks entries whose smartInfo is non-null and IsCapable, refreshes
        /// each one, and wraps it in a new DiskSmartInfo.
        /// </summary>
        void ReloadDiskList()
        {
            //Monitoring is off, clear list
            if (!SmartMonEnabled)
            {
                SmartDiskSource = new ObservableCollection<DiskSmartInfo>();
                return;
            }

            DiskInfoWrapper selected = null;

            if(SelectedItem != null)
            {
                selected = SelectedItem.DiskInfoWrapper;
            }

            // The constructor's preselection is used once and then cleared, so later reloads keep
            // the user's own selection.
            if (SelectedDisk != null)
            {
                selected = SelectedDisk;
                SelectedDisk = null;
            }

            DiskSmartInfo selectedDisk = null;
            List<DiskSmartInfo> l = new List<DiskSmartInfo>();

            foreach (DiskInfoWrapper disk in Global.Instance.DisksList)
            {
                if (disk.GroupOrder == DiskTypeGroup.DTGHardwareDisks)
                {
                    if (disk.dInfo.smartInfo != null && disk.dInfo.smartInfo.IsCapable())
                    {
                        disk.dInfo.smartInfo.refresh();

                        DiskSmartInfo di = new DiskSmartInfo(disk);
                        l.Add(di);

                        if (selected != null)
                        {
                            // A disk matches when it is the same wrapper or refers to the same
                            // dInfo, so the selection survives even when the global list holds new
                            // wrapper objects.
                            if (selected == disk || selected.dInfo == disk.dInfo)
                            {
                                selectedDisk = di;
                            }
                        }
                    }
                }
            }

            // Example: disks labelled C, A and B, where B is not capable, give the list A, C. The
            // string comparison depends on the current culture.
            l.Sort(delegate (DiskSmartInfo y, DiskSmartInfo x)
            {
                    return y.Label.CompareTo(x.Label);
            });

            SmartDiskSource.Clear();
            SmartDiskSource = new ObservableCollection<DiskSmartInfo>(l);
            // This runs the SelectedItem setter, which reloads the attributes and informers. If
            // the previously selected disk is no longer listed, selectedDisk is null and the empty
            // panel shows.
            SelectedItem = selectedDisk;
            OnPropertyChanged("SmartDiskSource");
        }

        /// <summary>
        /// With no selection, it sets an empty attribute list and returns, leaving the informers as
        /// they are. Otherwise it refreshes the selected disk's SMART data, wraps each attribute
        /// together with the disk's dInfo, re-applies the saved sort, and brings the informers in
        /// line with the item's IsOverHeating and HasIssue flags.
        /// </summary>
        void ReloadAttributes()
        {
            if (SelectedItem == null)
            {
                SmartAttrSource = new ObservableCollection<SmartAttributeWrapper>();
                OnPropertyChanged("SmartAttrSource");
                return;
            }

            try
            {
                if (SelectedItem.DiskInfoWrapper.dInfo.smartInfo != null)
                {
                    SelectedItem.DiskInfoWrapper.dInfo.smartInfo.refresh();
                }
                List<SmartAttributeWrapper> l = new List<SmartAttributeWrapper>();

                foreach (DDCore.SmartInfoAttribute attr in SelectedItem.DiskInfoWrapper.dInfo.smartInfo.smartAttributes())
                {
                    l.Add(new SmartAttributeWrapper { Attribute = attr, dInfo = SelectedItem.DiskInfoWrapper.dInfo });
                }

                SmartAttrSource.Clear();
                SmartAttrSource = new ObservableCollection<SmartAttributeWrapper>(l);
                // Sort works on the collection just assigned and replaces it once more with the
                // ordered copy.
                Sort(sort, sortDirection);
                OnPropertyChanged("SmartAttrSource");

                // An overheating informer is added only when none exists, and removed when the
                // disk is no longer overheating. For example, with the list [overheat], once a
                // disk stops overheating but reports a SMART issue, the overheating entry is
                // removed and the list is briefly empty. The SMART-problem informer is then added
                // and selected as entry 0.
                ScanNotificationInfo notification = FindNotification(NotificationActionType.ntOverheating);

                // Overheating
                bool exists = false;

                if (SelectedItem.IsOverHeating)
                {
                    if (notification != null)
                    {
                        exists = true;
                    }
                    else
                    {
                        notification = CreateInformer(Default_aspx.msg3438, Default_aspx.msg2761, Default_aspx.msg3451, NotificationActionType.ntOverheating);
                    }

                    if(!exists)
                    {
                        IssueInformerList.Add(notification);
                        SelectedIssueInformer = IssueInformerList[0];
                    }
                }

                if(!SelectedItem.IsOverHeating && notification != null)
                {
                    IssueInformerList.Remove(notification);

                    // When the last informer is removed, SelectedIssueInformer keeps pointing at
                    // it, and the visibility flags below hide the panel.
                    if (IssueInformerList.Count > 0)
                    {
                        SelectedIssueInformer = IssueInformerList[0];
                    }
                }

                // The same add-or-remove steps repeat for the SMART-problem informer, keyed on
                // HasIssue.
                notification = FindNotification(NotificationActionType.ntSmartProblem);
                exists = false;

                // Smart Problem
                if (SelectedItem.HasIssue)
                {
                    if (notification != null)
                    {
                        exists = true;
                    }
                    else
                    {
                        notification = CreateInformer(Default_aspx.msg3453, Default_aspx.msg0600, Default_aspx.msg3452, NotificationActionType.ntSmartProblem);
                    }

                    if (!exists)
                    {
                        IssueInformerList.Add(notification);
                        SelectedIssueInformer = IssueInformerList[0];
                    }
                }

                if (!SelectedItem.HasIssue && notification != null)
                {
                    IssueInformerList.Remove(notification);

                    if (IssueInformerList.Count > 0)
                    {
                        SelectedIssueInformer = IssueInformerList[0];
                    }
                }

                // Example: one informer shows the panel without its header; two informers show
                // both.
                IssueInformerVisible = IssueInformerList.Count > 0;
                IssueInformerHeaderVisible = IssueInformerList.Count > 1;
            }
            catch
            {
                // Clearing the selection runs the setter, which calls ReloadAttributes again; that
                // call takes the null branch and returns at once. The disk list is then rebuilt
                // from scratch.
                SelectedItem = null;
                ReloadDiskList();
            }
        }

        /// <summary>
        /// Creates an informer with both of its buttons hidden. The arguments are title, label and
        /// description, in that order.
        /// </summary>
        ScanNotificationInfo CreateInformer(string title, string label, string desct, NotificationActionType t)
        {
            return new()
            {
                Title = title,
                ScanNotificationLabel = label,
                ScanNotificationDescr = desct,
                ScanNotificationMainBtnVisible = false,
                ScanNotificationSecondBtnVisible = false,
                NotificationType = t
            };
        }
        
        /// <summary>
        /// Scans the list in order and returns the first informer of the given type, or null when
        /// there is none.
        /// </summary>
        ScanNotificationInfo FindNotification(NotificationActionType t)
        {
            foreach (ScanNotificationInfo notification in IssueInformerList)
            {
                if(notification.NotificationType == t)
                {
                    return notification;
                }
            }

            return null;
        }

        #endregion
    }
}
