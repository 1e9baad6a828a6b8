/*
 * Shows the Windows API Code Pack folder-picker dialog and returns the chosen folder path, or null
 * when the user cancels. When a root is given, the dialog opens there and a FolderChanging handler
 * cancels navigation to any folder whose path does not begin with that root.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows;

namespace DD.classes
{
    public class FolderBrowser
    {
        /// <summary>
        /// Static, so the root from the latest Show call is the one the navigation check uses.
        /// </summary>
        private static string _root;

        private static void Dlg_FolderChanging(object sender, CommonFileDialogFolderChangeEventArgs e)
        {
            if (e.Folder != _root && !e.Folder.StartsWith(_root))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// When both path and root are non-empty, root wins as the starting folder, because it is
        /// assigned after path.
        /// </summary>
        public static string Show(Window parent, string caption, string path = null, string root = null)
        {
            _root = root;
            var dlg = new CommonOpenFileDialog();

            if (path != null && path.Length > 0) dlg.InitialDirectory = path;

            dlg.IsFolderPicker = true;          
            dlg.AllowNonFileSystemItems = false;
            dlg.Multiselect = false;
            dlg.Title = caption;
            dlg.EnsurePathExists = true;

            if(root != null && root.Length > 0)
            {
                dlg.InitialDirectory = root;
                dlg.FolderChanging += Dlg_FolderChanging;
            }

            if (dlg.ShowDialog(parent) == CommonFileDialogResult.Ok)
            {
                return dlg.FileName;
            }
            else
            {
                return null;
            }
        }
    }
}
