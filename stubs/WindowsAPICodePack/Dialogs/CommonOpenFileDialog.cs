// Stands in for the Windows API Code Pack common open dialog: it hands on to the WinForms
// FolderBrowserDialog (folder picker) or OpenFileDialog.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None = 0, Ok = 1, Cancel = 2 }

    public class CommonFileDialogFolderChangeEventArgs : CancelEventArgs
    {
        public CommonFileDialogFolderChangeEventArgs(string folder) { Folder = folder; }

        public string Folder { get; private set; }
    }

    public class CommonOpenFileDialog
    {
        public string InitialDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
        public bool Multiselect { get; set; }
        public string Title { get; set; }
        public bool EnsurePathExists { get; set; }
        public string FileName { get; private set; }

        /// <summary>
        /// The WinForms dialogs report no navigation, so the chosen folder is offered here instead;
        /// a cancelled folder opens the dialog again.
        /// </summary>
        public event EventHandler<CommonFileDialogFolderChangeEventArgs> FolderChanging;

        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            var owner = ownerWindow == null ? null : new Owner(new WindowInteropHelper(ownerWindow).Handle);
            while (true)
            {
                string chosen;
                if (IsFolderPicker)
                {
                    using (var dlg = new WinForms.FolderBrowserDialog { Description = Title, UseDescriptionForTitle = true, InitialDirectory = InitialDirectory ?? "" })
                    {
                        if (dlg.ShowDialog(owner) != WinForms.DialogResult.OK) return CommonFileDialogResult.Cancel;
                        chosen = dlg.SelectedPath;
                    }
                }
                else
                {
                    using (var dlg = new WinForms.OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory ?? "", Multiselect = Multiselect, CheckPathExists = EnsurePathExists })
                    {
                        if (dlg.ShowDialog(owner) != WinForms.DialogResult.OK) return CommonFileDialogResult.Cancel;
                        chosen = dlg.FileName;
                    }
                }
                var args = new CommonFileDialogFolderChangeEventArgs(IsFolderPicker ? chosen : System.IO.Path.GetDirectoryName(chosen));
                FolderChanging?.Invoke(this, args);
                if (!args.Cancel)
                {
                    FileName = chosen;
                    return CommonFileDialogResult.Ok;
                }
            }
        }

        private sealed class Owner : WinForms.IWin32Window
        {
            public Owner(IntPtr handle) { Handle = handle; }

            public IntPtr Handle { get; private set; }
        }
    }
}
