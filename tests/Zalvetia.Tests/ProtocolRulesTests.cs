/*
 * Pins down the byte-level and rule-level behaviour the device code depends on, with each test
 * feeding fixed inputs to one component and asserting exact outputs. Line-control frames are built
 * with ToByte and parsed back with FromByte. Device data frames are made with getDataFrame,
 * checked with validData and cut from a byte stream by TakeFrames. Cloud account checks, matrix
 * grouping in the shared connection pool and the cached device table are covered last; the pool
 * test empties the singleton before and after, because it outlives any one test.
 */
using Zalvetia.Core.connectivity;
using Zalvetia.Core.exception;
using Zalvetia.Core.LineControl;
using Zalvetia.Core.service;
using Zalvetia.Core.utils;

namespace Zalvetia.Tests;

/// <summary>
/// The rules the device and line-control jobs rest on.
/// </summary>
public class ProtocolRulesTests
{
    /// <summary>
    /// Strips spaces so frames can be written as readable byte groups such as "AA 01 00 A5".
    /// </summary>
    private static byte[] Hex(string hex) => Convert.FromHexString(hex.Replace(" ", ""));

    /// <summary>
    /// Outgoing frames are head 0xAA, a length byte counting the command and its payload, the
    /// command, the payload, then tail 0xA5. Replies use 0x55 and 0x5A instead. For 0x72 the length
    /// is 5: the command plus Status, Gw, Gh and Group.
    /// </summary>
    [Fact]
    public void LineControlFramesBothWays()
    {
        ILCP lcp = new LcpImp();
        byte[] To(int cmd, LcpModel? m = null)
        {
            // Uses the given model or a default one, so every field the case does not set keeps
            // its default.
            m ??= new LcpModel();
            m.Cmd = cmd;
            return lcp.ToByte(m);
        }
        Assert.Equal(Hex("AA 01 00 A5"), To(0x00));
        Assert.Equal(Hex("AA 01 03 A5"), To(0x03));
        Assert.Equal(Hex("AA 01 70 A5"), To(0x70));
        Assert.Equal(Hex("AA 01 71 A5"), To(0x71));
        Assert.Equal(Hex("AA 01 60 A5"), To(0x60));
        Assert.Equal(Hex("AA 05 72 00 03 02 07 A5"), To(0x72, new LcpModel { Status = 0, Gw = 3, Gh = 2, Group = 7 }));
        Assert.Equal(Hex("AA 03 73 01 FF A5"), To(0x73, new LcpModel { Status = 1, BoxIndex = 0xFF }));
        Assert.Equal(Hex("AA 03 74 00 02 A5"), To(0x74, new LcpModel { Status = 0, BoxIndex = 2 }));
        Assert.Equal(Hex("AA 02 77 00 A5"), To(0x77, new LcpModel { BoxIndex = 0 }));
        // Length 0x0A counts the command, Status, BoxIndex, one length byte each for account and
        // password, then the 2 account bytes and the 3 password bytes.
        Assert.Equal(Hex("AA 0A 75 00 01 02 03 61 62 31 32 33 A5"),
            To(0x75, new LcpModel { Status = 0, BoxIndex = 1, RouteAccount = "ab", RoutePassword = "123" }));

        var info = lcp.FromByte(Hex("55 08 70 01 03 02 06 04 09 5A"));
        Assert.Equal((0x70, 1, 3, 2, 6, 4, 9), (info.Cmd, info.Status, info.Gw, info.Gh, info.BoxNum, info.UsbNum, info.Group));
        var matrix = lcp.FromByte(Hex("55 05 72 00 02 02 01 5A"));
        Assert.Equal((0, 2, 2, 1), (matrix.Status, matrix.Gw, matrix.Gh, matrix.Group));
        // These three reply commands share one layout: Status, then BoxIndex.
        foreach (int cmd in new[] { 0x73, 0x74, 0x75 })
        {
            var box = lcp.FromByte(new byte[] { 0x55, 3, (byte)cmd, 0xFC, 4, 0x5A });
            Assert.Equal((cmd, 0xFC, 4), (box.Cmd, box.Status, box.BoxIndex));
        }
        Assert.Equal(5, lcp.FromByte(Hex("55 02 77 05 5A")).BoxIndex);
        Assert.Equal(0x80, lcp.FromByte(Hex("55 01 80 5A")).Cmd);
        Assert.Equal(0x83, lcp.FromByte(Hex("55 01 83 5A")).Cmd);
        Assert.Equal(0x71, lcp.FromByte(Hex("55 01 71 5A")).Cmd);
        // An 0xFF reply turns its code byte into two-digit hex text.
        Assert.Equal("FD", lcp.FromByte(Hex("55 02 FF FD 5A")).ErrorCode);
        // A 0x60 reply parses with Cmd left at 0 rather than 0x60.
        Assert.Equal(0, lcp.FromByte(Hex("55 01 60 5A")).Cmd);
        // An unknown command fails in both directions: when parsing and when building.
        Assert.Throws<NoSuchCommandException>(() => lcp.FromByte(Hex("55 01 90 5A")));
        Assert.Throws<NoSuchCommandException>(() => To(0x90));
    }

