/*
 * Defers a folder expansion with the same Request/Invoke/Reset cycle as the collapse request.
 * Request stores the folder, toggle and callback. Invoke marks the folder expanded without raising
 * property change, then calls ExpandFolder if it is set. All pending state is then cleared, so
 * each request runs at most once. Reset drops the request and re-enables the stored toggle on the
 * UI thread.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DD.Cleanup.classes;

/// <summary>
/// Требуется ли развернуть папку в дереве
/// </summary>
public class TreeFolderNeedToExpand
{
    public delegate void ExpandItemHandler(TreeFolderItem folderToExpand,
                                           ToggleButton toggle = null,
                                           bool expandAll = false,
                                           System.Action callback = null);

    private bool _isFolderNeedToExpand;
    private ToggleButton _toggle;
    private System.Action _callback;
    private TreeFolderItem _folderToExpand;
    public ExpandItemHandler ExpandFolder;

    public TreeFolderItem FolderToExpand => _folderToExpand;

    public bool IsRequested => _isFolderNeedToExpand;

    public void Reset()
    {
            _folderToExpand = null;
            _isFolderNeedToExpand = false;
            _callback = null;
            // The toggle is touched inside Dispatcher.Invoke because WPF controls must be changed
            // on their owning thread.
            Application.Current.Dispatcher.Invoke(() =>
               {
                   if (_toggle != null)
                       _toggle.IsEnabled = true;

                   _toggle = null;
               }, DispatcherPriority.Normal);
        }

    public void Request(TreeFolderItem folderToExpand, ToggleButton toggle, System.Action callback = null)
    {
        if (folderToExpand == null) throw new ArgumentNullException(nameof(folderToExpand));

        _folderToExpand = folderToExpand;
        _toggle = toggle;
        _callback = callback;
        _isFolderNeedToExpand = true;
    }

    public void Invoke()
    {
        // Runs before the IsRequested check and is skipped when no folder is pending.
        _folderToExpand?.SetExpandedWithOutPropertyChanged(true);
        if (IsRequested && ExpandFolder != null)
            ExpandFolder(_folderToExpand, _toggle, callback: _callback);

        _isFolderNeedToExpand = false;
        _folderToExpand = null;
        _toggle = null;
        _callback = null;
    }
}
