/*
 * A one-shot flag asking for the tree's display-by column style to be reapplied. Invoke calls the
 * handler only when requested, then clears the flag.
 */
namespace DD.Cleanup.classes;

/// <summary>
/// Требуется ли изменить стиль сколнки в строке дерева
/// </summary>
public class TreeNeedToChangeDisplayBy
{
    public delegate void ChangeDisplayByHandler();

    private bool _isNeedToChangeDisplayBy;

    public ChangeDisplayByHandler ChangeDisplayBy;

    public bool IsRequested => _isNeedToChangeDisplayBy;

    public void Reset()
    {
            _isNeedToChangeDisplayBy = false;
        }

    public void Request()
    {
        _isNeedToChangeDisplayBy = true;
    }

    public void Invoke()
    {
        // Repeated Requests before Invoke collapse into a single handler call.
        if (IsRequested && ChangeDisplayBy != null)
            ChangeDisplayBy();

        _isNeedToChangeDisplayBy = false;
    }
}