    /// <summary>
    /// Frames run from a three-byte head to a three-byte tail, and the checksum is the last byte
    /// before the tail, which is why index ^4 is flipped.
    /// </summary>
    [Fact]
    public void ValidDataChecksHeadTailAndChecksum()
    {
        var frame = MessageUtils.getDataFrame(new byte[] { 0x07 }, new byte[] { 1 }, new byte[] { 0x50 });
        Assert.True(MessageUtils.validData(frame));
        Assert.False(MessageUtils.validData(Hex("F1F2F3 07 00 F4F5F6")));
        var badSum = (byte[])frame.Clone();
        badSum[^4] ^= 1;
        Assert.False(MessageUtils.validData(badSum));
        var badHead = (byte[])frame.Clone();
        badHead[0] = 0;
        Assert.False(MessageUtils.validData(badHead));
        var badTail = (byte[])frame.Clone();
        badTail[^1] = 0;
        Assert.False(MessageUtils.validData(badTail));
        // 0x02, 0x27 and 0x11 skip the checksum; 0x25 is always refused
        Assert.True(MessageUtils.validData(Hex("F1F2F3 02 00 7F F4F5F6")));
        Assert.True(MessageUtils.validData(Hex("F1F2F3 27 01 01 00 F4F5F6")));
        Assert.True(MessageUtils.validData(Hex("F1F2F3 11 01 01 00 F4F5F6")));
        Assert.False(MessageUtils.validData(MessageUtils.getDataFrame(new byte[] { 0x25 }, new byte[] { 0 })));
        // 0x3E leaves the byte before the checksum out of it
        Assert.True(MessageUtils.validData(Hex("F1F2F3 3E 00 01 41 09 00 F4F5F6")));
        Assert.False(MessageUtils.validData(Hex("F1F2F3 3E 00 01 41 09 09 F4F5F6")));
    }

    /// <summary>
    /// Three junk bytes come before the first frame, and only the first five bytes of the second
    /// frame arrive at first. TakeFrames drops the junk, returns the whole frame and keeps the
    /// partial one in the buffer. Once the rest is appended, the second frame comes out and the
    /// buffer is empty.
    /// </summary>
    [Fact]
    public void ConnectorSplitsTheStreamIntoFrames()
    {
        var first = MessageUtils.getDataFrame(new byte[] { 0x07 }, new byte[] { 1, 1 });
        var second = MessageUtils.getDataFrame(new byte[] { 0x0D }, new byte[] { 2, 1, 1 });
        var buffer = new List<byte> { 9, 9, 9 };
        buffer.AddRange(first);
        buffer.AddRange(second.Take(5));
        Assert.Equal(new[] { first }, TcpConnector.TakeFrames(buffer));
        buffer.AddRange(second.Skip(5));
        Assert.Equal(new[] { second }, TcpConnector.TakeFrames(buffer));
        Assert.Empty(buffer);
    }

