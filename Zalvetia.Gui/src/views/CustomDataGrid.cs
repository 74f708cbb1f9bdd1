/*
 * A DataGrid whose mouse wheel scrolls exactly one line per notch. It intercepts
 * PreviewMouseWheel, finds its first ScrollViewer by a depth-first search of the visual tree, and
 * calls LineUp or LineDown.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalvetia.Gui.views
{
    internal partial class CustomDataGrid : DataGrid
    {

        public CustomDataGrid()
        {
            this.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        // 滚轮每格滚动一行
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = FindVisualChild<ScrollViewer>(this);
            // A positive Delta, the wheel turned away from the user, scrolls up; zero or negative
            // scrolls down.
            if (e.Delta > 0)
                scrollViewer?.LineUp();
            else
                scrollViewer?.LineDown();
            // Marking the event handled stops the default multi-line scroll, even when no
            // ScrollViewer was found, in which case the wheel does nothing.
            e.Handled = true;
        }

        // 查找内部指定类型的可视子元素

        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject

        {

            // Pre-order depth-first search that returns the first match, or null if the subtree
            // has none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)

            {

                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                T childOfType = child as T;

                if (childOfType != null)

                    return childOfType;

                T result = FindVisualChild<T>(child);

                if (result != null)

                    return result;

            }

            return null;

        }

    }

}
