namespace Zalvetia.Core.LineControl;

/// <summary>
/// Line-control protocol: models to AA … A5 frames and back.
/// </summary>
public interface ILCP
{
    LcpModel FromByte(byte[] bytes);

    byte[] ToByte(LcpModel lcpModel);
}
