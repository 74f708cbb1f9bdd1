/*
 * Turns app-level device actions into the byte payloads of an order-coded protocol and hands each
 * payload to the injected ICmd, mostly one method per order. Most methods pack one or two integers
 * into single bytes, or build a short JSON-like text and encode it through MessageUtils.
 * sendWgetDownload is the only method that assembles a whole frame itself, with length, checksum,
 * head and tail. The constructor reads the DeviceConfig for the given device type, which supplies
 * the image bounds and the angle scale. Image movement keeps X/Y counters between calls, and
 * getPlayList depends on armVersin being set from outside.
 */
namespace Zalvetia.Core.connectivity;

using Zalvetia.Core.constants;
using Zalvetia.Core.entity;
using Zalvetia.Core.services;
using Zalvetia.Core.utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// 命令针对字节的处理
/// </summary>
public class CmdHelper
{
    /// <summary>
    /// Holds the device's version reply. Nothing in this class assigns it, so getPlayList treats
    /// the version as unknown until a caller sets this field.
    /// </summary>
    public ArmVersinModel? armVersin;
    ICmd cmd;
    IAppConfig appConfig;
    string deviceType;
    private readonly Microsoft.Extensions.Logging.ILogger logger = LogUtils.getLogger();

    /// <summary>
    /// Current image offsets sent by the move methods. They start at -1, so the first imgMoveUp or
    /// imgMoveLeft step sends 1 unless setImgPosition has seeded them.
    /// </summary>
    int imgMoveX = -1;
    int imgMoveY = -1;
    int imgMoveOrientationX = 1;
    int imgMoveOrientationY = 2;
    /// <summary>
    /// These defaults are always replaced in the constructor by the bounds and centre from the
    /// device configuration.
    /// </summary>
    Point imgMoveMaxPoint = new Point(512, 88);
    Point imgMoveCenterPoint = new Point(256, 44);
    DeviceConfig deviceConfig;

    public CmdHelper(ICmd cmd, IAppConfig appConfig, string deviceType)
    {
        this.cmd = cmd;
        this.appConfig = appConfig;
        this.deviceType = deviceType;
        // The device configuration is looked up only once, here. adjustAngle and the image bounds
        // read it later, so a different device type needs a new instance.
        this.deviceConfig = appConfig.getByName(deviceType);
        imgMoveMaxPoint = new Point(deviceConfig.ImageMaxX, deviceConfig.ImageMaxY);
        imgMoveCenterPoint = new Point(deviceConfig.ImageCenterX, deviceConfig.ImageCenterY);
    }

    public void getPlayList()
    {
        // Without a known version the order cannot be chosen. The method asks for the version,
        // blocks the calling thread for 300 ms, and falls back to order 00.
        if (armVersin == null || String.IsNullOrEmpty(armVersin.ARM))
        {
            cmd.Order_12_getArmVersion();
            System.Threading.Thread.Sleep(300);
            this.cmd.Order_00_getPlayList();
            return;
        }

        // The version must have at least four underscore-separated parts. Fewer parts make the
        // index access throw, and non-numeric parts make Convert.ToInt32 throw FormatException.
        string[] items = this.armVersin.ARM.Split("_");
        // 版本类型
        string? versinType = items[0];
        // 在版本中加入4字节是为了兼容360.
        int versin = Convert.ToInt32(items[1] + items[2] + items[3]);
        // Parts 1 to 3 are joined as text before conversion, so "V65_1_02_3" yields 1023. Only V65
        // and X50 versions below the configured loop version use order 00; every other case uses
        // 1E.
        if ("V65".Equals(versinType) || "X50".Equals(versinType))
        {
            if (versin < appConfig.loopGetPlayListVersion())
            {
                this.cmd.Order_00_getPlayList();
            }
            else
            {
                this.cmd.Order_1E_getPlayListLoop();

            }
        }
        else
        {
            this.cmd.Order_1E_getPlayListLoop();
        }
    }

