/*
 * Answers IAppConfig from AppConfigCache's static tables, running each lookup again with LINQ over
 * deviceConfigs on every call.
 */
using Zalvetia.Core.constants;
using Zalvetia.Core.entity;
using Zalvetia.Core.services;

namespace Zalvetia.Core.service
{
    /// <summary>
    /// IAppConfig over the built-in tables of AppConfigCache.
    /// </summary>
    public class CacheAppConfig : IAppConfig
    {
        public DeviceConfig? getByName(string deviceType)
        {
            // Type names match regardless of case. When two configs share a name, the first one in
            // the table wins; an unknown name gives null.
            return AppConfigCache.deviceConfigs.FirstOrDefault(config => config.deviceType.Equals(deviceType, StringComparison.OrdinalIgnoreCase));
        }

        public DeviceConfig? getByIndex(int deviceIndex)
        {
            // The first config with that index, or null.
            return AppConfigCache.deviceConfigs.FirstOrDefault(config => config.deviceIndex == deviceIndex);
        }

        public string? getToneData(string deviceType, string tone)
        {
            return AppConfigCache.getToneData(deviceType, tone);
        }

        public int loopGetPlayListVersion()
        {
            return AppConfigCache.loopGetPlayListVersion;
        }

        public int cloudTcpPort()
        {
            return AppConfigCache.cloudTcpPort;
        }

        public List<string> GetSupportWirelessDeviceType()
        {
            // A new list on each call, in table order, so callers can change it without touching
            // the cache.
            return AppConfigCache.deviceConfigs.Where(config => config.IsSupportWireless).Select(config => config.deviceType).ToList();
        }

        public List<string> GetSupportMatrixList()
        {
            return AppConfigCache.deviceConfigs.Where(config => config.IsSupportMatrix).Select(config => config.deviceType).ToList();
        }
    }
}
