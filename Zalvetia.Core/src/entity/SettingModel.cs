using Zalvetia.Core.utils;

namespace Zalvetia.Core.entity;

/// <summary>
/// The ranges below are not checked here. Switch polarity differs: autoStart and blueToothSwitch
/// use 0 for on, while singleChipHeartbeat and longConnect use 1.
/// </summary>
public class SettingModel
{
    /// <summary>
    /// 0-100
    /// </summary>
    public int vol { set; get; }
    
    /// <summary>
    /// 0- 360
    /// </summary>
    public int angle { set; get; }

    /// <summary>
    /// 0-100
    /// </summary>
    public int light { set; get; }

    /// <summary>
    /// 0 循环播放 1 单曲播放
    /// </summary>
    public int playMode { set; get; }

    /// <summary>
    /// 0 循环播放 1 单曲播放 2 全白
    /// </summary>
    public int breath { set; get; }

    /// <summary>
    /// 0 开机自动开启 1关闭
    /// </summary>
    public int autoStart { set; get; }

    /// <summary>
    /// 0 已经停止运行 1 正在运行
    /// </summary>
    public int runing { set; get; }

    /// <summary>
    /// 0 开启，1关闭
    /// </summary>
    public int blueToothSwitch { set; get; }


    public int deviceTypeIndex { set; get; }

    /// <summary>
    /// Stays 512 when deserialized JSON omits resolution.
    /// </summary>
    public int resolution { set; get; } = 512;

    public string deviceType { set; get; } = "";

    /// <summary>
    /// 0 显示传输关机，1，传输黑图，2，传输用户图片
    /// </summary>
    public int fastStop { set; get; }


    /// <summary>
    /// 0 关闭，1开启
    /// </summary>
    public int singleChipHeartbeat { set; get; }

    /// <summary>
    /// 0 关闭，1开启
    /// </summary>
    public int longConnect { set; get; }

    /// <summary>
    /// X方向移动
    /// </summary>
    public int imageX { set; get; }

    /// <summary>
    /// Y方向移动
    /// </summary>
    public int imageY { set; get; }


    public override string ToString()
    {
        return MessageUtils.serializeObject(this);
    }
}
