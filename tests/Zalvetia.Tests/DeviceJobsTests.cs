/*
 * Drives each CmdHelper command of a Device against a StubDevice and waits, by polling, until
 * either the device's own state or the orders the stub recorded show the command took effect.
 * Every test instance builds a fresh stub on its own loopback address and a Device for it,
 * registers the Device in the shared ConnectPool singleton, and waits until it is online with
 * settings and a three-song playlist before the test body runs. Dispose stops the stub and takes
 * the Device out of the pool. Test parallelisation is off for the whole assembly because the pool
 * and the static address counters are shared between tests and test classes.
 */
using DeviceStub;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using Zalvetia.Core.services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalvetia.Tests;

/// <summary>
/// Each job through Device, CmdHelper and ConnectPool, against a stand-in device on 127.0.0.x.
/// </summary>
public class DeviceJobsTests : IDisposable
{
    private static int nextHost = 10;
    private readonly StubDevice stub;
    private readonly Device device;
    private readonly List<DeviceMsgCode> messages = new List<DeviceMsgCode>();

    public DeviceJobsTests()
    {
        string ip = "127.0.0." + Interlocked.Increment(ref nextHost);
        stub = new StubDevice("SN_P65_" + ip.Split('.')[3], ip, DeviceConstants.DevicePort, 2);
        // ConnectReadsSettingsAndPlayList expects a size of 65000 to come back as the entry's time
        // "01:05".
        stub.PlayList.AddRange(new[] { "a.mp4", "b.mp4", "c.mp4" }.Select(n => new StubDevice.Song { name = n, size = 65000 }));
        stub.Start();
        device = new Device(stub.DeviceNo, ip, 1);
        // The handler adds under a lock on the list, and PlayListEdits clears under the same lock,
        // so the test thread's reads never meet a half-finished Add.
        device.AddMessageEventHandler((d, code, position, state) => { lock (messages) messages.Add(code); });
        ConnectPool.getInstance().add(device);
        device.Start();
        // All the test bodies rely on this wait: settings must have arrived, since many asserts
        // read device.setting, and the playlist must hold all three songs.
        Until(() => device.IsOnline && device.setting != null && device.playList.Count == 3);
    }

    public void Dispose()
    {
        stub.Dispose();
        ConnectPool.getInstance().remove(device);
    }

