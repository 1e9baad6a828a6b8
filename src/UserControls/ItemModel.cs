/*
 * Contract for a hierarchical data source; GetChildren accepts a null parent, while HasChildren
 * does not.
 */
using System.Collections;

namespace DD.UserControls
{
    public interface ItemModel
    {
        IEnumerable GetChildren(object? parent);
        bool HasChildren(object parent);
    }
}
