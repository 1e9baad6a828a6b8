/*
 * Holds the comparer currently used to order the tree.
 */
namespace DD.Cleanup.classes;

public class TreeSortParameters
{
    public TreeComparer CurrentComparer;
}
