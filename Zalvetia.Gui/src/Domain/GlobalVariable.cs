/*
 * Process-wide switch for showing the config matrix dialog, initially true, shared through one
 * static property.
 */
namespace Zalvetia.Gui.Domain
{
    internal static class GlobalVariable
    {
        //显示configmatrix 窗口
        public static bool IsShowConfigMatrixDialog { get; set; } = true;
    }
}
