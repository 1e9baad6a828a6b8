/*
 * Routes commands from the main window's UI to the view models and opens the auxiliary windows.
 * `Execute` sorts the parameter by type. A `ScanObject` starts a scan or loads a session. A
 * `MainCommands` value is offered first to the current view model and then, if not marked handled,
 * to the main view model. A `MainMenuCommands` value opens a dialog or runs a menu task. The main
 * view model's `CurrentViewModel` and `ResultsViewModel` are the shared state that the `*WithView`
 * methods replace and that every dispatch reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using DD.classes;
using DD.Resources.Strings;
using DD.Views;
using DD.Commands;
using DD.ViewModels;
using DDCore;
using static DDCore.Localizer;
using DiskDrill;
using DiskDrill.GA;
using Microsoft.Win32;

namespace DD.Commands
{
    /// <summary>
    /// Dispatches commands and menu actions against one `MainViewModel`, so every `Execute` call
    /// acts on whichever child view models that object holds at that moment.
    /// </summary>
    public class DDWindowCommand : BaseCommand
    {
        /// <summary>
        /// Never reassigned after construction; `Execute` reads `CurrentViewModel` from it on every
        /// dispatch, so that property must be set before the first `MainCommands` value arrives.
        /// </summary>
        private readonly MainViewModel viewModel;
       
        public DDWindowCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }
#region External_Methods

        /// <summary>
        /// Swaps in the given view model as the current one without invoking any action on it.
        /// </summary>
        public override  void CompleteProcessWithView (BaseViewModel vm)
        {
            viewModel.CurrentViewModel = vm;
        }

        /// <summary>
        /// Makes the given view model current and immediately runs its `MainAction`, with this
        /// command as sender.
        /// </summary>
        public override  void StartProcessWithView (BaseViewModel vm)
        {
            // A fresh `HandledEventArgs` is created and its `Handled` result is not read
            // afterward, so the main view model's `MainAction` is never called from here.
            var args = new HandledEventArgs ();
            viewModel.CurrentViewModel = vm;

            viewModel.CurrentViewModel.MainAction (this, args);
        }

        /// <summary>
        /// Runs the base behaviour first, then stores the view model as the results view, which
        /// `cmdQuit` and `cmdHome` later use to interrupt a running operation.
        /// </summary>
        public override  void ShowResultsWithView (BaseViewModel vm)
        {
            base.ShowResultsWithView (vm);

            viewModel.ResultsViewModel = vm;
        }

#endregion

        /// <summary>
        /// Forwards with a null second argument, so commands that read it (`cmdMain`,
        /// `cmdOpenFile`, `cmdHome`) fall back to this command as sender, and the notification
        /// commands receive null.
        /// </summary>
        public override void Execute(object parameter)
        {
            Execute(parameter, null);
        }
        
        /// <summary>
        /// The second argument is an optional extra value. Some commands use it as the sender, and
        /// the notification commands pass it on as is.
        /// </summary>
        public override void Execute(object parameter, object a)
        {
            // One `HandledEventArgs` is shared by both handlers in a chain: once the current view
            // model sets `Handled`, the main view model's handler is skipped.
            var args = new HandledEventArgs();
            if(parameter is ScanObject)
            {
                var obj = (ScanObject)parameter;
                // `Item` takes precedence: a `ScanObject` with both `Item` and `SessionFile` set
                // starts an action and never loads the session. If both are null, control falls
                // through to the remaining type checks.
                if(obj.Item!=null)
                {
                    viewModel.StartAction(obj, args);
                    return;
                }
                if (obj.SessionFile != null)
                {
                    viewModel.LoadSessionAction(obj, args);
                    return;
                }
            }
            
            if (parameter is MainCommands)
            {
                var commandName = (MainCommands) parameter;

                // Defaults to this command and is replaced by the extra argument only for the
                // commands that assign it below.
                object sender = this;

                switch (commandName)
                {
                    // Each case follows the same two-step chain. The current view model's handler
                    // runs first. If it sets `args.Handled`, the method returns. Otherwise the
                    // main view model's handler of the same name runs with the same args. To add a
                    // command, repeat this pattern with the matching pair of handlers.
                    case MainCommands.cmdBack:
                        viewModel.CurrentViewModel.BackAction(this, args);
                        if (args.Handled) return;
                        viewModel.BackAction(this, args);
                        break;

                    case MainCommands.cmdForward:
                        viewModel.CurrentViewModel.ForwardAction(this, args);
                        if (args.Handled) return;
                        viewModel.ForwardAction(this, args);
                        break;

                    case MainCommands.cmdStart:
                        viewModel.CurrentViewModel.StartAction(this, args);
                        if (args.Handled) return;
                        viewModel.StartAction(this, args);
                        break;
                    case MainCommands.cmdStop:
                        viewModel.CurrentViewModel.StopAction(this, args);
                        if (args.Handled) return;
                        viewModel.StopAction(this, args);
                        break;

                    case MainCommands.cmdResume:
                        viewModel.CurrentViewModel.ResumeAction(this, args);
                        if (args.Handled) return;
                        viewModel.ResumeAction(this, args);
                        break;
                        
                    case MainCommands.cmdRestart:
                        viewModel.CurrentViewModel.RestartAction(this, args);
                        if (args.Handled) return;
                        viewModel.RestartAction(this, args);
                        break;

                    case MainCommands.cmdSecondary:
                        viewModel.CurrentViewModel.SecondaryAction(this, args);
                        if (args.Handled) return;
                        viewModel.SecondaryAction(this, args);
                        break;
                    case MainCommands.cmdOK:
                        viewModel.CurrentViewModel.OKAction(this, args);
                        if (args.Handled) return;
                        viewModel.OKAction(this, args);
                        break;
                    case MainCommands.cmdMain:
                        
                        // Lets the caller supply its own sender. For example, `Execute(cmdMain,
                        // someItem)` passes `someItem` to both `MainAction` handlers, while a null
                        // extra argument passes this command.
                        sender = a == null ? this : a;
                        
                        viewModel.CurrentViewModel.MainAction(sender, args);
                        if (args.Handled) return;
                        viewModel.MainAction(sender, args);
                        break;
                    case MainCommands.cmdShowLog:
                        viewModel.CurrentViewModel.ViewLogAction(this, args);
                        if (args.Handled) return;
                        viewModel.ViewLogAction(this, args);
                        break;

                    case MainCommands.cmdCancel:
                        viewModel.CurrentViewModel.CancelAction(this, args);
                        if (args.Handled) return;
                        viewModel.CancelAction(this, args);
                        break;

                    case MainCommands.cmdShowPreview:
                        viewModel.CurrentViewModel.ShowPreviewAction(this, args);
                        if (args.Handled) return;
                        viewModel.ShowPreviewAction(this, args);
                        break;
                        
                    case MainCommands.cmdClosePreview:
                        viewModel.CurrentViewModel.ClosePreviewAction(this, args);
                        if (args.Handled) return;
                        viewModel.ClosePreviewAction(this, args);
                        break;
                        
                    case MainCommands.cmdShowHexPreview:
                        viewModel.CurrentViewModel.ShowHexAction(this, args);
                        if (args.Handled) return;
                        viewModel.ShowHexAction(this, args);
                        break;

                    case MainCommands.cmdLoadSession:
                        viewModel.CurrentViewModel.LoadSessionAction(this, args);
                        if (args.Handled) return;
                        viewModel.LoadSessionAction(this, args);
                        break;
                        
                    case MainCommands.cmdShowIconsView:
                        viewModel.CurrentViewModel.IconViewAction(this, args);
                        if (args.Handled) return;
                        viewModel.IconViewAction(this, args);
                        break;
                        
                    case MainCommands.cmdShowTableView:
                        viewModel.CurrentViewModel.TableViewAction(this, args);
                        if (args.Handled) return;
                        viewModel.TableViewAction(this, args);
                        break;
                        
                    case MainCommands.cmdSort:
                        viewModel.CurrentViewModel.SortAction(this, args);
                        if (args.Handled) return;
                        viewModel.SortAction(this, args);
                        break;
                        
                    case MainCommands.cmdShowPlainView:
                        viewModel.CurrentViewModel.PlainViewAction(this, args);
                        if (args.Handled) return;
                        viewModel.PlainViewAction(this, args);
                        break;
                        
                    case MainCommands.cmdShowStructView:
                        viewModel.CurrentViewModel.StructViewAction(this, args);
                        if (args.Handled) return;
                        viewModel.StructViewAction(this, args);
                        break;
                        
                    case MainCommands.cmdMountResults:
                        viewModel.CurrentViewModel.MountResultsAction(this, args);
                        if (args.Handled) return;
                        viewModel.MountResultsAction(this, args);
                        break;
                        
                    case MainCommands.cmdSearch:
                        viewModel.CurrentViewModel.SearchAction(this, args);
                        if (args.Handled) return;
                        viewModel.SearchAction(this, args);
                        break;
                        
                    case MainCommands.cmdReset:
                        viewModel.CurrentViewModel.ResetAction(this, args);
                        if (args.Handled) return;
                        viewModel.ResetAction(this, args);
                        break;
                    case MainCommands.cmdReload:
                        viewModel.CurrentViewModel.ReloadAction(this, args);
                        if (args.Handled) return;
                        viewModel.ReloadAction(this, args);
                        break;
                        
                    case MainCommands.cmdNotificationClose:
                        // Unlike `cmdMain`, the extra argument is passed without falling back to
                        // this command, so it may be null here.
                        viewModel.CurrentViewModel.NotificationCloseAction(a, args);
                        if (args.Handled) return;
                        viewModel.NotificationCloseAction(a, args);
                        break;
                        
                    case MainCommands.cmdNotificationMain:
                        viewModel.CurrentViewModel.NotificationMainAction(a, args);
                        if (args.Handled) return;
                        viewModel.NotificationMainAction(a, args);
                        break;
                        
                    case MainCommands.cmdHelp:
                        // Opens a localized string as a URL directly; no view model handler is
                        // consulted.
                        Utils.OpenUrl(LocalizeString.Invoke("msg0607"));
                        break;
                        
                    case MainCommands.cmdSave:
                        viewModel.CurrentViewModel.SaveAction(this, args);
                        if (args.Handled) return;
                        viewModel.SaveAction(this, args);
                        break;

                    case MainCommands.cmdOpenSession:
                        viewModel.CurrentViewModel.OpenSessionAction(this, args);
                        if (args.Handled) return;
                        viewModel.OpenSessionAction(this, args);
                        break;
                        
                    case MainCommands.cmdOpenFile:
                        sender = a == null ? this : a;
                        viewModel.CurrentViewModel.OpenFileAction(sender, args);
                        if (args.Handled) return;
                        viewModel.OpenFileAction(sender, args);
                        break;
                        
                    case MainCommands.cmdReloadSMART:
                        viewModel.CurrentViewModel.ReloadSmartInfoAction(this, args);
                        if (args.Handled) return;
                        viewModel.ReloadSmartInfoAction(this, args);
                        break;

                    case MainCommands.cmdSourceDisconnected:
                        viewModel.CurrentViewModel.SourceDisconnectedAction(this, args);
                        if (args.Handled) return;
                        viewModel.SourceDisconnectedAction(this, args);
                        break;

                    case MainCommands.cmdQuit:
                        // Quit takes one of three paths. While the scanner is busy during a
                        // recovery, the user is asked to confirm. On Yes, both the results view
                        // and the current view are interrupted, and quitting is recorded as the
                        // pending `FinalizationCommand` instead of calling any `QuitAction`.
                        if(Scanner.shared.isBusy && SessionManager.shared.isRecoveringNow)
                        {
                            if (Utils.ShowInterruptMessage(Default_aspx.msg3395) != MessageBoxResult.Yes)
                            {
                                // Any answer other than Yes abandons the quit and leaves the
                                // running operation untouched.
                                return;
                            }
                            viewModel.ResultsViewModel.InterruptCurrentOperation(this, args);
                            viewModel.CurrentViewModel.InterruptCurrentOperation(this, args);
                            Global.Instance.FinalizationCommand = MainCommands.cmdQuit;
                        }
                        else if (Scanner.shared.isBusy && !SessionManager.shared.isRecoveringNow && !(viewModel.CurrentViewModel is StorageResultViewModel))
                        {
                            // Second path: the scanner is busy, no recovery is running, and the
                            // current view is not a `StorageResultViewModel`. Only the results
                            // view is interrupted after confirmation, and quitting is again
                            // deferred through `FinalizationCommand`.
                            if (Utils.ShowInterruptMessage(Default_aspx.msg2781, Default_aspx.msg0868) != MessageBoxResult.Yes)
                            {
                                return;
                            }
                            viewModel.ResultsViewModel.InterruptCurrentOperation(this, args);
                            Global.Instance.FinalizationCommand = MainCommands.cmdQuit;

                        }
                        else
                        {
                            // Reached when the scanner is idle, or when it is busy without a
                            // recovery while a `StorageResultViewModel` is current. The normal
                            // two-step handler chain then runs.
                            viewModel.CurrentViewModel.QuitAction(this, args);
                            if (args.Handled) return;
                            viewModel.QuitAction(this, args);
                        }
                        break;
                        
                    case MainCommands.cmdHome:
                        // Home follows the quit logic but checks only whether the scanner is busy
                        // and the view type, not recovery state. It uses a single confirmation,
                        // and a No answer simply does nothing.
                        sender = a == null ? this : a;
                        if (Scanner.shared.isBusy && !(viewModel.CurrentViewModel is StorageResultViewModel))
                        {
                            if (Utils.ShowInterruptMessage(Default_aspx.msg3395, Default_aspx.msg0868) == MessageBoxResult.Yes)
                            {
                                viewModel.ResultsViewModel.InterruptCurrentOperation(this, args);
                                // Records Home as the pending finalization step, so neither
                                // `HomeAction` handler runs on this path.
                                Global.Instance.FinalizationCommand = MainCommands.cmdHome;
                            }
                        }
                        else
                        {
                            viewModel.CurrentViewModel.HomeAction(sender, args);
                            if (!(args.Handled))
                            {
                                viewModel.HomeAction(sender, args);
                            }
                        }
                        break;
                }
                // Ends handling for every `MainCommands` value, including values not listed in the
                // switch, so the menu check below is never reached for them.
                return;
            }

            // Menu commands do not go through the view model chain; each one maps to a private
            // helper of this class.
            if (parameter is MainMenuCommands)
                switch ((MainMenuCommands)parameter)
                {
                    case MainMenuCommands.mmAbout:
                        AboutAction();
                        break;

                    case MainMenuCommands.mmActivation:
                        ActivationAction();
                        break;

                    case MainMenuCommands.mmAttach:
                        AttachAction();
                        break;

                    case MainMenuCommands.mmLog:
                        LogAction();
                        break;

                    case MainMenuCommands.mmSettings:
                        SettingsAction();
                        break;

                    case MainMenuCommands.mmUnmountResults:
                        UnmountAction();
                        break;

                    case MainMenuCommands.mmUpdate:
                        UpdateAction();
                        break;

                    case MainMenuCommands.mmHelp:
                        break;
                }
        }

        /// <summary>
        /// Keeps a single About window: an already open one owned by the main window is brought to
        /// the front, and a new one is shown modelessly.
        /// </summary>
        private void AboutAction ()
        {
            foreach (var window in Global.Instance.MainWindow.OwnedWindows)
                if (window is AboutWindow)
                {
                    ((AboutWindow) window).Activate ();
                    return;
                }

            var v = new AboutWindow {Owner = Global.Instance.MainWindow};
            v.Show ();
        }

        /// <summary>
        /// Records the menu as the activation source only when no source has been set yet, so an
        /// earlier recorded source is kept.
        /// </summary>
        private void ActivationAction ()
        {
            if (!Telemetry.isSetActivationSource())
            {
                Telemetry.setActivationSource(Telemetry.ActivationSource.MenuActivate);
            }
            

            foreach (var window in Global.Instance.MainWindow.OwnedWindows)
                if (window is ActivationWnd)
                {
                    ((ActivationWnd) window).Activate ();
                    return;
                }
            // Unlike About, a new activation window is shown modally, so this call blocks until it
            // closes.
            new ActivationWnd { Owner = Global.Instance.MainWindow }.ShowDialog();
        }

        /// <summary>
        /// Lets the user pick one or more disk image files and hands all chosen paths to
        /// `Utils.AttachImages`; cancelling the dialog attaches nothing.
        /// </summary>
        private void AttachAction ()
        {
            var ofd = new OpenFileDialog { Multiselect = true };

            var filter = LocalizeString.Invoke("msg3043");
            // Widens the localized filter's extension list in both its description part and its
            // pattern part. Each replacement only takes effect when the localized text contains
            // that exact substring, so translations must keep `, *.vhdx)` and `; *.vhdx`
            // unchanged.
            filter = filter.Replace (", *.vhdx)", ", *.vhdx, *.s01, *.e01, *.l01, *.ex01, *.lx01, *.hdd, *.sparsebundle)");
            filter = filter.Replace ("; *.vhdx", "; *.vhdx; *.s01; *.e01; *.l01; *.ex01; *.lx01; *.hdd; *.sparsebundle");
            // Appends a second localized filter after the extended one; the dialog splits the
            // combined string into its entries.
            filter += LocalizeString.Invoke("msg3044");

            ofd.Filter = filter;

            // `ShowDialog` returns a nullable bool; `GetValueOrDefault` treats both false and null
            // as cancel.
            if (ofd.ShowDialog().GetValueOrDefault())
                Utils.AttachImages (ofd.FileNames);

            ofd = null;
        }

        /// <summary>
        /// Opens the log file with its associated program through the shell.
        /// </summary>
        private void LogAction ()
        {
            try
            {
               Process.Start (new ProcessStartInfo (Logger.logPath ()) {UseShellExecute = true});
            }
            catch (Exception e)
            {
                try
                {
                    // If shell opening throws, an Open With dialog is tried as a fallback.
                    ProcessStartHelper.OpenWithDialog(Logger.logPath(), false);
                }
                catch (Exception)
                {
                    // Shows the first exception's message, not the fallback's, when both attempts
                    // fail.
                    MessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// If a preferences window is already owned by the main window, it returns without
        /// activating it; otherwise it opens a new one modally.
        /// </summary>
        private void SettingsAction ()
        {
            foreach (var window in Global.Instance.MainWindow.OwnedWindows)
                if (window is PreferencesWindow)
                    return;

            var v = new PreferencesWindow { Owner = Global.Instance.MainWindow };
            v.ShowDialog();
        }

        /// <summary>
        /// Unmounts only when a session mount path is set; the toolbar button is refreshed either
        /// way.
        /// </summary>
        private void UnmountAction ()
        {
            if (Mounter.shared.sessionMountPath != null)
                Mounter.shared.unmountSession();

            // Shows the unmount button only while a session is still mounted, for example when
            // the unmount call left a path in place.
            MainToolbar.Instance.UnmountResultsButtonVisible = Mounter.shared.sessionMountPath != null;
        }

        private void UpdateAction ()
        {
            // Runs the update check with its own user interface.
            WinSparkle.win_sparkle_check_update_with_ui();
        }

        #region SideView

        /// <summary>
        /// Routes a selection change through the same two-step chain as `MainCommands`, but with
        /// the caller's args, so the caller can read `Handled` afterward.
        /// </summary>
        public void MainSegmentedControlSelectionChanged(int selectedIndex, HandledEventArgs args)
        {
            viewModel.CurrentViewModel.MainSegmentedControlSelectionChanged(selectedIndex, args);
            if (!(args.Handled))
            {
                viewModel.MainSegmentedControlSelectionChanged(selectedIndex, args);
            }
        }

        #endregion
    }
}
