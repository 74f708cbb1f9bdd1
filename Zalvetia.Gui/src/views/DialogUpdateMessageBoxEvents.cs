/*
 * Handler types for the update dialog's buttons; the OK handler is given the update information.
 */
namespace Zalvetia.Gui.views
{
    public delegate void OnOkButtongClick(Dictionary<string, string> updateInfo);

    public delegate void OnCancelButtongClick();
}
