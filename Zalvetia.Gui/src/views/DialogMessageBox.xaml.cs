/*
 * A modal prompt window that is its own DataContext. Msg starts with a fixed default, OK ends the
 * dialog with a true result, and Cancel closes it without one. Prompt shows the window and returns
 * Msg or null.
 */
using Zalvetia.Gui.Domain;
using Zalvetia.Gui.helper;
using System.Windows;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// Interaction logic for DialogMessageBox.xaml
    /// </summary>
    public partial class DialogMessageBox : Window
    {
        public string Msg { get; set; }
        public DialogMessageBox()
        {
            InitializeComponent();
            this.Msg = "456";
            this.DataContext = this;
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, and ShowDialog then returns true.
            this.DialogResult = true;
            e.Handled = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }
        /// <summary>
        /// The text when OK is pressed; null when the prompt is cancelled or closed.
        /// </summary>
        public static string Prompt()
        {
            string msg = "";
            // Invoke runs synchronously on the UI dispatcher, so Prompt can be called from any
            // thread and still waits for the dialog before it returns the captured msg.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var window = new DialogMessageBox();
                msg = window.ShowDialog() == true ? window.Msg : null;
            });
            return msg;
        }
    }
}
