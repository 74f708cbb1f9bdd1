/*
 * Loads the markup-defined content of the DialogEditSort user control; the code behind adds no
 * further behavior here.
 */
using Zalvetia.Gui.Domain;
using System.Windows.Controls;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// Interaction logic for DialogEditSort.xaml
    /// </summary>
    public partial class DialogEditSort : UserControl
    {
        public DialogEditSort()
        {
            InitializeComponent();
        }
    }
}
