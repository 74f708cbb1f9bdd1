/*
 * Plain data for one log line: its position, text, success flag and display brush; changes raise
 * no notifications.
 */
using System.Windows;
using System.Windows.Media;

namespace Zalvetia.Gui.Domain
{
    public class LogMsgModel
    {
        public int Index { get; set; }
        public string Message { get; set; }
        public bool IsSuccess { get; set; }//成功为true
        public SolidColorBrush SolidColorBrush { get; set; }
    }
}
