/*
 * Loads the markup-defined content of the DialogUpdateMessage user control; no further behavior is
 * defined here.
 */
using System.Windows.Controls;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// Interaction logic for DialogUpdateMessage.xaml
    /// </summary>
    public partial class DialogUpdateMessage : UserControl
    {
        public DialogUpdateMessage()
        {
            InitializeComponent();
        }
    }
}
