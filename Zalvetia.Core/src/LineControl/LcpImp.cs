/*
 * Encodes and decodes line-control frames. ToByte and FromByte take the command code from
 * lcpModel.Cmd or bytes[2], format it as two uppercase hex digits, and call the non-public
 * ToByteNN or FromByteNN of that name on this instance through reflection. An unknown code throws
 * NoSuchCommandException. Encoders build a payload from model fields and pass it to GetData.
 * Decoders read fixed offsets after the command byte into a new LcpModel, so a frame shorter than
 * the offsets they read throws IndexOutOfRangeException.
 */
using System.Reflection;
using System.Text;
using Zalvetia.Core.utils;

namespace Zalvetia.Core.LineControl;

public class LcpImp : LcpAbs, ILCP
{
    public LcpModel FromByte(byte[] bytes)
    {
        // Index 2 follows the header and length bytes. An array shorter than three bytes throws
        // here.
        int cmd = bytes[2];
        // "X2" pads and uppercases, so 0x80 gives "80" and 0xFF gives "FF", which match FromByte80
        // and FromByteFF.
        string hexCmd = cmd.ToString("X2");
        string methodName = "FromByte" + hexCmd;
        MethodInfo fromByte =
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
        if (fromByte == null)
        {
            throw new NoSuchCommandException("No Such Command " + hexCmd);
        }
        // Exceptions raised inside the handler, such as a short frame, reach the caller wrapped in
        // TargetInvocationException.
        return (LcpModel)fromByte.Invoke(this, new object[] { bytes });
    }

    public byte[] ToByte(LcpModel lcpModel)
    {
        int cmd = lcpModel.Cmd;
        // Cmd is an int, so values above 0xFF give longer strings, e.g. 256 gives "100", and the
        // lookup then fails with NoSuchCommandException.
        string hexCmd = cmd.ToString("X2");
        string methodName = "ToByte" + hexCmd;
        MethodInfo toByte =
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
        if (toByte == null)
        {
            throw new NoSuchCommandException("No Such Command " + hexCmd);
        }
        return (byte[])toByte.Invoke(this, new object[] { lcpModel });
    }

