/*
 * Finds elements of type T in a WPF visual tree: FindVisualParent checks the given element itself
 * and then each ancestor in turn, while FindVisualChild searches descendants depth-first, and each
 * returns the first match or null.
 */
using System.Windows;
using System.Windows.Media;

namespace Zalvetia.Gui.helper
{
    public static class CsVisualTreeHelper
    {
        public static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

  
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                else
                {
                    // Recursing before trying the next sibling means a match deep under child i
                    // wins over a direct child i+1.
                    T childOfchild = FindVisualChild<T>(child);
                    if (childOfchild != null)
                        return childOfchild;
                }
            }
            return null;
        }
    }
}
