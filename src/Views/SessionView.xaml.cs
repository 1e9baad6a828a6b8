/*
 * Code-behind for the saved-scan-sessions view, working on the session the view model marks as
 * selected. Continue and open buttons send commands through the global main command, and the mount
 * button goes to the view model. Saving copies the selected session file to a user-chosen .ddscan
 * path, shows a progress overlay during the copy, repoints the session record to the copy and
 * reloads it. Deleting asks for confirmation, removes the session file and its record, and
 * refreshes the recent-sessions list.
 */
using DD.classes;
using Strings = DD.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DD.Views
{
    public partial class SessionView : BaseView
    {
        private ViewModels.SessionViewModel _viewModel;

        public SessionView()
        {
            InitializeComponent();
        }


        ViewModels.SessionViewModel ViewModel
        {
            get
            {
                // Cached on first access, like the view model lookup in the other views.
                _viewModel ??= (ViewModels.SessionViewModel)DataContext;
                return _viewModel;
            }
        }

        private void BtnSessionMenu_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void BtnSessionMenu_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnMountImg_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnContinueSession_Click(object sender, RoutedEventArgs e)
        {
            Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdLoadSession);
        }

        private void OpenSession_Click(object sender, RoutedEventArgs e)
        {
            Global.Instance.MainCommand.Execute(Commands.MainCommands.cmdOpenSession);
        }

        private async void btnSaveClick(object sender, RoutedEventArgs e)
        {
            SessionInfo SelectedSession = ViewModel.SelectedSession;
            // Saving needs both a selected session and an existing session file; otherwise the
            // click does nothing.
            if (SelectedSession != null && File.Exists(SelectedSession.SessionFile))
            {
                Microsoft.Win32.SaveFileDialog SFD = new Microsoft.Win32.SaveFileDialog();
                SFD.Filter = "DiskDrill Scan (*.ddscan)|*.ddscan";

                DateTime now = DateTime.Now;
                now = SelectedSession.DateTime;
                String localeTime = CultureInfo.InstalledUICulture.DateTimeFormat.ShortTimePattern;
                // Builds the default file name from the session's own date; for example, 5 March
                // at 14:30 under an "HH:mm" short time pattern in an English culture gives
                // "March-05 14:30", and the colon is then replaced to give "March-05 14_30".
                String str = now.ToString("MMMM-dd " + localeTime);
                str = str.Replace(":", "_");
                SFD.FileName = DDCore.DiskInfo.fixFileName(SelectedSession.DiskName + " " + str) + ".ddscan";
                bool? flag = SFD.ShowDialog();
                if (flag.GetValueOrDefault())
                {
                    try
                    {
                        long fileLength = (new FileInfo(SelectedSession.SessionFile)).Length;
                        ulong freeBytesAvailable = 0UL;
                        // Measures the free space on the destination directory's drive, which is
                        // compared with the size of the source session file.
                        FSObjectBase.DriveFreeBytes(Path.GetDirectoryName(SFD.FileName), out freeBytesAvailable);

                         if ((ulong)fileLength > freeBytesAvailable)
                        {
                            CustomMessageBoxWindow CMB = new CustomMessageBoxWindow(Strings.Default_aspx.msg0369, Strings.Default_aspx.msg0150, MessageBoxButton.YesNo, MessageBoxImage.Exclamation)
                            {
                                YesButtonText = Strings.Default_aspx.msgyes,
                                NoButtonText = Strings.Default_aspx.msgno
                            };
                            CMB.ShowDialog();

                            // Choosing Yes restarts the whole handler, reopening the save dialog
                            // so another location can be chosen; either way this attempt ends.
                            if (CMB.Result == MessageBoxResult.Yes)
                            {
                                btnSaveClick(sender, e);
                            }
                            return;
                        }

                        String savePath = SFD.FileName;

                        // Forces the .ddscan extension, so "scan.bak" becomes "scan.ddscan" before
                        // the existence checks below.
                        if (Path.GetExtension(savePath) != ".ddscan")
                        {
                            savePath = Path.ChangeExtension(savePath, ".ddscan");
                        }


                        // Saving onto the session's own file or onto an existing file returns
                        // without copying or showing anything.
                        if (savePath == SelectedSession.SessionFile)
                        {
                            return;
                        }

                        if (File.Exists(savePath))
                        {
                            return;
                        }

                        Global.Instance.ProgressCaption = Strings.Default_aspx.msg0453;
                        Global.Instance.OverlayVisible = true;
                        Global.Instance.WindowProgressVisible = true;
                        Global.Instance.WindowProgressIsIndeterminate = true;

                        using (FileStream SourceStream = File.Open(SelectedSession.SessionFile, FileMode.Open))
                        {
                            try
                            {
                                using (FileStream DestinationStream = File.Create(savePath))
                                {
                                    await SourceStream.CopyToAsync(DestinationStream);
                                }
                            }
                            catch
                            {
                                // Removes a partially written copy, then rethrows so the outer
                                // catch closes the progress overlay and reports the error.
                                File.Delete(savePath);
                                throw;
                            }


                            Global.Instance.CloseProgressWindow();

                            // From here the session record points at the new copy rather than the
                            // original file.
                            SelectedSession.SessionFile = savePath;

                            SessionHelper.SaveSession(SelectedSession);
                            ViewModel.LoadSessionInfo(SelectedSession);
                        }
                    }
                    catch (Exception ex)
                    {
                        Global.Instance.CloseProgressWindow();
                        Console.WriteLine("Save session error:" + ex.Message);
                        MessageBox.Show(Global.Instance.MainWindow, ex.Message, Strings.Default_aspx.msgerror, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // The recent list is reloaded after any failure so it matches what is on
                        // disk.
                        ViewModel.ReloadRecentSessions();
                    }
                }
            }
        }



        private void btnDeleteClick(object sender, RoutedEventArgs e)
        {
            CustomMessageBoxWindow cmb = new CustomMessageBoxWindow(Strings.Default_aspx.msg2912, Strings.Default_aspx.msg2911, MessageBoxButton.YesNo, MessageBoxImage.Exclamation)
            {
                YesButtonText = Strings.Default_aspx.msgyes,
                NoButtonText = Strings.Default_aspx.msgno
            };
            cmb.ShowDialog();

            if (cmb.Result != MessageBoxResult.Yes) return;

            SessionInfo SelectedSession = ViewModel.SelectedSession;
            if (SelectedSession != null)
            {
                try
                {
                    if (File.Exists(SelectedSession.SessionFile))
                    {
                        // If the file cannot be deleted, the error is shown and the session record
                        // is kept, so the list still shows it.
                        File.Delete(SelectedSession.SessionFile);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Global.Instance.MainWindow, ex.Message, Strings.Default_aspx.msgerror, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // The record is removed and the selection cleared before the list is reloaded, so
                // the deleted session does not stay selected.
                SessionHelper.RemoveSession(SelectedSession);
                ViewModel.SelectedSession = null;
                ViewModel.ReloadRecentSessions();
            }
        }

        private void btnAttemptToMount_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AttemptMountButtonAction();
        }
    }
}
