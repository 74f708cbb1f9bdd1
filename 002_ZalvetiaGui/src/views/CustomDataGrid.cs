using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Zalvetia.Gui.views
{
    internal partial class CustomDataGrid : DataGrid
    {

        public CustomDataGrid()
        {
            this.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        // 查找内部指定类型的可视子元素

        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject

        {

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
