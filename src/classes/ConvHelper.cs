/*
 * Finds the nearest visual ancestor of type T, starting at the parent so obj itself is never
 * returned, and returns null when no ancestor matches.
 */
using System.Windows;
using System.Windows.Media;

namespace DD.classes
{
    public static class ConvHelper
    {
		public static T FindAncestor<T>(this DependencyObject obj) where T : DependencyObject
		{
			DependencyObject parent = VisualTreeHelper.GetParent(obj);
			while (parent != null && !(parent is T))
				parent = VisualTreeHelper.GetParent(parent);
			return (T)parent;
		}
	}
}
