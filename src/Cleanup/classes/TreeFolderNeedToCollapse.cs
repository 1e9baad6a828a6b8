/*
 * Defers a folder collapse. Request stores the folder, its toggle button and an optional callback.
 * A later Invoke marks the folder collapsed without raising property change, then calls the
 * CollapseFolder handler. The pending state is cleared afterwards whether or not a handler is
 * attached, so each request runs at most once. Reset drops a pending request and re-enables the
 * stored toggle on the UI thread.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DD.Cleanup.classes;

/// <summary>
/// Требуется ли свернуть папку в дереве
/// </summary>
public class TreeFolderNeedToCollapse
{
    public delegate void CollapseFolderHandler(TreeFolderItem sender, ToggleButton toggle = null, System.Action callback = null);

    private bool _isFolderNeedToCollapse;
    private TreeFolderItem _folderToCollapse;
    private ToggleButton _toggle;
    private System.Action _callback;
    public CollapseFolderHandler CollapseFolder;

    public TreeFolderItem FolderToCollapse => _folderToCollapse;

    public bool IsRequested => _isFolderNeedToCollapse;

    public void Reset()
    {
            _folderToCollapse = null;
            _isFolderNeedToCollapse = false;
            _callback = null;
            // Dispatcher.Invoke runs the toggle update synchronously on the WPF UI thread, so
            // Reset can be called from a worker thread.
            Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_toggle != null)
                        _toggle.IsEnabled = true;

                    _toggle = null;
                }, DispatcherPriority.Normal);
        }

    public void Request(TreeFolderItem folderToCollapse, ToggleButton toggle, System.Action callback = null)
    {
        // A null folder is rejected here so that Invoke can dereference _folderToCollapse whenever
        // IsRequested is true.
        if (folderToCollapse == null) throw new ArgumentNullException(nameof(folderToCollapse));

        _folderToCollapse = folderToCollapse;
        _toggle = toggle;
        _isFolderNeedToCollapse = true;
        _callback = callback;
    }

    public void Invoke()
    {
        // The state is set before the handler runs; Invoke without a pending Request changes no
        // folder.
        if (IsRequested)
            _folderToCollapse.SetExpandedWithOutPropertyChanged(false);
        if (IsRequested && CollapseFolder != null)
            CollapseFolder(_folderToCollapse, _toggle, _callback);

        // Clearing happens only after the handler returns, so the handler still sees the request
        // as pending.
        _isFolderNeedToCollapse = false;
        _folderToCollapse = null;
        _toggle = null;
        _callback = null;
    }
}
