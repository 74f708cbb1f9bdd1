using System.IO;
using System.Windows;

namespace Zalvetia.Gui.helper
{
    public static class ResourceHelper
    {
        /// <summary>
        /// The application resource under key, or null; looked up on the UI thread, since pages
        /// also ask from worker threads.
        /// </summary>
        public static object FindResource(string key)
        {
            var application = Application.Current;
            return application.Dispatcher.CheckAccess()
                ? application.TryFindResource(key)
                : application.Dispatcher.Invoke(() => application.TryFindResource(key));
        }

        /// <summary>
        /// The full path of a file shipped under the application folder.
        /// </summary>
        public static string GetResourceFullPath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }
    }
}
