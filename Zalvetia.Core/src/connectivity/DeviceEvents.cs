using Zalvetia.Core.services;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// Raised by Device with the event a reply caused; position and downloadState are not yet used
    /// and always null.
    /// </summary>
    public delegate void OnDeviceMessage(Device device, DeviceMsgCode code, string? position, int? downloadState);

    /// <summary>
    /// Raised by Device for each 0x19 reply: the percentage and one of the DeviceConstants
    /// download codes (100 done, 101 failed, 102 exists, 104 in progress).
    /// </summary>
    public delegate void OnDeviceUploadProgress(int? progress, int downloadState);

    /// <summary>
    /// Raised by Device once its link is lost.
    /// </summary>
    public delegate void OnDeviceOffline();
}
