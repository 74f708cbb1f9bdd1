using Cs.Common;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Zalvetia.Core.constants;
using Zalvetia.Core.service;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// Finds the devices over UDP and tells a device that asks where this computer is.
    /// A scan sends {"cmd":"scan"} to the ZALVETIA_DISCOVERY_PORT (8896) of each address in
    /// ZALVETIA_SCAN_ADDRESS (255.255.255.255 by default, comma-separated); a device answers, or
    /// announces itself, with {"deviceNo":…,"id":…,"master":…,"wired":…,"syncId":…,"mode":…,
    /// "positionW":…,"positionH":…,"gw":…,"gh":…,"isSingleDevice":…} to ZALVETIA_UDP_PORT (8897),
    /// and {"cmd":"serverIp"} there is answered with {"ip":"…"}.
    /// </summary>
    public class UdpService
    {
        private static readonly UdpService instance = new UdpService();

        // A known device not online is started again only this long after its last start, so a scan
        // does not open a second link while one is still being made.
        private static readonly TimeSpan RestartAfter = TimeSpan.FromSeconds(15);

        private readonly Dictionary<string, DateTime> started = new Dictionary<string, DateTime>();
        private NetworkInterfaceType interfaceType;
        private UdpClient? client;

        public static UdpService getInstance()
        {
            return instance;
        }

        public Task startServiceAsync(NetworkInterfaceType type)
        {
            lock (this)
            {
                interfaceType = type;
                if (client == null)
                {
                    try
                    {
                        client = new UdpClient(new IPEndPoint(IPAddress.Any, NetWorkHelper.PortSetting("ZALVETIA_UDP_PORT", 8897))) { EnableBroadcast = true };
                    }
                    catch (SocketException e)
                    {
                        LogHelper.WriteLog(e);
                        return Task.CompletedTask;
                    }
                    new Thread(Receive) { IsBackground = true, Name = "udp" }.Start();
                }
            }
            scanDevices();
            return Task.CompletedTask;
        }

        public void scanDevices()
        {
            var scan = Encoding.UTF8.GetBytes("{\"cmd\":\"scan\"}");
            var addresses = Environment.GetEnvironmentVariable("ZALVETIA_SCAN_ADDRESS") ?? IPAddress.Broadcast.ToString();
            foreach (var address in addresses.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                try
                {
                    client?.Send(scan, scan.Length, new IPEndPoint(IPAddress.Parse(address), NetWorkHelper.PortSetting("ZALVETIA_DISCOVERY_PORT", 8896)));
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e);
                }
            }
        }

        private void Receive()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    var message = JObject.Parse(Encoding.UTF8.GetString(client!.Receive(ref from)));
                    if ((string?)message["cmd"] == "serverIp")
                    {
                        var answer = Encoding.UTF8.GetBytes(new JObject { ["ip"] = NetWorkHelper.GetLocalAddress(interfaceType).Item1.ToString() }.ToString());
                        client.Send(answer, answer.Length, from);
                    }
                    else if (message["deviceNo"] != null)
                    {
                        Found(message, from.Address.ToString());
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e);
                }
            }
        }

        /// <summary>
        /// A new device joins the pool and is started; a known one, or an offline placeholder,
        /// takes the new values and is started when it is not online and was not started within
        /// RestartAfter.
        /// </summary>
        private void Found(JObject message, string ip)
        {
            string deviceNo = (string)message["deviceNo"]!;
            int Field(string name, int value) => (int?)message[name] ?? value;
            var (id, master, wired) = (Field("id", DeviceConstants.DefaultId), Field("master", DeviceConstants.DefaultMaster), Field("wired", DeviceConstants.DefaultWired));
            var (syncId, mode) = (Field("syncId", DeviceConstants.DefaultSyncId), Field("mode", DeviceConstants.DefaultMode));
            var (positionW, positionH) = (Field("positionW", DeviceConstants.DefaultPositionW), Field("positionH", DeviceConstants.DefaultPositionH));
            var (gw, gh) = (Field("gw", DeviceConstants.DefaultGw), Field("gh", DeviceConstants.DefaultGh));
            bool single = (bool?)message["isSingleDevice"] ?? false;
            // the type is the second part of the number, and only configured types can be driven
            var parts = deviceNo.Split('_');
            if (parts.Length < 2 || new CacheAppConfig().getByName(parts[1]) == null)
            {
                return;
            }
            var pool = ConnectPool.getInstance();
            var device = pool.FindDevice(deviceNo);
            bool created = device == null;
            if (created)
            {
                device = new Device(deviceNo, ip, id, master, wired, syncId, mode, positionW, positionH, gw, gh, single);
                pool.add(device);
            }
            else
            {
                device.Update(ip, id, master, wired, syncId, mode, positionW, positionH, gw, gh, single);
            }
            lock (started)
            {
                if (!device.IsOnline && (created || !started.TryGetValue(deviceNo, out var last) || DateTime.Now - last > RestartAfter))
                {
                    started[deviceNo] = DateTime.Now;
                    device.Start();
                }
            }
            EventsService.PostDeviceScan();
        }
    }
}
