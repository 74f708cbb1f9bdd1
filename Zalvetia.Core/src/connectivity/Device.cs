/*
 * Represents one networked unit reached over TCP. It holds the unit's matrix placement, settings,
 * play list and status, and turns the unit's replies into updates of that state. Start builds a
 * TcpConnector, a CmdImpl command layer and a CmdHelper over it, connects, and schedules a
 * heartbeat; link changes arrive in onTcpState and datagrams in onTcpMessage. Each valid datagram
 * is dispatched by reflection on its order byte, and many handlers follow up by requesting fresh
 * settings or the play list through cmdHelper. Observers are told of changes through one
 * replaceable message handler, an upload progress handler and OnDeviceOffline, and release resets
 * session state when the link drops.
 */
using Cs.Common;
using Zalvetia.Core.constants;
using Zalvetia.Core.entity;
using Zalvetia.Core.service;
using Zalvetia.Core.services;
using Zalvetia.Core.utils;
using Microsoft.Extensions.Logging;
using PropertyChanged;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// The attribute has property setters raise change notifications, so bindings see updates made
    /// from the network callbacks below.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public sealed class Device : AbsDevice
    {
        /// <summary>
        /// Set only by the constructors; getDeviceType takes the text after its first underscore,
        /// so it must contain at least one "_".
        /// </summary>
        public String DeviceNo { get; }

        private ILogger logger = LogUtils.getLogger();
        /// <summary>
        /// Address used when initTcp builds the connector; Update may replace it, and the new value
        /// is used on the next Start.
        /// </summary>
        public string ip = "";

        public int id { get; set; } = DeviceConstants.DefaultId;

        public int master { get; set; } = DeviceConstants.DefaultMaster;

        public int wired { get; set; } = DeviceConstants.DefaultWired;

        public int syncId { get; set; } = DeviceConstants.DefaultSyncId;

        public int mode { get; set; } = DeviceConstants.DefaultMode;

        public int gw { get; set; } = DeviceConstants.DefaultGw;

        public int gh { get; set; } = DeviceConstants.DefaultGh;

        public int PositionW { get; set; }

        public int PositionH { get; set; }

        /// <summary>
        /// Private and single-handler in practice, because AddMessageEventHandler clears it before
        /// subscribing.
        /// </summary>
        private event OnDeviceMessage OnDeviceMessage;
        private event OnDeviceUploadProgress? OnDeviceUploadProgress;
        public event OnDeviceOffline? OnDeviceOffline;

        /// <summary>
        /// Row-column label of the unit in the matrix, height first: PositionW 3 and PositionH 2
        /// give "2-3". Empty when either part is zero or negative, meaning no placement.
        /// </summary>
        public string Position
        {
            get
            {
                if (PositionW <= 0 || PositionH <= 0)
                {
                    return "";
                }
                return $"{PositionH}-{PositionW}";
            }
        }

        /// <summary>
        /// Set true only by Order_13 after the cloud account reply is parsed; release clears it.
        /// </summary>
        public bool IsGetCloudAccount { get; set; }

        /// <summary>
        /// 1 or 2 as reported by Order_23 (logged as high and normal speed), or -1 after release.
        /// </summary>
        public int Speed { get; set; }

        /// <summary>
        /// Tone value from Order_3E, where 0 is logged as cool and any other value as warm; -1
        /// after release.
        /// </summary>
        public int Color { get; set; }

        public bool IsOnline { get; set; }

        public int CurrentPlaySong { get; set; }

        public int CurrentPlaySongPlayState { get; set; }

        public bool IsSingleDevice { get; set; }

        public WifiModel wifiModel { get; set; }

        public CloudAccountModel accountModel { get; set; }

        public DomainModel domainModel { get; set; }

        public long SetSpeedMilliseconds { get; set; }

        /// <summary>
        /// While true, heartBit sends no heartbeat; AddUploadProgressHandler sets it and the
        /// terminal progress codes in Order_19 clear it.
        /// </summary>
        public bool IsUploading { get; set; }

        private TcpConnector _tcpConnector;
        private ICmd _cmd;

        /// <summary>
        /// Null until Start runs initTcp, so the Order_ handlers that call it assume the link was
        /// started.
        /// </summary>
        public CmdHelper cmdHelper { get; private set; }

        public SettingModel setting { get; set; }

        /// <summary>
        /// Cached firmware version; while null, each settings reply asks the unit for it again, and
        /// release resets it so it is fetched once per connection.
        /// </summary>
        private ArmVersinModel armVersion = null;

        public IAppConfig iAppConfig = new CacheAppConfig();

        public DeviceConfig DeviceConfig { get; set; }

        public Device(string deviceNo, String ip, int id)
        {
            DeviceNo = deviceNo;
            this.ip = ip;
            this.id = id;
            // Resolves the per-type configuration from the text after the first underscore of
            // deviceNo, so construction throws when deviceNo has no underscore.
            DeviceConfig = iAppConfig.getByName(getDeviceType());
        }

        /// <summary>
        /// Keyed by entry name, so a later entry with the same name replaces an earlier one;
        /// cleared by release and before full refreshes.
        /// </summary>
        private Dictionary<String, PlayListModel> playListDictionary = new Dictionary<string, PlayListModel>();
        /// <summary>
        /// Returns a new list on each read, in dictionary order; the sort in parsePlayList does not
        /// change this order.
        /// </summary>
        public List<PlayListModel> playList => playListDictionary.Values.ToList();

        private System.Threading.Timer? _heartBeatTimer;

        /// <summary>
        /// Full constructor used when the matrix placement is already known; no connection is
        /// opened until Start.
        /// </summary>
        public Device(string deviceNo, String ip, int id, int master, int wired, int syncId, int mode, int PositionW, int PositionH, int gw, int gh, bool IsSingleDevice)
        {
            DeviceNo = deviceNo;
            this.ip = ip;
            this.id = id;

            this.master = master;
            this.wired = wired;
            this.syncId = syncId;
            this.mode = mode;
            this.PositionW = PositionW;
            this.PositionH = PositionH;
            this.gw = gw;
            this.gh = gh;
            this.IsSingleDevice = IsSingleDevice;
            DeviceConfig = iAppConfig.getByName(getDeviceType());
        }

        /// <summary>
        /// Event handlers are attached before Connect so an early state change or message is not
        /// missed. The heartbeat is scheduled with 5000 and 10000 ms passed to ScheduleExecutor.
        /// </summary>
        private void initTcp(object? state = null)
        {
            _tcpConnector = new TcpConnector(ip, DeviceNo);
            _tcpConnector.onTcpState += onTcpState;
            _tcpConnector.onTcpMessage += onTcpMessage;
            _cmd = new CmdImpl(_tcpConnector);
            cmdHelper = new CmdHelper(_cmd, iAppConfig, getDeviceType());
            _tcpConnector.Connect();
            _heartBeatTimer = ScheduleExecutor.execute(heartBit, null, 5000, 10000);
        }

        /// <summary>
        /// Builds a fresh connector, command layer and heartbeat timer each time it is called.
        /// </summary>
        public void Start()
        {
            initTcp();
        }

        /// <summary>
        /// Copies new placement and address values only; the open connection is not rebuilt, so a
        /// changed ip takes effect on the next Start.
        /// </summary>
        public void Update(string ip, int id, int master, int wired, int syncId, int mode, int positionW, int positionH, int gw, int gh
            , bool isSingleDevice)
        {
            this.ip = ip;
            this.id = id;

            this.master = master;
            this.wired = wired;
            this.syncId = syncId;
            this.mode = mode;
            this.PositionW = positionW;
            this.PositionH = positionH;
            this.gw = gw;
            this.gh = gh;
            IsSingleDevice = isSingleDevice;
        }

        public String getDeviceType()
        {
            // Index 1 is the segment after the first underscore, e.g. "A_B_C" gives "B"; a value
            // with no underscore throws IndexOutOfRangeException.
            return DeviceNo.Split("_", StringSplitOptions.None)[1];
        }

        /// <summary>
        /// Runs on the timer; exceptions are logged rather than thrown so one failed send does not
        /// disturb the timer callback.
        /// </summary>
        private void heartBit(object? state)
        {
            if (!IsUploading)
            {
                try
                {
                    cmdHelper.heartBeat();
                }
                catch (Exception e)
                {
                    logger.LogError(e.Message);
                }
            }
        }

        /// <summary>
        /// Called by the connector with the new link state; IsOnline mirrors it before either
        /// branch runs.
        /// </summary>
        private void onTcpState(bool state)
        {
            IsOnline = state;

            if (!state)
            {
                // Session state is cleared before observers are told, so handlers reading the
                // device see reset values.
                release();
                OnDeviceMessage?.Invoke(this, DeviceMsgCode.DeviceOffline, null, null);
                EventsService.onDeviceOffline(this);
                OnDeviceOffline?.Invoke();
                return;
            }

            // On connect the settings are fetched first; the play list request follows after the
            // pause.
            cmdHelper.getSetting();
            // 延迟500MS，方式命令连发
            Thread.Sleep(500);
            cmdHelper.getPlayList();
            EventsService.onDeviceOnline(this);
        }

        private void release()
        {
            // The timer is cancelled through the scheduler, then disposed and dropped so a later
            // Start creates a new one.
            ScheduleExecutor.cancel(_heartBeatTimer);
            playListDictionary.Clear();
            _heartBeatTimer?.Dispose();
            _heartBeatTimer = null;
            setting = null;
            armVersion = null;

            // Dropping the connector reference means no new connector exists until Start runs
            // initTcp again.
            _tcpConnector = null;

            IsUploading = false;
            Speed = -1;
            Color = -1;
            IsOnline = false;
            // Resets to song 1 and the paused state, the values assumed until the unit reports
            // otherwise through Order_0D.
            CurrentPlaySong = 1;
            CurrentPlaySongPlayState = DeviceConstants.PlaySongPlayStatePause;
            IsSingleDevice = false;
            SetSpeedMilliseconds = 0;
            IsGetCloudAccount = false;
        }

        private void onTcpMessage(byte[] dataGram)
        {
            // Byte 3 of a datagram is its order code; it is formatted as two uppercase hex digits,
            // e.g. 0x0C gives "0C".
            if (MessageUtils.validData(dataGram))
            {
                string order = dataGram[3].ToString("X02");
                // Looks up a non-public instance method named methodPrefix followed by that code;
                // when no method has that name, the datagram is silently ignored.
                MethodInfo? method = this.GetType().GetMethod(methodPrefix + order.ToUpper(), BindingFlags.NonPublic | BindingFlags.Instance);
                method?.Invoke(this, new object[] { dataGram });
            }
            else
            {
                // Invalid datagrams are only logged with their bytes as comma-separated hex.
                String hexString = MessageUtils.toString(",", dataGram);
                String order = dataGram[3].ToString("X02");
                logger.LogDebug("-----{0}, {1}, 数据校验失败：{2}", DeviceNo, order, hexString);
            }
        }

        public override string ToString()
        {
            return MessageUtils.serializeObject(this);
        }

        /// <summary>
        /// Reply layout: bytes 4 and 5 give the payload length through convertInt, and the UTF-8
        /// payload starts at byte 6.
        /// </summary>
        internal override void Order_00_getPlayList(byte[] data)
        {
            logger.LogDebug("------Order_00_getPlayList：{0}", data.ToString());
            byte b1 = data[4];
            byte b2 = data[5];

            // The pair 1, 0 marks a failure reply, so nothing is parsed and no change is
            // announced.
            if (b1 == 1 && b2 == 0)
            {
                // 获取播放列表失败
                return;
            }
            int dataLength = MessageUtils.convertInt(b1, b2);
            byte[] customData = MessageUtils.getCustomData(data, 6, dataLength);
            string playList = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            parsePlayList(playList);
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.PlayListChange, null, null);
        }

        /// <summary>
        /// Success is read from byte 5; the list is emptied before the refetch so deleted entries
        /// do not linger, since parsePlayList only adds or replaces.
        /// </summary>
        internal override void Order_01_deletePlayList(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("删除播放列表成功");
                playListDictionary.Clear();
                cmdHelper.getPlayList();
            }
            else
            {
                logger.LogDebug("删除播放列表失败");
            }
        }

        /// <summary>
        /// The old names are cleared before the refetch; otherwise the entry under the previous
        /// name would stay in the dictionary.
        /// </summary>
        internal override void Order_02_renamePlayList(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("重命名播放列表成功");
                playListDictionary.Clear();
                cmdHelper.getPlayList();
            }
            else
            {
                logger.LogDebug("重命名播放列表失败");
            }
        }

        /// <summary>
        /// Unlike delete and rename, the list is cleared and refetched whether or not the
        /// adjustment succeeded.
        /// </summary>
        internal override void Order_03_adjustPlayList(byte[] data)
        {
            if (data[5] == 0)
            {
                logger.LogDebug("调整播放列表失败");
            }
            else
            {
                logger.LogDebug("调整播放列表成功");
            }
            playListDictionary.Clear();
            cmdHelper.getPlayList();
        }

        /// <summary>
        /// The refetch merges into existing entries without clearing, which is enough here because
        /// a song change does not remove names.
        /// </summary>
        internal override void Order_04_ChangeSong(byte[] data)
        {
            if (data[5] != 0)
            {
                logger.LogDebug("切换曲目成功");
            }
            else
            {
                logger.LogDebug("切换曲目失败");
            }
            cmdHelper.getPlayList();
        }

        internal override void Order_05_PausePlay(byte[] data)
        {
            if (data[5] != 0)
            {
                logger.LogDebug("播放暂停成功");
            }
            else
            {
                logger.LogDebug("播放暂停失败");
            }
        }

        //暂时没使用
        internal override void Order_06_startStopDevice(byte[] data)
        {
        }

        /// <summary>
        /// This and the following setting handlers log the result byte and then refetch settings,
        /// so Order_0C updates setting and notifies observers.
        /// </summary>
        internal override void Order_07_adjustVol(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置音量成功");
            }
            else
            {
                logger.LogDebug("设置音量失败");
            }
            cmdHelper.getSetting();
        }

        internal override void Order_08_adjustLight(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置亮度成功");
            }
            else
            {
                logger.LogDebug("设置亮度失败");
            }
            cmdHelper.getSetting();
        }

        internal override void Order_09_adjustAngle(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置角度成功");
            }
            else
            {
                logger.LogDebug("设置角度失败");
            }
            cmdHelper.getSetting();
        }

        internal override void Order_0A_setAutoStart(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置开关自启动成功");
            }
            else
            {
                logger.LogDebug("设置开关自启动失败");
            }
            cmdHelper.getSetting();
        }

        internal override void Order_0B_setPlayModel(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置播放模式成功");
            }
            else
            {
                logger.LogDebug("设置播放模式失败");
            }
            cmdHelper.getSetting();
        }

        /// <summary>
        /// Parse errors are logged and swallowed so the version request and the SettingChange
        /// notification still run.
        /// </summary>
        internal override void Order_0C_getSetting(byte[] data)
        {
            try
            {
                parseSetting(data);

                if (setting != null)
                {
                    // The image offset just parsed is sent back to the unit through cmdHelper.
                    cmdHelper.setImgPosition(setting.imageX, setting.imageY);
                }
                logger.LogDebug("-------Order_0C_getSetting: {0}", setting?.ToString());
            }
            catch (Exception e)
            {
                logger.LogError("-------{0}:{1}", e.Message, e?.StackTrace?.ToString());
            }

            if (armVersion == null)
            {
                cmdHelper?.getArmVersion();
            }
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.SettingChange, null, null);
        }

        /// <summary>
        /// Reply layout: byte 4 is the payload length and the payload starts at byte 5; payload
        /// byte 0 is the result code, where only 1 means success.
        /// </summary>
        private void parseSetting(byte[] data)
        {
            int dataLength = data[4];
            byte[] customData = MessageUtils.getCustomData(data, 5, dataLength);
            int resultCode = customData[0];
            if (resultCode != 1)
            {
                // 失败
                return;
            }
            if (setting == null)
            {
                // The model is reused across replies, so a failed reply leaves the previous values
                // in place.
                setting = new SettingModel();
            }
            setting.vol = customData[1];
            setting.light = customData[2];
            // Payload byte 9 selects the device configuration by index; that configuration's angle
            // field scales the raw angle below.
            int deviceTypeIndex = customData[9];
            DeviceConfig device = iAppConfig.getByIndex(deviceTypeIndex);
            setting.deviceType = device.deviceType;
            setting.deviceTypeIndex = deviceTypeIndex;

            // Raw angle is big-endian over payload bytes 3 and 4: bytes 0x07, 0x08 give 7 * 256 +
            // 8 = 1800.
            int currentAngle = customData[3] * 256 + customData[4];

            // Converts device units to degrees by dividing by angle/360: with a configured angle
            // of 3600, 1800 / 10 = 180. The result is then capped at MaxAngle.
            currentAngle = (int)Math.Round(currentAngle / (device.angle * 1.0f / 360));

            if (currentAngle >= DeviceConstants.MaxAngle)
            {
                currentAngle = DeviceConstants.MaxAngle;
            }
            setting.angle = currentAngle;
            setting.autoStart = customData[5];
            setting.playMode = customData[6];
            setting.breath = customData[7];
            setting.runing = customData[8];
            setting.resolution = customData[10];
            setting.blueToothSwitch = customData[11];
            setting.fastStop = customData[12];
            setting.singleChipHeartbeat = customData[13];
            setting.longConnect = customData[14];
            // Image offsets are big-endian pairs: bytes 0x01, 0x2C give (1 << 8) + 44 = 300.
            setting.imageX = (customData[15] << 8) + customData[16];
            setting.imageY = (customData[17] << 8) + customData[18];
        }

        /// <summary>
        /// Byte 5 is the current song number and byte 6 its play state; the number is copied onto
        /// every cached play list entry before observers are notified.
        /// </summary>
        internal override void Order_0D_currentSong(byte[] data)
        {
            CurrentPlaySong = data[5];
            CurrentPlaySongPlayState = data[6];
            logger.LogDebug("-------Order_0D_currentSong 当前播放曲目：{0}, 播放状态：{1}, {2}", CurrentPlaySong, CurrentPlaySongPlayState == DeviceConstants.PlaySongPlayStatePlaying ? "播放" : "暂停", DeviceNo);
            // Iterates a copy of the values so the loop does not enumerate the dictionary
            // directly.
            foreach (PlayListModel item in playListDictionary.Values.ToList())
            {
                item.currentPlaySong = CurrentPlaySong;
            }
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.CurrentPlaySong, null, null);
        }

        internal override void Order_0E_setBreathingLight(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置呼吸灯成功");
            }
            else
            {
                logger.LogDebug("设置呼吸灯失败");
            }
            cmdHelper?.getSetting();
        }

        internal override void Order_0F_restoreFactory(byte[] data)
        {
        }

        internal override void Order_10_connectCloud(byte[] data)
        {
            // Result is only logged; no state changes.
            Boolean connectResult = data[5] == 1;
            logger.LogDebug(connectResult ? "连接云端成功" : "连接云端失败");
        }

        /// <summary>
        /// The pair 1, 0 in bytes 4 and 5 marks failure; otherwise byte 4 is the length of a UTF-8
        /// JSON payload starting at byte 5.
        /// </summary>
        internal override void Order_12_getArmVersion(byte[] data)
        {
            if (data[4] == 1 && data[5] == 0)
            {
                //失败
            }
            else
            {
                int dataLength = data[4];
                byte[] customData = MessageUtils.getCustomData(data, 5, dataLength);
                string jsonData = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
                this.armVersion = MessageUtils.deserializeObject<ArmVersinModel>(jsonData);
                // Shared with cmdHelper so later commands can see the version.
                cmdHelper.armVersin = this.armVersion;
                logger.LogDebug("-------Order_12_getArmVersion: {0}", this.armVersion.ToString());
            }
        }

        internal override void Order_13_getDeivceAccount(byte[] data)
        {
            // A length byte of 0 or 1 is treated as failure, leaving any earlier account model in
            // place.
            if (data[4] == 1 || data[4] == 0)
            {
                logger.LogDebug("获取设备云端账号失败");
            }
            else
            {
                int dataLength = data[4];
                byte[] customData = MessageUtils.getCustomData(data, 5, dataLength);
                string jsonData = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
                accountModel = MessageUtils.deserializeObject<CloudAccountModel>(jsonData);
                logger.LogDebug("获取设备云端账号：{0}", accountModel?.ToString());
                IsGetCloudAccount = true;
            }
        }

        internal override void Order_17_wgetOTAConfirmDownload(byte[] data)
        {
            logger.LogDebug("Order_17_wgetOTAConfirmDownload");
        }

        internal override void Order_18_setWifiPassword(byte[] data)
        {
            Boolean setResult = data[5] == 1;
            logger.LogDebug("设置设备WiFi密码{0}", setResult ? "成功" : "失败");
        }

        /// <summary>
        /// Payload is JSON whose "perc" field is read as a string and parsed to an int, so a
        /// missing or non-numeric field throws here.
        /// </summary>
        internal override void Order_19_downloadPercent(byte[] data)
        {
            int dataLength = data[4];
            byte[] customData = MessageUtils.getCustomData(data, 5, dataLength);
            string message = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            logger.LogDebug("Order_19_downloadPercent,{0}, {1} ", message, DateTime.Now);
            var jNode = JsonNode.Parse(message, null, default).AsObject();
            int perc = int.Parse((string)jNode["perc"]);
            // 100上传成功;101磁盘空间不足;102SD卡插上才能上传;104正在上传中,105文件名重命名为相同的名称
            if (perc == DeviceConstants.DownloadSucess)
            {
                IsUploading = false;
                // On success the final progress is acknowledged, and after a short pause the play
                // list is refetched so the uploaded file appears.
                cmdHelper.ReplyReceive100Progress();
                Thread.Sleep(300);
                cmdHelper.getPlayList();
                OnDeviceUploadProgress?.Invoke(perc, DeviceConstants.DownloadSucess);
            }
            else if (perc == DeviceConstants.DownloadFail)
            {
                IsUploading = false;
                OnDeviceUploadProgress?.Invoke(perc, DeviceConstants.DownloadFail);
            }
            else if (perc == DeviceConstants.DownloadExist)
            {
                IsUploading = false;
                OnDeviceUploadProgress?.Invoke(perc, DeviceConstants.DownloadExist);
            }
            else
            {
                IsUploading = true;
                OnDeviceUploadProgress?.Invoke(perc, DeviceConstants.DownloadProgress);
            }
        }

        internal override void Order_1A_setWifiInfo(byte[] data)
        {
        }

        /// <summary>
        /// On success the play list is refetched and merged so entries pick up the new count.
        /// </summary>
        internal override void Order_1B_setPlayCount(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置播放次数成功");
                cmdHelper.getPlayList();
            }
            else
            {
                logger.LogDebug("设置播放次数失败");
            }
        }

        internal override void Order_1C_setRouter(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置路由wifi和密码成功");
            }
            else
            {
                logger.LogDebug("设置路由wifi和密码失败");
            }
        }

        internal override void Order_1D_setLongConnectCloud(byte[] data)
        {
            if (data[5] == 1)
            {
                logger.LogDebug("设置长连云端成功");
            }
            else
            {
                logger.LogDebug("设置长连云端失败");
            }
            cmdHelper.getSetting();
        }

        internal override void Order_1E_getPlayListLoop(byte[] data)
        {
            // Layout matches Order_00 except that byte 6 carries an index counted in the length,
            // so the payload starts at byte 7.
            byte b1 = data[4];
            byte b2 = data[5];
            byte index = data[6];
            if (b1 == 1 && b2 == 0)
            {
                // 获取播放列表失败
                return;
            }
            int dataLength = MessageUtils.convertInt(b1, b2) - 1; // 减1减的是第7字节下标的字节数
            byte[] customData = MessageUtils.getCustomData(data, 7, dataLength);
            string playList = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            parsePlayList(playList);
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.PlayListChange, null, null);
        }

        /// <summary>
        /// The reply holds comma-joined objects without brackets, so they are wrapped into a JSON
        /// array before conversion. Each entry gets a minutes:seconds time string derived from its
        /// size, then is inserted or replaced by name.
        /// </summary>
        private void parsePlayList(String playlist)
        {
            MessageUtils.convertToList<PlayListModel>("[" + playlist + "]")?.ForEach(item =>
            {
                item.time = DateUtils.FormatTime(item.size, DateUtils.Format_mm_ss);
                if (!playListDictionary.ContainsKey(item.name))
                {
                    playListDictionary.Add(item.name, item);
                }
                else
                {
                    playListDictionary[item.name] = item;
                }
            });
            // The sorted copy is used only for the log line.
            var changedList = playListDictionary.Values.ToList();
            changedList.Sort();
            logger.LogDebug("------Order_1E_getPlayListLoop item：{0}, {1}", DeviceNo, MessageUtils.serializeObject(changedList));
        }

        internal override void Order_20_bluetoothSwitch(byte[] data)
        {
            Boolean switchResult = data[5] == 1;
            logger.LogDebug("蓝牙开关{0}", switchResult ? "成功" : "失败");
            cmdHelper.getSetting();
        }

        /// <summary>
        /// Length comes from bytes 4 and 5, byte 6 is the connected flag, and the remaining length
        /// minus that flag byte is the UTF-8 list; the result is only logged.
        /// </summary>
        internal override void Order_21_bluetoothScan(byte[] data)
        {
            int dataLength = MessageUtils.convertInt(data[4], data[5]);
            int isConnect = data[6];
            byte[] customData = MessageUtils.getCustomData(data, 7, dataLength - 1);
            string blueToothList = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            logger.LogDebug("设备扫描蓝牙：connected:{0}, blueToothList: {1}", isConnect, blueToothList);
        }

        internal override void Order_22_connectBluetooth(byte[] data)
        {
            Boolean scanResult = data[5] != 0;
            logger.LogDebug("连接蓝牙：{0}", scanResult ? "成功" : "失败");
        }

        internal override void Order_23_electricMotorSpeed(byte[] data)
        {
            // Only 1 and 2 are accepted and stored; any other value is logged and Speed keeps its
            // old value.
            int speedType = data[5];
            if (speedType == 1 || speedType == 2)
            {
                logger.LogDebug("电机转速：{0}", speedType == 1 ? "高速" : "普通");
                Speed = speedType;
                OnDeviceMessage?.Invoke(this, DeviceMsgCode.Speed, null, null);
            }
            else
            {
                logger.LogDebug("返回电机转速数据错误:{0}", speedType);
            }
        }

        // 暂时没使用
        internal override void Order_25_errorMessage(byte[] data)
        {
        }

        // 暂时没使用
        internal override void Order_26_cancelDownload(byte[] data)
        {
        }

        internal override void Order_27_setCloudDomain(byte[] data)
        {
            Boolean setResult = data[5] == 1;
            logger.LogDebug("设置云端域名{0}", setResult ? "成功" : "失败");
            // The domain is read back whatever the result, and the reply is handled by Order_2B.
            cmdHelper.getCloudDomain();
        }

        internal override void Order_28_setCloudAccountInfo(byte[] data)
        {
            Boolean setResult = data[5] == 1;
            logger.LogDebug("设置云端账号和密码{0}", setResult ? "成功" : "失败");
        }

        internal override void Order_29_setFastStop(byte[] data)
        {
            Boolean setResult = data[5] == 1;
            logger.LogDebug("设置电机急停{0}", setResult ? "成功" : "失败");
            cmdHelper.getSetting();
        }

        /// <summary>
        /// The pair 1, 0 marks failure; otherwise byte 4 is the length of the JSON payload starting
        /// at byte 5.
        /// </summary>
        internal override void Order_2B_getCloudDomain(byte[] data)
        {
            if (data[4] == 1 && data[5] == 0)
            {
                logger.LogDebug("获取云端域名失败");
            }
            else
            {
                int dataLength = data[4];
                byte[] customData = MessageUtils.getCustomData(data, 5, dataLength);
                string jsonData = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
                this.domainModel = MessageUtils.deserializeObject<DomainModel>(jsonData);
                logger.LogDebug("获取云端域名：{0}", domainModel?.ToString());
            }
        }

        /// <summary>
        /// On failure the earlier wifiModel is kept; otherwise it is replaced by the parsed JSON.
        /// </summary>
        internal override void Order_2C_getRouter(byte[] data)
        {
            if (data[4] == 1 && data[5] == 0)
            {
                logger.LogDebug("获取路由WiFi和密码失败");
                return;
            }
            int dataLength = data[4];
            byte[] customData = MessageUtils.getCustomData(data, 5, dataLength);
            string jsonData = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            this.wifiModel = MessageUtils.deserializeObject<WifiModel>(jsonData);
            logger.LogDebug("获取路由WiFi和密码： {0}", this.wifiModel.ToString());
        }

        /// <summary>
        /// Unlike the single-byte length replies, this one takes its length from bytes 4 and 5 and
        /// its payload from byte 6; the message is only logged.
        /// </summary>
        internal override void Order_2D_communicationDebug(byte[] data)
        {
            if (data[4] == 1 && data[5] == 0)
            {
                logger.LogDebug("通信调试返回失败");
            }
            else
            {
                int dataLength = MessageUtils.convertInt(data[4], data[5]);
                byte[] customData = MessageUtils.getCustomData(data, 6, dataLength);
                string message = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
                logger.LogDebug("通信调试：{0}", message);
            }
        }

        /// <summary>
        /// The reply content is ignored; a settings refetch brings in the new image position.
        /// </summary>
        internal override void Order_2E_imgeMove(byte[] data)
        {
            cmdHelper.getSetting();
        }

        // 暂时没使用
        internal override void Order_2F_getWifiPwd(byte[] data)
        {
        }

        internal override void Order_33_allControll(byte[] data)
        {
            Boolean openStatus = data[5] == 1;
            logger.LogDebug(openStatus ? "打开All匹配" : "关闭All匹配");
        }

        internal override void Order_39_controllMatch(byte[] data)
        {
            logger.LogDebug("请进行遥控匹配");
        }

        // 暂时没使用
        internal override void Order_3A_networkControll(byte[] data)
        {
        }

        // 暂时没使用
        internal override void Order_3B_getErrorCode(byte[] data)
        {
        }

        // 暂时没使用
        internal override void Order_3C_clearErrorCode(byte[] data)
        {
        }

        internal override void Order_3D_setColor(byte[] data)
        {
            // Result is read from byte 6 rather than byte 5; the tone is refetched afterwards and
            // handled by Order_3E.
            Boolean setResult = data[6] == 1;
            logger.LogDebug(setResult ? "设置冷暖色成功" : "设置冷暖色失败");
            cmdHelper.getTone();
        }

        /// <summary>
        /// The payload is split on commas and only the first part is deserialized as a Tone; empty
        /// or unparseable payloads return without touching Color.
        /// </summary>
        internal override void Order_3E_getColor(byte[] data)
        {
            int dataLength = MessageUtils.convertInt(data[4], data[5]);
            byte[] customData = MessageUtils.getCustomData(data, 6, dataLength);
            string message = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            logger.LogDebug("-----获取冷暖色----");
            logger.LogDebug(message);
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Tone? tone = MessageUtils.deserializeObject<Tone>(message.Split(",", StringSplitOptions.None)[0]);
            if (tone == null)
            {
                return;
            }
            int setResult = tone.color;
            logger.LogDebug(setResult == 0 ? "冷色" : "暖色");
            Color = setResult;
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.Color, null, null);
        }

        internal override void Order_49_togglePlayList(byte[] data)
        {
            cmdHelper.getPlayList();
        }

        /// <summary>
        /// Only notifies observers; the new placement is read by Order_51.
        /// </summary>
        internal override void Order_50_setMatrixPosition(byte[] data)
        {
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.SetMatixPosition, null, null);
        }

        /// <summary>
        /// Overwrites the placement fields from fixed offsets: master is built from bytes 7 and 8,
        /// the rest are single bytes. The 13-byte device number at offset 14 is only logged and
        /// does not replace DeviceNo.
        /// </summary>
        internal override void Order_51_getMatrixPosition(byte[] data)
        {
            wired = data[5];
            syncId = data[6];
            master = MessageUtils.convertInt(data[7], data[8]);
            mode = data[9];
            PositionW = data[10];
            PositionH = data[11];
            gw = data[12];
            gh = data[13];
            byte[] customData = MessageUtils.getCustomData(data, 14, 13);
            string deviceNo = MessageUtils.decodString(Encoding.UTF8.BodyName, customData);
            logger.LogDebug($"deviceNo:{deviceNo}, wired:{wired}, syncId:{syncId}, master:{master}, mode:{mode}, positionW:{PositionW}, positionH:{PositionH}, gw:{gw}, gh:{gh}");
            OnDeviceMessage?.Invoke(this, DeviceMsgCode.GetMatrixPosition, null, null);
        }

        internal override void Order_52_setOrientation(byte[] data)
        {
            Boolean result = data[5] == 1;
            logger.LogDebug(result ? "设置正反转成功" : "设置正反转失败");
        }

        internal override void Order_53_clearMatrixPosition(byte[] data)
        {
            Boolean result = data[5] == 0;
            logger.LogDebug(result ? "清除联屏位置成功" : "清除联屏位置失败");
        }

        internal override void Order_54_flashBreathLight(byte[] data)
        {
            Boolean result = data[5] == 1;
            logger.LogDebug(result ? "闪烁呼吸灯成功" : "闪烁呼吸灯失败");
        }

        internal override void Order_55_getOrientation(byte[] data)
        {
            // The local mode shadows the property of the same name, so the reported value is only
            // logged.
            int mode = data[5];
            logger.LogDebug("正反转模式：{0}", mode);
        }

        internal override void Order_F1_heartBeat(byte[] data)
        {
        }

        /// <summary>
        /// Any earlier handler is dropped, so after this call only the given handler receives
        /// messages.
        /// </summary>
        public void AddMessageEventHandler(OnDeviceMessage handler)
        {
            this.OnDeviceMessage = null;
            this.OnDeviceMessage += handler;
        }
        /// <summary>
        /// Also marks an upload as running, which pauses heartbeats until Order_19 reports success,
        /// failure or an existing file.
        /// </summary>
        public void AddUploadProgressHandler(OnDeviceUploadProgress handler)
        {
            IsUploading = true;
            this.OnDeviceUploadProgress = null;
            this.OnDeviceUploadProgress += handler;
        }

        /// <summary>
        /// True only when master equals DeviceConstants.MasterId; the value comes from the
        /// constructor, Update or Order_51.
        /// </summary>
        public Boolean IsMaster()
        {
            return master == DeviceConstants.MasterId;
        }
    }
}
