using System.Windows;
using System.Windows.Media;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Searches the visual tree.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// The first descendant of type T (depth first), or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;
                if (FindVisualChild<T>(child) is { } deeper)
                    return deeper;
            }
            return null;
        }
    }
}
