/*
 * Global is a process-wide singleton, reached through Instance, that holds shared application
 * state and the data-bound UI flags for the main window. Its setters raise property-change
 * notifications so bound views update, and the taskbar progress setters also write straight to
 * MainWindow.taskBar, so the main window has to exist before progress is reported. Running jobs
 * are kept as bit flags in AciveProcesses. CompleteProcess clears a job's bit and, once no bits
 * remain, runs a pending FinalizationCommand through MainCommand. Progress arrives as DDCore.Range
 * values, which are turned into fractions for the taskbar and for an overlay progress panel.
 * In-app notifications live in NotificationsSource, and the full ShowNotification overload also
 * shows a Windows toast for every type except offline mode.
 */
using DD.classes;
using DD.classes.Cleanup;
using DD.Commands;
using DD.UserControls;
using DD.ViewModels;
using DDCore;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shell;

using AT.MIN;
using Microsoft.Toolkit.Uwp.Notifications;

namespace DD
{
    /// <summary>
    /// Derives from BaseNotifier, whose OnPropertyChanged every notifying setter below calls; the
    /// notification properties further down also use GetValue and SetValue with dependency
    /// properties registered on this type.
    /// </summary>
    public class Global : BaseNotifier
    {
        #region Fields

        /// <summary>
        /// The single instance; the constructor is private, so Instance is the only way to reach
        /// it.
        /// </summary>
        private static readonly Global instance = new Global();

        DDWindow mainWindow;
        DDWindowCommand mainCommand;

        /// <summary>
        /// An explicit static constructor, even an empty one, stops the type from being marked
        /// beforefieldinit, so the instance field is initialized right before the class is first
        /// used.
        /// </summary>
        static Global()
        {
        }
        #endregion

        /// <summary>
        /// Plain auto-property: replacing this list raises no change notification, unlike
        /// FilteredDisksList below.
        /// </summary>
        public List<DiskInfoWrapper> DisksList { get; set; } = new();
        private List<DiskInfoWrapper> _filteredDisksList = new();

        Global()
        {
        }

        /// <summary>
        /// Returns the instance created during type initialization, so every caller shares the same
        /// object and its state.
        /// </summary>
        public static Global Instance
        {
            get
            {
                try
                {
                    return instance;
                }
                catch
                {
                    return null;
                }
            }
        }

        #region Properties
        public DDWindow MainWindow
        {
            get
            {
                // Resolved lazily from the running App on first read and then cached; if the
                // application's main window is not a DDWindow, the cast yields null, nothing is
                // cached, and the lookup runs again on the next read.
                if (mainWindow == null)
                {
                    mainWindow = (Application.Current as App).MainWindow as DDWindow;
                }

                return mainWindow;

            }
            set => mainWindow = value;
        }
        public CancellationTokenSource CancelToken { get; set; }
        public CancellationTokenSource CalcSizeCancelToken { get; set; }
        public List<CustomFolder> CustomFolders { get; set; }
        public bool IsActivated => true;
        public Window LogWindow { get; set; }
        public bool IsDiskEnumProcess { get; set; }
        public bool IsPortable { get; set; }
        public CleanupScanner CleanupScanner { get; set; }
        public DDWindowCommand MainCommand 
        { 
            get
            {
                return mainCommand;
            }
            set
            {
                // Notifies so that bindings to MainCommand pick up a replaced command.
                mainCommand = value;
                OnPropertyChanged(nameof(MainCommand));
            }
        }
        public MainViewModel MainModel { get; set; }
        public HomeViewModel HomeModel { get; set; }

        public bool UseAdaptiveIgnoreStructure
        {
            get
            {
                // Read from the registry on every access and never cached; Convert.ToBoolean turns
                // 0 into false and any other integer into true, so with the passed default of 1
                // the result is true.
                return Convert.ToBoolean(RegistryHelper.GetIntValue("AdaptiveIgnoreDirStructure", 1));
            }
        }

        #region Activity States 

        /// <summary>
        /// Treated as bit flags: RemoveAciveProcess and CompleteProcess clear bits, and None means
        /// no job is running.
        /// </summary>
        public ProcessActivity AciveProcesses
        {
            get;
            set;
        }

