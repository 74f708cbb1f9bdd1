// Stand-in for a round LED display device, which is hardware that can't be had here. It is no
// firmware rebuild: it listens on the device TCP port at the address it is given, keeps its own
// state and answers each order the program sends from that state, in F1F2F3 … F4F5F6 frames. It
// answers a UDP scan on the discovery port with its number and matrix fields, and on a 0x17
// download order fetches the URL with HTTP GET and reports progress in 0x19 frames. When its
// current song or play state changes it sends its 0x0D frame unasked, and when it is switched on or
// off its 0x0C settings frame. An index past its playlist is answered with failure.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DeviceStub;

public class StubDevice : IDisposable
{
    public class Song
    {
        public string name = "";
        public int size;
        public int count;
        public int status = 1;
    }

    public readonly string DeviceNo;
    public readonly IPAddress Address;
    public readonly int Port;

    // settings (0x0C)
    public int Vol = 50, Light = 80, RawAngle, AutoStart, PlayMode, Breath, Running = 1, TypeIndex;
    public int BlueTooth, FastStop, LongConnect, ImageX = 10, ImageY = 20;
    // playback, tone, motor, matrix, orientation
    public List<Song> PlayList = new List<Song>();
    public int CurrentSong, PlayState;
    public int Color, Speed = 1, Orientation, FlashCount, AllControl = -1, ControlMatchCount, FactoryResets;
    public int Wired = 1, SyncId = 255, Master = 0, Mode = 0, PositionW, PositionH, Gw, Gh, Id = 1;
    public bool IsSingleDevice = true;
    // account, cloud, router, Wi-Fi, Bluetooth
    public string Account = "", Password = "", Domain = "", DomainPort = "", Ssid = "", RouterKey = "";
    public string WifiConnect = "", WifiPassword = "", BluetoothMac = "";
    public int BluetoothScan = -1;
    public string ArmVersion = "P65_1_4_5";
    public readonly List<byte> Orders = new List<byte>();
    public readonly List<byte[]> Frames = new List<byte[]>();
    // the last download: the bytes fetched and the size and song the order named
    public byte[]? Downloaded;
    public long DownloadSize;
    public string DownloadSong = "";

    private readonly TcpListener listener;
    private readonly UdpClient discovery;
    private readonly List<Socket> clients = new List<Socket>();

