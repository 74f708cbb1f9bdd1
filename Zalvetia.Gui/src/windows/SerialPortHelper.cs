using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;

namespace Cs.Common.windows
{
    public static class SerialPortHelper
    {
        /// <summary>
        /// Part of the name the line-control box's USB serial adapter shows in Windows.
        /// </summary>
        public const string SerialPortIdentify = "USB";

        public const int BaudRate_19200 = 19200;

        public const int DataBits_8 = 8;

        public const StopBits StopBits_One = StopBits.One;

        /// <summary>
        /// Calls onChange, on the watcher's thread, whenever a device is plugged in or out.
        /// </summary>
        public static ManagementEventWatcher StartMonitoring(EventArrivedEventHandler onChange)
        {
            var watcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent"));
            watcher.EventArrived += onChange;
            watcher.Start();
            return watcher;
        }

        public static void StopMonitoring(ManagementEventWatcher watcher)
        {
            watcher?.Stop();
            watcher?.Dispose();
        }

        /// <summary>
        /// The COM ports with the names of their devices.
        /// </summary>
        public static IList<SerialPortModel> GetSerialPorts()
        {
            using var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'");
            return searcher.Get().Cast<ManagementObject>()
                .Select(device => (string)device["Name"])
                .Select(name => new SerialPortModel { DeviceName = name, PortName = Regex.Match(name, @"\((COM\d+)\)").Groups[1].Value })
                .Where(port => port.PortName.Length > 0)
                .ToList();
        }

        public static SerialPort NewSerialPort(string portName, int baudRate, int dataBits, StopBits stopBits)
        {
            return new SerialPort(portName, baudRate, Parity.None, dataBits, stopBits);
        }
    }
}