    /// <summary>
    /// Checks the condition about every 20 ms and fails the test with "timed out" once 15 seconds
    /// have passed. It is internal static so DiscoveryUploadTests can use it through a using static
    /// directive.
    /// </summary>
    internal static void Until(Func<bool> condition)
    {
        var deadline = DateTime.Now.AddSeconds(15);
        // the device's lists change on its connector thread, so a read may meet one mid-change
        bool Holds()
        {
            // An InvalidOperationException, such as enumerating a list that another thread is
            // changing, counts as "not yet" and the poll simply tries again.
            try { return condition(); } catch (InvalidOperationException) { return false; }
        }
        while (!Holds())
        {
            Assert.True(DateTime.Now < deadline, "timed out");
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Evaluated on every access, so it always returns the current device's cmdHelper.
    /// </summary>
    private CmdHelper cmd => device.cmdHelper;

    [Fact]
    public void ConnectReadsSettingsAndPlayList()
    {
        Assert.Equal(50, device.setting.vol);
        Assert.Equal("P65", device.setting.deviceType);
        Assert.Equal(new[] { "a.mp4", "b.mp4", "c.mp4" }, device.playList.OrderBy(p => p.sort).Select(p => p.name));
        Assert.Equal("01:05", device.playList[0].time);
        Assert.Same(device, ConnectPool.getInstance().FindDevice(stub.DeviceNo));
        Assert.Contains(DeviceMsgCode.SettingChange, messages);
        Assert.Contains(DeviceMsgCode.PlayListChange, messages);
        // the settings query carries the one payload byte its length declares
        var query = stub.Frames.First(f => f[3] == 0x0C);
        // Byte 4 holds the declared payload length and the frame has nine other bytes, so a
        // one-byte payload means a ten-byte frame.
        Assert.Equal(query.Length - 9, query[4]);
    }

    [Fact]
    public void Playback()
    {
        cmd.changeSong(2);
        Until(() => device.CurrentPlaySong == 2 && device.CurrentPlaySongPlayState == 1 && messages.Contains(DeviceMsgCode.CurrentPlaySong));
        cmd.pausePlay(2);
        Until(() => device.CurrentPlaySongPlayState == 0);
        cmd.setPlayModel(DeviceConstants.PlayModeRandom);
        Until(() => device.setting.playMode == DeviceConstants.PlayModeRandom);
        cmd.anglePicture();
        Until(() => stub.CurrentSong == 250);
    }

    [Fact]
    public void PowerOffAndOn()
    {
        cmd.turnOffDevice();
        Until(() => device.setting.runing == 0);
        cmd.turnOnDevice();
        Until(() => device.setting.runing == 1);
    }

    [Fact]
    public void SettingsAreSetAndReadBack()
    {
        cmd.adjustVol(30);
        Until(() => device.setting.vol == 30);
        cmd.adjustLight(60);
        Until(() => device.setting.light == 60);
        cmd.adjustAngle(180);
        Until(() => device.setting.angle == 180);
        // The stub stores six times the angle it is sent: 180 is kept as 1080 and still reads back
        // as 180.
        Assert.Equal(1080, stub.RawAngle);
        cmd.setBreathingLight(1);
        Until(() => device.setting.breath == 1);
        cmd.setAutoStart(1);
        Until(() => device.setting.autoStart == 1);
    }

    [Fact]
    public void ColourTone()
    {
        cmd.setTone("P65", "1");
        Until(() => device.Color == 1);
        Assert.Contains(DeviceMsgCode.Color, messages);
        cmd.setTone("X65", "0");
        cmd.getTone();
        // Counts orders as the stub recorded them. After the two setTone calls and one getTone
        // there must be at least two 0x3E orders and exactly one 0x3D order, so the call made with
        // "X65" still reaches the device.
        Until(() => stub.Orders.Count(o => o == 0x3E) >= 2);
        Assert.Equal(1, stub.Orders.Count(o => o == 0x3D));
    }

    [Fact]
    public void MotorSpeed()
    {
        cmd.setElectricMotorSpeed(DeviceConstants.Speed_High);
        Until(() => device.Speed == DeviceConstants.Speed_High);
        cmd.getElectricMotorSpeed();
        // Two 0x23 orders, one for the set and one for the get, show the query was sent as well as
        // the change.
        Until(() => stub.Orders.Count(o => o == 0x23) == 2);
        Assert.Equal(DeviceConstants.Speed_High, stub.Speed);
    }

    [Fact]
    public void ImageMove()
    {
        // the settings reply set the position to the device's 10, 20
        cmd.imgMoveLeft();
        // Moving left raised X from 10 to 12 and moving down lowered Y from 20 to 18; centring
        // then gives 28 for both.
        Until(() => device.setting.imageX == 12);
        cmd.imgMoveDown();
        Until(() => device.setting.imageY == 18);
        cmd.imgMoveCenter();
        Until(() => device.setting.imageX == 28 && device.setting.imageY == 28);
    }

    [Fact]
    public void PlayListEdits()
    {
        cmd.renamePlayList(0, "new.mp4");
        Until(() => device.playList.Any(p => p.name == "new.mp4") && device.playList.Count == 3);
        // Moves the renamed song, formerly a.mp4, from sort 0 to sort 2, leaving b.mp4 at 0 and
        // c.mp4 at 1.
        cmd.adjustPlayList(0, 2);
        Until(() => device.playList.Any(p => p.name == "new.mp4" && p.sort == 2));
        cmd.togglePlayList(new List<Zalvetia.Core.entity.PlayListModel> { new() { sort = 1, status = 0 } });
        Until(() => device.playList.Any(p => p.sort == 1 && p.status == 0));
        cmd.setPlayCount(1, 5);
        Until(() => device.playList.Any(p => p.sort == 1 && p.count == 5));
        // After the move, index 0 holds b.mp4, which is why that song is the one expected to
        // disappear.
        cmd.deletePlayList(new[] { 0 });
        Until(() => device.playList.Count == 2 && device.playList.All(p => p.name != "b.mp4"));
        // Clearing here means the PlayListChange awaited below can only come from the final
        // deletion.
        lock (messages) messages.Clear();
        // Deletes both remaining entries in one call, with the indices given in descending order,
        // so the list should end up empty.
        cmd.deletePlayList(new[] { 1, 0 });
        Until(() => device.playList.Count == 0 && messages.Contains(DeviceMsgCode.PlayListChange));
    }

    [Fact]
    public void MatrixPosition()
    {
        cmd.setMatrixPosition(1, 3, 0, 0, 2, 1, 2, 2);
        Until(() => messages.Contains(DeviceMsgCode.SetMatixPosition));
        cmd.getMatrixPosition();
        Until(() => messages.Contains(DeviceMsgCode.GetMatrixPosition));
        // The fourth argument to setMatrixPosition is not among the fields read back here.
        Assert.Equal((1, 3, 0, 2, 1, 2, 2), (device.wired, device.syncId, device.master, device.PositionW, device.PositionH, device.gw, device.gh));
        Assert.Equal("1-2", device.Position);
        Assert.True(device.IsMaster());
        cmd.clearMatrixPosition();
        // Clearing is seen on the stub first; the device only learns of it after the next
        // getMatrixPosition, after which Position becomes an empty string.
        Until(() => stub.Gw == 0);
        cmd.getMatrixPosition();
        Until(() => device.gw == 0 && device.PositionW == 0);
        Assert.Equal("", device.Position);
        cmd.flashBreathLight();
        Until(() => stub.FlashCount == 1);
    }

    [Fact]
    public void DeviceGoesOffline()
    {
        bool offline = false;
        device.OnDeviceOffline += () => offline = true;
        // Cuts the stub's connections, so the device must notice the loss by itself, raise the
        // offline event and message, and drop its settings and playlist.
        stub.DropLinks();
        Until(() => offline && !device.IsOnline);
        Assert.Contains(DeviceMsgCode.DeviceOffline, messages);
        Assert.Null(device.setting);
        Assert.Empty(device.playList);
        // Refresh takes the offline device out of the pool, so looking it up by number then
        // returns null.
        ConnectPool.getInstance().Refresh();
        Assert.Null(ConnectPool.getInstance().FindDevice(stub.DeviceNo));
    }

    [Fact]
    public void OrdersNoScreenUses()
    {
        cmd.setCloudAccountPwd("user_1", "password123");
        Until(() => stub.Account == "user_1" && stub.Password == "password123");
        cmd.getDeivceCloudAccount();
        Until(() => device.IsGetCloudAccount && device.accountModel.account == "user_1");
        cmd.connectCloud("MyWifi", "12345678");
        Until(() => stub.WifiConnect == "{wifi:\"MyWifi\"},{pw:\"12345678\"}1");
        cmd.setCloudDomain("cloud.example");
        // Only the domain is sent; the port "4126" is the value that comes back in the device's
        // reply.
        Until(() => device.domainModel?.domain == "cloud.example" && device.domainModel.port == "4126");
        cmd.setRouter("home", "secret12");
        cmd.getRouter();
        Until(() => device.wifiModel?.ssid == "home" && device.wifiModel.key == "secret12");
        cmd.setWifiPassword("pw123456");
        Until(() => stub.WifiPassword == "{pw123456}");
        cmd.bluetoothSwitch(1);
        Until(() => device.setting.blueToothSwitch == 1);
        cmd.openScanBluetooth();
        Until(() => stub.BluetoothScan == 1);
        cmd.closeScanBluetooth();
        Until(() => stub.BluetoothScan == 0);
        cmd.connectBluetooth("AA:BB");
        Until(() => stub.BluetoothMac == "AA:BB");
        cmd.setFastStop(1);
        Until(() => device.setting.fastStop == 1);
        cmd.setLongConnectCloud(1);
        Until(() => device.setting.longConnect == 1);
        cmd.setOrientation(3);
        cmd.getOrientation();
        Until(() => stub.Orientation == 3 && stub.Orders.Contains(0x55));
        cmd.allControll(1);
        Until(() => stub.AllControl == 1);
        cmd.getAllControllState();
        Until(() => stub.AllControl == 0);
        cmd.controllMatch();
        cmd.restoreFactory();
        cmd.communicationDebug();
        // The three commands go out back to back and are checked together, each through the stub's
        // record of it.
        Until(() => stub.ControlMatchCount == 1 && stub.FactoryResets == 1 && stub.Orders.Contains(0x2D));
    }
}
