/*
 * Routes incoming device orders by code to per-order handlers. AbsDevice adds one internal wrapper
 * per order code, named with methodPrefix plus the code as two hex digits. Each wrapper passes its
 * byte array unchanged to the matching abstract handler inherited from AbsMessageHandler. A
 * concrete device class supplies those handlers, so data goes from the wrapper to the subclass
 * override, with no parsing, checks or shared state added here. The wrappers cover 56 of the 59
 * codes defined in OrderConstants: codes 0x00 through 0x55 with gaps, plus 0xF1.
 */
using Zalvetia.Core.constants;
using Zalvetia.Core.utils;
using Microsoft.Extensions.Logging;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    ///本地挂载设备的抽象类统一处理设备发送过来的信息 
    /// </summary>
    public abstract class AbsDevice : AbsMessageHandler
    {
        private ILogger logger = LogUtils.getLogger();

        /// <summary>
        /// Each wrapper name below is this prefix followed by the order code as two uppercase hex
        /// digits, so code 26 (ORDER_1A_SET_WIFI_INFO) gives Order_1A. Renaming the prefix or a
        /// wrapper breaks that match with the OrderConstants values.
        /// </summary>
        public const string methodPrefix = "Order_";

        /// <summary>
        /// Like every wrapper here, this one does no length or null check, so whatever byte array
        /// arrives, including an empty one, reaches the subclass handler as is. Being internal, the
        /// wrappers can only be called from within this assembly.
        /// </summary>
        internal void Order_00(byte[] data){
            Order_00_getPlayList(data);
        }
        internal void Order_01(byte[] data){
            Order_01_deletePlayList(data);
        }
        internal void Order_02(byte[] data){
            Order_02_renamePlayList(data);
        }
        internal void Order_03(byte[] data){
            Order_03_adjustPlayList(data);
        }
        internal void Order_04(byte[] data){
            Order_04_ChangeSong(data);
        }
        internal void Order_05(byte[] data){
            Order_05_PausePlay(data);
        }
        internal void Order_06(byte[] data){
            Order_06_startStopDevice(data);
        }
        internal void Order_07(byte[] data){
            Order_07_adjustVol(data);
        }
        internal void Order_08(byte[] data){
            Order_08_adjustLight(data);
        }
        internal void Order_09(byte[] data){
            Order_09_adjustAngle(data);
        }
        /// <summary>
        /// The letters A to F in a suffix are hex digits, so Order_0A handles code 10
        /// (ORDER_0A_SET_AUTOOPEN) and follows Order_09 directly.
        /// </summary>
        internal void Order_0A(byte[] data){
            Order_0A_setAutoStart(data);
        }
        internal void Order_0B(byte[] data){
            Order_0B_setPlayModel(data);
        }
        internal void Order_0C(byte[] data){
            Order_0C_getSetting(data);
        }
        internal void Order_0D(byte[] data){
            Order_0D_currentSong(data);
        }
        internal void Order_0E(byte[] data){
            Order_0E_setBreathingLight(data);
        }
        internal void Order_0F(byte[] data){
            Order_0F_restoreFactory(data);
        }
        /// <summary>
        /// Code 0x10 is 16. There is no wrapper for 0x11, so the next one is Order_12 for code 18.
        /// </summary>
        internal void Order_10(byte[] data){
            Order_10_connectCloud(data);
        }
        internal void Order_12(byte[] data){
            Order_12_getArmVersion(data);
        }
        internal void Order_13(byte[] data){
            Order_13_getDeivceAccount(data);
        }
        internal void Order_17(byte[] data){
            Order_17_wgetOTAConfirmDownload(data);
        }
        internal void Order_18(byte[] data){
            Order_18_setWifiPassword(data);
        }
        internal void Order_19(byte[] data){
            Order_19_downloadPercent(data);
        }
        internal void Order_1A(byte[] data){
            Order_1A_setWifiInfo(data);
        }
        internal void Order_1B(byte[] data){
            Order_1B_setPlayCount(data);
        }
        internal void Order_1C(byte[] data){
            Order_1C_setRouter(data);
        }
        internal void Order_1D(byte[] data){
            Order_1D_setLongConnectCloud(data);
        }
        internal void Order_1E(byte[] data){
            Order_1E_getPlayListLoop(data);
        }
        internal void Order_20(byte[] data){
            Order_20_bluetoothSwitch(data);
        }
        internal void Order_21(byte[] data){
            Order_21_bluetoothScan(data);
        }
        internal void Order_22(byte[] data){
            Order_22_connectBluetooth(data);
        }
        internal void Order_23(byte[] data){
            Order_23_electricMotorSpeed(data);
        }
        /// <summary>
        /// There is no wrapper for 0x24, so after Order_23 (code 35) the next code handled is 0x25,
        /// which is 37.
        /// </summary>
        internal void Order_25(byte[] data){
            Order_25_errorMessage(data);
        }
        internal void Order_26(byte[] data){
            Order_26_cancelDownload(data);
        }
        internal void Order_27(byte[] data){
            Order_27_setCloudDomain(data);
        }
        internal void Order_28(byte[] data){
            Order_28_setCloudAccountInfo(data);
        }
        internal void Order_29(byte[] data){
            Order_29_setFastStop(data);
        }
        internal void Order_2B(byte[] data){
            Order_2B_getCloudDomain(data);
        }
        internal void Order_2C(byte[] data){
            Order_2C_getRouter(data);
        }
        internal void Order_2D(byte[] data){
            Order_2D_communicationDebug(data);
        }
        internal void Order_2E(byte[] data){
            Order_2E_imgeMove(data);
        }
        internal void Order_2F(byte[] data){
            Order_2F_getWifiPwd(data);
        }
        /// <summary>
        /// Codes jump from 0x2F to 0x33 (51). The 0x37 code that OrderConstants defines as
        /// ORDER_37_RECEIVE_100PROGRESS has no wrapper in this class.
        /// </summary>
        internal void Order_33(byte[] data){
            Order_33_allControll(data);
        }
        internal void Order_39(byte[] data){
            Order_39_controllMatch(data);
        }
        internal void Order_3A(byte[] data){
            Order_3A_networkControll(data);
        }
        internal void Order_3B(byte[] data){
            Order_3B_getErrorCode(data);
        }
        internal void Order_3C(byte[] data){
            Order_3C_clearErrorCode(data);
        }
        internal void Order_3D(byte[] data){
            Order_3D_setColor(data);
        }
        internal void Order_3E(byte[] data){
            Order_3E_getColor(data);
        }
        internal void Order_49(byte[] data){
            Order_49_togglePlayList(data);
        }
        internal void Order_50(byte[] data){
            Order_50_setMatrixPosition(data);
        }
        internal void Order_51(byte[] data){
            Order_51_getMatrixPosition(data);
        }
        internal void Order_52(byte[] data){
            Order_52_setOrientation(data);
        }
        internal void Order_53(byte[] data){
            Order_53_clearMatrixPosition(data);
        }
        internal void Order_54(byte[] data){
            Order_54_flashBreathLight(data);
        }
        internal void Order_55(byte[] data){
            Order_55_getOrientation(data);
        }
        /// <summary>
        /// 0xF1 is code 241 (ORDER_F1_HEART_BEAT), the only wrapper above 0x55. The F2 and FF codes
        /// from OrderConstants have no wrapper here.
        /// </summary>
        internal void Order_F1(byte[] data){
            Order_F1_heartBeat(data);
        }
    }
}
