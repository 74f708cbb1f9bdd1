/*
 * Update prompt window that binds its XAML to its own properties, with change notification woven
 * in by the attribute. OK hands the constructor's dictionary to subscribers and leaves the window
 * open. Cancel notifies subscribers, then closes.
 */
using PropertyChanged;
using System.Collections.Generic;
using System.Windows;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// DialogUpdateMessageBox.xaml 的交互逻辑
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class DialogUpdateMessageBox : Window
    {
        public event OnCancelButtongClick OnCancelButtongClick;
        private Dictionary<string, string> _updateInfo;
        public DialogUpdateMessageBox(Dictionary<string, string> updateInfo)
        {
            InitializeComponent();
            _updateInfo = updateInfo;
            // Binding to itself lets the view read Msg, DownloadProgress and NewVersionName, and
            // refresh when they are set.
            this.DataContext = this;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The window stays open here, so any subscriber can show download progress in it.
            OnOkButtongClick?.Invoke(_updateInfo);
        }
        public string Msg { get; set; }

        public int DownloadProgress { get; set; }
        public string NewVersionName { get; set; }
        public event OnOkButtongClick OnOkButtongClick;

        /// <summary>
        /// Starts hidden; set it to Visible to show the progress.
        /// </summary>
        public Visibility DownloadProgressVisible { get; set; } = Visibility.Collapsed;

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers run before the window closes.
            OnCancelButtongClick?.Invoke();
            this.Close();
            e.Handled = true;
        }

    }
}
