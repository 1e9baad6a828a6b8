/*
 * A one-shot flag asking for the tree to reapply the show-filtered-objects setting. Invoke runs
 * the handler at most once per Request and always clears the flag, even when no handler is set.
 */
namespace DD.Cleanup.classes;

/// <summary>
/// Требуется ли изменить таблицу в дереве
/// </summary>
public class TreeNeedToChangeShowFilteredObjects
{
    public delegate void ChangeShowFilteredObjectsHandler();

    private bool _isNeedToChangeShowFilteredObjects;

    public ChangeShowFilteredObjectsHandler ChangeShowFilteredObjects;

    public bool IsRequested => _isNeedToChangeShowFilteredObjects;

    public void Reset()
    {
            _isNeedToChangeShowFilteredObjects = false;
        }

    public void Request()
    {
        _isNeedToChangeShowFilteredObjects = true;
    }

    public void Invoke()
    {
        if (IsRequested && ChangeShowFilteredObjects != null)
            ChangeShowFilteredObjects();

        _isNeedToChangeShowFilteredObjects = false;
    }
}
