using System.Net.Sockets;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// 处理设备发来的信息的统一抽象类
    /// </summary>
    public abstract class AbsMessageHandler
    {
        /// <summary>
        /// 获取播放列表
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_00_getPlayList(byte[] data);
        /// <summary>
        /// 删除播放列表
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_01_deletePlayList(byte[] data);
        /// <summary>
        /// 重命名播放列表
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_02_renamePlayList(byte[] data);
        /// <summary>
        /// 调整播放顺序
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_03_adjustPlayList(byte[] data);
        /// <summary>
        /// 切换播放灯光
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_04_ChangeSong(byte[] data);
        /// <summary>
        /// 暂停播放灯光
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_05_PausePlay(byte[] data);
        /// <summary>
        /// 开始/停止设备
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_06_startStopDevice(byte[] data);
        /// <summary>
        /// 调整音量
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_07_adjustVol(byte[] data);
        /// <summary>
        /// 调整亮度
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_08_adjustLight(byte[] data);
        /// <summary>
        /// 调整角度
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_09_adjustAngle(byte[] data);
        /// <summary>
        /// 设置自动开关灯
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_0A_setAutoStart(byte[] data);
        /// <summary>
        /// 设置播放模式
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_0B_setPlayModel(byte[] data);
        /// <summary>
        /// 获取设置
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_0C_getSetting(byte[] data);
        /// <summary>
        /// 当前播放灯光
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_0D_currentSong(byte[] data);
        /// <summary>
        /// 设置呼吸灯
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_0E_setBreathingLight(byte[] data);
        /// <summary>
        /// 恢复出厂
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_0F_restoreFactory(byte[] data);
        /// <summary>
        /// 连接云服务器
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_10_connectCloud(byte[] data);
        /// <summary>
        /// 获取arm固件版本
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_12_getArmVersion(byte[] data);
        /// <summary>
        /// 获取设备账户
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_13_getDeivceAccount(byte[] data);
        /// <summary>
        /// 确认ota固件下载
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_17_wgetOTAConfirmDownload(byte[] data);
        /// <summary>
        /// 设置连接路由器的密码
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_18_setWifiPassword(byte[] data);
        /// <summary>
        /// 灯光下载进度
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_19_downloadPercent(byte[] data);
        /// <summary>
        /// 设置连接端点路由器的wifi信息
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_1A_setWifiInfo(byte[] data);
        /// <summary>
        /// 设置播放次数
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_1B_setPlayCount(byte[] data);
        /// <summary>
        /// 切换网络
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_1C_setRouter(byte[] data);
        /// <summary>
        /// 设置长连接
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_1D_setLongConnectCloud(byte[] data);
        /// <summary>
        /// 获取播单灯光列表(用于倒播放时的同步)
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_1E_getPlayListLoop(byte[] data);
        /// <summary>
        /// 蓝牙开关
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_20_bluetoothSwitch(byte[] data);
        /// <summary>
        /// 蓝牙扫描
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_21_bluetoothScan(byte[] data);
        /// <summary>
        /// 连接蓝牙
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_22_connectBluetooth(byte[] data);
        /// <summary>
        /// 云台速度
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_23_electricMotorSpeed(byte[] data);
        /// <summary>
        /// 云台异常
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_25_errorMessage(byte[] data);
        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_26_cancelDownload(byte[] data);
        /// <summary>
        /// 设置云域名
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_27_setCloudDomain(byte[] data);
        /// <summary>
        /// 获取云端账户信息
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_28_setCloudAccountInfo(byte[] data);
        /// <summary>
        /// 快速停转
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_29_setFastStop(byte[] data);
        /// <summary>
        /// 获取云域名
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_2B_getCloudDomain(byte[] data);
        /// <summary>
        /// 获取热点端点的wifi
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_2C_getRouter(byte[] data);
        /// <summary>
        /// 通信调试
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_2D_communicationDebug(byte[] data);
        /// <summary>
        /// 图片移灯
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_2E_imgeMove(byte[] data);
        /// <summary>
        /// 获取设备连接路由器的秘密
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_2F_getWifiPwd(byte[] data);
        /// <summary>
        /// 全控
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_33_allControll(byte[] data);
        /// <summary>
        /// 控制贴合
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_39_controllMatch(byte[] data);
        /// <summary>
        /// 网络连接状态
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_3A_networkControll(byte[] data);
        /// <summary>
        /// 获取错误码
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_3B_getErrorCode(byte[] data);
        /// <summary>
        /// 清楚错误码
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_3C_clearErrorCode(byte[] data);
        /// <summary>
        /// 设置色温
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_3D_setColor(byte[] data);
        /// <summary>
        /// 获取色温
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_3E_getColor(byte[] data);
        /// <summary>
        /// 开启或者关闭循环播放
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_49_togglePlayList(byte[] data);
        /// <summary>
        /// 矩阵位置
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_50_setMatrixPosition(byte[] data);
        /// <summary>
        /// 获取矩阵位置
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_51_getMatrixPosition(byte[] data);
        /// <summary>
        /// 设置正/反方向
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_52_setOrientation(byte[] data);
        /// <summary>
        /// 清除矩阵位置数据
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_53_clearMatrixPosition(byte[] data);
        /// <summary>
        /// 呼吸灯闪烁的开关
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_54_flashBreathLight(byte[] data);
        /// <summary>
        /// 获取设备正反方向
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_55_getOrientation(byte[] data);
        /// <summary>
        /// 设备发来的心跳
        /// </summary>
        /// <param name="data">数据流</param>
        internal abstract void Order_F1_heartBeat(byte[] data);
    }
}
