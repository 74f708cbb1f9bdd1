/*
 * Describes a device type: its index, type name, resolution and angle, plus feature flags and
 * image bounds. Only the four constructor values are set at creation. Every IsSupport flag starts
 * false and the image bounds start at 0 until assigned.
 */
namespace Zalvetia.Core.entity;

public class DeviceConfig
{
    public int deviceIndex { set; get; }

    public string deviceType { set; get; }

    public int resolution { set; get; }

    public int angle { set; get; }

    public bool IsSupportTone { set; get; }

    public bool IsSupportAllMatch { set; get; }

    public bool IsSupportControllMatch { set; get; }

    public bool IsSupportMatrix { set; get; }

    public bool IsSupportFastStop { set; get; }

    public bool IsSupportChangeSpeed { set; get; }

    public bool IsSupportMoveImage { set; get; }

    public bool IsSupportSetOrientation { set; get; }

    public bool IsSupportMatrixPosition { set; get; }

    public bool IsSupportBluetooth { set; get; }

    public bool IsSupportModifyPwd { set; get; }

    public bool IsSupportModifyRouterWifi { set; get; }

    public bool IsSupportWireless { set; get; }


    public int ImageMaxX { set; get; }

    public int ImageMaxY { set; get; }

    public int ImageCenterX { set; get; }

    public int ImageCenterY { set; get; }

    /// <summary>
    /// Callers that need a feature reported as supported must set the matching flag after
    /// construction, for example in an object initializer.
    /// </summary>
    public DeviceConfig(int deviceIndex, string deviceType, int resolution, int angle)
    {
        this.deviceIndex = deviceIndex;
        this.deviceType = deviceType;
        this.resolution = resolution;
        this.angle = angle;
    }
}
