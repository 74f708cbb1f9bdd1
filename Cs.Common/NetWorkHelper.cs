using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Cs.Common
{
    public static class NetWorkHelper
    {
        public static void networkAddressChangeListener(NetworkAddressChangedEventHandler callback)
        {
            NetworkChange.NetworkAddressChanged += callback;
        }

        /// <summary>
        /// A port from the environment setting of that name, else the default.
        /// </summary>
        public static int PortSetting(string name, int value)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(name), out var port) ? port : value;
        }

        /// <summary>
        /// The address the devices reach this computer at, with its adapter: the
        /// ZALVETIA_HOST_ADDRESS setting where it is set, else the IPv4 address of an up adapter of
        /// the type, else of any up adapter but loopback, else loopback.
        /// </summary>
        public static (IPAddress, NetworkInterface?) GetLocalAddress(NetworkInterfaceType type)
        {
            var setting = Environment.GetEnvironmentVariable("ZALVETIA_HOST_ADDRESS");
            var found = NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.OperationalStatus == OperationalStatus.Up)
                .SelectMany(adapter => adapter.GetIPProperties().UnicastAddresses
                    .Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(address => (address.Address, adapter)))
                .OrderBy(pair => pair.adapter.NetworkInterfaceType == type ? 0 : pair.adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback ? 2 : 1)
                .ToList();
            if (!string.IsNullOrEmpty(setting))
            {
                var address = IPAddress.Parse(setting);
                return (address, found.FirstOrDefault(pair => pair.Address.Equals(address)).adapter);
            }
            return found.Count > 0 ? found[0] : (IPAddress.Loopback, null);
        }
    }
}
