/*
 * Holds static helpers that the WPF windows call: running work on the dispatcher thread, looking
 * up theme resources by key, and showing CustomMessageBoxWindow dialogs. Display names for
 * FileGroupType and ScanType come from words matched inside their enum names. Other helpers launch
 * Explorer or the default browser. SaveSession ties several parts together: it sets the Save
 * activity on Global, asks SessionManager to write the file, then returns to the UI thread to log
 * the duration, record the entry through SessionHelper, and clear the activity before calling
 * onDone. The Explorer, browser and Quick access helpers catch exceptions and log them through
 * Logger instead of throwing.
 */
using DD.Resources.Strings;
using DDCore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace DD.classes
{
    /// <summary>
    /// App-wide helpers: UI-thread dispatch, theme resource lookup, names for file groups and scan
    /// types, Explorer and browser calls, message boxes, and session save/reset.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// With no WPF Application at all this reports true, which keeps ExecuteActionInMainThread
        /// from touching a dispatcher that does not exist.
        /// </summary>
        public static bool IsMainThread => Application.Current == null || Application.Current.Dispatcher.CheckAccess();

        /// <summary>
        /// Runs the action at once on the UI thread, else waits for the UI thread to run it.
        /// </summary>
        public static void ExecuteActionInMainThread(Action action)
        {
            // Dispatcher.Invoke blocks the calling thread until the UI thread has run the action,
            // and rethrows any exception the action throws in that caller.
            if (IsMainThread)
                action();
            else
                Application.Current.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Searches the application's resources, merged dictionaries included; gives null when the
        /// key is absent or there is no Application.
        /// </summary>
        public static object FindObjectResourceByName(string key) => Application.Current?.TryFindResource(key);

        public static ImageSource FindImageByName(string key) => FindObjectResourceByName(key) as ImageSource;

        public static Brush FindColorByName(string key)
        {
            object o = FindObjectResourceByName(key);
            // A theme entry may be stored as a Color or as a Brush. A Color is wrapped in a new
            // SolidColorBrush on each call, and any value that is neither gives null.
            return o is Color c ? new SolidColorBrush(c) : o as Brush;
        }

        /// <summary>
        /// Gives null for gradient or image brushes as well as for missing keys, since only a
        /// SolidColorBrush survives the cast.
        /// </summary>
        public static SolidColorBrush FindSolidBrushByName(string key) => FindColorByName(key) as SolidColorBrush;

        public static string FileGroupTypeToString(FileGroupType type)
        {
            // Matches words inside the lowercased enum name rather than exact members, so the
            // order of the tests decides overlaps: a name containing both "all" and "video" maps
            // to "All files". The returned strings are also the cases GetFilterActiveIcon switches
            // on, so renaming one here changes the icon lookup too.
            string n = type.ToString().ToLower();
            if (n.Contains("all")) return "All files";
            if (n.Contains("pict") || n.Contains("image")) return "Pictures";
            if (n.Contains("video")) return "Video";
            if (n.Contains("audio") || n.Contains("music") || n.Contains("sound")) return "Audio";
            if (n.Contains("doc") || n.Contains("text")) return "Documents";
            if (n.Contains("arch")) return "Archives";
            return "Other";
        }

        /// <summary>
        /// The icon of a file group, shown on the filter button while that group filters the list.
        /// </summary>
        public static ImageSource GetFilterActiveIcon(FileGroupType type)
        {
            // Switches on the display name, so every group that maps to "Other" gets
            // FileIconOther. A resource key missing from the theme yields a null image.
            switch (FileGroupTypeToString(type))
            {
                case "Pictures": return FindImageByName("FileIconPictures");
                case "Video": return FindImageByName("FileIconVideo");
                case "Audio": return FindImageByName("FileIconAudio");
                case "Documents": return FindImageByName("FileIconDocument");
                case "Archives": return FindImageByName("FileIconArchive");
                case "All files": return FindImageByName("SideBarStorageIcon");
                default: return FindImageByName("FileIconOther");
            }
        }

        public static string ScanTypeToString(ScanType type)
        {
            string n = type.ToString().ToLower();
            // Tests substrings of the lowercased name in order, as FileGroupTypeToString does. A
            // member matching none of them is shown by its raw enum name; stLost, for example,
            // stays "stLost".
            if (n.Contains("quick") || n.Contains("simple")) return "Quick Scan";
            if (n.Contains("deep") || n.Contains("thorough")) return "Deep Scan";
            if (n.Contains("all") || n.Contains("smart")) return "All recovery methods";
            return type.ToString();
        }

        /// <summary>
        /// Short count for the side menu: 999, 1.2K, 3.4M, 5.6B.
        /// </summary>
        public static string ToKMB(ulong num)
        {
            // Divides in floating point and formats with at most one decimal in the current
            // culture. 1234 gives "1.2K" (or "1,2K" where the comma is the decimal separator), and
            // 999999 gives "1000K", because the threshold is chosen before rounding.
            if (num >= 1000000000) return (num / 1000000000D).ToString("0.#") + "B";
            if (num >= 1000000) return (num / 1000000D).ToString("0.#") + "M";
            if (num >= 1000) return (num / 1000D).ToString("0.#") + "K";
            return num.ToString();
        }

        public static void OpenUrl(string url)
        {
            try
            {
                // UseShellExecute hands the URL to the shell, which opens it with the registered
                // handler. Without it the process start treats the URL as an executable name and
                // fails.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logger.Info("OpenUrl {0}: {1}", url, ex.Message);
            }
        }

        public static void SelectInExplorer(string path)
        {
            try
            {
                // The quotes keep paths with spaces intact; /select makes Explorer open the parent
                // folder with this item highlighted.
                Process.Start("explorer.exe", $"/select,\"{path}\"");
            }
            catch (Exception ex)
            {
                Logger.Info("SelectInExplorer {0}: {1}", path, ex.Message);
            }
        }

        public static void ShowInExplorer(string path)
        {
            try
            {
                Process.Start("explorer.exe", $"\"{path}\"");
            }
            catch (Exception ex)
            {
                Logger.Info("ShowInExplorer {0}: {1}", path, ex.Message);
            }
        }

        public static bool IsDirectoryWritable(string path)
        {
            try
            {
                // Creates a randomly named file with a one-byte buffer and DeleteOnClose, so the
                // probe removes its file when the handle closes. Any failure, including a missing
                // folder or a null path, counts as not writable.
                using (File.Create(Path.Combine(path, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The last name in a local or UNC path; a root such as "C:\" is returned as it is.
        /// </summary>
        public static string GetDirectoryNameUNC(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            // Trailing separators are trimmed first so that "D:\Photos\" yields "Photos". For
            // "C:\" the trimmed "C:" has no name part, so the original path comes back unchanged.
            string name = Path.GetFileName(path.TrimEnd('\\', '/'));
            return string.IsNullOrEmpty(name) ? path : name;
        }

        /// <summary>
        /// The folders pinned to Explorer's Quick access, read through the shell; stops early when
        /// the token is cancelled.
        /// </summary>
        public static List<CustomFolder> GetQuickAccesFolders(CancellationTokenSource cancelToken)
        {
            var list = new List<CustomFolder>();
            try
            {
                // Uses late-bound COM through the Shell.Application ProgID, with dynamic calls for
                // every member. Any COM failure lands in the catch, which returns the folders
                // gathered so far.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
                dynamic folder = shell.NameSpace("shell:::{679f85cb-0220-4080-b29b-5540cc05aab6}");
                foreach (dynamic item in folder.Items())
                {
                    // The token is checked once per item, so a cancelled request returns a partial
                    // list rather than an empty one.
                    if (cancelToken != null && cancelToken.IsCancellationRequested) break;
                    string path = item.Path;
                    // Skips entries that are not folders and folders that no longer exist on disk.
                    if (!item.IsFolder || !Directory.Exists(path)) continue;
                    // Each listed folder keeps the same token that was passed in.
                    list.Add(new CustomFolder { Label = item.Name, FullPath = path, Deletable = false, IsQuickAccess = true, CancelToken = cancelToken });
                }
            }
            catch (Exception ex)
            {
                Logger.Info("GetQuickAccesFolders: {0}", ex.Message);
            }
            return list;
        }

        /// <summary>
        /// True when the protection service runs or was started on request; declining or a failed
        /// start gives false.
        /// </summary>
        public static bool CheckServiceVailtActivity()
        {
            // When the service flag is already set this returns at once, without showing any
            // dialog.
            if (DisksEnumerator.shared.isVaultServiceActive) return true;
            var win = new CustomMessageBoxWindow(Default_aspx.msg0846, Default_aspx.msg0847, MessageBoxButton.YesNo, MessageBoxImage.Warning)
            { YesButtonText = Default_aspx.msgyes, NoButtonText = Default_aspx.msgno };
            win.ShowDialog();
            // Any result other than Yes, closing the dialog included, counts as declining.
            if (win.Result != MessageBoxResult.Yes) return false;
            // If activation fails, a second warning with only an OK button is shown before false
            // is returned.
            if (DisksEnumerator.shared.activateVaultService()) return true;
            new CustomMessageBoxWindow(Default_aspx.msg0848, Default_aspx.msg0847, MessageBoxButton.OK, MessageBoxImage.Warning) { OkButtonText = Default_aspx.msgok }.ShowDialog();
            return false;
        }

        /// <summary>
        /// Switches the disk between read-only and writable.
        /// </summary>
        public static void SetReadOnlyDisk(DiskInfoWrapper disk)
        {
            if (disk == null) return;
            // Asks for the opposite of the wrapper's current IsReadOnly. A refusal is only logged
            // and nothing is shown to the user.
            if (!disk.dInfo.setReadOnly(!disk.IsReadOnly))
            {
                Logger.Info("Can't change read-only mode of {0}", disk.dInfo.label);
            }
        }

        public static MenuItem MenuItemWithTag(ContextMenu menu, int tag)
        {
            // Tags are compared in their string form, so a Tag holding the string "3" or the int 3
            // both match tag 3. Items that are not MenuItem, such as separators, are skipped.
            return menu.Items.OfType<MenuItem>().FirstOrDefault(m => m.Tag?.ToString() == tag.ToString());
        }

        public static void CloseAllMessageBoxes()
        {
            // ToList takes a snapshot first, because closing a window removes it from
            // Application.Windows while the loop would still be enumerating that collection.
            foreach (var w in Application.Current.Windows.OfType<CustomMessageBoxWindow>().ToList())
                w.Close();
        }

        public static void CloseAllPopups()
        {
            // Each open popup hosts its content in its own HwndSource, and the parent of that
            // source's root visual is the Popup itself. Clearing IsOpen on each one closes it.
            foreach (var popup in PresentationSource.CurrentSources.OfType<HwndSource>()
                .Select(s => s.RootVisual).OfType<FrameworkElement>().Select(f => f.Parent).OfType<Popup>().ToList())
                popup.IsOpen = false;
        }

        /// <summary>
        /// Closes every window except the main one.
        /// </summary>
        public static void CloseAllWindows()
        {
            // Compares each window against MainWindow, so when MainWindow is null every window is
            // closed, whichever window is treated as the main one.
            foreach (var w in Application.Current.Windows.OfType<Window>().Where(w => w != Application.Current.MainWindow).ToList())
                w.Close();
        }

        /// <summary>
        /// Asks whether to interrupt the running job; Yes means interrupt.
        /// </summary>
        public static MessageBoxResult ShowInterruptMessage(string text, string caption = null)
        {
            // Making the main window the owner keeps the dialog above it; a null caption becomes
            // an empty title.
            var win = new CustomMessageBoxWindow(text, caption ?? "", MessageBoxButton.YesNo, MessageBoxImage.Question)
            {
                YesButtonText = Default_aspx.msgyes,
                NoButtonText = Default_aspx.msgno,
                Owner = Application.Current.MainWindow
            };
            win.ShowDialog();
            return win.Result;
        }

        /// <summary>
        /// Saves the loaded session to the path (by default its own file or the disk's autosave
        /// file), records it in the recent sessions and then calls onDone with the error or null.
        /// </summary>
        public static void SaveSession(string path, EventHandler onDone)
        {
            // A null path selects the current session's own file first, then the selected disk's
            // autosave file. With neither, onDone receives a string error as its sender and no
            // save starts.
            if (path == null)
            {
                path = SessionManager.shared.currentSaveFilename;
                if (path == null && DisksEnumerator.shared.selected != null)
                    path = DisksEnumerator.shared.selected.autosavedScanFileName;
            }
            if (path == null)
            {
                onDone?.Invoke("no session file", EventArgs.Empty);
                return;
            }
            DateTime begin = DateTime.Now;
            // The Save flag is set before the asynchronous save and cleared in the completion,
            // whether the save succeeded or failed.
            Global.Instance.AciveProcesses |= ProcessActivity.Save;
            // The filter lambda returns true for every range it is given. The completion body is
            // wrapped in ExecuteActionInMainThread so that it runs on the UI thread, whatever
            // thread calls it back.
            SessionManager.shared.saveSession(path, (range) => true, (complete) =>
            {
                ExecuteActionInMainThread(() =>
                {
                    // A null completion value means success. Any other value is logged and passed
                    // to onDone as its sender.
                    if (complete == null)
                    {
                        WriteToLogCompleteTime(begin, "Save session complete");
                        // The recent-session entry is recorded only after a successful write, so a
                        // failed save leaves the list as it was.
                        SessionHelper.SaveCurrentSession();
                    }
                    else
                    {
                        Logger.Info("Save session {0}: {1}", path, (object)complete);
                    }
                    Global.Instance.CompleteProcess(ProcessActivity.Save);
                    onDone?.Invoke(complete, EventArgs.Empty);
                });
            });
        }

        public static void ResetSession()
        {
            SessionManager.shared.reset();
        }

        public static void AttachImage(string path)
        {
            // A failure is only logged; the caller gets no result.
            if (!DisksEnumerator.shared.attachImage(path))
            {
                Logger.Info("Can't attach image {0}", path);
            }
        }

        public static void AttachImages(string[] paths)
        {
            // Attaches each path in turn, and one failure does not stop the rest; a null array
            // throws.
            foreach (var path in paths)
                AttachImage(path);
        }

        /// <summary>
        /// Applies the settings the engine keeps in statics after they were changed.
        /// </summary>
        public static void ChangeAppStatic()
        {
            // Verbose logging is on only when the registry value is exactly 1; a missing value
            // defaults to 0.
            Logger.IsVerbose = RegistryHelper.GetIntValue("MonitoringVerbosity", 0) == 1;
            SessionManager.adaptiveIgnoreDirStructure = Global.Instance.UseAdaptiveIgnoreStructure;
        }

        public static void WriteToLogCompleteTime(DateTime begin, string text)
        {
            // Logs the elapsed TimeSpan in its default form, for example "Save session complete:
            // 00:00:02.5000000".
            Logger.Info("{0}: {1}", text, DateTime.Now - begin);
        }
    }
}
