/*
 * Turns each device command into a byte frame and writes it to the TCP connection of the
 * TcpConnector given to the constructor. Most methods take a one-byte command code from
 * OrderConstants and a length field, either one byte or two bytes written high then low. They pass
 * the code, the length and the payload to MessageUtils.getDataFrame and hand the result to send.
 * Several methods pass the caller's array to send unchanged, so that array must already be a whole
 * frame. Every command goes through send, which lets one write run at a time under SendLock and
 * logs failures instead of throwing; only heartBeat writes to the socket directly.
 */
using Cs.Common;
using Zalvetia.Core.constants;
using Zalvetia.Core.utils;
using System.Text;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// 发送指令适配器
    /// </summary>
    class CmdImpl : ICmd
    {
        /// <summary>
        /// Read again on every write, so send always uses whatever socketContext the connector
        /// holds at that moment; when it is null the ?. operator skips the write and nothing is
        /// sent.
        /// </summary>
        private TcpConnector _tcpConnector;

        /// <summary>
        /// Lock object for send: only one thread at a time can call Send through send, so frames
        /// from different threads go out one after another.
        /// </summary>
        private Object SendLock = new object();

        public CmdImpl(TcpConnector tcpConnector)
        {
            _tcpConnector = tcpConnector;
        }
        /// <summary>
        /// 请求单个播放列表
        /// </summary>
        public void Order_00_getPlayList()
        {
            // Unlike the other commands, no OrderConstants code or length array is built here; the
            // frame is made from two single-byte arrays, both left at their default zero.
            byte[] data = new byte[1];
            byte[] playModle = new byte[1];
            byte[] frame = MessageUtils.getDataFrame(data, playModle);
            send(frame);
        }

        /// <summary>
        /// 删除播放列表
        /// </summary>
        /// <param name="data"></param>
        public void Order_01_deletePlayList(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_01_DELETE_PLAYLIST };
            // Convert.ToByte throws OverflowException when data is longer than 255 bytes, and a
            // null data throws on data.Length; either way the exception reaches the caller before
            // send is reached, because it is outside send's try block.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            // The parts are passed in wire order: command code, then length, then payload.
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 重命名列表
        /// </summary>
        /// <param name="data"></param>
        public void Order_02_renamePlayList(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_02_RENAME_PLAY_LIST };
            // Same one-byte length rule as delete: for a 10-byte new name the frame parts are the
            // code, {0x0A} and the 10 bytes.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 调整播放列表 插入 删除 插入
        /// </summary>
        /// <param name="data"></param>
        public void Order_03_adjustPlayList(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_03_ADJUST_PLAY_LIST };
            // The payload is passed through as given; this method does not check how the insert or
            // delete inside it is laid out.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 播放指令
        /// </summary>
        /// <param name="data">byte[2] 1-循环当前列表，2-播放某一首歌曲，3-下一首歌曲，4-上一首歌曲</param>
        public void Order_04_ChangeSong(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_04_Change_Song };
            // For the two-byte payload described above the length byte is 0x02; a payload of any
            // other size is framed with its own size without complaint.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="data"></param>
        public void Order_05_PausePlay(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_05_PAUSE_PLAY };
            // Any payload size from 0 to 255 is accepted; an empty array gives a length byte of
            // 0x00 and no payload bytes.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 播放器开关机
        /// </summary>
        /// <param name="data"></param>
        public void Order_06_startStopDevice(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_06_START_STOP_DEVICE };
            // The length comes from the payload, so the device sees exactly as many bytes as the
            // caller supplied.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 调整音量（0~20）
        /// </summary>
        /// <param name="data"></param>
        public void Order_07_adjustVol(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_07_ADJUST_VOL };
            // The 0~20 range from the summary is not checked here; whatever bytes the caller puts
            // in data are sent unchanged.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 调整亮度（0-255）
        /// </summary>
        /// <param name="data"></param>
        public void Order_08_adjustLight(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_08_ADJUST_LIGHT };
            // The 0-255 range fits one byte, but the value is not checked here; data is framed as
            // given.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 调整图片角度
        /// </summary>
        /// <param name="data"></param>
        public void Order_09_adjustAngle(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_09_ADJUST_CORN };
            // Framed the same way as the other one-byte-length commands: code, payload size,
            // payload.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 设置开机自动播放
        /// </summary>
        /// <param name="data"></param>
        public void Order_0A_setAutoStart(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_0A_SET_AUTOOPEN };
            // Length byte equals data.Length, so a one-byte flag gives {0x01}.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 设置播放模式
        /// </summary>
        /// <param name="data"></param>
        public void Order_0B_setPlayModel(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_0B_SET_PLAYMODE };
            // The payload is not checked against any list of known modes before it is sent.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 同步当前设置
        /// </summary>
        /// <param name="data"></param>
        public void Order_0C_getSetting(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_0C_GET_SETTING };
            // The length byte is fixed at 0x01 and not taken from data, so it matches the payload
            // only when data holds one byte, as getSetting supplies.
            byte[] length = new byte[] { 0x01 };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// Lets callers send the settings query without building a payload.
        /// </summary>
        public void getSetting()
        {
            // Sends order 0x0C with the one payload byte its length declares, as the other queries do.
            byte[] data = new byte[] { 0x00 };
            Order_0C_getSetting(data);
        }

        /// <summary>
        /// 查询当前播放的歌曲
        /// </summary>
        public void Order_0D_currentSong()
        {
            // The query carries a fixed one-byte zero payload, so the length byte works out to
            // 0x01.
            byte[] data = new byte[] { 0x00 };
            byte[] order = { OrderConstants.ORDER_0D_CURRENT_SONG };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 开启氛围灯
        /// </summary>
        /// <param name="data"></param>
        public void Order_0E_setBreathingLight(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_0E_SET_BREATH };
            // Same framing as the other set commands: code, one-byte length, caller's payload.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        /// <param name="data"></param>
        public void Order_0F_restoreFactory(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_0F_RECOVERY_FACTORY };
            // The payload is framed and sent as given; no confirmation is awaited here.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 连接云平台
        /// </summary>
        /// <param name="data"></param>
        public void Order_10_connectCloud(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_10_CONNECT_CLOUD };
            // The payload is limited to 255 bytes by the one-byte length.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 获取Arm版本
        /// </summary>
        public void Order_12_getArmVersion()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_12_GET_ARM_VERSION };
            // Length and content are both fixed, giving code, {0x01}, {0x00}.
            byte[] length = new byte[] { 0x01 };
            byte[] content = new byte[] { 0x00 };
            byte[] frame = MessageUtils.getDataFrame(order, length, content);
            send(frame);
        }

        /// <summary>
        /// 查询设备对应的云平台账号
        /// </summary>
        public void Order_13_getDeivceCloudAccount()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_13_GET_DEVICE_ACCOUNT };
            // Built the same way as the ARM version query, differing only in the command code.
            byte[] length = new byte[] { 0x01 };
            byte[] content = new byte[] { 0x00 };
            byte[] frame = MessageUtils.getDataFrame(order, length, content);
            send(frame);
        }
        /// <summary>
        /// 固件升级
        /// </summary>
        /// <param name="data"></param>
        public void Order_17_wgetOTAConfirmDownload(byte[] data)
        {
            // Sent unchanged: no command code or length is added, so data must already be a
            // complete frame.
            send(data);
        }
        /// <summary>
        /// 修改wifi密码
        /// </summary>
        /// <param name="data"></param>
        public void Order_18_setWifiPassword(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_18_SET_WIFI_PASSWORD };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 上报下载进度
        /// </summary>
        /// <param name="data"></param>
        public void Order_19_downloadPercent(byte[] data)
        {
            // Sent unchanged; the caller builds the whole frame, including the progress value.
            send(data);
        }
        /// <summary>
        /// 修改路由名称
        /// </summary>
        /// <param name="data"></param>
        public void Order_1A_setWifiInfo(byte[] data)
        {
            // Sent unchanged, so the caller is responsible for code, length and payload.
            send(data);
        }

        /// <summary>
        /// 设置播放次数
        /// </summary>
        /// <param name="data"></param>
        public void Order_1B_setPlayCount(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_1B_SET_PLAYCOUNT };
            // This command uses a two-byte length so payloads longer than 255 bytes can be
            // described.
            int length = data.Length;
            // High byte first: for a 300-byte payload, 300 >> 8 gives 1 and 300 & 0xFF gives 44,
            // so the length field is {0x01, 0x2C}.
            int len1 = (length >> 8) & 0xFF;
            int len2 = (length & 0xff);
            byte[] len = new byte[2] { Convert.ToByte(len1), Convert.ToByte(len2) };
            byte[] frame = MessageUtils.getDataFrame(order, len, data);
            send(frame);
        }

        /// <summary>
        /// 修改路由器配置
        /// </summary>
        /// <param name="data"></param>
        public void Order_1C_setRouter(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_1C_SET_ROUTER };
            // Two-byte length, high byte then low, as in Order_1B_setPlayCount; a 20-byte payload
            // gives {0x00, 0x14}.
            int length = data.Length;
            int len1 = (length >> 8) & 0xFF;
            int len2 = (length & 0xff);
            byte[] len = new byte[2] { Convert.ToByte(len1), Convert.ToByte(len2) };
            byte[] frame = MessageUtils.getDataFrame(order, len, data);            
            send(frame);
        }
        /// <summary>
        /// 修改路由器开关
        /// </summary>
        /// <param name="data"></param>
        public void Order_1D_setLongConnectCloud(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_1D_SET_LONG_CONNECT_CLOUD };
            // Unlike the router configuration command just above, this one uses a single length
            // byte.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 获取全部播放列表
        /// </summary>
        public void Order_1E_getPlayListLoop()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_1E_GET_PLAYLIST_LOOP };
            // Only the command code and one zero byte are framed; no separate length array is
            // passed to getDataFrame.
            byte[] data = new byte[1];
            byte[] frame = MessageUtils.getDataFrame(order, data);
            send(frame);
        }
        /// <summary>
        /// 蓝牙开关
        /// </summary>
        /// <param name="data"></param>
        public void Order_20_bluetoothSwitch(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_20_BLUETOOTH_SWITCH };
            // The payload is framed with a one-byte length like the other switches.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 打开蓝牙搜索
        /// </summary>
        public void Order_21_openScanBluetooth()
        {
            // Both scan methods share the 0x21 code; 0x01 is the payload for opening.
            toggleScanBluetooth(0x01);
        }

        /// <summary>
        /// 关闭蓝牙搜索
        /// </summary>
        public void Order_21_closeScanBluetooth()
        {
            // Same frame as opening, with 0x00 as the one-byte payload.
            toggleScanBluetooth(0x00);
        }

        /// <summary>
        /// 连接蓝牙
        /// </summary>
        /// <param name="data"></param>
        public void Order_22_connectBluetooth(byte[] data)
        {
            // No length array is built here; the frame holds only the command code followed by the
            // caller's bytes.
            byte[] frame = MessageUtils.getDataFrame(new byte[] { OrderConstants.ORDER_22_CONNECT_BLUETOOTH }, data);
            send(frame);
        }

        /// <summary>
        /// 蓝牙搜索
        /// </summary>
        /// <param name="state"></param>
        private void toggleScanBluetooth(int state)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_21_BLUETOOTH_SCAN };
            // Convert.ToByte(int) throws OverflowException for values outside 0..255; the two
            // callers pass only 0x01 or 0x00, so the frame is code, {0x01}, then the state byte.
            byte[] data = new byte[] { Convert.ToByte(state) };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 修改控制板与转速电机通信频率
        /// </summary>
        /// <param name="data"></param>
        public void Order_23_setElectricMotorSpeed(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_23_ELECTRIC_MOTOR_SPEED };
            // Shares its command code with the get method below; the payload distinguishes the two
            // on the wire.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 获取控制板与转速电机通信频率
        /// </summary>
        public void Order_23_getElectricMotorSpeed()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_23_ELECTRIC_MOTOR_SPEED };
            // The only difference from the set form is this fixed one-byte zero payload.
            byte[] data = new byte[] { 0x00 };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 错误信息上报
        /// </summary>
        /// <param name="data"></param>
        public void Order_25_errorMessage(byte[] data)
        {
            // Sent unchanged; the caller supplies the full frame.
            send(data);
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="data"></param>
        public void Order_26_cancelDownload(byte[] data)
        {
            // Sent unchanged; no code or length is added.
            send(data);
        }

        /// <summary>
        /// 修改云服务域名
        /// </summary>
        /// <param name="data"></param>
        public void Order_27_setCloudDomain(byte[] data)
        {
            byte[] order = new byte[1] { OrderConstants.ORDER_27_SET_CLOUD_DOMAIN };
            // Two-byte length, high byte then low, so a domain string of up to 65535 bytes can be
            // described; a 256-byte payload gives {0x01, 0x00}.
            int len1 = (data.Length >> 8) & 0xFF;
            int len2 = (data.Length & 0xff);
            byte[] length = new byte[] { Convert.ToByte(len1), Convert.ToByte(len2) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 修改账户密码
        /// </summary>
        /// <param name="data"></param>
        public void Order_28_setCloudAccountPwd(byte[] data)
        {
            byte[] order = new byte[1] { OrderConstants.ORDER_28_SET_CLOUD_ACCOUNT_INFO };
            // Same two-byte length layout as the cloud domain command.
            int len1 = (data.Length >> 8) & 0xFF;
            int len2 = (data.Length & 0xff);
            byte[] length = new byte[2] { Convert.ToByte(len1), Convert.ToByte(len2) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 快速停止设置
        /// </summary>
        /// <param name="data"></param>
        public void Order_29_setFastStop(byte[] data)
        {
            byte[] order = new byte[1] { OrderConstants.ORDER_29_SET_FAST_STOP };
            // A single length byte, so the payload must stay within 255 bytes.
            byte[] len = new byte[1] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, len, data);
            send(frame);
        }
        /// <summary>
        /// 获取云访问域名指令
        /// </summary>
        public void Order_2B_getCloudDomain()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_2B_GET_CLOUD_DOMAIN };
            // The query sends a fixed one-byte payload of 0x01, so the length byte is 0x01.
            byte[] data = new byte[] { 0x01 };
            byte[] len = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, len, data);
            send(frame);
        }
        /// <summary>
        /// 获取路由器配置
        /// </summary>
        public void Order_2C_getRouter()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_2C_GET_ROUTER };
            byte[] data = new byte[] { 0x01 };
            // Length is written as a literal here, but it matches the one-byte payload above.
            byte[] len = new byte[] { 0x01 };
            byte[] frame = MessageUtils.getDataFrame(order, len, data);
            send(frame);
        }

        /// <summary>
        /// 硬件调试
        /// </summary>
        public void Order_2D_communicationDebug()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_2D_COMMUNICATION_DEBUG };
            string dataStr = "{\"mcu\",\"cnt\":\"500\",\"idle\":\"67\"}";
            // The fixed string is encoded by MessageUtils.encodingString with the name from
            // Encoding.UTF8.BodyName, and the length is taken from the encoded bytes rather than
            // the character count, since the two can differ.
            byte[] data = MessageUtils.encodingString(Encoding.UTF8.BodyName, dataStr);
            var len = data.Length;
            // Split into high and low bytes the same way as the other two-byte-length commands.
            int len1 = (len >> 8) & 0xFF;
            int len2 = (len & 0xff);
            byte[] length = new byte[] { Convert.ToByte(len1), Convert.ToByte(len2) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 图片移动
        /// </summary>
        /// <param name="data"></param>
        public void Order_2E_imgeMove(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_2E_IMAGE_MOVE };
            // One-byte length; the payload is sent as given.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 获取连接Wifi的密码
        /// </summary>
        public void Order_2F_getWifiPwd(byte[] data)
        {
            // Sent unchanged; the caller supplies the whole frame.
            send(data);
        }

        /// <summary>
        /// 全局控制
        /// </summary>
        /// <param name="data"></param>
        public void Order_33_allControll(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_33_ALL_CONTROL };
            // Framed with code, one-byte length and payload.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// Sends the ORDER_37_RECEIVE_100PROGRESS code with the fixed one-byte payload 0x01, so the
        /// length byte is 0x01.
        /// </summary>
        public void Order_37_replyReceive100Progress()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_37_RECEIVE_100PROGRESS };
            byte[] data = new byte[1] { 0x01 };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 发送匹配指令
        /// </summary>
        /// <param name="data"></param>
        public void Order_39_controllMatch(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_39_CONTROL_MATCH };
            // The payload is framed with a one-byte length and sent as given.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 开启蓝牙重连
        /// </summary>
        /// <param name="data"></param>
        public void Order_3A_networkControll(byte[] data)
        {
            // Sent unchanged, like the other pass-through commands.
            send(data);
        }
        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="data"></param>
        public void Order_3B_getErrorCode(byte[] data)
        {
            // Sent unchanged; the caller builds the query frame.
            send(data);
        }
        /// <summary>
        /// 清除错误信息
        /// </summary>
        /// <param name="data"></param>
        public void Order_3C_clearErrorCode(byte[] data)
        {
            // Sent unchanged; the caller builds the frame.
            send(data);
        }
        /// <summary>
        /// 设置三色灯
        /// </summary>
        /// <param name="data"></param>
        public void Order_3D_setColor(byte[] data)
        {
            byte[] order = new byte[1] { OrderConstants.ORDER_3D_SET_COULD_WARM_COLOR };
            // Two-byte length, high byte first; a 3-byte payload gives {0x00, 0x03}.
            int len1 = (data.Length >> 8) & 0xFF;
            int len2 = (data.Length & 0xff);
            byte[] length = new byte[2] { Convert.ToByte(len1), Convert.ToByte(len2) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// Sends the ORDER_3E_GET_COULD_WARM_COLOR query with a one-byte zero payload and a length
        /// byte of 0x01.
        /// </summary>
        public void Order_3E_getTone()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_3E_GET_COULD_WARM_COLOR };
            byte[] data = new byte[] { 0x00 };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 控制单个列表
        /// </summary>
        /// <param name="data"></param>
        public void Order_49_togglePlayList(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_49_TOGGLE_PLAYLIST };
            // One-byte length; the payload is sent as given.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 播控位置设定
        /// </summary>
        /// <param name="data"></param>
        public void Order_50_setMatrixPosition(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_50_SET_MATRIX_POSITION };
            // The position bytes are sent as given; their layout is not checked here.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 获取matrix位置配置
        /// </summary>
        public void Order_51_getMatrixPosition()
        {
            byte[] order = new byte[] { OrderConstants.ORDER_51_GET_MATRIX_POSITION };
            // The query payload is the single byte 0x01, as in the cloud domain and router
            // queries.
            byte[] data = new byte[] { 0x01 };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 播控设备方向设定
        /// </summary>
        /// <param name="data"></param>
        public void Order_52_setOrientation(byte[] data)
        {
            byte[] order = new byte[] { OrderConstants.ORDER_52_SET_ORIENTATION };
            // Framed with a one-byte length, like the position setter.
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 清除播控设备位置信息
        /// </summary>
        public void Order_53_clearMatrixPosition()
        {
            // The payload is one zero byte, so the length byte is 0x01.
            byte[] data = new byte[1];
            byte[] order = new byte[1] { OrderConstants.ORDER_53_CLEAR_MATRIX_POSITION };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 呼吸灯反馈
        /// </summary>
        public void Order_54_flashBreathLight()
        {
            // Same fixed zero payload and length as the clear-position command; only the code
            // differs.
            byte[] data = new byte[1];
            byte[] order = new byte[1] { OrderConstants.ORDER_54_TWINKLE_BREATH_LIGHT };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }

        /// <summary>
        /// 获取播控设备方向
        /// </summary>
        public void Order_55_getOrientation()
        {
            // Same fixed layout as the two commands above, with the orientation query code.
            byte[] data = new byte[1];
            byte[] order = new byte[1] { OrderConstants.ORDER_55_GET_ORIENTATION };
            byte[] length = new byte[] { Convert.ToByte(data.Length) };
            byte[] frame = MessageUtils.getDataFrame(order, length, data);
            send(frame);
        }
        /// <summary>
        /// 发送心跳指令
        /// </summary>
        /// <param name="data"></param>
        public void Order_F1_heartBeat(byte[] data)
        {
            // Sent unchanged through send, unlike heartBeat, which writes directly.
            send(data);
        }

        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="data"></param>
        private void send(Byte[] data)
        {
            // Holding SendLock around Send means a second thread waits until the current frame has
            // been written.
            lock (SendLock)
            {
                try
                {
                    // When socketContext is null, the ?. skips the write and nothing is sent or
                    // logged.
                    _tcpConnector.socketContext?.Send(data);
                }
                catch (Exception ex)
                {
                    // Exceptions from the write are logged and not rethrown, so callers get no
                    // sign that a command was not delivered.
                    LogHelper.WriteLog(ex);
                }
            }

        }
        /// <summary>
        /// 心跳包
        /// </summary>
        public void heartBeat()
        {
            // Three fixed bytes, sent without any command code or length.
            byte[] heartbeat = new byte[] { 0x09, 0x09, 0x09 };
            // Calls the socket directly, outside SendLock and without try/catch, so any exception
            // from Send reaches the caller.
            _tcpConnector.socketContext?.Send(heartbeat);
        }
    }
}