    public StubDevice(string deviceNo, string ip, int port, int typeIndex)
    {
        DeviceNo = deviceNo;
        Address = IPAddress.Parse(ip);
        Port = port;
        TypeIndex = typeIndex;
        listener = new TcpListener(Address, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        discovery = new UdpClient(new IPEndPoint(Address, DiscoveryPort));
    }

    public static int DiscoveryPort =>
        int.TryParse(Environment.GetEnvironmentVariable("ZALVETIA_DISCOVERY_PORT"), out var port) ? port : 8896;

    /// <summary>
    /// Asks the program at pcPort, as a casting device does, for the address of its server.
    /// </summary>
    public string AskServerIp(int pcPort)
    {
        using var asker = new UdpClient(new IPEndPoint(Address, 0)) { Client = { ReceiveTimeout = 10000 } };
        var ask = Encoding.UTF8.GetBytes("{\"cmd\":\"serverIp\"}");
        asker.Send(ask, ask.Length, new IPEndPoint(IPAddress.Loopback, pcPort));
        var from = new IPEndPoint(IPAddress.Any, 0);
        return S(JObject.Parse(Encoding.UTF8.GetString(asker.Receive(ref from)))["ip"]);
    }

    private void Discover()
    {
        try
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                var text = Encoding.UTF8.GetString(discovery.Receive(ref from));
                if (!text.Contains("\"scan\"")) continue;
                var answer = Encoding.UTF8.GetBytes(new JObject
                {
                    ["deviceNo"] = DeviceNo, ["id"] = Id, ["master"] = Master, ["wired"] = Wired, ["syncId"] = SyncId, ["mode"] = Mode,
                    ["positionW"] = PositionW, ["positionH"] = PositionH, ["gw"] = Gw, ["gh"] = Gh, ["isSingleDevice"] = IsSingleDevice
                }.ToString());
                discovery.Send(answer, answer.Length, from);
            }
        }
        // closed by Dispose, which may happen mid-Receive
        catch (Exception) { }
    }

    public StubDevice Start()
    {
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
        new Thread(Discover) { IsBackground = true }.Start();
        return this;
    }

    /// <summary>
    /// Closes every open link, as a device does when it is switched off; it keeps listening.
    /// </summary>
    public void DropLinks()
    {
        lock (clients)
        {
            clients.ForEach(c => c.Close());
            clients.Clear();
        }
    }

    public virtual void Dispose()
    {
        listener.Stop();
        discovery.Close();
        DropLinks();
    }

    private void Accept()
    {
        try
        {
            while (true)
            {
                var client = listener.AcceptSocket();
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { }
    }

    private void Serve(Socket client)
    {
        var buffer = new List<byte>();
        var chunk = new byte[4096];
        try
        {
            int read;
            while ((read = client.Receive(chunk)) > 0)
            {
                buffer.AddRange(chunk.Take(read));
                while (true)
                {
                    int head = Find(buffer, 0xF1, 0);
                    if (head < 0) { buffer.Clear(); break; }
                    buffer.RemoveRange(0, head);
                    int tail = Find(buffer, 0xF4, 5);
                    if (tail < 0) break;
                    var frame = buffer.GetRange(0, tail + 3).ToArray();
                    buffer.RemoveRange(0, tail + 3);
                    lock (this)
                    {
                        Orders.Add(frame[3]);
                        Frames.Add(frame);
                        if (frame[3] == 0x17) Download(client, frame);
                        foreach (var reply in Answer(frame))
                        {
                            client.Send(reply);
                        }
                    }
                }
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    private static int Find(List<byte> buffer, byte first, int from)
    {
        for (int i = from; i + 2 < buffer.Count; i++)
        {
            if (buffer[i] == first && buffer[i + 1] == first + 1 && buffer[i + 2] == first + 2) return i;
        }
        return -1;
    }

    /// <summary>
    /// head, order, body, checksum (low 7 bits of the sum of order and body, less the bytes of
    /// unsummed), unsummed, tail.
    /// </summary>
    public static byte[] Frame(byte order, byte[] body, byte[]? unsummed = null)
    {
        unsummed ??= new byte[0];
        int sum = order + body.Sum(b => (int)b);
        var frame = new List<byte> { 0xF1, 0xF2, 0xF3, order };
        frame.AddRange(body);
        frame.AddRange(unsummed);
        frame.Add((byte)(sum & 0x7F));
        frame.AddRange(new byte[] { 0xF4, 0xF5, 0xF6 });
        return frame.ToArray();
    }

    private static byte[] Result(byte order, int value) => Frame(order, new byte[] { 1, (byte)value });

    private static byte[] Text1(byte order, string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        return Frame(order, new[] { (byte)bytes.Length }.Concat(bytes).ToArray());
    }

    private static byte[] Text2(byte order, string text, byte[]? prefix = null, byte[]? unsummed = null)
    {
        var bytes = (prefix ?? new byte[0]).Concat(Encoding.UTF8.GetBytes(text)).ToArray();
        return Frame(order, new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length }.Concat(bytes).ToArray(), unsummed);
    }

    /// <summary>
    /// 0x17 carries {url}{size:XXXX,name:"zip",time:TTTT,…,"song":"name"} after its length and 06,
    /// where XXXX and TTTT are four big-endian bytes. The file is fetched in the background.
    /// </summary>
    private void Download(Socket client, byte[] frame)
    {
        var payload = frame.Skip(7).Take(frame.Length - 11).ToArray();
        string text = Encoding.Latin1.GetString(payload);
        string url = text.Substring(1, text.IndexOf('}') - 1);
        int at = text.IndexOf("size:") + 5;
        DownloadSize = payload.Skip(at).Take(4).Aggregate(0L, (value, b) => value * 256 + b);
        int songAt = text.IndexOf("\"song\":\"") + 8;
        DownloadSong = Encoding.UTF8.GetString(payload, songAt, text.IndexOf('"', songAt) - songAt);
        int time = (int)payload.Skip(text.IndexOf("time:") + 5).Take(4).Aggregate(0L, (value, b) => value * 256 + b);
        Task.Run(async () =>
        {
            void Progress(int perc)
            {
                lock (this) client.Send(Text1(0x19, $"{{\"perc\":\"{perc}\"}}"));
            }
            using var http = new HttpClient();
            Progress(0);
            var bytes = await http.GetByteArrayAsync(url);
            Progress(50);
            lock (this)
            {
                Downloaded = bytes;
                if (bytes.Length == DownloadSize) PlayList.Add(new Song { name = DownloadSong, size = time });
            }
            Progress(bytes.Length == DownloadSize ? 100 : 101);
        });
    }

    private static string S(JToken? t) => t?.ToString() ?? "";

    protected virtual IEnumerable<byte[]> Answer(byte[] frame)
    {
        byte order = frame[3];
        var body = frame.Skip(4).Take(frame.Length - 8).ToArray();
        // payload after a one-byte or a two-byte length
        var p1 = body.Skip(1).ToArray();
        string t1 = Encoding.UTF8.GetString(p1), t2 = Encoding.UTF8.GetString(body.Skip(2).ToArray());
        switch (order)
        {
            case 0x00:
                yield return Text2(0x00, SongsJson());
                break;
            case 0x1E:
                for (int i = 0; i < PlayList.Count; i++)
                    yield return Text2(0x1E, SongJson(i), new[] { (byte)i });
                // an empty list is one frame holding no song
                if (PlayList.Count == 0) yield return Text2(0x1E, "", new byte[] { 0 });
                break;
            case 0x01:
                foreach (var index in p1.Select(b => (int)b).OrderByDescending(b => b))
                    if (index < PlayList.Count) PlayList.RemoveAt(index);
                yield return Result(0x01, 1);
                break;
            case 0x02:
                if (p1[0] >= PlayList.Count) { yield return Result(0x02, 0); break; }
                PlayList[p1[0]].name = S(JObject.Parse(Encoding.UTF8.GetString(p1.Skip(1).ToArray()))["name"]);
                yield return Result(0x02, 1);
                break;
            case 0x03:
                if (p1[0] >= PlayList.Count || p1[1] >= PlayList.Count) { yield return Result(0x03, 0); break; }
                var song = PlayList[p1[0]];
                PlayList.RemoveAt(p1[0]);
                PlayList.Insert(p1[1], song);
                yield return Result(0x03, 1);
                break;
            case 0x04:
                CurrentSong = p1[0];
                PlayState = 1;
                yield return Result(0x04, 1);
                yield return CurrentSongFrame();
                break;
            case 0x05:
                PlayState = PlayState == 1 ? 0 : 1;
                yield return Result(0x05, 1);
                yield return CurrentSongFrame();
                break;
            case 0x06:
                Running = p1[0];
                yield return Result(0x06, 1);
                yield return SettingFrame();
                break;
            case 0x07: Vol = p1[0]; yield return Result(0x07, 1); break;
            case 0x08: Light = p1[0]; yield return Result(0x08, 1); break;
            case 0x09: RawAngle = p1[0] * 256 + p1[1]; yield return Result(0x09, 1); break;
            case 0x0A: AutoStart = p1[0]; yield return Result(0x0A, 1); break;
            case 0x0B: PlayMode = p1[0]; yield return Result(0x0B, 1); break;
            case 0x0C: yield return SettingFrame(); break;
            case 0x0D: yield return CurrentSongFrame(); break;
            case 0x0E: Breath = p1[0]; yield return Result(0x0E, 1); break;
            case 0x0F: FactoryResets++; yield return Result(0x0F, 1); break;
            case 0x10: WifiConnect = t1; yield return Result(0x10, 1); break;
            case 0x12: yield return Text1(0x12, $"{{\"ARM\":\"{ArmVersion}\",\"MCU\":\"1\",\"FPGA\":\"1\"}}"); break;
            case 0x13: yield return Text1(0x13, $"{{\"account\":\"{Account}\",\"pwd\":\"{Password}\"}}"); break;
            case 0x18: WifiPassword = t1; yield return Result(0x18, 1); break;
            case 0x1B:
                var counts = JObject.Parse(t2).Properties().ToList();
                if (counts.Any(pair => int.Parse(pair.Name) >= PlayList.Count)) { yield return Result(0x1B, 0); break; }
                foreach (var pair in counts)
                    PlayList[int.Parse(pair.Name)].count = int.Parse(S(pair.Value));
                yield return Result(0x1B, 1);
                break;
            case 0x1C:
                var router = JObject.Parse(t2);
                Ssid = S(router["ssid"]);
                RouterKey = S(router["key"]);
                yield return Result(0x1C, 1);
                break;
            case 0x1D: LongConnect = p1[0]; yield return Result(0x1D, 1); break;
            case 0x20: BlueTooth = p1[0]; yield return Result(0x20, 1); break;
            case 0x21:
                BluetoothScan = p1[0];
                yield return Text2(0x21, "[]", new byte[] { 0 });
                break;
            case 0x22: BluetoothMac = Encoding.UTF8.GetString(body).Trim('{', '}'); yield return Result(0x22, 1); break;
            case 0x23:
                if (p1[0] != 0) Speed = p1[0];
                yield return Result(0x23, Speed);
                break;
            case 0x27:
                var domain = JObject.Parse(t2);
                Domain = S(domain["domain"]);
                DomainPort = S(domain["port"]);
                yield return Result(0x27, 1);
                break;
            case 0x28:
                var account = JObject.Parse(t2);
                Account = S(account["uname"]);
                Password = S(account["upwd"]);
                yield return Result(0x28, 1);
                break;
            case 0x29: FastStop = p1[0]; yield return Result(0x29, 1); break;
            case 0x2B: yield return Text1(0x2B, $"{{\"domain\":\"{Domain}\",\"port\":\"{DomainPort}\"}}"); break;
            case 0x2C: yield return Text1(0x2C, $"{{\"ssid\":\"{Ssid}\",\"key\":\"{RouterKey}\"}}"); break;
            case 0x2D: yield return Text2(0x2D, "{\"mcu\":\"ok\"}"); break;
            case 0x2E:
                int pixel = p1[1] * 256 + p1[2];
                if (p1[0] == 1) ImageX = pixel; else ImageY = pixel;
                yield return Result(0x2E, 1);
                break;
            case 0x33: AllControl = p1[0]; yield return Result(0x33, 1); break;
            case 0x39: ControlMatchCount++; yield return Result(0x39, 1); break;
            case 0x3D:
                Color = int.Parse(S(JObject.Parse(t2.Split("},")[0] + "}")["color"]));
                yield return Frame(0x3D, new byte[] { 0, 1, 1 });
                break;
            case 0x3E:
                // this reply has one byte after the payload that the checksum leaves out
                yield return Text2(0x3E, $"{{\"color\":\"{Color}\"}}", null, new byte[] { 0 });
                break;
            case 0x49:
                var statuses = JObject.Parse(t1).Properties().ToList();
                if (statuses.Any(pair => int.Parse(pair.Name) >= PlayList.Count)) { yield return Result(0x49, 0); break; }
                foreach (var pair in statuses)
                    PlayList[int.Parse(pair.Name)].status = int.Parse(S(pair.Value));
                yield return Result(0x49, 1);
                break;
            case 0x50:
                (Wired, SyncId, Master, Mode) = (p1[0], p1[1], p1[2] * 256 + p1[3], p1[4]);
                (PositionW, PositionH, Gw, Gh) = (p1[5], p1[6], p1[7], p1[8]);
                yield return Result(0x50, 1);
                break;
            case 0x51:
                var no = Encoding.UTF8.GetBytes(DeviceNo.PadRight(13).Substring(0, 13));
                var position = new byte[] { (byte)Wired, (byte)SyncId, (byte)(Master >> 8), (byte)Master, (byte)Mode,
                    (byte)PositionW, (byte)PositionH, (byte)Gw, (byte)Gh }.Concat(no).ToArray();
                yield return Frame(0x51, new[] { (byte)position.Length }.Concat(position).ToArray());
                break;
            case 0x52: Orientation = p1[0]; yield return Result(0x52, 1); break;
            case 0x53:
                (SyncId, PositionW, PositionH, Gw, Gh) = (255, 0, 0, 0, 0);
                yield return Result(0x53, 0);
                break;
            case 0x54: FlashCount++; yield return Result(0x54, 1); break;
            case 0x55: yield return Result(0x55, Orientation); break;
        }
    }

    private byte[] SettingFrame()
    {
        var s = new byte[] { 1, (byte)Vol, (byte)Light, (byte)(RawAngle >> 8), (byte)RawAngle, (byte)AutoStart,
            (byte)PlayMode, (byte)Breath, (byte)Running, (byte)TypeIndex, 0, (byte)BlueTooth, (byte)FastStop, 1,
            (byte)LongConnect, (byte)(ImageX >> 8), (byte)ImageX, (byte)(ImageY >> 8), (byte)ImageY };
        return Frame(0x0C, new[] { (byte)s.Length }.Concat(s).ToArray());
    }

    private byte[] CurrentSongFrame() => Frame(0x0D, new byte[] { 2, (byte)CurrentSong, (byte)PlayState });

    private string SongJson(int i)
    {
        var song = PlayList[i];
        return new JObject { ["name"] = song.name, ["size"] = song.size, ["sort"] = i, ["count"] = song.count,
            ["key"] = song.name, ["status"] = song.status, ["sum"] = PlayList.Count }.ToString(Newtonsoft.Json.Formatting.None);
    }

    private string SongsJson() => string.Join(",", Enumerable.Range(0, PlayList.Count).Select(SongJson));
}