        /// <summary>
        /// Command queued to run once AciveProcesses drops to None; cmdNone means nothing is
        /// pending.
        /// </summary>
        public MainCommands FinalizationCommand { get; set;}

        public List<DiskInfoWrapper> FilteredDisksList
        {
            get
            {
                return _filteredDisksList;
            }
            set
            {
                _filteredDisksList = value;
                OnPropertyChanged("FilteredDisksList");
            }
        }
        public void RemoveAciveProcess(ProcessActivity p)
        {
            // Clears only the bits in p: with A|B set and p = A, B remains. Clearing a bit that is
            // not set changes nothing, so repeated calls do no harm.
            Instance.AciveProcesses &= ~p;
        }

        /// <summary>
        /// Runs on the UI thread, so the flag update and the finalization command see the same
        /// state. The command runs only when the last job ends. It is then reset to cmdNone, so it
        /// fires once even if a later CompleteProcess also reaches None.
        /// </summary>
        public void CompleteProcess(ProcessActivity p)
        {
            Utils.ExecuteActionInMainThread(() => {
                RemoveAciveProcess(p);
                if (Instance.AciveProcesses == ProcessActivity.None && FinalizationCommand != MainCommands.cmdNone)
                {
                    // MainCommand must already be assigned whenever a job completes with a
                    // finalization command pending, because it is used here without a check.
                    Instance.MainCommand.Execute(FinalizationCommand);
                    FinalizationCommand = MainCommands.cmdNone;
                }
            });
        }
        #endregion
        #endregion

        #region Methods
        public void LogWindow_Closed(object sender, EventArgs e)
        {
            // Drops the reference once the log window closes, so LogWindow is null afterwards.
            if (LogWindow != null)
            {
                LogWindow = null;
            }
        }
        #endregion

        #region UI Properties

        /// <summary>
        /// Each UI flag setter stores the value and notifies without an equality check, so
        /// assigning the same value again still raises PropertyChanged.
        /// </summary>
        bool _overlayVisible = false;
        public virtual bool OverlayVisible
        {
            get => _overlayVisible;
            set
            {
                _overlayVisible = value;
                OnPropertyChanged(nameof(OverlayVisible));
            }
        }

        bool _sideMenuEnable = true;
        public virtual bool SideMenuEnable
        {
            get => _sideMenuEnable;
            set
            {
                _sideMenuEnable = value;
                OnPropertyChanged(nameof(SideMenuEnable));
            }
        }

        bool _contentEnable = true;
        public virtual bool ContentEnable
        {
            get => _contentEnable;
            set
            {
                _contentEnable = value;
                OnPropertyChanged(nameof(ContentEnable));
            }
        }
        bool _readOnlyMode = true;
        public virtual bool ReadOnlyMode
        {
            get => _readOnlyMode;
            set
            {
                _readOnlyMode = value;
                OnPropertyChanged(nameof(ReadOnlyMode));
            }
        }

        bool _progressVisible = false;
        public virtual bool WindowProgressVisible
        {
            get => _progressVisible;
            set
            {
                _progressVisible = value;
                OnPropertyChanged(nameof(WindowProgressVisible));
            }
        }
        /// <summary>
        /// Resets the value before the state. Both setters write through MainWindow.taskBar, so
        /// this call needs the main window.
        /// </summary>
        public void ResetProgress()
        {
            ProgressValue = 0;
            ProgressState = TaskbarItemProgressState.None;
            ProgressBarVisible = false;
        }

        TaskbarItemProgressState _progressState = TaskbarItemProgressState.None;
        public TaskbarItemProgressState ProgressState
        {
            get => _progressState;
            set
            {
                _progressState = value;
                // Keeps the in-window bar's indeterminate flag in step with the taskbar state:
                // only Indeterminate turns it on, and every other state turns it off.
                if (_progressState == TaskbarItemProgressState.Indeterminate)
                {
                    ProgressBarIsIndeterminate = true;
                }
                else
                {
                    ProgressBarIsIndeterminate = false;
                }
                // Pushes the state to the main window's taskbar item on every set.
                MainWindow.taskBar.ProgressState = _progressState;
                OnPropertyChanged(nameof(ProgressState));
            }
        }
        