    internal override byte[] GetData(int cmd, byte[] data)
    {
        byte[] heads = new byte[] { LCPCmd.SendDataHeader };
        byte[] tails = new byte[] { LCPCmd.SendDataTail };
        // The length counts the command plus the payload, not the markers. ToByte72 sends 4 data
        // bytes, so the length is 5 and the frame is AA 05 72 followed by the four bytes and A5. A
        // payload of 255 bytes or more wraps this byte in the default unchecked context.
        byte[] lens = new byte[] {
            (byte)(1 + data.Length)
        };
        byte[] cmds = new byte[] { (byte)cmd };
        return heads.Concat(lens).Concat(cmds).Concat(data).Concat(tails).ToArray();
    }
    /// <summary>
    /// Reply layout: status at 3, Gw 4, Gh 5, BoxNum 6, UsbNum 7 and Group 8, so at least 9 bytes
    /// are needed.
    /// </summary>
    internal override LcpModel FromByte70(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            Status = bytes[3],
            Gw = bytes[4],
            Gh = bytes[5],
            BoxNum = bytes[6],
            UsbNum = bytes[7],
            Group = bytes[8],
        };
        return lcpModel;
    }
    internal override LcpModel FromByte71(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2]
        };
        return lcpModel;
    }
    /// <summary>
    /// Group sits at index 6 here, not 8 as in FromByte70.
    /// </summary>
    internal override LcpModel FromByte72(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            Status = bytes[3],
            Gw = bytes[4],
            Gh = bytes[5],
            Group = bytes[6]
        };
        return lcpModel;
    }
    /// <summary>
    /// FromByte73, 74 and 75 share one layout: status at 3 and box index at 4.
    /// </summary>
    internal override LcpModel FromByte73(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            Status = bytes[3],
            BoxIndex = bytes[4],
        };
        return lcpModel;
    }
    internal override LcpModel FromByte74(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            Status = bytes[3],
            BoxIndex = bytes[4],
        };
        return lcpModel;
    }

    internal override LcpModel FromByte75(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            Status = bytes[3],
            BoxIndex = bytes[4],
        };
        return lcpModel;
    }
    /// <summary>
    /// This reply carries no status. The box index follows the command directly.
    /// </summary>
    internal override LcpModel FromByte77(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            BoxIndex = bytes[3]
        };
        return lcpModel;
    }
    internal override byte[] ToByte70(LcpModel lcpModel)
    {
        byte[] data = new byte[] { };
        return GetData(lcpModel.Cmd, data);
    }
    internal override byte[] ToByte71(LcpModel lcpModel)
    {
        byte[] data = new byte[] { };
        return GetData(lcpModel.Cmd, data);
    }

    internal override byte[] ToByte72(LcpModel lcpModel)
    {
        // Each int is cut to its low byte, e.g. a Gw of 300 is sent as 44.
        byte[] data = new byte[] { (byte)lcpModel.Status, (byte)lcpModel.Gw, (byte)lcpModel.Gh, (byte)lcpModel.Group };
        return GetData(lcpModel.Cmd, data);
    }

    internal override byte[] ToByte73(LcpModel lcpModel)
    {
        byte[] data = new byte[] { (byte)lcpModel.Status, (byte)lcpModel.BoxIndex };
        return GetData(lcpModel.Cmd, data);
    }

    internal override byte[] ToByte74(LcpModel lcpModel)
    {
        byte[] data = new byte[] { (byte)lcpModel.Status, (byte)lcpModel.BoxIndex };
        return GetData(lcpModel.Cmd, data);
    }

    internal override byte[] ToByte75(LcpModel lcpModel)
    {
        // BodyName resolves back to UTF-8. A null RouteAccount or RoutePassword throws
        // ArgumentNullException.
        byte[] account = MessageUtils.encodingString(Encoding.UTF8.BodyName, lcpModel.RouteAccount);
        byte[] password = MessageUtils.encodingString(Encoding.UTF8.BodyName, lcpModel.RoutePassword);
        // Payload: status, box index, account length, password length, then both strings. The
        // lengths are UTF-8 byte counts, so account "ab" with password "1234" gives a 10-byte
        // payload and a length byte of 11.
        byte[] data = new byte[]
        {
            (byte)lcpModel.Status, (byte)lcpModel.BoxIndex, (byte)account.Length, (byte)password.Length
        }.Concat(account).Concat(password).ToArray();
        return GetData(lcpModel.Cmd, data);
    }

    internal override byte[] ToByte77(LcpModel lcpModel)
    {
        byte[] data = new byte[] { (byte)lcpModel.BoxIndex };
        return GetData(lcpModel.Cmd, data);
    }

    internal override byte[] ToByte00(LcpModel lcpModel)
    {
        byte[] data = new byte[] { };
        return GetData(lcpModel.Cmd, data);
    }

    internal override LcpModel FromByte80(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
        };
        return lcpModel;
    }

    internal override byte[] ToByte03(LcpModel lcpModel)
    {
        byte[] data = new byte[] { };
        return GetData(lcpModel.Cmd, data);
    }

    internal override LcpModel FromByte83(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
        };
        return lcpModel;
    }

    internal override LcpModel FromByteFF(byte[] bytes)
    {
        LcpModel lcpModel = new LcpModel
        {
            Cmd = bytes[2],
            ErrorCode = bytes[3].ToString("X2"),
        };
        return lcpModel;
    }

    internal override byte[] ToByte60(LcpModel lcpModel)
    {
        byte[] data = new byte[] { };
        return GetData(lcpModel.Cmd, data);
    }

    internal override LcpModel FromByte60(byte[] bytes)
    {
        // Nothing is read, so the result's Cmd is 0 rather than 0x60.
        LcpModel lcpModel = new LcpModel();
        return lcpModel;
    }
}
