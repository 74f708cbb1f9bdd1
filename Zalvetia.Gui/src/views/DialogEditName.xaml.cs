/*
 * Loads the markup-defined content of the DialogEditName user control; no further behavior is
 * defined here.
 */
using System.Windows.Controls;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// Interaction logic for DialogEditName.xaml
    /// </summary>
    public partial class DialogEditName : UserControl
    {
        public DialogEditName()
        {
            InitializeComponent();
        }
    }
}