        double _progressValue = 0;
        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                // Caps values at 1, so 1.3 becomes 1. Values below zero are not raised and pass
                // through unchanged.
                if (_progressValue > 1)
                {
                    _progressValue = 1;
                }
                MainWindow.taskBar.ProgressValue = _progressValue;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }
        public void SetProgressValue(DDCore.Range range)
        {
            // A zero length would make the float division below yield NaN or infinity, so the call
            // is ignored and the previous value stays.
            if (range.length==0)
            {
                return;
            }
            // Float division keeps the fraction: location 25 of length 100 gives 0.25, where
            // integer division would give 0.
            float f = (float)range.location / (float)range.length;
            // The taskbar switches to Normal only once real progress exists; a fraction of 0
            // leaves an Indeterminate or None state as it is.
            if (f > 0 && ProgressState != TaskbarItemProgressState.Normal)
            {
                ProgressState = TaskbarItemProgressState.Normal;
            }
            ProgressValue = f;
        }
        bool _progressBarVisible = true;
        public virtual bool ProgressBarVisible
        {
            get => _progressBarVisible;
            set
            {
                _progressBarVisible = value;
                OnPropertyChanged(nameof(ProgressBarVisible));
            }
        }
        bool _progressBarIsIndeterminate = false;
        public virtual bool ProgressBarIsIndeterminate
        {
            get => _progressBarIsIndeterminate;
            set
            {
                _progressBarIsIndeterminate = value;
                OnPropertyChanged(nameof(ProgressBarIsIndeterminate));
            }
        }

        string _progressCaption = null;
        public virtual string ProgressCaption
        {
            get => _progressCaption;
            set
            {
                _progressCaption = value;
                OnPropertyChanged(nameof(ProgressCaption));
            }
        }

        string _progressDetail = null;
        public virtual string ProgressDetail
        {
            get => _progressDetail;
            set
            {
                _progressDetail = value;
                OnPropertyChanged(nameof(ProgressDetail));
            }
        }

        double _secondProgressValue = 0;
        public double WindowProgressValue
        {
            get => _secondProgressValue;
            set
            {
                _secondProgressValue = value;
                OnPropertyChanged(nameof(WindowProgressValue));
            }
        }

        /// <summary>
        /// Starts as true; the first SetWindowProgressValue call with a nonzero length switches it
        /// off.
        /// </summary>
        bool _secondProgressIndeterminate = true;
        public bool WindowProgressIsIndeterminate
        {
            get => _secondProgressIndeterminate;
            set
            {
                _secondProgressIndeterminate = value;
                // Clears the percentage text when switching to indeterminate, since that text only
                // applies to a known fraction; switching to false leaves ProgressDetail untouched.
                if (WindowProgressIsIndeterminate)
                {
                    ProgressDetail = "";
                }
                OnPropertyChanged(nameof(WindowProgressIsIndeterminate));
            }
        }
        public void SetWindowProgressValue(DDCore.Range range)
        {
            bool buildWindow = false;
            // A large job opens the overlay: length 20000 passes window = true, while length 5000
            // only updates the values without showing anything.
            if (range.length > 10000)
            {
                buildWindow = true;
            }
            SetWindowProgressValue(range, buildWindow);
        }
        public void SetWindowProgressValue(DDCore.Range range, bool window)
        {
            if (range.length == 0)
            {
                return;
            }

            // Leaves indeterminate mode before the first real value; the check avoids raising a
            // notification on every call.
            if (WindowProgressIsIndeterminate)
            {
                WindowProgressIsIndeterminate = false;
            }

            if (window)
            {
                // Shows both the overlay and the window progress when either one is hidden. A
                // false window never hides them, so a panel that is already open stays open.
                if (!OverlayVisible || !WindowProgressVisible)
                {
                    OverlayVisible = WindowProgressVisible = window;
                }
            }

            // Fraction of the job that is done, computed in float and stored as a double.
            WindowProgressValue = (float)range.location/ (float)range.length;


            // Percent text from the fraction: 0.456 times 100 is 45.6, which Convert.ToInt32
            // rounds to 46. Exact halves round to the even neighbour, so 12.5 gives 12.
            ProgressDetail = Tools.sprintf(Localizer.LocalizeString("msg3238"), Convert.ToInt32(WindowProgressValue*100));

        }
        /// <summary>
        /// Returns the overlay progress to its hidden state, leaving WindowProgressIsIndeterminate
        /// false rather than at its initial true.
        /// </summary>
        public void CloseProgressWindow()
        {
            ProgressCaption = null;
            OverlayVisible = false;
            WindowProgressVisible = false;
            WindowProgressValue = 0;
            WindowProgressIsIndeterminate = false;
            // Set explicitly, because setting WindowProgressIsIndeterminate to false does not
            // clear the detail text.
            ProgressDetail = "";
        }