    // 01 删除播放列表 四路固定发4首歌曲序号
    public void deletePlayList(int[] data)
    {
        // Each int is cast straight to byte with no range check. In the default unchecked context
        // 256 becomes 0 and -1 becomes 255, whereas the Convert.ToByte calls elsewhere throw
        // instead.
        var bytes = Array.ConvertAll(data, i => (Byte)i);
        this.cmd.Order_01_deletePlayList(bytes);

    }
    /// <summary>
    /// 02 修改播放列表名称
    /// </summary>
    /// <param name="index">第几首，从0开始</param>
    /// <param name="rename"></param>
    public void renamePlayList(int index, string rename)
    {
        // The payload is one index byte followed by the encoded name text. The index must be
        // 0–255, or Convert.ToByte throws OverflowException before anything is sent.
        string res = "{name:\"" + rename + "\"}";
        var resData1 = new byte[] { Convert.ToByte(index) };
        var resData2 = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);

        var byteList = Enumerable.Empty<byte>()
            .Concat(resData1)
            .Concat(resData2);
        this.cmd.Order_02_renamePlayList(byteList.ToArray());
    }

    // 03 调整播放列表顺序 四路固定发两个歌曲序号
    public void adjustPlayList(int from, int to)
    {
        var byteArray = new byte[] { Convert.ToByte(from), Convert.ToByte(to) };
        this.cmd.Order_03_adjustPlayList(byteArray);

    }

    // 04 切歌
    public void changeSong(int index)
    {
        var data = new byte[] { Convert.ToByte(index) };
        this.cmd.Order_04_ChangeSong(data);
    }    

    /// <summary>
    /// 04 切换到当前画面
    /// </summary>
    public void anglePicture()
    {
        // Reuses the order 04 call with the fixed value 250 in place of a song index.
        var data = new byte[] {250};
        this.cmd.Order_04_ChangeSong(data);
    }


    // 05 暂停播放
    public void pausePlay(int pos)
    {
        var data = new byte[] { Convert.ToByte(pos) };
        this.cmd.Order_05_PausePlay(data);
    }

    public void turnOnDevice()
    {
        // Order 06 carries 1 here and 0 in turnOffDevice; both go through the same ICmd call.
        var data = new byte[] { 1 };

        this.cmd.Order_06_startStopDevice(data);

    }
    public void turnOffDevice()
    {
        var data = new byte[] { 0 };
        this.cmd.Order_06_startStopDevice(data);
    }

    // 07 调节音量
    public void adjustVol(int vol)
    {
        // As in the other single-value setters, a value outside 0–255 makes Convert.ToByte throw
        // OverflowException before anything is sent.
        var data = new byte[] { Convert.ToByte(vol) };
        this.cmd.Order_07_adjustVol(data);
    }


    // 08 调节亮度 只调节强弱亮度是不行的，需要传入具体的亮度数据
    public void adjustLight(int light)
    {
        var data = new byte[] { Convert.ToByte(light) };
        this.cmd.Order_08_adjustLight(data);
    }

    //  09 转台角度
    public void adjustAngle(int angle)
    {
        // Scales degrees to device steps using deviceConfig.angle steps per full turn. With 400
        // per turn, 100° gives 111.1, which rounds to 111; Math.Round rounds halves to even by
        // default.
        int pixel = Convert.ToInt32(Math.Round(angle * (this.deviceConfig.angle * 1f / 360f)));
        // Splits the result into high and low bytes by division, so 300 sends 1 and 44. A result
        // of 65536 or more, or any negative angle, makes Convert.ToByte throw.
        int first = pixel / 256; // 高位
        int second = pixel % 256; //  低位

        var data = new byte[] { Convert.ToByte(first), Convert.ToByte(second) };
        this.cmd.Order_09_adjustAngle(data);
    }

    // 0A 开机自启 1、自启动 ， 0、关闭自启动
    public void setAutoStart(int state)
    {
        var data = new byte[] { Convert.ToByte(state) };
        this.cmd.Order_0A_setAutoStart(data);

    }

    /// <summary>
    /// 和0B 合并 切换播放模式 顺序 单曲 随机 单曲（2） 随机（2）
    /// </summary>
    /// <param name="playMode"></param>
    public void setPlayModel(int playMode)
    {
        var byteArray = new byte[] { Convert.ToByte(playMode) };
        this.cmd.Order_0B_setPlayModel(byteArray);
    }


    //0C获取11路参数设置
    public void getSetting()
    {
        var byteData = new byte[] { 0x00 };
        this.cmd.Order_0C_getSetting(byteData);
    }


    //0D 获取当前播放到第几曲
    public void currentSong()
    {
        this.cmd.Order_0D_currentSong();
    }

    //0E 设置呼吸灯开关 四路使用
    public void setBreathingLight(int state)
    {
        var byteData = new byte[] { Convert.ToByte(state) };
        this.cmd.Order_0E_setBreathingLight(byteData);
    }

    //0F 设备恢复出厂设置
    public void restoreFactory()
    {
        var byteData = new byte[] { 01 };
        this.cmd.Order_0F_restoreFactory(byteData);
    }

    //设置设备连接服务器的账号密码
    //16进制字符举例：{"uname":"testlg","upwd":"testlg123456"} 
    public void setCloudAccountPwd(string cloudAcount, string cloudAcountPwd)
    {

        // Validation runs first and throws CloudAccountPwdException on any failure, so no order 28
        // is sent for a rejected pair.
        checkedCloudAccountAndPassword(cloudAcount, cloudAcountPwd);

        // Account and password are placed between quotes as given. The checks above limit them to
        // letters, digits, underscore and, for the account, the CJK range, so no quote character
        // can reach this text.
        string res = "{\"uname\":\"" + cloudAcount + "\",\"upwd\":\"" + cloudAcountPwd + "\"}";
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);
        this.cmd.Order_28_setCloudAccountPwd(byteData);
    }

    /// <summary>
    /// 检车账号是否满足下面的规则
    /// 字母,数字,下划线,汉字, 长度大于3
    /// 
    /// 密码 数字,字母 长度大于8
    /// </summary>
    /// <param name="account"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    bool checkedCloudAccountAndPassword(string account, string password)
    {
        // Every rule throws the same message, so the caller cannot tell which rule failed. The
        // minimum lengths come from GlobalConstants.
        if (String.IsNullOrEmpty(account) || String.IsNullOrEmpty(password))
        {
            throw new Zalvetia.Core.exception.CloudAccountPwdException("云端账号或密码不正确");
        }

        if (account.Length < GlobalConstants.CLOUD_ACCOUNT_MIN_LENGTH)
        {
            throw new Zalvetia.Core.exception.CloudAccountPwdException("云端账号或密码不正确");
        }

        // The account pattern is anchored at both ends and admits ASCII letters, digits,
        // underscore and characters from U+4E00 to U+9FA5.
        if (!Regex.IsMatch(account, "^[a-zA-Z0-9_\u4e00-\u9fa5]+$"))
        {
            throw new Zalvetia.Core.exception.CloudAccountPwdException("云端账号或密码不正确");
        }
        if (password.Length < GlobalConstants.PASSWORD_MIN_LENGTH)
        {
            throw new Zalvetia.Core.exception.CloudAccountPwdException("云端账号或密码不正确");
        }

        // The password pattern admits ASCII letters, digits and underscore; its length is governed
        // by the minimum-length check above.
        if (!Regex.IsMatch(password, "^[0-9a-zA-Z_]{1,}$"))
        {
            throw new Zalvetia.Core.exception.CloudAccountPwdException("云端账号或密码不正确");
        }
        return true;

    }


    //让设备连接云端Wi-Fi
    //16进制字符举例：{wifi:"MyWifi-01"},{pw:"12345678"}1
    public void connectCloud(string wifi, string wifiPwd)
    {
        // The trailing + 01 appends the integer as text, so wifi "A" and password "B" give
        // {wifi:"A"},{pw:"B"}1.
        string content = "{wifi:\"" + wifi + "\"},{pw:\"" + wifiPwd + "\"}" + 01;
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, content);
        this.cmd.Order_10_connectCloud(byteData);
    }

    //让设备返回版本号
    //指令设备返回“COM_3_00_16_98708_04251623_118_V2_10”或“OLED_3_00_17_98711_04251750_120_V2_13”
    public void getArmVersion()
    {
        this.cmd.Order_12_getArmVersion();
    }


    //读取设备账号
    public void getDeivceCloudAccount()
    {
        cmd.Order_13_getDeivceCloudAccount();
    }


    /// <summary>
    /// 未使用
    /// </summary>
    /// <param name="pwd"></param>

    public void setWifiPassword(string pwd)
    {

        // Wraps the text in braces, with no key or quoting, before encoding.
        string res = "{" + pwd + "}";
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);
        this.cmd.Order_18_setWifiPassword(byteData);
    }

    public void downloadPercent(byte[] data)
    {

    }

    public void setWifiInfo(byte[] data)
    {
    }



    /// <summary>
    /// 1B 按序号设置用户操控次数
    /// </summary>
    /// <param name="pos">第几个</param>
    /// <param name="count">次数</param>
    public void setPlayCount(int pos, int count)
    {
        // Builds a one-entry object whose key is the position and whose value is the count, both
        // as quoted decimal text; pos 2 and count 5 give {"2":"5"}.
        string res = "{\"" + pos.ToString() + "\":\"" + count.ToString() + "\"}";
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);
        this.cmd.Order_1B_setPlayCount(byteData);
    }

    /// <summary>
    /// 1C 设置路由器
    /// </summary>
    /// <param name="ssid">ssid</param>
    /// <param name="pwd">密码</param>
    public void setRouter(string ssid, string pwd)
    {
        // Here each value goes through MessageUtils.serializeObject instead of being wrapped in
        // quotes by hand, as the other text orders do.
        string res = "{\"ssid\":" + MessageUtils.serializeObject(ssid) + ",\"key\":" + MessageUtils.serializeObject(pwd) + "}";
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);
        this.cmd.Order_1C_setRouter(byteData);
    }

    /// <summary>
    /// 1D 长连接云端参爽
    /// </summary>
    /// <param name="value"></param>
    public void setLongConnectCloud(int value)
    {
        var byteData = new byte[] { Convert.ToByte(value) };
        this.cmd.Order_1D_setLongConnectCloud(byteData);
    }

    /// <summary>
    /// 20 蓝牙开关
    /// </summary>
    /// <param name="state"></param>
    public void bluetoothSwitch(int state)
    {
        var byteData = new byte[] { Convert.ToByte(state) };
        this.cmd.Order_20_bluetoothSwitch(byteData);
    }

    /// <summary>
    /// 21 搜索蓝牙
    /// </summary>
    public void openScanBluetooth()
    {
        this.cmd.Order_21_openScanBluetooth();
    }

    /// <summary>
    /// 21 搜索蓝牙
    /// </summary>
    public void closeScanBluetooth()
    {
        this.cmd.Order_21_closeScanBluetooth();
    }



    /// <summary>
    /// 22 连接蓝牙
    /// </summary>
    /// <param name="mac"></param>
    public void connectBluetooth(string mac)
    {
        
        // Sends the MAC as the raw text inside braces, without a key or quotes.
        string res = "{"+ mac+"}";
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);
        this.cmd.Order_22_connectBluetooth(byteData);
    }

    /// <summary>
    /// 23 设置电机速度
    /// </summary>
    public void setElectricMotorSpeed(int speed)
    {
        var byteData = new byte[] { Convert.ToByte(speed) };
        this.cmd.Order_23_setElectricMotorSpeed(byteData);
    }    


    /// <summary>
    /// 23 获取电机速度
    /// </summary>
    public void getElectricMotorSpeed()
    {
        this.cmd.Order_23_getElectricMotorSpeed();
    }

    //25    故障信息返回
    public void errorMessage(byte[] data)
    {

    }

    public void cancelDownload(byte[] data)
    {
    }

    //27 设置第三方
    public void setCloudDomain(string domain)
    {
        // The port comes from configuration rather than from the caller and is sent as quoted text
        // next to the domain.
        int port = appConfig.cloudTcpPort();
        string res = "{domain:\"" + domain + "\",port:\"" + port.ToString() + "\"}";
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, res);
        this.cmd.Order_27_setCloudDomain(byteData);
    }

    public void setFastStop(int value)
    {
        var byteData = new byte[] { Convert.ToByte(value) };
        this.cmd.Order_29_setFastStop(byteData);
    }

    public void getCloudDomain()
    {
        this.cmd.Order_2B_getCloudDomain();
    }

    /// <summary>
    /// 跟2C一样，2b是为了满足新协议。
    /// </summary>
    public void getRouter()
    {
        this.cmd.Order_2C_getRouter();
    }

    /// <summary>
    /// 双打
    /// </summary>
    public void communicationDebug()
    {
        this.cmd.Order_2D_communicationDebug();
    }

    /// <summary>
    /// 控制图片移动，正方向只在移动距离大于1,才能正方向移动
    /// </summary>
    /// <param name="orientation">方向 1是x，2是Y</param>
    /// <param name="pixel"></param>
    void imgeMove(int orientation, int pixel)
    {
        // Sends the direction byte, then the offset as a big-endian 16-bit value, so 300 sends 1
        // and 44. Masking keeps both offset bytes in range, but orientation must still be 0–255.
        int first = (pixel >> 8) & 0xFF;
        int second = pixel & 0xFF;
        var byteData = new byte[] { Convert.ToByte(orientation), Convert.ToByte(first), Convert.ToByte(second) };
        this.cmd.Order_2E_imgeMove(byteData);
    }
    public void imgMoveUp()
    {
        // Each call moves the counter by 2 before the bound check. Once the counter passes the
        // maximum, nothing is sent, but the counter keeps its new value.
        this.imgMoveY += 2;
        if (this.imgMoveY > this.imgMoveMaxPoint.Y)
        {
            return;
        }
        this.imgeMove(this.imgMoveOrientationY, this.imgMoveY);
    }
    public void imgMoveDown()
    {
        // Decrements by 2 and checks only against 0. From the initial -1, the first call gives -3
        // and sends nothing.
        this.imgMoveY -= 2;
        if (this.imgMoveY < 0)
        {
            return;
        }
        this.imgeMove(this.imgMoveOrientationY, this.imgMoveY);

    }
    public void imgMoveLeft()
    {
        // Left raises X and right lowers it, each by 2, with the same bound handling as the Y
        // methods.
        this.imgMoveX += 2;
        if (this.imgMoveX > this.imgMoveMaxPoint.X)
        {
            return;
        }
        this.imgeMove(this.imgMoveOrientationX, this.imgMoveX);
    }
    public void imgMoveRight()
    {
        this.imgMoveX -= 2;
        if (this.imgMoveX < 0)
        {
            return;
        }
        this.imgeMove(this.imgMoveOrientationX, this.imgMoveX);
    }

    public void imgMoveCenter()
    {
        // X and Y go as two separate order 2E calls, 200 ms apart on the calling thread. The
        // stored counters are not changed, so the next step continues from the old position.
        imgMoveCenterX();
        System.Threading.Thread.Sleep(200);
        imgMoveCenterY();

    }
    public void imgMoveCenterX()
    {
        this.imgeMove(this.imgMoveOrientationX, this.imgMoveCenterPoint.X);
    }

    public void imgMoveCenterY()
    {
        this.imgeMove(this.imgMoveOrientationY, this.imgMoveCenterPoint.Y);
    }

    /// <summary>
    /// Only seeds the counters that the step methods use; no order is sent.
    /// </summary>
    public void setImgPosition(int x, int y)
    {
        this.imgMoveX = x;
        this.imgMoveY = y;
    }

    public void getWifiPwd(byte[] data)
    {
    }



    /// <summary>
    /// 云端控制 总开关
    /// </summary>
    /// <param name="state"></param>
    public void allControll(int state)
    {
        var byteData = new byte[] { Convert.ToByte(state) };
        this.cmd.Order_33_allControll(byteData);
    }
    /// <summary>
    /// Sends the same order 33 payload as allControll(0).
    /// </summary>
    public void getAllControllState()
    {
        var data = new byte[] { 0 };
        this.cmd.Order_33_allControll(data);
    }

    /// <summary>
    /// 多路设备连接
    /// </summary>
    public void controllMatch()
    {
        var data = new byte[] { 01 };
        this.cmd.Order_39_controllMatch(data);
    }

    public void networkControll(byte[] data)
    {

    }

    public void getErrorCode(byte[] data)
    {

    }

    public void clearErrorCode(byte[] data)
    {
    }


    /// <summary>
    /// 3D 调色温
    /// </summary>
    /// <param name="tone"></param>
    public void setTone(string deviceType, string tone)
    {
        // The tone text is looked up in configuration using the deviceType argument, not the field
        // set in the constructor. A null result sends nothing.
        string toneString = appConfig.getToneData(deviceType, tone);
        if (toneString == null)
        {
            return;
        }
        var toneData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, toneString);
        this.cmd.Order_3D_setColor(toneData);
    }

    /// <summary>
    /// 3E  获取色温值设置
    /// </summary>
    public void getTone()
    {
        this.cmd.Order_3E_getTone();
    }


    /// <summary>
    /// 49 播放列表显示配置
    /// </summary>
    public void togglePlayList(List<PlayListModel> list)
    {
        // Keys are each item's sort as text and values its status as text. A repeated sort makes
        // Dictionary.Add throw ArgumentException before anything is sent.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (var item in list)
        {
            dic.Add(item.sort + "", item.status + "");
        }

        var json = MessageUtils.serializeObject(dic);
        var byteData = MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, json);
        this.cmd.Order_49_togglePlayList(byteData);
    }


    /// <summary>
    /// 50 设置矩阵屏信息
    /// </summary>
    /// <param name="wireless">无线矩阵状态 0无线关 1无线开</param>
    /// <param name="syncId">同步id,用于让同步设备保持同步</param>
    /// <param name="master">主控ip</param>
    /// <param name="mode">模式 0独立模式 1嵌套模式</param>
    /// <param name="positionW">这个小屏在矩阵屏的那个位置，横坐标第几个位置</param>
    /// <param name="positionH">这个小屏在矩阵屏的那个位置，纵坐标第几个位置</param>
    /// <param name="gw">将所有单屏当作一个大屏幕的宽几个</param>
    /// <param name="gh">将所有单屏当作一个大屏幕的高几个；例如最上面的小屏幕直接连接主控，那么全彩主控机的ip就是主控ip</param>
    public void setMatrixPosition(int wireless, int syncId, int master, int mode, int positionW, int positionH, int gw, int gh)
    {
        // The master value is split into two masked big-endian bytes, so 258 gives 1 and 2 and
        // never throws. The other seven values throw OverflowException outside 0–255.
        int first = (master >> 8) & 0xFF;
        int second = master & 0xFF;
        var byteData = new byte[] {
            Convert.ToByte(wireless),
            Convert.ToByte(syncId),
            Convert.ToByte(first),
            Convert.ToByte(second),
            Convert.ToByte(mode),
            Convert.ToByte(positionW),
            Convert.ToByte(positionH),
            Convert.ToByte(gw),
            Convert.ToByte(gh)};

        this.cmd.Order_50_setMatrixPosition(byteData);
    }


    /// <summary>
    /// 51 获取矩阵屏信息指令
    /// </summary>
    public void getMatrixPosition()
    {
        this.cmd.Order_51_getMatrixPosition();
    }



    /// <summary>
    /// 52 矩阵屏控制图像正反方向 0正方向度，1顺360度，2逆90度，3.逆180度，4.逆270度
    /// </summary>
    /// <param name="orientationState">控制指令为3，则需要按位设置 1 左右镜像，左右翻转  2 上下镜像左右翻转  3 上下翻转 中间空余5位，用作未来扩展</param>
    public void setOrientation(int orientationState)
    {
        var byteData = new byte[] { Convert.ToByte(orientationState) };
        this.cmd.Order_52_setOrientation(byteData);
    }


    /// <summary>
    /// 53 矩阵屏清除地址信息
    /// </summary>
    public void clearMatrixPosition()
    {
        this.cmd.Order_53_clearMatrixPosition();
    }


    /// <summary>
    /// 54 呼吸灯闪烁 四路使用
    /// </summary>
    public void flashBreathLight()
    {
        this.cmd.Order_54_flashBreathLight();
    }


    /// <summary>
    /// 55获取镜像翻转
    /// aa 75 06 00 05 00 00 00 03 19
    /// </summary>
    public void getOrientation()
    {
        this.cmd.Order_55_getOrientation();
    }

    /// <summary>
    /// 4f 心跳包
    /// </summary>
    public void heartBeat()
    {
        this.cmd.heartBeat();
    }

    ///WGET 文本格式命令转换，加载下载服务器地址包
    /// (没有该命令可视为设备异常，要重启)
    public void sendWgetDownload(string zipName,string url,long time,long size,string vidoeName)
    {
       

        // The #### and &&&& markers are four-character placeholders. They are later swapped, in
        // hex form, for the four binary bytes of size and time, which keeps the payload length
        // unchanged.
        string WGET_DOWNLOAD_CMD = "{"+url + "}{size:####,name:\"" + zipName + "\",time:&&&&,\"logId\":" +0 + " ,\"uid\":0,\"song\":\""+ vidoeName + "\"}";
        //文件大小------------------------------------------------
        string sizeStr = string.Format("{0:x2}", (size >> 24) & 0xFF) +
                         string.Format("{0:x2}", (size >> 16) & 0xFF) +
                         string.Format("{0:x2}", (size >> 8) & 0xFF) +
                         string.Format("{0:x2}", size & 0xFF);
        //文件时间-------
        string timeStr = string.Format("{0:x2}", (time >> 24) & 0xFF) +
                         string.Format("{0:x2}", (time >> 16) & 0xFF) +
                         string.Format("{0:x2}", (time >> 8) & 0xFF) +
                         string.Format("{0:x2}", time & 0xFF);
        //-----------------------------
        String res = BytesToHexString(MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, WGET_DOWNLOAD_CMD));
        // Each marker is encoded the same way and turned into hex, so it can be found inside the
        // hex form of the whole text.
        String sizeHex = BytesToHexString(MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, "####"));
        String mtimeHex = BytesToHexString(MessageUtils.encodingString(System.Text.Encoding.UTF8.BodyName, "&&&&"));
        // Size and time are each written as four big-endian bytes, masked to their low 32 bits;
        // size 4660 becomes 00 00 12 34. Replace swaps every occurrence of each marker's hex.
        res = res.Replace(sizeHex, sizeStr).Replace(mtimeHex, timeStr);

        // The length counts only the payload bytes, measured after the swap, and is sent high byte
        // first.
        int cmdLength = HexStringToBytes(res).Length;
        string lengthHighHex = string.Format("{0:x2}", (cmdLength >> 8) & 0xFF);
        string lengthLowHex = string.Format("{0:x2}", cmdLength & 0xFF);
        string orderHex = string.Format("{0:x2}", OrderConstants.ORDER_17_WGETOTA_CONFIRM_DOWNLOAD);
        string sixHex = string.Format("{0:x2}", 6);
        // The checksum covers the order byte, both length bytes, the fixed 6 and the payload, but
        // not the head or tail.
        String checkedHex = orderHex + lengthHighHex + lengthLowHex + sixHex + res;
        String checksumHex = Valid(HexStringToBytes(checkedHex));
        // Head and tail constants are joined as hex text, so the whole frame passes through
        // HexStringToBytes. This method hands ICmd a complete frame with head, length, checksum
        // and tail.
        String frameHex = OrderConstants.DATA_GRAM_HEAD + orderHex + lengthHighHex + lengthLowHex + sixHex + res + checksumHex + OrderConstants.DATA_GRAM_TAIL;
        cmd.Order_17_wgetOTAConfirmDownload(HexStringToBytes(frameHex));
    }
    private String BytesToHexString(byte[] bytes)
    {
        // Writes two lowercase hex digits per byte, so {0x0A, 0xFF} becomes "0aff".
        StringBuilder sb = new StringBuilder(bytes.Length * 2);
        foreach (byte b in bytes)
        {
            sb.AppendFormat("{0:x2}", b);
        }
        return sb.ToString();
    }

    private byte[] HexStringToBytes(String hexString)
    {
        // Reads two characters per byte. An odd length drops the last character, and a non-hex
        // pair makes Convert.ToByte throw FormatException.
        int len = hexString.Length / 2;
        byte[] bytes = new byte[len];
        for (int i = 0; i < len; i++)
        {
            bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
        }
        return bytes;
    }
    private string Valid(byte[] data)
    {
        // Adds the bytes as unsigned values and keeps the low 7 bits. For example, 0x10 + 0x20 +
        // 0x7F = 0xAF, and 0xAF & 0x7F = 0x2F, returned as "2f".
        int sum = 0;
        foreach (var item in data)
        {
            sum += item;
        }
        int validcode = 0x7F & sum;
        return string.Format("{0:x2}", validcode);
    }

    public void ReplyReceive100Progress()
    {
        this.cmd.Order_37_replyReceive100Progress();
    }
}
