/*
 * Decides whether a tree row's CheckBox is enabled, reading only the first bound value, which must
 * be a CheckBox whose DataContext is the TreeItem. Files, symlinks and synced folders qualify
 * unless they have errors, are hidden not-filtered nodes, or lie under the recycle-bin path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DD.Cleanup.classes {
    /// <summary>
    /// Determines whether a CheckBox will show or hide depending on given conditions.
    /// </summary>
    internal class IsCheckEnabledConverter : IMultiValueConverter {
        public object Convert(object[] checkbox, Type type,
            object parameter, System.Globalization.CultureInfo culture) {

            if (!((checkbox[0] as CheckBox).DataContext is TreeItem item)) {
                return false;
            }

            if ((!item.IsFile && !item.IsSymLink && !item.IsSynced) || item.HasError || (item.IsNotFilteredNode && !item.Tree.BuilderParameters.ShowFilteredObjects))
                return false;

            // This is a case-insensitive prefix match, so with a recycle-bin path of D:\Bin both
            // D:\bin\a.txt and D:\Bin itself are blocked.
            if (!item.IsNotFilteredNode && !string.IsNullOrEmpty(item.Tree.BuilderParameters.RecycleBinPath) && item.Path.StartsWith(item.Tree.BuilderParameters.RecycleBinPath, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            // Not-filtered nodes are tested by their parent's path instead of their own.
            if (item.IsNotFilteredNode && !string.IsNullOrEmpty(item.Tree.BuilderParameters.RecycleBinPath) && item._parent.Path.StartsWith(item.Tree.BuilderParameters.RecycleBinPath, StringComparison.OrdinalIgnoreCase)) {
                return false;
            }

            return true;
        }

        public object[] ConvertBack(object o, Type[] type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
