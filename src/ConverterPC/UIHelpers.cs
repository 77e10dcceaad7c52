/*
 * Element-tree search helpers: hit-testing a point, walking up to the nearest ancestor of a type,
 * or walking down depth-first to the first descendant of a type.
 */
using System.Windows;
using System.Windows.Media;

namespace ConverterPC
{
    public static class UIHelpers
    {
        /// <summary>
        /// The T under the point of reference, or null
        /// </summary>
        public static T TryFindFromPoint<T>(this UIElement reference, Point point) where T : DependencyObject
        {
            // Gives null when nothing under point is hit-test visible; the hit element itself is
            // checked before its ancestors.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element is T found)
            {
                return found;
            }
            return element?.TryFindParent<T>();
        }

        /// <summary>
        /// The nearest T above child
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // The starting element is never returned; the walk ends at the root, where GetParent
            // gives null.
            DependencyObject parent = GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first T below parent in the visual tree
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            // The search is depth-first in child order, so a match deep under the first child wins
            // over a direct second child.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? child.FindVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            // VisualTreeHelper.GetParent accepts only Visual and Visual3D objects, so other
            // elements, such as content elements, use their logical parent.
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(child);
            }
            return LogicalTreeHelper.GetParent(child);
        }
    }
}
