namespace Cs.Common.windows
{
    public class SerialPortModel
    {
        // "COM3"
        public string PortName { get; set; }

        // the adapter's name as Windows shows it, e.g. "USB-SERIAL CH340 (COM3)"
        public string DeviceName { get; set; }
    }
}
