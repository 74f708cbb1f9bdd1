using System.Net.NetworkInformation;
using Cs.Common;
using Cs.Http;
using DeviceStub;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using static Zalvetia.Tests.DeviceJobsTests;

namespace Zalvetia.Tests;

/// <summary>
/// Devices found over UDP, connected, and fed a zip over HTTP, with the program's own classes.
/// </summary>
public class DiscoveryUploadTests : IDisposable
{
    private static int nextHost = 60;
    private readonly StubDevice stub;
    private readonly ConnectPool pool = ConnectPool.getInstance();

    public DiscoveryUploadTests()
    {
        Environment.SetEnvironmentVariable("ZALVETIA_HOST_ADDRESS", "127.0.0.1");
        int host = Interlocked.Increment(ref nextHost);
        // Start returns the stub itself, so it can be created and started in one expression.
        stub = new StubDevice("SN_P65_D" + host, "127.0.0." + host, DeviceConstants.DevicePort, 2).Start();
        Environment.SetEnvironmentVariable("ZALVETIA_SCAN_ADDRESS", stub.Address.ToString());
    }

    public void Dispose()
    {
        stub.Dispose();
        var device = pool.FindDevice(stub.DeviceNo);
        if (device != null)
        {
            pool.remove(device);
        }
    }

    [Fact]
    public void ScanFindsStartsAndUpdatesDevice()
    {
        int scans = 0;
        Action counted = () => Interlocked.Increment(ref scans);
        EventsService.OnDeviceScan += counted;
        (stub.SyncId, stub.Gw, stub.Gh, stub.PositionW, stub.PositionH) = (2, 2, 1, 1, 1);
        UdpService.getInstance().startServiceAsync(NetworkInterfaceType.Wireless80211);
        Until(() => pool.FindDevice(stub.DeviceNo)?.setting != null);
        var device = pool.FindDevice(stub.DeviceNo);
        Assert.True(device.IsOnline);
        Assert.Equal((stub.Address.ToString(), 2, 2, 1), (device.ip, device.syncId, device.gw, device.gh));
        Until(() => scans >= 2);

        stub.PositionW = 2;
        // A second scan after the stub's PositionW changes must update the Device already in the
        // pool rather than add another one, which the Same and Single asserts check.
        UdpService.getInstance().scanDevices();
        Until(() => device.PositionW == 2);
        Assert.Same(device, pool.FindDevice(stub.DeviceNo));
        Assert.Single(pool.getDevices(), d => d.DeviceNo == stub.DeviceNo);
        EventsService.OnDeviceScan -= counted;
    }

    [Fact]
    public void PlaceholderIsUpdatedAndStarted()
    {
        // A pooled Device with an empty ip stands for a known but unlocated device; the scan must
        // fill in the stub's address and start that same object.
        var placeholder = new Device(stub.DeviceNo, "", 3, 0, 1, 4, 1, 2, 2, 3, 3, false);
        pool.add(placeholder);
        UdpService.getInstance().startServiceAsync(NetworkInterfaceType.Wireless80211);
        Until(() => placeholder.IsOnline && placeholder.setting != null);
        Assert.Equal(stub.Address.ToString(), placeholder.ip);
        Assert.Same(placeholder, pool.FindDevice(stub.DeviceNo));
    }

    [Fact]
    public void DeviceBackSoonAfterRefreshIsStartedAgain()
    {
        UdpService.getInstance().startServiceAsync(NetworkInterfaceType.Wireless80211);
        Until(() => pool.FindDevice(stub.DeviceNo)?.IsOnline == true);
        stub.DropLinks();
        Until(() => pool.FindDevice(stub.DeviceNo)?.IsOnline == false);
        // Refresh drops the offline device, so the next scan has to create and start it again from
        // nothing.
        pool.Refresh();
        Assert.Null(pool.FindDevice(stub.DeviceNo));
        UdpService.getInstance().scanDevices();
        Until(() => pool.FindDevice(stub.DeviceNo)?.IsOnline == true);
    }

    [Fact]
    public void RefreshWithNoAnswerEmptiesPoolAndRaisesScan()
    {
        bool emptied = false;
        // Set with |= so it stays true once any OnDeviceScan raise sees an empty pool, even if a
        // later raise sees a device.
        Action scanned = () => emptied |= pool.getDevices().Count == 0;
        UdpService.getInstance().startServiceAsync(NetworkInterfaceType.Wireless80211);
        Until(() => pool.FindDevice(stub.DeviceNo)?.IsOnline == true);
        EventsService.OnDeviceScan += scanned;
        // Disposing the stub leaves the scan with no answer, so after Refresh nothing comes back
        // into the pool.
        stub.Dispose();
        Until(() => pool.FindDevice(stub.DeviceNo)?.IsOnline == false);
        pool.Refresh();
        Assert.Empty(pool.getDevices());
        Until(() => emptied);
        EventsService.OnDeviceScan -= scanned;
    }

    [Fact]
    public void DeviceLearnsServerAddress()
    {
        UdpService.getInstance().startServiceAsync(NetworkInterfaceType.Wireless80211);
        Assert.Equal("127.0.0.1", stub.AskServerIp(8897));
    }

    [Fact]
    public void UploadedZipReachesDevice()
    {
        var device = new Device(stub.DeviceNo, stub.Address.ToString(), 1);
        device.Start();
        Until(() => device.setting != null);
        string dir = Path.Combine(FileUtils.GetAppDomainBaseDire(), "video", "tmp");
        FileUtils.CreateDir(dir);
        string video = Path.Combine(dir, "clip.mp4");
        // 300,000 bytes of i*7 truncated to a byte, so the content is not uniform and a misplaced
        // chunk would fail the byte comparison below.
        File.WriteAllBytes(video, Enumerable.Range(0, 300_000).Select(i => (byte)(i * 7)).ToArray());
        string zip = Path.Combine(dir, "my clip.zip");
        FileUtils.ZipArchive(zip, video);
        // Archiving a list that includes a missing file throws FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => FileUtils.ZipArchive(Path.Combine(dir, "other.zip"), video, video + ".missing"));

        HttpHelper.startAsync(NetworkInterfaceType.Wireless80211);
        string url = HttpHelper.GetDownloadURL(Path.Combine("video", "tmp", "my clip.zip"));
        Assert.Equal("http://127.0.0.1:8090/video/tmp/my%20clip.zip", url);
        var states = new List<(int?, int)>();
        device.AddUploadProgressHandler((progress, state) => { lock (states) states.Add((progress, state)); });
        // IsUploading is already true once a progress handler has been added, before any download
        // is sent, and is expected to be false after success.
        Assert.True(device.IsUploading);
        // The 2000 passed here is expected to show as the new entry's time "00:02".
        device.cmdHelper.sendWgetDownload("my clip.zip", url, 2000, FileUtils.GetFizeSize(zip), "clip.mp4");

        Until(() => states.Contains((100, DeviceConstants.DownloadSucess)));
        Assert.Contains((0, DeviceConstants.DownloadProgress), states);
        Assert.Equal(File.ReadAllBytes(zip), stub.Downloaded);
        Assert.Equal("clip.mp4", stub.DownloadSong);
        Until(() => device.playList.Any(p => p.name == "clip.mp4" && p.time == "00:02"));
        Assert.Contains((byte)0x37, stub.Orders);
        Assert.False(device.IsUploading);
        // Resets HttpServerLog's shared state so later tests do not see this upload.
        HttpServerLog.clearState();
    }
}
