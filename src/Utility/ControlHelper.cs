/*
 * Searches the WPF visual tree depth first for the first descendant of type childItem, checking
 * children in index order and searching each child's whole subtree before its next sibling;
 * returns null when nothing matches.
 */
using System.Windows;
using System.Windows.Media;

namespace zenlavio.Utility {
    public class ControlHelper {
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
           where childItem : DependencyObject {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++) {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem) {
                    return (childItem)child;
                } else {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }
}
