/*
 * Declares the encode and decode pairs that LcpImp implements. Each ToByteNN turns an LcpModel
 * into a frame, and each FromByteNN turns a received frame into an LcpModel, where NN is the
 * command code in two uppercase hex digits. Outside the assembly these internal members are
 * reached through LcpImp's public ToByte and FromByte, which look them up by name, so renaming one
 * breaks dispatch for its code.
 */
namespace Zalvetia.Core.LineControl;

public abstract class LcpAbs
{
    /// <summary>
    /// Shared by every encoder to wrap a payload in header, length, command and tail.
    /// </summary>
    internal abstract byte[] GetData(int cmd, byte[] data);

    internal abstract byte[] ToByte00(LcpModel lcpModel);

    internal abstract LcpModel FromByte80(byte[] bytes);

    internal abstract byte[] ToByte03(LcpModel lcpModel);

    internal abstract LcpModel FromByte83(byte[] bytes);


    internal abstract byte[] ToByte70(LcpModel lcpModel);

    internal abstract LcpModel FromByte70(byte[] bytes);

    internal abstract byte[] ToByte71(LcpModel lcpModel);

    internal abstract LcpModel FromByte71(byte[] bytes);

    internal abstract byte[] ToByte72(LcpModel lcpModel);

    internal abstract LcpModel FromByte72(byte[] bytes);

    internal abstract byte[] ToByte73(LcpModel lcpModel);

    internal abstract LcpModel FromByte73(byte[] bytes);

    internal abstract byte[] ToByte74(LcpModel lcpModel);

    internal abstract LcpModel FromByte74(byte[] bytes);

    internal abstract byte[] ToByte75(LcpModel lcpModel);

    internal abstract LcpModel FromByte75(byte[] bytes);

    internal abstract byte[] ToByte77(LcpModel lcpModel);

    internal abstract LcpModel FromByte77(byte[] bytes);

    /// <summary>
    /// Decode-only: the 0xFF error reply has no encoder.
    /// </summary>
    internal abstract LcpModel FromByteFF(byte[] bytes);

    internal abstract byte[] ToByte60(LcpModel lcpModel);

    internal abstract LcpModel FromByte60(byte[] bytes);
}
