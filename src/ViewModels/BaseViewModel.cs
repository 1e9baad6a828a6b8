/*
 * Base class for the WPF view models. It lets each view drive one shared toolbar and shared window
 * state. Most properties read and write MainToolbar.Instance or Global.Instance instead of their
 * own storage, so a value set by one view model is seen by every other and stays after a switch. A
 * parent shows a child by assigning CurrentViewModel. The setter gives the outgoing child its
 * WillClosingView hook, links the new child's ParentModel, raises PropertyChanged, and then lets
 * the new child reconfigure the toolbar through UpdateControls and UpdateNaviControls. The many
 * empty virtual handlers are the points subclasses override to react to toolbar, disk, scan and
 * side menu events. SaveButtonStates and RestoreButtonStates snapshot part of the toolbar into
 * per-instance fields, so a save must come before the restore that relies on it.
 */
using DD.classes;
using DD.Resources;
using Strings = DD.Resources.Strings;
using DD.UserControls;
using DD.Views;
using DDCore;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DD.ViewModels
{
	/// <summary>
	/// Derives from DependencyObject so a few values (sort, splash, main view, side menu) can live
	/// on the instance as dependency properties. It also implements INotifyPropertyChanged, because
	/// most properties here forward to singletons and WPF would not otherwise see them change. As a
	/// DependencyObject, GetValue and SetValue must run on the thread that created the instance.
	/// </summary>
	public class BaseViewModel : DependencyObject, INotifyPropertyChanged
	{
		/// <summary>
		/// Registered with no metadata, so SortName starts as null and SortDirection starts as
		/// false on every new instance.
		/// </summary>
		public static DependencyProperty SortNameProperty = DependencyProperty.Register("SortName", typeof(string), typeof(BaseViewModel));
		public static DependencyProperty SortDirectionProperty = DependencyProperty.Register("SortDirection", typeof(Boolean), typeof(BaseViewModel));

		#region ###### INotifyPropertyChanged ######
		//--------------------------------------------------------
		//
		//  INotifyPropertyChanged Implementation
		//  Наблюдаемые параметры для класса.
		//
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Snapshot fields written only by SaveButtonStates and read only by RestoreButtonStates.
        /// They start false, so a restore with no earlier save hides and disables every control it
        /// covers. The snapshot belongs to this instance, while the toolbar it describes is shared.
        /// </summary>
        bool _HomeButtonEnable = false;
        bool _HomeButtonVisible = false;
        bool _StartStopButtonEnable = false;
        bool _StartStopButtonVisible = false;
        bool _SaveButtonEnable = false;
        bool _SaveButtonVisible = false;

        bool _PreviewButtonEnable = false;
        bool _PreviewButtonVisible = false;

        bool _SortButtonVisible = false;
        bool _SortButtonEnable = false;

        bool _IconsViewButtonEnable = false;
        bool _IconsViewButtonVisible = false;

        bool _TableViewButtonEnable = false;
        bool _TableViewButtonVisible = false;

        bool _HelpButtonEnable = false;
        bool _HelpButtonVisible = false;

        bool _HexButtonEnable = false;
        bool _HexButtonVisible = false;
        bool _SearchBoxVisible = false;

        /// <summary>
        /// Copies the enable and visible flags of the home, start/stop, save, preview, sort, icons
        /// view, table view, help and hex buttons, plus search box visibility. The back, forward,
        /// main, secondary, cancel, view log and menu buttons are not captured. Values are read
        /// through the virtual properties, so a subclass override of any of them decides what is
        /// stored.
        /// </summary>
        public void SaveButtonStates()
        {
            _HomeButtonEnable = HomeButtonEnable;
            _HomeButtonVisible = HomeButtonVisible;
            _StartStopButtonEnable = StartStopButtonEnable;
            _StartStopButtonVisible = StartStopButtonVisible;
            _SaveButtonEnable = SaveButtonEnable;
            _SaveButtonVisible = SaveButtonVisible;
            _PreviewButtonEnable = PreviewButtonEnable;
            _PreviewButtonVisible = PreviewButtonVisible;
            _SortButtonVisible = SortButtonVisible;
            _SortButtonEnable = SortButtonEnable;
            _IconsViewButtonEnable = IconsViewButtonEnable;
            _IconsViewButtonVisible = IconsViewButtonVisible;
            _TableViewButtonEnable = TableViewButtonEnable;
            _TableViewButtonVisible = TableViewButtonVisible;
            _HelpButtonEnable = HelpButtonEnable;
            _HelpButtonVisible = HelpButtonVisible;
            _HexButtonEnable = HexButtonEnable;
            _HexButtonVisible = HexButtonVisible;
            _SearchBoxVisible = SearchBoxVisible;
        }

        /// <summary>
        /// Writes the snapshot back through the virtual setters, which by default push each value
        /// onto MainToolbar.Instance. A second restore without a new save reapplies the same old
        /// snapshot, whatever the toolbar shows now.
        /// </summary>
        public void RestoreButtonStates()
        {
            HomeButtonEnable = _HomeButtonEnable;
            HomeButtonVisible = _HomeButtonVisible;
            StartStopButtonEnable = _StartStopButtonEnable;
            StartStopButtonVisible = _StartStopButtonVisible;
            SaveButtonEnable = _SaveButtonEnable;
            SaveButtonVisible = _SaveButtonVisible;
            PreviewButtonEnable = _PreviewButtonEnable;
            PreviewButtonVisible = _PreviewButtonVisible;
            SortButtonVisible = _SortButtonVisible;
            SortButtonEnable = _SortButtonEnable;
            IconsViewButtonEnable = _IconsViewButtonEnable;
            IconsViewButtonVisible = _IconsViewButtonVisible;
            TableViewButtonEnable = _TableViewButtonEnable;
            TableViewButtonVisible = _TableViewButtonVisible;
            HelpButtonEnable = _HelpButtonEnable;
            HelpButtonVisible = _HelpButtonVisible;
            HexButtonEnable = _HexButtonEnable;
            HexButtonVisible = _HexButtonVisible;
            SearchBoxVisible = _SearchBoxVisible;
        }

        /// <summary>
        /// Raises PropertyChanged with the given name, which must match a property name exactly for
        /// a WPF binding to refresh. Only setters that call this notify bindings on the view model;
        /// the plain forwarding properties below never do.
        /// </summary>
        protected void OnPropertyChanged( string propertyName )
        {
            // The event is null until something subscribes, for example before any view is bound,
            // so raising it is skipped then.
            if( null != PropertyChanged )
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }
        #endregion

        /// <summary>
        /// Two per-instance folder lists that start empty on each new view model. They have public
        /// setters, so a caller may replace a list instead of editing it.
        /// </summary>
        public List<AbstractFolder> ForwardFolders { get; set; } = new List<AbstractFolder>();
        public List<AbstractFolder> BackwardFolders { get; set; } = new List<AbstractFolder>();
	
		/// <summary>
		/// Every construction writes the default title and button captions onto the shared toolbar.
		/// Creating a view model therefore resets those captions even while another view model is
		/// current. Title and the captions are virtual, so a subclass override already runs here,
		/// before the subclass constructor body.
		/// </summary>
		public BaseViewModel()
		{
			// глобальный дефолтный Title
			Title = "Disk Drill";

			// Each caption is a resource string read at construction time, so it follows the UI
			// culture in effect when this object is created.
			HelpButtonTitle = Strings.Default_aspx.msg2537;
			CancelButtonTitle = DD.Resources.Strings.Default_aspx.msgcancel;
			SaveButtonTitle = Strings.Default_aspx.msg0486;
			SecondaryButtonTitle = Strings.Default_aspx.msg2625;
			PreviewButtonTitle = Strings.Default_aspx.msg3523;
			HexButtonTitle = DD.Resources.Strings.Default_aspx.msg0903;
			SortButtonTitle = DD.Resources.Strings.Default_aspx.msg2925;
			TableViewButtonTitle = Strings.Default_aspx.msg2904;
			IconsViewButtonTitle = Strings.Default_aspx.msg2281;
            StructViewButtonTitle = Strings.Default_aspx.msg2249;
            PlainViewButtonTitle = Strings.Default_aspx.msg2686;
        }

        /// <summary>
        /// Set by a parent's CurrentViewModel setter only while it is still null. A model moved
        /// under a second parent therefore keeps pointing at the first.
        /// </summary>
        public BaseViewModel ParentModel { get; set; }
        BaseViewModel _currentViewModel;
		/// <summary>
		/// Switches the child view model. Steps in order: notify the old child, store the new one,
		/// link its parent, raise PropertyChanged, then let the new child set up the toolbar. There
		/// is no equality check. Assigning the model that is already current calls its
		/// WillClosingView and then its UpdateControls and UpdateNaviControls again.
		/// </summary>
		public BaseViewModel CurrentViewModel
		{
			get
			{
				return _currentViewModel;
			}
			set
			{
				// An exception thrown by the outgoing model's teardown is caught and logged with
				// its message only, so the switch still completes.
				try
				{
					if (_currentViewModel != null)
					{
						_currentViewModel.WillClosingView();
					}
				}
				catch(Exception ex)
				{
					Logger.Info("set CurrentViewModel exception: {0}", ex.Message);
				}

				// Stored before the PropertyChanged notification so bindings that react to it read
				// the new model.
				_currentViewModel = value;
				if(_currentViewModel != null && _currentViewModel.ParentModel == null)
				{
					_currentViewModel.ParentModel = this;
				}
				// Raised even when the value is null. Views bound to CurrentViewModel are swapped
				// before the new model adjusts the toolbar below.
				OnPropertyChanged("CurrentViewModel");
				// With a null value no update runs, so the shared toolbar keeps whatever the
				// outgoing model last set.
				if (_currentViewModel != null)
				{
					_currentViewModel.UpdateControls();
					_currentViewModel.UpdateNaviControls();
				}
			}
		}

        /// <summary>
        /// Both sort values are stored on this instance, not on the toolbar. Each setter raises the
        /// dependency property change and also PropertyChanged, the second even when the value did
        /// not change.
        /// </summary>
        public string SortName { get { return (string)GetValue(SortNameProperty); } set { SetValue(SortNameProperty, value); OnPropertyChanged("SortName"); } }
		public Boolean SortDirection { get { return (Boolean)GetValue(SortDirectionProperty); } set { SetValue(SortDirectionProperty, value); OnPropertyChanged("SortDirection"); } }

		// функция будет вызывана перед отключением вида
		public virtual void WillClosingView()
		{
		}

		#region --- MainSegmentedControlVisible DependencyProperty --- 
		public virtual Boolean MainSegmentedControlVisible
		{
			// Forwards to the shared toolbar; every view model reads and writes the same flag.
			get { return MainToolbar.Instance.MainSegmentedControlVisible; }
			set { MainToolbar.Instance.MainSegmentedControlVisible = value; }
		}
		#endregion
		#region ------- UI actions ------- 
		// события для вьюшек по событию segmentedControl
		public virtual void MainSegmentedControlSelectionChanged(int selectedIndex , HandledEventArgs args)
		{
		}

		// события для вьюшек по событию toolbar
		public virtual void HomeAction(Object sender, HandledEventArgs args)
		{
		}
		/// <summary>
		/// The toolbar handlers in this region are empty by default. Their HandledEventArgs lets an
		/// override mark an event as processed; of the code shown, only QuitAction checks that
		/// flag.
		/// </summary>
		public virtual void BackAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void ForwardAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void StartAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void StopAction(Object sender, HandledEventArgs args)
		{
		}

		// load scan action 
		public virtual void LoadSessionAction(Object sender, HandledEventArgs args)
		{

		}
		// call from parent vm
		public virtual void PauseAction( Object sender, HandledEventArgs args )
		{
        }
		// call from parent vm
		public virtual void ResumeAction( Object sender, HandledEventArgs args )
		{
        }

        /// <summary>
        /// Skip and restart are no-ops here until a subclass overrides them.
        /// </summary>
        public virtual void SkipAction(Object sender, HandledEventArgs args)
        {
        }

        public virtual void RestartAction(Object sender, HandledEventArgs args)
        {
        }
        /// <summary>
        /// The dialog-style handlers OK, Cancel, YES and NO all do nothing by default.
        /// </summary>
        public virtual void OKAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void CancelAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void YESAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void NOAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void SaveAction(Object sender, HandledEventArgs args)
		{
		}
		/// <summary>
		/// MainAction and SecondaryAction pair with the main and secondary buttons. Those buttons'
		/// Enable setters below refuse enabling while a finalization command is pending.
		/// </summary>
		public virtual void MainAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void ViewLogAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void SecondaryAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void PreviewAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void HexAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void SortAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void SearchAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void TableViewAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void IconViewAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void ResetAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void ReloadAction(Object sender, HandledEventArgs args)
		{
		}
		public virtual void OpenSessionAction(Object sender, HandledEventArgs args)
		{
		}
		
		public virtual void OpenFileAction(Object sender, HandledEventArgs args)
		{
		}
		/// <summary>
		/// Passes the sender, the notification that raised the event, to
		/// Global.Instance.CloseNotification so that notification is removed.
		/// </summary>
		public virtual void NotificationCloseAction(Object sender, HandledEventArgs args)
		{
			Global.Instance.CloseNotification(sender);
		}
		/// <summary>
		/// By default the notification's main action only dismisses it, the same as close;
		/// overrides add the real action.
		/// </summary>
		public virtual void NotificationMainAction(Object sender, HandledEventArgs args)
		{
			Global.Instance.CloseNotification(sender);
		}
		/// <summary>
		/// Quits only when an application and main window exist and no earlier handler has marked
		/// the event handled. Handled is set at once, so a second view model handling the same args
		/// does nothing. Each owned window is closed before Shutdown is requested.
		/// </summary>
		public virtual void QuitAction(Object sender, HandledEventArgs args)
		{
			if(Application.Current!= null && Application.Current.MainWindow != null && args.Handled == false)
			{
				args.Handled = true;
				// WindowCollection enumerates as plain objects, hence the null check and the cast
				// to Window.
				foreach( var w in Application.Current.MainWindow.OwnedWindows)
				{
					// Errors while closing one owned window are ignored so the remaining windows
					// still get closed and shutdown is still reached.
					try
					{
						if (w == null) continue;
						Window _w = w as Window;
						if (_w != null)
						{
							_w.Close();
						}
					}
					catch
					{
					}
				}
				// Checked again before Shutdown because closing windows above runs their handlers
				// first.
				if (Application.Current != null)
				{
					Application.Current.Shutdown();
				}
			}
		}
		public virtual void InterruptCurrentOperation(Object sender, HandledEventArgs args)
		{
		}
		#endregion
		/// <summary>
		/// Both hooks are called by the parent's CurrentViewModel setter right after a switch.
		/// Overrides are the place to set the shared toolbar buttons for this view.
		/// </summary>
		public virtual void UpdateNaviControls()
		{
		}
		public virtual void UpdateControls()
		{
		}

		// call from parent vm
		public virtual void MountResultsAction(Object sender, HandledEventArgs args)
		{
        }

        public virtual void PlainViewAction(Object sender, HandledEventArgs args)
		{
        }
		public virtual void StructViewAction(Object sender, HandledEventArgs args)
		{
        }

		/// <summary>
		/// Walks every disk from DDCore.DisksEnumerator.shared.disks(). Network disks get
		/// connectSSH and Google disks get ping. Other disk types are left untouched. No result is
		/// collected or returned here.
		/// </summary>
		public virtual void ReloadSmartInfoAction(Object sender, HandledEventArgs args)
		{
            Logger.Info("SSH - check & and try reconect");

            foreach (var di in DDCore.DisksEnumerator.shared.disks())
            {
                if (di.diskType == DDCore.DiskType.network)
                {
                    // The callback passes each log text it receives to the trace log unchanged.
                    di.connectSSH((string logs) =>
                    {
                        DDCore.Logger.Trace(logs);
                    });
                }
                else if(di.diskType == DDCore.DiskType.google)
                {
                    di.ping();
                }
            }
        }
        /// <summary>
        /// Empty hooks for a disconnected source and a deactivated window; the window one takes
        /// plain EventArgs rather than HandledEventArgs.
        /// </summary>
        public virtual void SourceDisconnectedAction(Object sender, HandledEventArgs args)
        {
        }

        public virtual void WindowDeactivated(Object sender, EventArgs e)
        {
		}

		/// <summary>
		/// Preview and hex show/close hooks, empty until a subclass overrides them.
		/// </summary>
		public virtual void ShowPreviewAction(Object sender, HandledEventArgs args)
		{
			
		}
		public virtual void ClosePreviewAction(Object sender, HandledEventArgs args)
		{

		}
		public virtual void ShowHexAction(Object sender, HandledEventArgs args)
		{

		}

		#region "Visible and Enable defaults properties "
		// acessor to default toolbar here
		#region --- BackwardButtonVisible DependencyProperty --- 
		public virtual Boolean BackwardButtonVisible
		{
			// Every property in this region reads and writes MainToolbar.Instance directly and
			// raises no PropertyChanged here. State set by one view model therefore stays for the
			// next one unless its UpdateControls changes it.
			get { return MainToolbar.Instance.BackwardButtonVisible; }
			set { MainToolbar.Instance.BackwardButtonVisible = value; }
		}
		#endregion
		#region --- BackwardButtonEnable DependencyProperty --- 
		public virtual Boolean BackwardButtonEnable
		{
			get { return MainToolbar.Instance.BackwardButtonEnable; }
			set { MainToolbar.Instance.BackwardButtonEnable = value; }
		}
		#endregion
		#region --- BackwardButtonImage DependencyProperty --- 
		/// <summary>
		/// The backward and forward buttons keep their own visible, enable and image values,
		/// separate from the back button below.
		/// </summary>
		public virtual ImageSource BackwardButtonImage
		{
			get { return MainToolbar.Instance.BackwardButtonImage; }
			set { MainToolbar.Instance.BackwardButtonImage = value; }
		}
		#endregion
		#region --- ForwardButtonVisible DependencyProperty --- 
		public virtual Boolean ForwardButtonVisible
		{
			get { return MainToolbar.Instance.ForwardButtonVisible; }
			set { MainToolbar.Instance.ForwardButtonVisible = value; }
		}
		#endregion
		#region --- ForwardButtonEnable DependencyProperty --- 
		public virtual Boolean ForwardButtonEnable
		{
			get { return MainToolbar.Instance.ForwardButtonEnable; }
			set { MainToolbar.Instance.ForwardButtonEnable = value; }
		}
		#endregion
		#region --- ForwardButtonImage DependencyProperty --- 
		public virtual ImageSource ForwardButtonImage
		{
			get { return MainToolbar.Instance.ForwardButtonImage; }
			set { MainToolbar.Instance.ForwardButtonImage = value; }
		}
		#endregion

		#region --- BackButtonVisible DependencyProperty --- 
		/// <summary>
		/// The back button additionally carries a title, unlike the backward and forward buttons.
		/// </summary>
		public virtual Boolean BackButtonVisible
		{
			get { return MainToolbar.Instance.BackButtonVisible; }
			set { MainToolbar.Instance.BackButtonVisible = value; }
		}
		#endregion
		#region --- BackButtonEnable DependencyProperty --- 
		public virtual Boolean BackButtonEnable
		{
			get { return MainToolbar.Instance.BackButtonEnable; }
			set { MainToolbar.Instance.BackButtonEnable = value; }
		}
		#endregion
		#region --- BackButtonTitle DependencyProperty --- 
		public virtual String BackButtonTitle
		{
			get { return MainToolbar.Instance.BackButtonTitle; }
			set { MainToolbar.Instance.BackButtonTitle = value; }
		}
		#endregion
		#region --- BackButtonImage DependencyProperty --- 
		public virtual ImageSource BackButtonImage
		{
			get { return MainToolbar.Instance.BackButtonImage; }
			set { MainToolbar.Instance.BackButtonImage = value; }
		}
		#endregion

		#region --- HomeButtonVisible DependencyProperty --- 
		public virtual Boolean HomeButtonVisible
		{
			get { return MainToolbar.Instance.HomeButtonVisible; }
			set { MainToolbar.Instance.HomeButtonVisible = value; }
		}
		#endregion
		#region --- HomeButtonEnable DependencyProperty --- 
		public virtual Boolean HomeButtonEnable
		{
			get { return MainToolbar.Instance.HomeButtonEnable; }
			set { MainToolbar.Instance.HomeButtonEnable = value; }
		}
		#endregion
		#region --- HomeButtonImage DependencyProperty --- 
		public virtual ImageSource HomeButtonImage
		{
			get { return MainToolbar.Instance.HomeButtonImage; }
			set { MainToolbar.Instance.HomeButtonImage = value; }
		}
		#endregion
		#region --- HomeButtonTitle DependencyProperty --- 
		public virtual String HomeButtonTitle
		{
			get { return MainToolbar.Instance.HomeButtonTitle; }
			set { MainToolbar.Instance.HomeButtonTitle = value; }
		}
		#endregion

		#region --- StartStopButtonVisible DependencyProperty --- 
		/// <summary>
		/// Start/stop is one toolbar button; its title, image and arg are switched to show which
		/// command it currently stands for.
		/// </summary>
		public virtual Boolean StartStopButtonVisible
		{
			get { return MainToolbar.Instance.StartStopButtonVisible; }
			set { MainToolbar.Instance.StartStopButtonVisible = value; }
		}
		#endregion
		#region --- StartStopButtonEnable DependencyProperty --- 
		public virtual Boolean StartStopButtonEnable
		{
			get { return MainToolbar.Instance.StartStopButtonEnable; }
			set { MainToolbar.Instance.StartStopButtonEnable = value; }
		}
		#endregion
		#region --- StartStopButtonTitle DependencyProperty --- 
		public virtual String StartStopButtonTitle
		{
			get { return MainToolbar.Instance.StartStopButtonTitle; }
			set { MainToolbar.Instance.StartStopButtonTitle = value; }
		}
		#endregion
		#region --- StartStopButtonImage DependencyProperty --- 
		public virtual ImageSource StartStopButtonImage
		{
			get { return MainToolbar.Instance.StartStopButtonImage; }
			set { MainToolbar.Instance.StartStopButtonImage = value; }
		}
		#endregion
		#region --- StartStopButtonArg DependencyProperty --- 
		/// <summary>
		/// The Commands.MainCommands value stored with the start/stop button. It is kept on the
		/// toolbar, so it survives a view model switch.
		/// </summary>
		public virtual Commands.MainCommands StartStopButtonArg
		{
			get { return MainToolbar.Instance.StartStopButtonArg; }
			set { MainToolbar.Instance.StartStopButtonArg = value; }
		}
		#endregion

		#region --- CancelButtonVisible DependencyProperty --- 
		/// <summary>
		/// Cancel button state forwarded to the toolbar. Its title is first set by the constructor
		/// from the resource strings.
		/// </summary>
		public virtual Boolean CancelButtonVisible
		{
			get { return MainToolbar.Instance.CancelButtonVisible; }
			set { MainToolbar.Instance.CancelButtonVisible = value; }
		}
		#endregion
		#region --- CancelButtonEnable DependencyProperty --- 
		public virtual Boolean CancelButtonEnable
		{
			get { return MainToolbar.Instance.CancelButtonEnable; }
			set { MainToolbar.Instance.CancelButtonEnable = value; }
		}
		#endregion
		#region --- CancelButtonTitle DependencyProperty --- 
		public virtual String CancelButtonTitle
		{
			get { return MainToolbar.Instance.CancelButtonTitle; }
			set { MainToolbar.Instance.CancelButtonTitle = value; }
		}
		#endregion
		#region --- CancelButtonImage DependencyProperty --- 
		public virtual ImageSource CancelButtonImage
		{
			get { return MainToolbar.Instance.CancelButtonImage; }
			set { MainToolbar.Instance.CancelButtonImage = value; }
		}
		#endregion

        #region --- SaveButtonVisible DependencyProperty --- 
		/// <summary>
		/// Save button visibility and enabling are among the flags SaveButtonStates captures; its
		/// title and image are not.
		/// </summary>
		public virtual Boolean SaveButtonVisible
		{
			get { return MainToolbar.Instance.SaveButtonVisible; }
			set { MainToolbar.Instance.SaveButtonVisible = value; }
		}
		#endregion
		#region --- SaveButtonEnable DependencyProperty --- 
		public virtual Boolean SaveButtonEnable
		{
			get { return MainToolbar.Instance.SaveButtonEnable; }
			set { MainToolbar.Instance.SaveButtonEnable = value; }
		}
		#endregion
		#region --- SaveButtonTitle DependencyProperty --- 
		public virtual String SaveButtonTitle
		{
			get { return MainToolbar.Instance.SaveButtonTitle; }
			set { MainToolbar.Instance.SaveButtonTitle = value; }
		}
		#endregion
		#region --- SaveButtonImage DependencyProperty --- 
		public virtual ImageSource SaveButtonImage
		{
			get { return MainToolbar.Instance.SaveButtonImage; }
			set { MainToolbar.Instance.SaveButtonImage = value; }
		}
		#endregion

        #region --- MainButtonVisible DependencyProperty --- 
		public virtual Boolean MainButtonVisible
		{
			get { return MainToolbar.Instance.MainButtonVisible; }
			set { MainToolbar.Instance.MainButtonVisible = value; }
		}
		#endregion
		#region --- MainButtonEnable DependencyProperty --- 
		public virtual Boolean MainButtonEnable
		{
			// The getter reports the toolbar's actual state, not the last requested value.
			get { return MainToolbar.Instance.MainButtonEnable; }
			set 
            {
                if(value == true)
                {
                    // While a finalization command is pending (anything other than cmdNone), a request
                    // to enable is turned into disable. Reading the property right after setting
                    // true can therefore return false. Disabling is always passed through.
                    if (Global.Instance.FinalizationCommand != Commands.MainCommands.cmdNone )
                    {
                        MainToolbar.Instance.MainButtonEnable = false;
                    }
                    else
                    {
                        MainToolbar.Instance.MainButtonEnable = value;
                    }
                }
                else
                {
                    MainToolbar.Instance.MainButtonEnable = value;
                }
            }
		}
		#endregion
		#region --- MainButtonTitle DependencyProperty --- 
		/// <summary>
		/// Main button caption and image forward straight through without the pending-command check
		/// the Enable setter applies.
		/// </summary>
		public virtual String MainButtonTitle
		{
			get { return MainToolbar.Instance.MainButtonTitle; }
			set { MainToolbar.Instance.MainButtonTitle = value; }
		}
		#endregion
		#region --- MainButtonImage DependencyProperty --- 
		public virtual ImageSource MainButtonImage
		{
			get { return MainToolbar.Instance.MainButtonImage; }
			set { MainToolbar.Instance.MainButtonImage = value; }
		}
		#endregion

		#region --- HelpButtonVisible DependencyProperty --- 
		/// <summary>
		/// Help button state forwarded to the toolbar; its title starts from the resource string
		/// set in the constructor.
		/// </summary>
		public virtual Boolean HelpButtonVisible
		{
			get { return MainToolbar.Instance.HelpButtonVisible; }
			set { MainToolbar.Instance.HelpButtonVisible = value; }
		}
		#endregion
		#region --- HelpButtonEnable DependencyProperty --- 
		public virtual Boolean HelpButtonEnable
		{
			get { return MainToolbar.Instance.HelpButtonEnable; }
			set { MainToolbar.Instance.HelpButtonEnable = value; }
		}
		#endregion
		#region --- HelpButtonTitle DependencyProperty --- 
		public virtual String HelpButtonTitle
		{
			get { return MainToolbar.Instance.HelpButtonTitle; }
			set { MainToolbar.Instance.HelpButtonTitle = value; }
		}
		#endregion
		#region --- HelpButtonImage DependencyProperty --- 
		public virtual ImageSource HelpButtonImage
		{
			get { return MainToolbar.Instance.HelpButtonImage; }
			set { MainToolbar.Instance.HelpButtonImage = value; }
		}
		#endregion

		#region --- PreviewButtonVisible DependencyProperty --- 
        public virtual Boolean PreviewButtonVisible
        {
            get { return MainToolbar.Instance.PreviewButtonVisible; }
            set { MainToolbar.Instance.PreviewButtonVisible = value; }
        }
		#endregion
		#region --- PreviewButtonEnable DependencyProperty --- 
		public virtual Boolean PreviewButtonEnable
		{
			get { return MainToolbar.Instance.PreviewButtonEnable; }
			set { MainToolbar.Instance.PreviewButtonEnable = value; }
		}
		#endregion
		#region --- PreviewButtonChecked DependencyProperty --- 
		/// <summary>
		/// The Checked properties hold the toggled state of toggle-style buttons, separate from
		/// their Enable and Visible flags.
		/// </summary>
		public virtual Boolean PreviewButtonChecked
		{
			get { return MainToolbar.Instance.PreviewButtonChecked; }
			set { MainToolbar.Instance.PreviewButtonChecked = value; }
		}
		#endregion
		#region --- PreviewButtonTitle DependencyProperty --- 
		public virtual String PreviewButtonTitle
		{
			get { return MainToolbar.Instance.PreviewButtonTitle; }
			set { MainToolbar.Instance.PreviewButtonTitle = value; }
		}
		#endregion

		#region --- HexButtonVisible DependencyProperty --- 
		/// <summary>
		/// Hex button visibility and enabling are snapshotted by SaveButtonStates, while the title
		/// is not.
		/// </summary>
		public virtual Boolean HexButtonVisible
		{
			get { return MainToolbar.Instance.HexButtonVisible; }
			set { MainToolbar.Instance.HexButtonVisible = value; }
		}
		#endregion
		#region --- HexButtonEnable DependencyProperty --- 
		public virtual Boolean HexButtonEnable
		{
			get { return MainToolbar.Instance.HexButtonEnable; }
			set { MainToolbar.Instance.HexButtonEnable = value; }
		}
		#endregion
		#region --- HexButtonTitle DependencyProperty --- 
		public virtual String HexButtonTitle
		{
			get { return MainToolbar.Instance.HexButtonTitle; }
			set { MainToolbar.Instance.HexButtonTitle = value; }
		}
		#endregion

		#region --- TableViewButtonVisible DependencyProperty --- 
		/// <summary>
		/// Table view and icons view each keep their own checked flag on the toolbar; nothing here
		/// keeps the two checked flags exclusive.
		/// </summary>
		public virtual Boolean TableViewButtonVisible
		{
			get { return MainToolbar.Instance.TableViewButtonVisible; }
			set { MainToolbar.Instance.TableViewButtonVisible = value; }
		}
		#endregion
		#region --- TableViewButtonEnable DependencyProperty --- 
		public virtual Boolean TableViewButtonEnable
		{
			get { return MainToolbar.Instance.TableViewButtonEnable; }
			set { MainToolbar.Instance.TableViewButtonEnable = value; }
		}
		#endregion
		#region --- TableViewButtonChecked DependencyProperty --- 
		public virtual Boolean TableViewButtonChecked
		{
			get { return MainToolbar.Instance.TableViewButtonChecked; }
			set { MainToolbar.Instance.TableViewButtonChecked = value; }
		}
		#endregion
		#region --- TableViewButtonTitle DependencyProperty --- 
		public virtual String TableViewButtonTitle
		{
			get { return MainToolbar.Instance.TableViewButtonTitle; }
			set { MainToolbar.Instance.TableViewButtonTitle = value; }
		}
		#endregion
		#region --- IconsViewButtonVisible DependencyProperty --- 
		public virtual Boolean IconsViewButtonVisible
		{
			get { return MainToolbar.Instance.IconsViewButtonVisible; }
			set { MainToolbar.Instance.IconsViewButtonVisible = value; }
		}
		#endregion
		#region --- IconsViewButtonEnable DependencyProperty --- 
		public virtual Boolean IconsViewButtonEnable
		{
			get { return MainToolbar.Instance.IconsViewButtonEnable; }
			set { MainToolbar.Instance.IconsViewButtonEnable = value; }
		}
		#endregion
		#region --- IconsViewButtonChecked DependencyProperty --- 
		public virtual Boolean IconsViewButtonChecked
		{
			get { return MainToolbar.Instance.IconsViewButtonChecked; }
			set { MainToolbar.Instance.IconsViewButtonChecked = value; }
		}
		#endregion
		#region --- IconsViewButtonTitle DependencyProperty --- 
		public virtual String IconsViewButtonTitle
		{
			get { return MainToolbar.Instance.IconsViewButtonTitle; }
			set { MainToolbar.Instance.IconsViewButtonTitle = value; }
		}
		#endregion

		#region --- SortButtonVisible DependencyProperty --- 
		/// <summary>
		/// Sort button state lives on the toolbar, while the sort values themselves are the
		/// SortName and SortDirection properties on this instance.
		/// </summary>
		public virtual Boolean SortButtonVisible
		{
			get { return MainToolbar.Instance.SortButtonVisible; }
			set { MainToolbar.Instance.SortButtonVisible = value; }
		}
		#endregion
		#region --- SortButtonEnable DependencyProperty --- 
		public virtual Boolean SortButtonEnable
		{
			get { return MainToolbar.Instance.SortButtonEnable; }
			set { MainToolbar.Instance.SortButtonEnable = value; }
		}
		#endregion
		#region --- SortButtonTitle DependencyProperty --- 
		public virtual String SortButtonTitle
		{
			get { return MainToolbar.Instance.SortButtonTitle; }
			set { MainToolbar.Instance.SortButtonTitle = value; }
		}
		#endregion

		#region --- ViewLogButtonVisible DependencyProperty --- 
		/// <summary>
		/// View log button state forwarded to the toolbar. It is not part of the SaveButtonStates
		/// snapshot.
		/// </summary>
		public virtual Boolean ViewLogButtonVisible
		{
			get { return MainToolbar.Instance.ViewLogButtonVisible; }
			set { MainToolbar.Instance.ViewLogButtonVisible = value; }
		}
		#endregion
		#region --- ViewLogButtonEnable DependencyProperty --- 
		public virtual Boolean ViewLogButtonEnable
		{
			get { return MainToolbar.Instance.ViewLogButtonEnable; }
			set { MainToolbar.Instance.ViewLogButtonEnable = value; }
		}
		#endregion
		#region --- ViewLogButtonTitle DependencyProperty --- 
		public virtual String ViewLogButtonTitle
		{
			get { return MainToolbar.Instance.ViewLogButtonTitle; }
			set { MainToolbar.Instance.ViewLogButtonTitle = value; }
		}
		#endregion
		#region --- ViewLogButtonImage DependencyProperty --- 
		public virtual ImageSource ViewLogButtonImage
		{
			get { return MainToolbar.Instance.ViewLogButtonImage; }
			set { MainToolbar.Instance.ViewLogButtonImage = value; }
		}
		#endregion

		#region --- SecondaryButtonVisible DependencyProperty --- 
		public virtual Boolean SecondaryButtonVisible
		{
			get { return MainToolbar.Instance.SecondaryButtonVisible; }
			set { MainToolbar.Instance.SecondaryButtonVisible = value; }
		}
		#endregion
		#region --- SecondaryButtonEnable DependencyProperty --- 
		public virtual Boolean SecondaryButtonEnable
		{
			get 
            { 
                return MainToolbar.Instance.SecondaryButtonEnable; 
            }
            // As with MainButtonEnable, reading the getter right after a set may not return the
            // value just written.
            set 
            {
                if(value == true)
                {
                    // Same rule as MainButtonEnable. Enabling is refused while
                    // Global.Instance.FinalizationCommand is not cmdNone, and disabling always goes
                    // through.
                    if (Global.Instance.FinalizationCommand != Commands.MainCommands.cmdNone)
                    {
                        MainToolbar.Instance.SecondaryButtonEnable = false;
                    }
                    else
                    {
                        MainToolbar.Instance.SecondaryButtonEnable = value;
                    }
                }
                else
                {
                    MainToolbar.Instance.SecondaryButtonEnable = value;
                }
            }
		}
		#endregion
		#region --- SecondaryButtonTitle DependencyProperty --- 
		/// <summary>
		/// The secondary caption and image forward without the pending-command check.
		/// </summary>
		public virtual String SecondaryButtonTitle
		{
			get { return MainToolbar.Instance.SecondaryButtonTitle; }
			set { MainToolbar.Instance.SecondaryButtonTitle = value; }
		}
		#endregion
		#region --- SecondaryButtonImage DependencyProperty --- 
		public virtual ImageSource SecondaryButtonImage
		{
			get { return MainToolbar.Instance.SecondaryButtonImage; }
			set { MainToolbar.Instance.SecondaryButtonImage = value; }
		}
		#endregion

		#region --- UnmountResultsButtonVisible DependencyProperty --- 
		/// <summary>
		/// This button exposes only a visibility flag through the view model; nothing here sets its
		/// enabled state.
		/// </summary>
		public virtual Boolean UnmountResultsButtonVisible
		{
			get { return MainToolbar.Instance.UnmountResultsButtonVisible; }
			set { MainToolbar.Instance.UnmountResultsButtonVisible = value; }
		}
		#endregion

		#region --- MainMenuButtonVisible DependencyProperty --- 
		/// <summary>
		/// Menu button state forwarded to the toolbar, with no snapshot in SaveButtonStates.
		/// </summary>
		public virtual Boolean MainMenuButtonVisible
		{
			get { return MainToolbar.Instance.MainMenuButtonVisible; }
			set { MainToolbar.Instance.MainMenuButtonVisible = value; }
		}
		#endregion
		#region --- MainMenuButtonEnable DependencyProperty --- 
		public virtual Boolean MainMenuButtonEnable
		{
			get { return MainToolbar.Instance.MainMenuButtonEnable; }
			set { MainToolbar.Instance.MainMenuButtonEnable = value; }
		}
		#endregion
		#region --- MainMenuButtonTitle DependencyProperty --- 
		public virtual String MainMenuButtonTitle
		{
			get { return MainToolbar.Instance.MainMenuButtonTitle; }
			set { MainToolbar.Instance.MainMenuButtonTitle = value; }
		}
		#endregion
		#region --- MainMenuButtonImage DependencyProperty --- 
		public virtual ImageSource MainMenuButtonImage
		{
			get { return MainToolbar.Instance.MainMenuButtonImage; }
			set { MainToolbar.Instance.MainMenuButtonImage = value; }
		}
		#endregion
		#endregion

		#region --- Disk callbacks ---
		// call from parent vm
		public virtual void ReloadDiskListAction()
		{
		}
		/// <summary>
		/// Disk change hooks, each receiving the affected DiskInfoWrapper; the defaults ignore it.
		/// </summary>
		public virtual void DiskAdded( DD.classes.DiskInfoWrapper diw )
		{
		}
		public virtual void DiskRemoved( DD.classes.DiskInfoWrapper diw )
		{
		}
		public virtual void DiskChanged( DD.classes.DiskInfoWrapper diw )
		{
		}
		/// <summary>
		/// Empty start and end hooks around disk enumeration; the default does nothing on either.
		/// </summary>
		public virtual void DiskEnumStart()
		{
		}
		public virtual void DiskEnumEnd()
		{
		}
		#endregion

		#region --- UserCancelProcess DependencyProperty ---
		/// <summary>
		/// Per-instance auto-property, false by default, with no change notification and no link to
		/// the toolbar or Global.
		/// </summary>
		public virtual Boolean UserCancelProcess { get; set; }
		#endregion

		#region --- PauseProcess DependencyProperty ---
        /// <summary>
        /// Backing field for PauseProcess, per instance and false by default.
        /// </summary>
        bool pauseProcess = false;
		public virtual Boolean PauseProcess
		{
			get { return pauseProcess; }
			// PropertyChanged is raised on every set, including when the value does not change.
			set
            {
                pauseProcess = value;
                OnPropertyChanged("PauseProcess");
            }
		}
        #endregion

		#region --- Title DependencyProperty --- 
		// Title
		public virtual string Title
		{
			// The title lives on the shared toolbar, but PropertyChanged is raised only on this
			// instance. Other view models bound to Title are not told it changed.
			get { return MainToolbar.Instance.Title; }
			set 
            { 
                MainToolbar.Instance.Title = value;
                OnPropertyChanged("Title");
            }
		}
		#endregion
		#region --- ToolBarLeftPaddingStored DependencyProperty --- 
		//--------------------------------------------------------
		public virtual double ToolBarLeftPaddingStored
		{
			// Two separate toolbar values; this class never copies one into the other.
			get { return MainToolbar.Instance.ToolBarLeftPaddingStored; }
			set { MainToolbar.Instance.ToolBarLeftPaddingStored = value; }
		}
		#endregion

		#region --- ToolBarLeftPadding DependencyProperty --- 
		//--------------------------------------------------------
		public virtual double ToolBarLeftPadding
		{
			get { return MainToolbar.Instance.ToolBarLeftPadding; }
			set { MainToolbar.Instance.ToolBarLeftPadding = value; }
		}
		#endregion

		//--------------------------------------------------------
		// OverlayVisible
		public virtual Boolean OverlayVisible
		{
			// These window-level flags live on Global.Instance and are shared by every view model.
			// Like the toolbar forwards, most of them raise no PropertyChanged here.
			get { return Global.Instance.OverlayVisible; }
			set { Global.Instance.OverlayVisible = value; }
		}

		//--------------------------------------------------------
		// ProgressBarVisible
		public virtual Boolean ProgressBarVisible
		{
			get { return Global.Instance.ProgressBarVisible; }
			set { Global.Instance.ProgressBarVisible = value; }
		}

		//--------------------------------------------------------
		// WindowProgressVisible
		public virtual Boolean WindowProgressVisible
		{
			get { return Global.Instance.WindowProgressVisible; }
			set { Global.Instance.WindowProgressVisible = value; }
		}

		//--------------------------------------------------------
		// ProgressCaption
		public virtual string ProgressCaption
		{
			// Progress caption forwarded to Global.Instance as given; it is shared by all view
			// models like the flags around it.
			get { return Global.Instance.ProgressCaption; }
			set { Global.Instance.ProgressCaption = value; }
		}

		//--------------------------------------------------------
		// ContentEnable
		public virtual Boolean ContentEnable
		{
			get { return Global.Instance.ContentEnable; }
			// Unlike its neighbours, this setter also raises PropertyChanged on this instance.
			set { Global.Instance.ContentEnable = value; OnPropertyChanged("ContentEnable"); }
        }

		//--------------------------------------------------------
		// WindowProgressIsIndeterminate
		public virtual Boolean WindowProgressIsIndeterminate
		{
			// Whether the window progress shows as indeterminate, stored on Global.Instance.
			get { return Global.Instance.WindowProgressIsIndeterminate; }
			set { Global.Instance.WindowProgressIsIndeterminate = value; }
		}

		// PreviewVisible
		public virtual Boolean PreviewVisible
		{
			// Preview visibility is a toolbar value and is also changed as a side effect of
			// FiltersButtonVisible.
			get { return MainToolbar.Instance.PreviewVisible; }
			set { MainToolbar.Instance.PreviewVisible = value; }
		}

		// FiltersButtonVisible
		public virtual Boolean FiltersButtonVisible
		{
			get { return MainToolbar.Instance.FiltersButtonVisible; }
			// Showing the filters button first forces PreviewVisible to false; hiding it does not
			// restore the preview. Example: preview on, set FiltersButtonVisible true gives
			// preview off and filters on; a later set to false turns filters off and leaves
			// preview off.
			set { if (value) { PreviewVisible = false; } MainToolbar.Instance.FiltersButtonVisible = value; }
		}

		// FiltersButtonChecked
		public virtual Boolean FiltersButtonChecked
		{
			// Checked state and caption of the filters button, forwarded with no extra rule.
			get { return MainToolbar.Instance.FiltersButtonChecked; }
			set { MainToolbar.Instance.FiltersButtonChecked = value; }
		}

		// FiltersButtonTitle
		public virtual string FiltersButtonTitle
		{
			get { return MainToolbar.Instance.FiltersButtonTitle; }
			set { MainToolbar.Instance.FiltersButtonTitle = value; }
		}

		/// <summary>
		/// True when DDCore.DisksEnumerator.shared has no selected disk. Any exception while
		/// reading it is swallowed and reported as false, meaning online. It is read-only and not
		/// virtual, and computed on each read without notification.
		/// </summary>
		public bool IsOffline
		{
			get
			{
				try
				{
					return DDCore.DisksEnumerator.shared.selected == null;
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Global flag shared across view models; the setter notifies this instance's bindings.
		/// </summary>
		public virtual bool ReadOnlyMode
		{
			get { return Global.Instance.ReadOnlyMode; }
			set { Global.Instance.ReadOnlyMode = value; OnPropertyChanged("ReadOnlyMode"); }
		}

		// sidemenu callbacks ( scan & files results models )
		// call from parent vm
		public virtual void SideMenuSelectedItemChanged( Object sender , RoutedPropertyChangedEventArgs<Object> e )
		{
        }

        public static DependencyProperty SideMenuCollectionProperty = DependencyProperty.Register("SideMenuCollection", typeof(ObservableCollection<SideMenuItem>), typeof(StorageResultViewModel));
        /// <summary>
        /// Stored per instance as a dependency property, so it stays null until a subclass or
        /// caller assigns a collection. The setter also raises PropertyChanged, which fires on
        /// replacement only, not when items inside the collection change.
        /// </summary>
        public ObservableCollection<SideMenuItem> SideMenuCollection { get { return (ObservableCollection<SideMenuItem>)GetValue(SideMenuCollectionProperty); } set { SetValue(SideMenuCollectionProperty, value); OnPropertyChanged("SideMenuCollection"); } }

		// SideMenuEnable
		public virtual Boolean SideMenuEnable
		{
			// Side menu enabling is shared through Global.Instance, while the side menu items are
			// per instance.
			get { return Global.Instance.SideMenuEnable; }
			set { Global.Instance.SideMenuEnable = value; }
		}
        #region --- SearchBoxVisible DependencyProperty --- 
		public virtual Boolean SearchBoxVisible
		{
			// Only search box visibility is captured by SaveButtonStates; its enabling and text
			// are not.
			get { return MainToolbar.Instance.SearchBoxVisible; }
			set { MainToolbar.Instance.SearchBoxVisible = value; }
		}
		#endregion
		#region --- SearchBoxEnable DependencyProperty --- 
		public virtual Boolean SearchBoxEnable
		{
			get { return MainToolbar.Instance.SearchBoxEnable; }
			set { MainToolbar.Instance.SearchBoxEnable = value; }
		}
		#endregion
		#region --- SearchBoxText DependencyProperty --- 
		public virtual String SearchBoxText
		{
			get { return MainToolbar.Instance.SearchBoxText; }
			// The search text lives on the toolbar, so it carries over from one view model to the
			// next unless an override clears it.
			set { MainToolbar.Instance.SearchBoxText = value; }
		}
		#endregion

		#region --- PlainViewButtonVisible DependencyProperty --- 
		/// <summary>
		/// Plain view and struct view button state forwarded to the toolbar. Their titles are first
		/// set by the constructor from the resource strings.
		/// </summary>
		public virtual Boolean PlainViewButtonVisible
		{
			get { return MainToolbar.Instance.PlainViewButtonVisible; }
			set { MainToolbar.Instance.PlainViewButtonVisible = value; }
		}
		#endregion
		#region --- PlainViewButtonEnable DependencyProperty --- 
		public virtual Boolean PlainViewButtonEnable
		{
			get { return MainToolbar.Instance.PlainViewButtonEnable; }
			set { MainToolbar.Instance.PlainViewButtonEnable = value; }
		}
		#endregion
		#region --- PlainViewButtonChecked DependencyProperty --- 
		public virtual Boolean PlainViewButtonChecked
		{
			get { return MainToolbar.Instance.PlainViewButtonChecked; }
			set { MainToolbar.Instance.PlainViewButtonChecked = value; }
		}
		#endregion
		#region --- PlainViewButtonTitle DependencyProperty --- 
		public virtual String PlainViewButtonTitle
		{
			get { return MainToolbar.Instance.PlainViewButtonTitle; }
			set { MainToolbar.Instance.PlainViewButtonTitle = value; }
		}
		#endregion

		#region --- StructViewButtonVisible DependencyProperty --- 
		/// <summary>
		/// Like plain view, struct view has visible, enable, checked and title values, none of them
		/// snapshotted by SaveButtonStates.
		/// </summary>
		public virtual Boolean StructViewButtonVisible
		{
			get { return MainToolbar.Instance.StructViewButtonVisible; }
			set { MainToolbar.Instance.StructViewButtonVisible = value; }
		}
		#endregion
		#region --- StructViewButtonEnable DependencyProperty --- 
		public virtual Boolean StructViewButtonEnable
		{
			get { return MainToolbar.Instance.StructViewButtonEnable; }
			set { MainToolbar.Instance.StructViewButtonEnable = value; }
		}
		#endregion
		#region --- StructViewButtonChecked DependencyProperty --- 
		public virtual Boolean StructViewButtonChecked
		{
			get { return MainToolbar.Instance.StructViewButtonChecked; }
			set { MainToolbar.Instance.StructViewButtonChecked = value; }
		}
		#endregion
		#region --- StructViewButtonTitle DependencyProperty --- 
		public virtual String StructViewButtonTitle
		{
			get { return MainToolbar.Instance.StructViewButtonTitle; }
			set { MainToolbar.Instance.StructViewButtonTitle = value; }
		}
		#endregion
		#region --- InfoBoxVisible DependencyProperty --- 
		public virtual Boolean InfoBoxVisible
		{
			// Info box visibility and its two label texts are separate toolbar values; setting a
			// label does not show the box.
			get { return MainToolbar.Instance.InfoBoxVisible; }
			set { MainToolbar.Instance.InfoBoxVisible = value; }
		}
		#endregion
		#region --- ToolbarInfoLabel DependencyProperty --- 
		public virtual String ToolbarInfoLabel
		{
			get { return MainToolbar.Instance.ToolbarInfoLabel; }
			set { MainToolbar.Instance.ToolbarInfoLabel = value; }
		}
		#endregion
		#region --- ToolbarInfoSubLabel DependencyProperty --- 
		public virtual String ToolbarInfoSubLabel
		{
			get { return MainToolbar.Instance.ToolbarInfoSubLabel; }
			set { MainToolbar.Instance.ToolbarInfoSubLabel = value; }
		}
		#endregion
		/// <summary>
		/// Empty hook; a subclass decides whether and how a session label is refreshed.
		/// </summary>
		public virtual void UpdateLastSessionLabel()
		{ }

		/// <summary>
		/// The four notification slots are shared references on Global.Instance. Assigning one
		/// replaces it for every view model.
		/// </summary>
		public virtual UserControls.ucFloatingNotification OfflineNotification
		{
			get { return Global.Instance.OfflineNotification; }
			set { Global.Instance.OfflineNotification = value; }
		}
		public virtual UserControls.ucFloatingNotification CompleteNotification
		{
			get { return Global.Instance.CompleteNotification; }
			set { Global.Instance.CompleteNotification = value; }
		}
		public virtual UserControls.ucFloatingNotification PreviewNotification
		{
			get { return Global.Instance.PreviewNotification; }
			set { Global.Instance.PreviewNotification = value; }
		}
		public virtual UserControls.ucFloatingNotification AppstatNotification
		{
			get { return Global.Instance.AppstatNotification; }
			set { Global.Instance.AppstatNotification = value; }
		}

		/// <summary>
		/// Returns true whatever range it is given. Overrides supply their own result to whoever
		/// reports scan progress.
		/// </summary>
		public virtual Boolean OnScanProgress(DDCore.Range range)
		{
			return true;
		}
		/// <summary>
		/// Receives the scan's error text when a scan completes; the default ignores it.
		/// </summary>
		public virtual void OnScanComplete(String error)
		{
		}

		/// <summary>
		/// Empty hook receiving the context menu and the disk it belongs to; overrides can edit the
		/// menu and set args.Handled.
		/// </summary>
		public virtual void ValidateContextMenu(ContextMenu menu, DiskInfoWrapper obj, System.ComponentModel.HandledEventArgs args)
		{
        }

        /// <summary>
        /// Both splash and main view flags are registered with no metadata, so both start false.
        /// Neither view counts as visible until this setter runs.
        /// </summary>
        public static DependencyProperty SplashViewVisibleProperty = DependencyProperty.Register( "SplashViewVisible", typeof( Boolean ), typeof( BaseViewModel ) );
		public virtual Boolean SplashViewVisible
		{
			get { return (Boolean)GetValue( SplashViewVisibleProperty ); }
			// Steps on each set: store, notify, make the main view the opposite, hide the main
			// button if the splash is shown, and fire OnCloseSplashView if it was hidden. Example:
			// setting false gives MainViewVisible true, leaves the main button alone, then calls
			// OnCloseSplashView(this).
			set 
            { 
                SetValue(SplashViewVisibleProperty, value);
                OnPropertyChanged("SplashViewVisible");
                // Reads the value back through GetValue. With no coerce callback registered, that
                // equals the value just stored.
                MainViewVisible = !SplashViewVisible;

                if (SplashViewVisible == true)
                {
                    // The shared toolbar's main button is hidden whenever the splash appears.
                    // Nothing here shows it again when the splash goes away.
                    MainButtonVisible = false;
                }

                if (value == false)
                {
                    // There is no change check, so every false assignment, repeated ones included,
                    // calls the hook again.
                    OnCloseSplashView(this);
                }
            }
		}

        /// <summary>
        /// Can also be set directly, which bypasses the splash logic above and can leave both views
        /// true or both false.
        /// </summary>
        public static DependencyProperty MainViewVisibleProperty = DependencyProperty.Register( "MainViewVisible", typeof( Boolean ), typeof( BaseViewModel ) );
		public virtual Boolean MainViewVisible
		{
			get { return (Boolean)GetValue( MainViewVisibleProperty ); }
			set {
                SetValue(MainViewVisibleProperty, value);
                OnPropertyChanged("MainViewVisible");
            }
		}
        /// <summary>
        /// Called from the SplashViewVisible setter with this instance as sender whenever the
        /// splash is hidden; the default does nothing.
        /// </summary>
        public virtual void OnCloseSplashView(Object sender)
        {
        }
    }
}
