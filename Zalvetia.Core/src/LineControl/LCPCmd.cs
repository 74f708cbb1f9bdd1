/*
 * Integer constants for the line-control protocol: frame markers, command codes, error codes and
 * status values, each meant to fit in one byte. LcpImp writes the send markers and command codes
 * into frames and picks its handler methods from the command code. The other values are compared
 * with fields of a decoded LcpModel. Several names share a value, such as 0xFF for the error
 * command, an error code, a box status, a route status and AllBoxIndex, so a value only has
 * meaning together with the field it came from.
 */
namespace Zalvetia.Core.LineControl;

public class LCPCmd
{
    /// <summary>
    /// GetData builds an outgoing frame as this header, a length byte, the command, the payload and
    /// then SendDataTail, with no checksum.
    /// </summary>
    public const int SendDataHeader = 0xAA;
    public const int SendDataTail = 0xA5;

    public const int ReceiveDataHeader = 0x55;
    public const int ReceiveDataTail = 0x5A;

    /// <summary>
    /// A command code goes into the third frame byte and is read back from bytes[2]. LcpImp formats
    /// it as two uppercase hex digits to find its handler, so 0x70 resolves to ToByte70 or
    /// FromByte70.
    /// </summary>
    public const int LcpCmd_DeviceOn_0X00 = 0x00;
    /// <summary>
    /// Replies to 0x00 and 0x03 come back as 0x80 and 0x83, so FromByte sends them to FromByte80
    /// and FromByte83. LcpImp has no ToByte80 or ToByte83.
    /// </summary>
    public const int LcpCmd_DeviceOnRec_0X80 = 0x80;
    public const int LcpCmd_DeviceOff_0X03 = 0x03;
    public const int LcpCmd_DeviceOffRec_0X83 = 0X83;
    /// <summary>
    /// Each box command listed here uses the same code for request and reply, so it has a ToByte
    /// and a FromByte of the same number.
    /// </summary>
    public const int LcpCmd_Box_Info_0X70 = 0X70;
    public const int LcpCmd_Box_Reset_0X71 = 0X71;
    public const int LcpCmd_Box_SetMatrix_0X72 = 0X72;
    public const int LcpCmd_Box_Route_0X73 = 0X73;

    public const int LcpCmd_Box_Wifi_0X74 = 0X74;
    public const int LcpCmd_Box_RouteAccountPwd_0X75 = 0X75;
    public const int LcpCmd_Box_TwinkleLight_0X77 = 0X77;
    /// <summary>
    /// FromByteFF keeps the byte after this command as a two-digit hex string such as "FE". Compare
    /// it with an error-code constant formatted with ToString("X2").
    /// </summary>
    public const int LcpCmd_Error_0XFF = 0XFF;
    public const int LcpCmd_Check_0X60 = 0X60;

    // 无效命令
    public const int LcpCmd_Error_Code_0XFF = 0XFF;

    //不支持该指令
    public const int LcpCmd_Error_Code_0XFE = 0XFE;

    //查询型名报错
    public const int LcpCmd_Error_Code_0XFD = 0XFD;

    //主机信息错误
    public const int LcpCmd_Error_Code_0XFC = 0XFC;

    //写入主机信息错误
    public const int LcpCmd_Error_Code_0XFB = 0XFB;

    //写入全白图错误
    public const int LcpCmd_Error_Code_0XFA = 0XFA;

    //获取主机局域网账号信息错误
    public const int LcpCmd_Error_Code_0XF9 = 0XF9;

    //数据类型值不在范围之内
    public const int LcpCmd_Error_Code_0XF8 = 0XF8;

    //人体感应插拔状态读取错误
    public const int LcpCmd_Error_Code_0XF7 = 0XF7;


    /// <summary>
    /// 0x00 /0XOFFOnlyRec(0x00 边控线控回复码不返回)背投
    /// </summary>
    public const int BoxInfoStatus_0X00 = 0X00;

    /// <summary>
    /// 0X01 边控线控
    /// </summary>
    public const int BoxInfoStatus_0X01 = 0X01;

    /// <summary>
    /// 0X02 边控线控2
    /// </summary>
    public const int BoxInfoStatus_0X02 = 0X02;

    /// <summary>
    ///  0X03 边控线控3
    /// </summary>
    public const int BoxInfoStatus_0X03 = 0X03;

    ///<summary>
    /// 0X04 线控
    /// </summary>
    public const int BoxInfoStatus_0X04 = 0X04;

    /// <summary>
    /// 0X05
    /// </summary>
    public const int BoxInfoStatus_0X05 = 0X05;

    ///<summary>
    /// 0X06 边控线控2
    /// </summary>
    public const int BoxInfoStatus_0X06 = 0X06;

    ///<summary>
    /// 0X07 边控线控3
    /// </summary>
    public const int BoxInfoStatus_0X07 = 0X07;


    public const int BoxInfoStatus_0XFF = 0XFF;

    public const int SetMatrixStatus_0X00 = 0X00;
    
  
    public const int RecMatrixStatus_0X00 = 0X00;
    public const int RecMatrixStatus_0X01 = 0X01;
    public const int RecMatrixStatus_0X02 = 0X02;
    public const int RecMatrixStatus_0X03 = 0X03;
    public const int RecMatrixStatus_0X04 = 0X04;
    public const int RecMatrixStatus_0X05 = 0X05;

    public const int RouteOff_0X00 = 0X00;
    public const int RouteOn_0X01 = 0X01;

    /// 配置多拼配置失败
    public const int RouteFail_0XF0 = 0XF0;
    
    public const int WifiOn_0X00 = 0X00;
    public const int WifiOff_0X01 = 0X01;

    
    public const int SetRouteStatus_0X00 = 0X00;  

    public const int RecRouteStatus_0X00 = 0X00;
    public const int RecRouteStatus_0X01 = 0X01;
    public const int RecRouteStatus_0XFC = 0xFC;
    public const int RecRouteStatus_0XFE = 0XFE;
    public const int RecRouteStatus_0XFF = 0XFF;

    /// <summary>
    /// ToByte73, 74, 75 and 77 narrow BoxIndex to one byte, and this value fills that byte.
    /// </summary>
    public const int AllBoxIndex = 0XFF;

    public const int AllDeviceTwinkleLgiht = 0X00;
}