    /// <summary>
    /// The account must be non-empty, at least three characters long and free of symbols. The
    /// password must be non-null, at least eight characters long and free of symbols. Non-ASCII
    /// letters count as valid account characters.
    /// </summary>
    [Fact]
    public void CloudAccountRules()
    {
        var cmd = new CmdHelper(new CmdImpl(new TcpConnector("", "SN_P65_1")), new CacheAppConfig(), "P65");
        Assert.Throws<CloudAccountPwdException>(() => cmd.setCloudAccountPwd("", "12345678"));
        Assert.Throws<CloudAccountPwdException>(() => cmd.setCloudAccountPwd("abc", null));
        Assert.Throws<CloudAccountPwdException>(() => cmd.setCloudAccountPwd("ab", "12345678"));
        Assert.Throws<CloudAccountPwdException>(() => cmd.setCloudAccountPwd("abc", "1234567"));
        Assert.Throws<CloudAccountPwdException>(() => cmd.setCloudAccountPwd("!!!", "12345678"));
        Assert.Throws<CloudAccountPwdException>(() => cmd.setCloudAccountPwd("abc", "!!!!!!!!"));
        cmd.setCloudAccountPwd("用户abc", "12345678");
    }

    [Fact]
    public void MatrixGroups()
    {
        // The pool is a process-wide singleton, so it is emptied here and again at the end.
        var pool = ConnectPool.getInstance();
        pool.getDevices().ForEach(pool.remove);
        // Between devices, only the serial number, the sync id and the master flag vary.
        Device Add(string no, int syncId, int master)
        {
            var d = new Device(no, "", 1, master, 0, syncId, 0, 1, 1, 2, 2, false);
            pool.add(d);
            return d;
        }
        // With no devices, the empty key finds nothing. Once a device with sync id -1 exists, the
        // empty key returns the ungrouped devices.
        Assert.Null(pool.GetMatrix(""));
        var ungrouped = Add("SN_P65_4", -1, -1);
        Assert.Equal(new[] { ungrouped }, pool.GetMatrix("").devices);
        var second = Add("SN_P65_1", 1, 1);
        var master = Add("SN_P65_2", 1, 0);
        var other = Add("SN_P65_3", 2, 0);
        // Keys such as "1_2_2" begin with the sync id. The device with master flag 0 is listed
        // first even though it was added after the other member.
        var group = pool.GetMatrix("1_2_2");
        Assert.Equal("1_2_2", group.MatrixKey);
        Assert.Equal(new[] { master, second }, group.devices);
        Assert.Equal(new[] { other }, pool.GetMatrix("2_2_2").devices);
        // A key that matches no group still yields one of the existing groups.
        Assert.Contains(pool.GetMatrix("9_9_9").MatrixKey, new[] { "1_2_2", "2_2_2" });
        pool.getDevices().ForEach(pool.remove);
    }

    [Fact]
    public void DeviceConfigAndToneData()
    {
        var config = new CacheAppConfig();
        // Device names match regardless of case, and an unknown name gives null.
        Assert.Equal(2160, config.getByName("p65").angle);
        Assert.Null(config.getByName("Z99"));
        Assert.Equal("M80", config.getByIndex(10).deviceType);
        Assert.Equal(new[] { "P65", "M80" }, config.GetSupportWirelessDeviceType());
        Assert.Equal(new[] { "X65", "P65", "X56", "P80", "G65", "G80", "A80", "P100", "M80" }, config.GetSupportMatrixList());
        // Tone data comes back as text of comma-joined JSON objects, a colour entry followed by
        // r/g/b/l entries. It is null for a type without tone data or for an unknown tone index.
        var tone = config.getToneData("p65", "0");
        Assert.StartsWith("{\"color\":\"0\"},{\"r\":\"33\",\"g\":\"16\",\"b\":\"20\",\"l\":\"0\"}", tone);
        Assert.EndsWith("\"l\":\"9\"}", tone);
        Assert.Null(config.getToneData("X65", "0"));
        Assert.Null(config.getToneData("P65", "2"));
    }
}
