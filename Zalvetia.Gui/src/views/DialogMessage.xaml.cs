/*
 * Loads the markup-defined content of the DialogMessage user control, which the main window's exit
 * confirmation shows.
 */
using System.Windows.Controls;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// Interaction logic for DialogMessage.xaml
    /// </summary>
    public partial class DialogMessage : UserControl
    {
        public DialogMessage()
        {
            InitializeComponent();
        }
    }
}
