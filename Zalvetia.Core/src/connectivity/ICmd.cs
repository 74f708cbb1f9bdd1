/*
 * The orders a caller can send to one device, one method each. The hex in each name is the order's
 * code, and the data argument, where there is one, is that order's body. Methods without a data
 * argument take no body from the caller.
 */
namespace Zalvetia.Core.connectivity;

/// <summary>
/// The orders CmdHelper sends, one frame each; CmdImpl writes them to the device's socket.
/// </summary>
public interface ICmd
{
    void Order_00_getPlayList();
    void Order_01_deletePlayList(byte[] data);
    void Order_02_renamePlayList(byte[] data);
    void Order_03_adjustPlayList(byte[] data);
    void Order_04_ChangeSong(byte[] data);
    void Order_05_PausePlay(byte[] data);
    void Order_06_startStopDevice(byte[] data);
    void Order_07_adjustVol(byte[] data);
    void Order_08_adjustLight(byte[] data);
    void Order_09_adjustAngle(byte[] data);
    void Order_0A_setAutoStart(byte[] data);
    void Order_0B_setPlayModel(byte[] data);
    void Order_0C_getSetting(byte[] data);
    void Order_0D_currentSong();
    void Order_0E_setBreathingLight(byte[] data);
    void Order_0F_restoreFactory(byte[] data);
    void Order_10_connectCloud(byte[] data);
    void Order_12_getArmVersion();
    void Order_13_getDeivceCloudAccount();
    void Order_17_wgetOTAConfirmDownload(byte[] data);
    void Order_18_setWifiPassword(byte[] data);
    void Order_1B_setPlayCount(byte[] data);
    void Order_1C_setRouter(byte[] data);
    void Order_1D_setLongConnectCloud(byte[] data);
    void Order_1E_getPlayListLoop();
    void Order_20_bluetoothSwitch(byte[] data);
    /// <summary>
    /// Opening and closing the Bluetooth scan share code 21 by name, and neither takes data.
    /// </summary>
    void Order_21_closeScanBluetooth();
    void Order_21_openScanBluetooth();
    void Order_22_connectBluetooth(byte[] data);
    /// <summary>
    /// Reading and setting the motor speed share code 23 by name; only the setter takes data.
    /// </summary>
    void Order_23_getElectricMotorSpeed();
    void Order_23_setElectricMotorSpeed(byte[] data);
    void Order_27_setCloudDomain(byte[] data);
    void Order_28_setCloudAccountPwd(byte[] data);
    void Order_29_setFastStop(byte[] data);
    void Order_2B_getCloudDomain();
    void Order_2C_getRouter();
    void Order_2D_communicationDebug();
    void Order_2E_imgeMove(byte[] data);
    void Order_33_allControll(byte[] data);
    void Order_37_replyReceive100Progress();
    void Order_39_controllMatch(byte[] data);
    void Order_3D_setColor(byte[] data);
    void Order_3E_getTone();
    void Order_49_togglePlayList(byte[] data);
    void Order_50_setMatrixPosition(byte[] data);
    void Order_51_getMatrixPosition();
    void Order_52_setOrientation(byte[] data);
    void Order_53_clearMatrixPosition();
    void Order_54_flashBreathLight();
    void Order_55_getOrientation();
    /// <summary>
    /// The only method whose name carries no order code.
    /// </summary>
    void heartBeat();
}