        #endregion

        #region Notitication bar

        bool notificationVisible = false;
        public virtual bool NotificationVisible
        {
            get => notificationVisible;
            set
            {
                notificationVisible = value;
                OnPropertyChanged(nameof(NotificationVisible));
            }
        }

        public ucFloatingNotification OfflineNotification { get; set; }
        public ucFloatingNotification CompleteNotification { get; set; }
        public ucFloatingNotification PreviewNotification { get; set; }
        public ucFloatingNotification AppstatNotification { get; set; }
        #endregion

        public static DependencyProperty NotificationsOffsetProperty =
            DependencyProperty.Register("NotificationsOffset", typeof(Thickness), typeof(Global),
                new PropertyMetadata(new Thickness(280, 0, 0, 80)));

        public Thickness NotificationsOffset
        {
            get { return (Thickness)GetValue(NotificationsOffsetProperty); }
            set { SetValue(NotificationsOffsetProperty, value); }
        }

        /// <summary>
        /// The default collection is created once, at registration, and GetValue returns it until
        /// NotificationsSource is set, so notifications added before any assignment go into that
        /// collection.
        /// </summary>
        public static DependencyProperty NotificationsSourceProperty =
            DependencyProperty.Register("NotificationsSource", typeof(ObservableCollection<ucFloatingNotification>), typeof(Global),
                new PropertyMetadata(new ObservableCollection<ucFloatingNotification>()));

        public ObservableCollection<ucFloatingNotification> NotificationsSource
        {
            get { return (ObservableCollection<ucFloatingNotification>)GetValue(NotificationsSourceProperty); }
            set { SetValue(NotificationsSourceProperty, value); }
        }

        /// <summary>
        /// Shorthand overloads that fill in the ScanDoneIcon image, the default action type and,
        /// unless a title is given, no main button.
        /// </summary>
        public ucFloatingNotification ShowNotification(string title, string description)
        {
            return ShowNotification(title, description, null, Utils.FindImageByName("ScanDoneIcon"), NotificationActionType.ntDefault);
        }

        public ucFloatingNotification ShowNotification(string title, string description, string mainButtonTitle)
        {
            return ShowNotification(title, description, mainButtonTitle, Utils.FindImageByName("ScanDoneIcon"), NotificationActionType.ntDefault);
        }
        public ucFloatingNotification ShowNotification(string title, string description, ImageSource icon)
        {
            return ShowNotification(title, description, null, icon, NotificationActionType.ntDefault);
        }
        public ucFloatingNotification ShowNotification(string title, string description, string mainButtonTitle, ImageSource icon, NotificationActionType at)
        {
            // CreateNotification reuses and detaches any existing entry of the same action type,
            // so the Add below moves it to the end instead of adding a second one; two ntDefault
            // calls leave one entry showing the later text.
            ucFloatingNotification notification = CreateNotification(title, description, mainButtonTitle, icon, at);
            NotificationsSource.Add(notification);
            Instance.NotificationVisible = true;
            // Offline-mode notifications stay inside the app; every other type is also sent as a
            // Windows toast.
            if (at != NotificationActionType.ntOfflineMode)
            {
                ShowToastNotification(title, description);
            }
            return notification;
        }

