using System.IO.Ports;
using Zalvetia.Core.LineControl;

namespace Zalvetia.Gui.Domain
{
    /// <summary>
    /// The line-control box page: its serial port and the frames it sends and reads.
    /// </summary>
    public interface IPageBox
    {
        void OpenSerialPort();

        void CloseSerialPort();

        void Send(LcpModel lcpModel);

        void Read(SerialPort sp);

        void GetBoxInfo();
    }
}
