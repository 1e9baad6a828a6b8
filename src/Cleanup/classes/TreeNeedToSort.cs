/*
 * Defers a tree sort by column name. Request validates and stores the column, and Invoke passes it
 * once to SortTree. Reset and Invoke both restore the empty column name and clear the pending
 * flag.
 */
namespace DD.Cleanup.classes;

/// <summary>
/// Требуется ли отсортировать дерево
/// </summary>
public class TreeNeedToSort
{
    public delegate void TreeSortHandler(string columnName);

    private string _columnName = string.Empty;
    private bool _isNeedToSort;

    public TreeSortHandler SortTree;

    public string Sender => _columnName;

    public bool IsRequested => _isNeedToSort;

    public void Reset()
    {
            _isNeedToSort = false;
            _columnName = string.Empty;
        }

    public void Request(string columnName)
    {
        // Null, empty and whitespace-only names throw, so SortTree never receives a blank column.
        if (string.IsNullOrWhiteSpace(columnName)) throw new ArgumentException($"Имя колонки сортировки не может быть пустым", nameof(columnName));

        _columnName = columnName;
        _isNeedToSort = true;
    }

    public void Invoke()
    {
        if (IsRequested && SortTree != null)
            SortTree(_columnName);

        // A second Request before Invoke replaces the column, and only the last one is sorted.
        _isNeedToSort = false;
        _columnName = string.Empty;
    }
}
