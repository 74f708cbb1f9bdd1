/*
 * Keeps the known devices, keyed by device number, in a static concurrent dictionary reached
 * through a lazily created singleton. Callers add and remove devices and look them up by number,
 * by type or by position. GetMatrix picks one group of devices that share syncId, gw and gh;
 * devices with the default sync id are returned only when no other group exists. Every public
 * instance method is marked Synchronized, so calls on the singleton run one at a time. Refresh
 * drops offline devices and then posts a refresh event.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Zalvetia.Core.constants;
using Zalvetia.Core.entity;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// 连接池
    /// </summary>
    public class ConnectPool
    {
        /// <summary>
        /// 设备信息表
        /// </summary>
        private static ConcurrentDictionary<string, Device> _deviceNoMapDevice = new ConcurrentDictionary<string, Device>();
        /// <summary>
        /// 线程锁
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Set once by getInstance; the constructor is private, so no other code can create a
        /// second pool.
        /// </summary>
        private static ConnectPool _instance;

        private ConnectPool()
        { 
        }
        /// <summary>
        /// 线程安全的懒加载
        /// </summary>
        /// <returns></returns>
        public static ConnectPool getInstance()
        {
            // The outer check skips locking once the instance exists; the inner check stops two
            // threads that both saw null from each creating an instance.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new ConnectPool();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 添加设备信息
        /// </summary>
        /// <param name="device"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void add(Device device)
        {
            // TryAdd returns false and keeps the existing entry when the device number is already
            // present, so a later device with the same number does not replace the first.
            _deviceNoMapDevice.TryAdd(device.DeviceNo, device);
        }
        /// <summary>
        /// 删除设备信息
        /// </summary>
        /// <param name="device"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void remove(Device device)
        {
            // Removal is by DeviceNo only, so whatever device is stored under that number is
            // removed; the out argument only overwrites the local parameter.
            _deviceNoMapDevice.TryRemove(device.DeviceNo, out device);
        }
        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="deviceNo"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Boolean isExist(string deviceNo)
        {
            return _deviceNoMapDevice.ContainsKey(deviceNo);
        }
        /// <summary>
        /// 获取设备信息列表
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Device> getDevices()
        {
            return _deviceNoMapDevice.Values.ToList();
        }
        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="deviceNo"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Device getDevice(String deviceNo)
        {
            // The indexer throws KeyNotFoundException for an unknown number; FindDevice returns
            // null instead.
            return _deviceNoMapDevice[deviceNo];
        }

        /// <summary> 按位置查询
        /// </summary>
        /// <param name="positionW"></param>
        /// <param name="positionH"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Device GetDevice(int positionW,int positionH,string deviceType, int? syncGroup)
        {
            // Returns the first device that matches all four conditions, or null when none does.
            return _deviceNoMapDevice.Values.FirstOrDefault(d => d.PositionW == positionW && d.PositionH == positionH && d.getDeviceType() == deviceType && d.syncId == syncGroup);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public MatrixModelDTO GetMatrix(string matrixKey)
        {
            // Ungrouped devices form the NoMatrixKey group, which is removed below and returned
            // only when there is no other group. Sorting by master before GroupBy leaves each
            // group's list ordered by master.
            var groupKVP =_deviceNoMapDevice.Values
                .OrderBy(device => device.master).GroupBy(device => MatrixGroupKey(device))
                .ToDictionary(g => g.Key, g => g.ToList());
            // Returns null when the pool is empty.
            if (!groupKVP.Any())
            {
                // No devices at all, so there is no group to return.
                return null;
            }
            //无组归为一组
            List<Device> noMatrixList = null;
            if (groupKVP.ContainsKey(NoMatrixKey))
            {
                noMatrixList = groupKVP[NoMatrixKey];
                // Taken out so the steps below choose among real groups only.
                groupKVP.Remove(NoMatrixKey);
            }

            if (!groupKVP.Any())
            {
                return new MatrixModelDTO(NoMatrixKey, noMatrixList);
            }
            
            // The requested group wins when it exists; a null, empty or unknown key falls through
            // to the first group.
            if (!String.IsNullOrEmpty(matrixKey) && groupKVP.ContainsKey(matrixKey))
            {
                var deviceList = groupKVP[matrixKey];
                return new MatrixModelDTO(matrixKey, deviceList);
            }
            // For groups "3_2_2" and "5_1_3" and a null matrixKey, whichever of the two the
            // dictionary enumerates first is returned.
            var firstOne = groupKVP.First();
            return new MatrixModelDTO(firstOne.Key, firstOne.Value);
    
        }

        private const string NoMatrixKey = "NoMatrixKey";
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MatrixGroupKey(Device device)
        {
            // Devices on the default sync id all share one key regardless of gw and gh.
            if(device.syncId == DeviceConstants.DefaultSyncId)
            {
                return NoMatrixKey;
            }
            // For syncId 3, gw 2 and gh 4 the key is "3_2_4", so devices group together only when
            // all three values match.
            return $"{device.syncId}_{device.gw}_{device.gh}";
        }

        /// <summary>
        /// 根据设备编号查找设备信息
        /// </summary>
        /// <param name="deviceNo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Device FindDevice(string deviceNo)
        {
            return _deviceNoMapDevice.TryGetValue(deviceNo, out var device) ? device : null;
        }

        /// <summary>
        /// 查询某设备类型的设备
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<Device> GetDevicesByDeviceType(string deviceType)
        {
            // getDevices is also Synchronized on this same instance; the monitor lock is
            // re-entrant, so the nested call does not block.
            return this.getDevices().Where(device => device.getDeviceType() == deviceType).ToList();
        }

        /// <summary>
        /// 刷新信息
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Refresh()
        {
            // ConcurrentDictionary allows entries to be removed while it is being enumerated, so
            // removing inside the loop does not throw.
            foreach (var item in _deviceNoMapDevice)
            {
                if (!item.Value.IsOnline)//不在线时删除
                {
                    _deviceNoMapDevice.TryRemove(item.Key, out Device device);
                }
            }
            // The event is posted even when no device was removed.
            EventsService.PostDeviceRefresh();
        }
    }
}
