using System.Windows;

namespace Zalvetia.Gui.helper
{
    public static class DialogHelper
    {
        /// <summary>
        /// Shows the text of a string resource in a message box.
        /// </summary>
        public static void ShowInfo(string resourceKey, object dialogIdentifier = null)
        {
            MessageBox.Show((string)ResourceHelper.FindResource(resourceKey));
        }
    }
}
