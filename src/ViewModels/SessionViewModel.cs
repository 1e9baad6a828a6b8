/*
 * Drives the recent scan-sessions screen. It loads the saved sessions newest first, tracks the
 * selected one, switches the panel and button visibility flags, and opens or continues a session.
 * ReloadRecentSessions fills RecentSessionsSource from SessionHelper. Setting SelectedSession
 * checks through DisksEnumerator whether that session's disk is attached and shows the offline
 * panel and mount button when it is not. Session files come from the constructor argument or the
 * open dialog: .ddscan files are added to the list and selected, while .ddwscan files are loaded
 * through SessionManager and then reopened under the file name the load produced. Disk add, change
 * and remove callbacks keep the offline panel in step with the devices present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Claunia.PropertyList;
using DD.classes;
using DD.Properties;
using DD.Resources.Strings;
using DDCore;
using Microsoft.Win32;
using static AT.MIN.Tools;

namespace DD.ViewModels;

public class SessionViewModel : BaseViewModel
{
    public static DependencyProperty RecentSessionsSourceProperty = DependencyProperty.Register("RecentSessionsSource", typeof(List<SessionInfo>), typeof(StorageStartViewModel));

    private string notSelectedSessionCaption;

    private string notSelectedSessionDescription;

    private bool offlinePanelVisible;

    private bool sessionDetailsVisible;

    private bool emptyPanelVisible;

    private bool notSelectedPanelVisible;

    private bool openButtonVisible;

    private bool attemptMountButtonVisible;

    private bool attemptMountButtonEnable;

    private DateTime sessionDateValue;

    private SessionInfo _selectedSession;

    /// <summary>
    /// Path of the session file being worked on. SessionDateValue, LoadSessionInfo() and
    /// ContinueSession read it. InitSession, OpenSessionfile, CompleteLoadingOldSession and the
    /// ScanObject constructor set it.
    /// </summary>
    private string SessionFile { get; set; }

    public string SessionCaption { get; set; }

    public string SessionFilesCount { get; set; }

    public string SessionLostPartitionCount { get; set; }

    public string SessionDiskType { get; set; }

    public string SessionState { get; set; }

    public ImageSource SessionDriveIcon { get; set; }

    public bool ProgressPanelVisible { get; set; }

    public bool SessionPanelVisible { get; set; }

    public bool MountButtonVisible { get; set; }

    public bool ContinueButtonEnabled { get; set; }

    public string NotSelectedSessionCaption
    {
        get
        {
            return notSelectedSessionCaption;
        }
        set
        {
            notSelectedSessionCaption = value;
            OnPropertyChanged("NotSelectedSessionCaption");
        }
    }

    public string NotSelectedSessionDescription
    {
        get
        {
            return notSelectedSessionDescription;
        }
        set
        {
            notSelectedSessionDescription = value;
            OnPropertyChanged("NotSelectedSessionDescription");
        }
    }

    public bool OfflinePanelVisible
    {
        get
        {
            return offlinePanelVisible;
        }
        set
        {
            offlinePanelVisible = value;
            OnPropertyChanged("OfflinePanelVisible");
        }
    }

    public bool SessionDetailsVisible
    {
        get
        {
            return sessionDetailsVisible;
        }
        set
        {
            sessionDetailsVisible = value;
            OnPropertyChanged("SessionDetailsVisible");
        }
    }

    public bool EmptyPanelVisible
    {
        get
        {
            return emptyPanelVisible;
        }
        set
        {
            emptyPanelVisible = value;
            OnPropertyChanged("EmptyPanelVisible");
        }
    }

    public bool NotSelectedPanelVisible
    {
        get
        {
            return notSelectedPanelVisible;
        }
        set
        {
            notSelectedPanelVisible = value;
            OnPropertyChanged("NotSelectedPanelVisible");
        }
    }

    public bool OpenButtonVisible
    {
        get
        {
            return openButtonVisible;
        }
        set
        {
            openButtonVisible = value;
            OnPropertyChanged("OpenButtonVisible");
        }
    }

    public bool AttemptMountButtonVisible
    {
        get
        {
            return attemptMountButtonVisible;
        }
        set
        {
            attemptMountButtonVisible = value;
            OnPropertyChanged("AttemptMountButtonVisible");
        }
    }

    public bool AttemptMountButtonEnable
    {
        get
        {
            return attemptMountButtonEnable;
        }
        set
        {
            attemptMountButtonEnable = value;
            OnPropertyChanged("AttemptMountButtonEnable");
        }
    }

    /// <summary>
    /// Fills the localized msg3568 template with the number of recent sessions. It needs
    /// RecentSessionsSource to be non-null, which every constructor ensures by calling
    /// ReloadRecentSessions first.
    /// </summary>
    public string SessionsCountString => sprintf(Localizer.LocalizeString.Invoke("msg3568"), RecentSessionsSource.Count);

    /// <summary>
    /// Reads the file's last write time again on every access rather than caching it. A null or
    /// invalid path, or any other exception, gives DateTime.MinValue, so callers always get a date.
    /// </summary>
    private DateTime SessionDateValue
    {
        get
        {
            try
            {
                sessionDateValue = File.GetLastWriteTime(SessionFile);
            }
            catch (RuntimeWrappedException)
            {
                sessionDateValue = DateTime.MinValue;
            }
            catch (Exception)
            {
                sessionDateValue = DateTime.MinValue;
            }
            return sessionDateValue;
        }
    }

    /// <summary>
    /// Formats the date with the culture's short date pattern "d". Any formatting exception is
    /// logged to the console and turned into the literal "invalid date".
    /// </summary>
    private string SessionDateString()
    {
        DateTime dateTime = SessionDateValue;
        try
        {
            string format = "d";
            return dateTime.ToString(format);
        }
        catch (ArgumentOutOfRangeException ex)
        {
            Console.WriteLine(ex.Message);
            return "invalid date";
        }
        catch (Exception ex2)
        {
            Console.WriteLine(ex2.Message);
            return "invalid date";
        }
    }

    /// <summary>
    /// Short time pattern "t" in the current culture. There is no exception guard here, unlike
    /// SessionDateString.
    /// </summary>
    public string SessionTimeString()
    {
        string format = "t";
        return SessionDateValue.ToString(format);
    }

    /// <summary>
    /// Picks one of three localized templates by the age of the session file, cutting the count to
    /// a whole number. For example, 90 minutes gives TotalHours 1.5, which is the hours branch,
    /// showing 1. Exactly 24 hours is still the hours branch (TotalDays 1.0 &lt;= 1), showing 24.
    /// 30 hours gives TotalDays 1.25, which is the days branch, showing 1.
    /// </summary>
    public string DaysAgo()
    {
        DateTime now = DateTime.Now;
        TimeSpan timeSpan = now - SessionDateValue;
        if (timeSpan.TotalDays <= 1.0 && timeSpan.TotalHours < 1.0)
        {
            return sprintf(Localizer.LocalizeString.Invoke("msg2784"), ((int)timeSpan.TotalMinutes).ToString());
        }
        if (timeSpan.TotalDays <= 1.0 && timeSpan.TotalHours >= 1.0)
        {
            return sprintf(Localizer.LocalizeString.Invoke("msg2783"), ((int)timeSpan.TotalHours).ToString());
        }
        if (timeSpan.TotalDays > 0.0)
        {
            return sprintf(Localizer.LocalizeString.Invoke("msg2782"), ((int)timeSpan.TotalDays).ToString());
        }
        return "";
    }

    /// <summary>
    /// Backed by RecentSessionsSourceProperty. The setter also raises SessionsCountString because
    /// that text depends on the list's count.
    /// </summary>
    public List<SessionInfo> RecentSessionsSource
    {
        get
        {
            return (List<SessionInfo>)GetValue(RecentSessionsSourceProperty);
        }
        set
        {
            SetValue(RecentSessionsSourceProperty, value);
            OnPropertyChanged("RecentSessionsSource");
            OnPropertyChanged("SessionsCountString");
        }
    }

    /// <summary>
    /// Always hides the offline panel first, then sets the panels for either no selection or the
    /// chosen session. For a session, the disk lookup decides whether the offline panel and the
    /// mount-image button reappear.
    /// </summary>
    public SessionInfo SelectedSession
    {
        get
        {
            return _selectedSession;
        }
        set
        {
            _selectedSession = value;
            OfflinePanelVisible = false;
            OnPropertyChanged("SelectedSession");
            if (value == null)
            {
                // With no sessions at all, it returns early and keeps the empty-state captions and
                // open button that ReloadRecentSessions set, instead of the "not selected" texts
                // below.
                if (RecentSessionsSource.Count() == 0)
                {
                    return;
                }
                SessionDetailsVisible = false;
                EmptyPanelVisible = true;
                OpenButtonVisible = false;
                NotSelectedSessionCaption = DD.Resources.Strings.Default_aspx.msg3088;
                NotSelectedSessionDescription = DD.Resources.Strings.Default_aspx.msg3513;
                return;
            }
            SessionDetailsVisible = true;
            EmptyPanelVisible = false;
            SessionCaption = _selectedSession.DiskName;
            // Looks the session's disk up by UID among the enumerated disks. Null means that disk
            // is not currently present.
            DiskInfo byUID = DisksEnumerator.shared.getDiskByUID(SelectedSession.DiskUID);
            if (byUID == null)
            {
                OfflinePanelVisible = true;
                if (_selectedSession != null && _selectedSession.DeviceImagePath != null && _selectedSession.DeviceImagePath.Length > 0 && File.Exists(_selectedSession.DeviceImagePath))
                {
                    // Chained assignment: the mount button becomes both visible and enabled, but
                    // only because the session's image file still exists.
                    AttemptMountButtonEnable = (AttemptMountButtonVisible = true);
                }
                else
                {
                    // The enable flag is left as it was. It only matters while the button is
                    // visible.
                    AttemptMountButtonVisible = false;
                }
            }
        }
    }

    /// <summary>
    /// Loads the list, then forces the no-selection state, so the panels show either the empty-list
    /// or the "not selected" texts.
    /// </summary>
    public SessionViewModel()
    {
        base.BackButtonEnable = false;
        ReloadRecentSessions();
        SelectedSession = null;
    }

    public SessionViewModel(object obj)
    {
        base.BackButtonEnable = false;
        ReloadRecentSessions();
        InitSession(obj);
    }

    /// <summary>
    /// Accepts either a SessionInfo or a file path; null and other types do nothing. For a
    /// SessionInfo, stats from SessionManager are tried first and the object's own fields are the
    /// fallback. Only the fallback selects the session. For a string, a recent session whose
    /// session file or autosave file matches is selected. Otherwise an existing file is opened.
    /// </summary>
    public void InitSession(object obj)
    {
        if (obj == null)
        {
            return;
        }
        SessionInfo sessionInfo = obj as SessionInfo;
        if (sessionInfo != null)
        {
            SessionFile = sessionInfo.SessionFile;
            if (!LoadSessionInfo())
            {
                LoadSessionInfo(sessionInfo);
            }
        }
        // This check is separate from the SessionInfo branch, but a string and a SessionInfo never
        // match together, so at most one branch runs.
        if (obj is string text)
        {
            foreach (SessionInfo recentSessions in RecentSessionsSource)
            {
                if (recentSessions.SessionFile == text || recentSessions.AutoSaveFile == text)
                {
                    SelectedSession = recentSessions;
                    return;
                }
            }
            if (File.Exists(text))
            {
                OpenSessionfile(text);
            }
        }
    }

    /// <summary>
    /// Loads the stats for the scan object's session file, and when SessionContinue is set it
    /// starts loading the session immediately. Unlike the other constructors, it leaves
    /// BackButtonEnable untouched.
    /// </summary>
    public SessionViewModel(ScanObject so)
    {
        ReloadRecentSessions();
        SessionFile = so.SessionFile;
        LoadSessionInfo();
        if (so.SessionContinue)
        {
            ContinueSession();
        }
    }

    /// <summary>
    /// Disables the button before attaching the image. It stays disabled until a later selection of
    /// an offline session with an existing image enables it again.
    /// </summary>
    public void AttemptMountButtonAction()
    {
        AttemptMountButtonEnable = false;
        Utils.AttachImage(SelectedSession.DeviceImagePath);
    }

    /// <summary>
    /// Fills the summary texts from the SessionInfo fields, then selects the session last. The
    /// SelectedSession setter then re-runs the disk lookup and may turn the offline panel back on
    /// after it was cleared here.
    /// </summary>
    public void LoadSessionInfo(SessionInfo si)
    {
        SessionPanelVisible = true;
        ProgressPanelVisible = false;
        MountButtonVisible = (OfflinePanelVisible = false);
        ContinueButtonEnabled = true;
        SessionCaption = si.DiskName;
        SessionDiskType = si.DiskName;
        SessionDriveIcon = DD.Properties.Resources.imageres_351.ImageSourceFromBitmap();
        ScanType scanType = si.ScanType;
        // The template takes the child count as ulong and the total size as readable text from
        // StringFromSize.
        SessionFilesCount = sprintf(Localizer.LocalizeString.Invoke("msg2725"), (ulong)si.ChildrenCount, StringExtension.StringFromSize(si.Size));
        SessionLostPartitionCount = sprintf(Localizer.LocalizeString.Invoke("msg2813"), ((ulong)si.LostPartitionCount).ToString());
        SessionState = Utils.ScanTypeToString(scanType);
        if (si.ScanComplete)
        {
            // For a completed scan, the scan-type label is wrapped in the msg2642 template.
            SessionState = sprintf(Localizer.LocalizeString.Invoke("msg2642"), SessionState);
        }
        SelectedSession = si;
    }

    /// <summary>
    /// Fills the same summary texts as the SessionInfo overload, but from SessionManager's stat
    /// dictionary for SessionFile, and does not change the selection. It returns false only when no
    /// stats exist, which lets the caller fall back.
    /// </summary>
    private bool LoadSessionInfo()
    {
        NSDictionary sessionStat = SessionManager.shared.statForSession(SessionFile);
        if (sessionStat == null)
        {
            return false;
        }
        SessionPanelVisible = true;
        ProgressPanelVisible = false;
        MountButtonVisible = (OfflinePanelVisible = false);
        ContinueButtonEnabled = true;
        SessionCaption = sessionStat.Get("diskName").ToString();
        SessionDiskType = sessionStat.Get("diskName").ToString();
        SessionDriveIcon = DD.Properties.Resources.imageres_351.ImageSourceFromBitmap();
        // The casts expect each of these keys to be present as an NSNumber in the stats.
        NSNumber sizeNumber = (NSNumber)sessionStat.Get("size");
        NSNumber filesNumber = (NSNumber)sessionStat.Get("files");
        NSNumber lostNumber = (NSNumber)sessionStat.Get("lost");
        NSNumber scanTypeNumber = (NSNumber)sessionStat.Get("scanType");
        NSNumber completedNumber = (NSNumber)sessionStat.Get("completed");
        NSNumber diskTypeNumber = (NSNumber)sessionStat.Get("diskType");
        // The scan type is stored as an integer and cast straight to the ScanType enum.
        ScanType scanType = (ScanType)(int)scanTypeNumber;
        SessionFilesCount = sprintf(Localizer.LocalizeString.Invoke("msg2725"), (ulong)filesNumber, StringExtension.StringFromSize((ulong)sizeNumber));
        SessionLostPartitionCount = sprintf(Localizer.LocalizeString.Invoke("msg2813"), ((ulong)lostNumber).ToString());
        SessionState = Utils.ScanTypeToString(scanType);
        if ((bool)completedNumber)
        {
            SessionState = sprintf(Localizer.LocalizeString.Invoke("msg2642"), SessionState);
        }
        return true;
    }

    /// <summary>
    /// Disables Continue and shows an indeterminate progress overlay, then starts the load.
    /// SessionManager reports progress to LoadProgress and the outcome to LoadComplete.
    /// </summary>
    public void ContinueSession()
    {
        ContinueButtonEnabled = false;
        base.OverlayVisible = true;
        base.WindowProgressVisible = true;
        base.WindowProgressIsIndeterminate = true;
        ProgressCaption = DD.Resources.Strings.Default_aspx.msg0454;
        SessionManager.shared.loadSession(SessionFile, LoadProgress, LoadComplete);
    }

    /// <summary>
    /// Passes each progress range to the main window's progress bar and returns true on every call.
    /// </summary>
    private bool LoadProgress(DDCore.Range range)
    {
        Global.Instance.SetWindowProgressValue(range);
        return true;
    }

    /// <summary>
    /// Error text is non-null on failure: the UI is re-enabled, the error is logged, and a modal
    /// error box is shown with the overlay around it. On success the loaded session's partition
    /// becomes the selected disk, a preview is mounted and the file list is refreshed. Without a
    /// partition, only the UI is re-enabled.
    /// </summary>
    private void LoadComplete(string error)
    {
        Global.Instance.ResetProgress();
        if (error != null)
        {
            base.SideMenuEnable = (base.ContentEnable = true);
            Console.WriteLine(error);
            CustomMessageBoxWindow customMessageBoxWindow = new CustomMessageBoxWindow(DD.Resources.Strings.Default_aspx.msg0576, DD.Resources.Strings.Default_aspx.msg0575, MessageBoxButton.OK, MessageBoxImage.Error);
            customMessageBoxWindow.OkButtonText = DD.Resources.Strings.Default_aspx.msgok;
            Global.Instance.OverlayVisible = true;
            customMessageBoxWindow.ShowDialog();
            Global.Instance.OverlayVisible = false;
            return;
        }
        DiskInfo diskInfo = SessionManager.shared.partitionForLoadedSession();
        if (diskInfo != null)
        {
            // The partition is set as the selected disk before mountPreview, which takes no
            // argument.
            DisksEnumerator.shared.selected = diskInfo;
            Mounter.shared.mountPreview();
            UpdateFileListAndShow();
        }
        else
        {
            base.SideMenuEnable = (base.ContentEnable = true);
        }
    }

    /// <summary>
    /// Queues the file-list refresh on the UI dispatcher with BeginInvoke, so it runs after the
    /// current callback returns. Its completion resets progress and re-enables the side menu and
    /// content whether or not an error came back; an error is only logged.
    /// </summary>
    private void UpdateFileListAndShow()
    {
        Action method = delegate
        {
            base.ProgressBarVisible = true;
            SessionManager.shared.updateFiles(LoadProgress, delegate (string err)
            {
                Global.Instance.ResetProgress();
                base.SideMenuEnable = (base.ContentEnable = true);
                if (err != null)
                {
                    Console.WriteLine("Load Session Update file list error: " + err);
                }
            });
        };
        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, method);
    }

    /// <summary>
    /// Chooses the handling by file extension, ignoring case. A .ddscan file is parsed, saved into
    /// the recent list, and selected by its uid once the list is reloaded; a missing uid shows an
    /// error box instead. A .ddwscan file is loaded through SessionManager and reopened on success.
    /// Any other extension only changes SessionFile.
    /// </summary>
    public void OpenSessionfile(string file)
    {
        SessionFile = file;
        if (Path.GetExtension(SessionFile).ToLower() == ".ddscan")
        {
            SessionInfo sessionInfo = new SessionInfo(SessionFile);
            string uid = sessionInfo.uid;
            if (uid == null)
            {
                CustomMessageBoxWindow customMessageBoxWindow = new CustomMessageBoxWindow(DD.Resources.Strings.Default_aspx.msg0575, DD.Resources.Strings.Default_aspx.msgerror, MessageBoxButton.OK, MessageBoxImage.Error);
                customMessageBoxWindow.OkButtonText = DD.Resources.Strings.Default_aspx.msgok;
                Global.Instance.OverlayVisible = true;
                customMessageBoxWindow.ShowDialog();
                Global.Instance.OverlayVisible = false;
                return;
            }
            SessionHelper.SaveSession(sessionInfo);
            ReloadRecentSessions();
            findAndSelect(uid);
        }
        // Separate from the check above. After the .ddscan branch SessionFile is unchanged, so
        // this branch cannot also run for the same call.
        if (Path.GetExtension(SessionFile).ToLower() == ".ddwscan")
        {
            Console.WriteLine("load old session");
            ProgressCaption = DD.Resources.Strings.Default_aspx.msg0454;
            base.OverlayVisible = true;
            base.WindowProgressVisible = true;
            base.WindowProgressIsIndeterminate = true;
            SessionManager.shared.loadSession(SessionFile, delegate (DDCore.Range progress)
            {
                Global.Instance.SetWindowProgressValue(progress);
                return true;
            }, delegate (string complete)
            {
                if (complete == null)
                {
                    CompleteLoadingOldSession();
                }
                else
                {
                    Console.WriteLine(complete);
                    Global.Instance.CloseProgressWindow();
                    CustomMessageBoxWindow customMessageBoxWindow2 = new CustomMessageBoxWindow(complete, DD.Resources.Strings.Default_aspx.msg0575, MessageBoxButton.OK, MessageBoxImage.Error);
                    customMessageBoxWindow2.OkButtonText = DD.Resources.Strings.Default_aspx.msgok;
                    Global.Instance.OverlayVisible = true;
                    customMessageBoxWindow2.ShowDialog();
                    Global.Instance.OverlayVisible = false;
                }
            });
        }
    }

    /// <summary>
    /// Picks the file to reopen after an old-format load. The partition's autosaved scan file is
    /// used first, and SessionManager's current save filename overrides it when set; if neither is
    /// set, SessionFile keeps the path just loaded. Reopening through OpenSessionfile adds the
    /// result to the list when it is a .ddscan file.
    /// </summary>
    private void CompleteLoadingOldSession()
    {
        Global.Instance.CloseProgressWindow();
        DiskInfo diskInfo = SessionManager.shared.partitionForLoadedSession();
        if (diskInfo != null && diskInfo.autosavedScanFileName != null)
        {
            SessionFile = diskInfo.autosavedScanFileName;
        }
        if (SessionManager.shared.currentSaveFilename != null)
        {
            SessionFile = SessionManager.shared.currentSaveFilename;
        }
        OpenSessionfile(SessionFile);
    }

    /// <summary>
    /// Selects the first recent session with a matching uid. If none matches, the current selection
    /// stays as it is.
    /// </summary>
    private void findAndSelect(string uid)
    {
        SessionInfo sessionInfo = RecentSessionsSource.Find((SessionInfo x) => x.uid == uid);
        if (sessionInfo != null)
        {
            SelectedSession = sessionInfo;
        }
    }

    /// <summary>
    /// Requests to reload disk-health info are ignored on this screen.
    /// </summary>
    public override void ReloadSmartInfoAction(object sender, HandledEventArgs args)
    {
    }

    /// <summary>
    /// After the base teardown, hides and disables every toolbar button pair this screen uses.
    /// </summary>
    public override void WillClosingView()
    {
        base.WillClosingView();
        base.HomeButtonVisible = (base.HomeButtonEnable = false);
        base.HelpButtonEnable = (base.HelpButtonVisible = false);
        base.MainButtonVisible = (base.MainButtonEnable = false);
        base.StartStopButtonEnable = (base.StartStopButtonVisible = false);
        base.SaveButtonVisible = (base.SaveButtonEnable = false);
        base.SecondaryButtonVisible = (base.SecondaryButtonEnable = false);
    }

    /// <summary>
    /// Closes any pending app-status notification, then shows Help and hides Home, Back and the
    /// secondary button for this screen.
    /// </summary>
    public override void UpdateNaviControls()
    {
        base.UpdateNaviControls();
        if (AppstatNotification != null)
        {
            Global.Instance.CloseNotification(AppstatNotification);
        }
        base.BackButtonEnable = false;
        base.HomeButtonVisible = (base.HomeButtonEnable = false);
        base.HelpButtonEnable = (base.HelpButtonVisible = true);
        base.SecondaryButtonVisible = (base.SecondaryButtonEnable = false);
        Title = "Disk Drill";
    }

    /// <summary>
    /// Continues only when the selected session's file still exists. The results view is shown
    /// first and then told to continue the session. SelectedSession must not be null here.
    /// </summary>
    public override void LoadSessionAction(object sender, HandledEventArgs args)
    {
        base.LoadSessionAction(sender, args);
        if (File.Exists(SelectedSession.SessionFile))
        {
            StorageResultViewModel storageResultViewModel = new StorageResultViewModel();
            Global.Instance.MainCommand.ShowResultsWithView(storageResultViewModel);
            storageResultViewModel.ContinueSession(SelectedSession);
        }
    }

    public override void OpenSessionAction(object sender, HandledEventArgs args)
    {
        base.OpenSessionAction(sender, args);
        OpenFileDialog openFileDialog = new OpenFileDialog();
        // The localized msg2890 prefix plus a pattern that lists both session extensions. A
        // cancelled dialog returns false or null, and GetValueOrDefault treats both as no file
        // chosen.
        openFileDialog.Filter = sprintf(Localizer.LocalizeString.Invoke("msg2890"), " (*.ddscan,*.ddwscan)| *.ddscan;*.ddwscan");
        if (openFileDialog.ShowDialog().GetValueOrDefault())
        {
            OpenSessionfile(openFileDialog.FileName);
        }
    }

    /// <summary>
    /// True when the device is the selected session's disk, matched by UID. A device in the
    /// mounted-images group also matches when its device path equals the session's image path. No
    /// selection, or an empty session UID, rules out both kinds of match.
    /// </summary>
    private bool IsSessionDevice(DiskInfoWrapper diw)
    {
        if (SelectedSession == null || string.IsNullOrEmpty(SelectedSession.DiskUID))
        {
            return false;
        }
        if (diw.dInfo == null)
        {
            return false;
        }
        if ((!string.IsNullOrEmpty(SelectedSession.DiskUID) && diw.dInfo.diskUID == SelectedSession.DiskUID) || (diw.GroupOrder == DiskTypeGroup.DTGMountedImages && diw.dInfo.DevicePath == SelectedSession.DeviceImagePath))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An added disk is handled the same way as a changed one.
    /// </summary>
    public override void DiskAdded(DiskInfoWrapper diw)
    {
        DiskChanged(diw);
    }

    /// <summary>
    /// Hides the offline panel once the session's device shows up.
    /// </summary>
    public override void DiskChanged(DiskInfoWrapper diw)
    {
        if (OfflinePanelVisible && IsSessionDevice(diw))
        {
            OfflinePanelVisible = false;
        }
    }

    /// <summary>
    /// Shows the offline panel when the session's device goes away.
    /// </summary>
    public override void DiskRemoved(DiskInfoWrapper diw)
    {
        if (!OfflinePanelVisible && IsSessionDevice(diw))
        {
            OfflinePanelVisible = true;
        }
    }

    /// <summary>
    /// Creates the list if there is none yet, then empties the current instance in place.
    /// </summary>
    private void ClearRecentlySessions()
    {
        OfflinePanelVisible = false;
        if (RecentSessionsSource == null)
        {
            RecentSessionsSource = new List<SessionInfo>();
        }
        RecentSessionsSource.Clear();
    }

    /// <summary>
    /// Replaces the list with the saved sessions, newest first. When there are none, it shows the
    /// empty state with the open button. A non-empty list leaves the panels for the selection logic
    /// to set.
    /// </summary>
    public void ReloadRecentSessions()
    {
        ClearRecentlySessions();
        List<SessionInfo> list = SessionHelper.LoadLastSessions();
        if (list.Count > 0)
        {
            // The lambda's parameters are swapped, so x is compared with y and the order is
            // descending. For example, a session from Wednesday sorts before one from Monday.
            list.Sort((SessionInfo y, SessionInfo x) => x.SessionDate().CompareTo(y.SessionDate()));
        }
        RecentSessionsSource = list;
        if (RecentSessionsSource.Count == 0)
        {
            SessionDetailsVisible = false;
            EmptyPanelVisible = true;
            OpenButtonVisible = true;
            NotSelectedSessionCaption = DD.Resources.Strings.Default_aspx.msg3512;
            NotSelectedSessionDescription = DD.Resources.Strings.Default_aspx.msg3514;
        }
    }
}
