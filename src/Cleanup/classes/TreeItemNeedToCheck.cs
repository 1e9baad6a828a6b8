/*
 * Defers a check-state change on a tree item. Request stores the item and both flags, and Invoke
 * passes them once to the CheckItem handler. Reset and Invoke clear only the item and the pending
 * flag; the two booleans are overwritten by the next Request.
 */
namespace DD.Cleanup.classes;

/// <summary>
/// Требуется ли отметить папку в дереве
/// </summary>
public class TreeItemNeedToCheck
{
    public delegate void CheckFolderHandler(TreeItem sender, bool isChecked, bool fromIndeterminatState);

    private bool _isItemNeedToCheck;
    private bool _isChecked;
    private bool _fromIndeterminatState;
    private TreeItem _itemToCheck;

    public CheckFolderHandler CheckItem;

    public TreeItem ItemToCheck => _itemToCheck;

    public void Reset()
    {
        _itemToCheck = null;
        _isItemNeedToCheck = false;
    }

    public bool IsRequested => _isItemNeedToCheck;

    public void Request(TreeItem itemToCheck, bool isChecked, bool fromIndeterminatState)
    {
        // Rejecting null keeps CheckItem from ever receiving a null item.
        if (itemToCheck == null) throw new ArgumentNullException(nameof(itemToCheck));

        _itemToCheck = itemToCheck;
        _isItemNeedToCheck = true;
        _isChecked = isChecked;
        _fromIndeterminatState = fromIndeterminatState;
    }

    public void Invoke()
    {
        // Without a handler the request is simply discarded.
        if (IsRequested && CheckItem != null)
            CheckItem(_itemToCheck, _isChecked, _fromIndeterminatState);

        _isItemNeedToCheck = false;
        _itemToCheck = null;
    }
}
