/*
 * Lookups of device model configuration by type name or by index, along with tone data, two
 * numeric settings and lists of type names by capability.
 */
using Zalvetia.Core.entity;

namespace Zalvetia.Core.services
{
    /// <summary>
    /// The device models' configuration.
    /// </summary>
    public interface IAppConfig
    {
        DeviceConfig? getByName(string deviceType);

        DeviceConfig? getByIndex(int deviceIndex);

        string? getToneData(string deviceType, string tone);

        int loopGetPlayListVersion();

        int cloudTcpPort();

        List<string> GetSupportWirelessDeviceType();

        List<string> GetSupportMatrixList();
    }
}