        /// <summary>
        /// Builds or refreshes a notification without adding it to the list; the caller has to add
        /// it to NotificationsSource, as the five-argument ShowNotification does.
        /// </summary>
        public ucFloatingNotification CreateNotification(string title, string description, string mainButtonTitle, ImageSource icon, NotificationActionType at)
        {
            // Creates the collection on first use, because FindNoification below enumerates it.
            if (NotificationsSource == null)
            {
                NotificationsSource = new ObservableCollection<ucFloatingNotification>();
            }

            ucFloatingNotification notification = FindNoification(at);
            if (notification == null)
            {
                notification = new ucFloatingNotification();
            }
            else
            {
                NotificationsSource.Remove(notification);
            }
            notification.NotificationLabel = title;
            notification.NotificationDescription = description;
            notification.NotificationMainImage = icon;
            notification.NotificationType = at;

            // A null button title hides the main button; any non-null title shows it with that
            // label.
            if (mainButtonTitle != null)
            {
                notification.NotificationMainButtonVisible = true;
                notification.NotificationMainButtonLabel = mainButtonTitle;
            }
            else
            {
                notification.NotificationMainButtonVisible = false;
            }
            // The close button is shown on every notification built here, reused ones included.
            notification.CloseButtonVisible = Visibility.Visible;
            return notification;
        }

        public ucFloatingNotification ShowNotification(ucFloatingNotification notification)
        {
            // Adds a prebuilt notification only once; if it is already listed, the bar is simply
            // shown again. No toast is raised on this path.
            if (!NotificationsSource.Contains(notification))
            {
                NotificationsSource.Add(notification);
            }
            Instance.NotificationVisible = true;
            return notification;
        }

        public ucFloatingNotification ShowNotification()
        {
            // Reopens the bar only when entries remain, and always returns null.
            if (NotificationsSource.Count > 0)
            {
                Instance.NotificationVisible = true;
            }
            return null;
        }

        public ucFloatingNotification FindNoification(string title)
        {
            // Returns the first entry whose label equals title by ordinal comparison, or null when
            // none matches; later entries with the same label are ignored.
            foreach (ucFloatingNotification item in NotificationsSource)
            {
                if (item.NotificationLabel == title)
                    return item;
            }
            return null;
        }

        public ucFloatingNotification FindNoification(NotificationActionType at)
        {
            // The same first-match search keyed by action type; CreateNotification relies on it to
            // find the entry to reuse.
            foreach (ucFloatingNotification item in NotificationsSource)
            {
                if (item.NotificationType == at)
                    return item;
            }
            return null;
        }

        public void CloseNotification()
        {
            // Removes every entry and hides the bar; a null collection is skipped.
            if (NotificationsSource != null)
            {
                NotificationsSource.Clear();
            }
            Instance.NotificationVisible = false;
        }
        public void CloseNotification(object sender)
        {
            if (sender != null)
            {
                // Only a ucFloatingNotification sender is removed; any other sender leaves the
                // list unchanged. The bar hides only once no entries remain.
                ucFloatingNotification n = sender as ucFloatingNotification;
                if (n != null)
                {
                    NotificationsSource.Remove(n);
                }
            }
            if (NotificationsSource.Count == 0)
            {
                Instance.NotificationVisible = false;
            }
        }

        public void ShowToastNotification(string title)
        {
            // Title-only toast, with the second text line sent empty.
            ShowToastNotification(title, "");
        }
        public void ShowToastNotification(string title, string descr)
        {
            // Builds a toast with the title and the description as two text lines and shows it.
            // Any failure is caught and logged, so a toast error never reaches the caller; the
            // exception message is logged only in verbose mode.
            try
            {
                new ToastContentBuilder()
                    .AddText(title)
                    .AddText(descr)
                    .Show();
            }
            catch (Exception ex)
            {
                Logger.Info($"can't show toast notification: {title}");
                if (Logger.IsVerbose)
                {
                    Logger.Info("Toast message: {0}", ex.Message);
                }
                
            }
        }
    }
}
