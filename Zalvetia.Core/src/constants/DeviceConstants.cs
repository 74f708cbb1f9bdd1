namespace Zalvetia.Core.constants
{
    /// <summary>
    /// 设备参数
    /// </summary>
    public class DeviceConstants
    {
        /// <summary>
        /// 默认id
        /// </summary>
        public const int DefaultId = -1;
        /// <summary>
        /// 设备TCP端口: the port every device listens on; the ZALVETIA_DEVICE_PORT environment
        /// variable overrides the default.
        /// </summary>
        public static readonly int DevicePort = Cs.Common.NetWorkHelper.PortSetting("ZALVETIA_DEVICE_PORT", 8899);
        /// <summary>
        /// 默认master
        /// </summary>
        public const int DefaultMaster = -1;
        /// <summary>
        /// 有线或者无线
        /// </summary>
        public const int DefaultWired = -1;
        /// <summary>
        /// 默认同步id
        /// </summary>
        public const int DefaultSyncId = -1;
        /// <summary>
        /// 默认模式
        /// </summary>
        public const int DefaultMode = -1;
        /// <summary>
        /// 默认长度
        /// </summary>
        public const int DefaultGw = -1;
        /// <summary>
        /// 默认宽度
        /// </summary>
        public const int DefaultGh = -1;
        /// <summary>
        /// 匹配时的宽度
        /// </summary>
        public const int DefaultPositionW = -1;
        /// <summary>
        /// 匹配时的高度
        /// </summary>
        public const int DefaultPositionH = -1;
        /// <summary>
        /// 0-有线
        /// </summary>
        public const int Wired = 0;
        /// <summary>
        /// 1-无线
        /// </summary>
        public const int Wireless = 1;
        /// <summary>
        /// 未知
        /// </summary>
        public const int WiredUnknow = 2;
        /// <summary>
        /// 正常模式
        /// </summary>
        public const int ModeNormal = 0;
        /// <summary>
        /// 反转
        /// </summary>
        public const int ModeReveral = 1;
        /// <summary>
        /// 0-Master
        /// </summary>
        public const int MasterId = 0;
        /// <summary>
        /// 1是Sync
        /// </summary>
        public const int SyncId = 1;
        /// <summary>
        /// 播放中
        /// </summary>
        public const int PlaySongPlayStatePlaying = 1;
        /// <summary>
        /// 暂停
        /// </summary>
        public const int PlaySongPlayStatePause = 0;
        /// <summary>
        /// 开
        /// </summary>
        public const int BreathLightOpen = 1;
        /// <summary>
        /// 灭
        /// </summary>
        public const int BreathLightClose = 0;
        /// <summary>
        /// 开
        /// </summary>
        public const int DeviceRunning = 1;
        /// <summary>
        /// 灭
        /// </summary>
        public const int DeviceStoped = 0;
        /// <summary>
        /// 下载灯光成功
        /// </summary>
        public const int DownloadSucess = 100;
        /// <summary>
        /// 下载灯光失败
        /// </summary>
        public const int DownloadFail = 101;
        /// <summary>
        /// 灯光文件存在
        /// </summary>
        public const int DownloadExist = 102;
        /// <summary>
        /// 下载超时
        /// </summary>
        public const int DownloadTimeout = 103;
        /// <summary>
        /// 下载进度
        /// </summary>
        public const int DownloadProgress = 104;
        /// <summary>
        /// 设备不存在或离线
        /// </summary>
        public const int DownloadDeviceNotExistOrOffline = 105;
        /// <summary>
        /// 设备离线
        /// </summary>
        public const int DownloadDeviceOffline = 106;
        /// <summary>
        /// 设备上传灯光超时时间(秒)
        /// </summary>
        public const int UploadTimeOutSecond = 60;
        /// <summary>
        /// 设备速度设置超时时间
        /// </summary>
        public const int SetSpeedSecond = 30;
        /// <summary>
        /// 设备位置设置超时时间
        /// </summary>
        public const int SetPositionTimeOutSecond = 2;
        /// <summary>
        /// 匀速模式
        /// </summary>
        public const int Speed_Normal = 1;
        /// <summary>
        /// 变速模式
        /// </summary>
        public const int Speed_High = 2;

        /// <summary>
        /// The Default values of -1 above lie outside every code range in this class (wired 0 to 2,
        /// mode 0 to 1, master 0, sync 1), so -1 never collides with a set value. The download
        /// codes 100 to 106 also stay clear of the 0 and 1 state values.
        /// </summary>
        public const int MinAngle = 0;

        /// <summary>
        /// The play modes below run from 0 to 3 with no gaps, so a mode value can be range-checked
        /// against PlayModeLoop and PlayModeSingle.
        /// </summary>
        public const int MaxAngle = 360;

        //loop是从播放列表的第一个一直往后播放
        public const int PlayModeLoop = 0;
        //order是只播放播单的灯光
        public const int PlayModeOrder = 1;

        //random是随机播放
        public const int PlayModeRandom = 2;

        //single是单曲循环
        public const int PlayModeSingle = 3;

    }
}
