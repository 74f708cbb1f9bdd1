/*
 * Holds one line-control request or reply. Which fields carry meaning depends on Cmd, encoders
 * narrow each int to a byte, and ErrorCode is set only by FromByteFF.
 */
namespace Zalvetia.Core.LineControl;

public class LcpModel
{
    public int Cmd { set; get; }

    public int Status { set; get;}

    public int Gw { set; get; }

    public int Gh { set; get; }

    public int BoxNum { set; get; }

    public int BoxIndex { set; get; }

    public int UsbNum { set; get; }

    public int Group { set; get; }

    public string RouteAccount { set; get; }

    public string RoutePassword { set; get; }

    public string ErrorCode { set; get; }
}
