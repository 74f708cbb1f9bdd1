/*
 * Defines the markers that begin and end a datagram and the integer codes that identify each
 * order. The head and tail appear twice, as hex strings and as byte arrays holding the same three
 * bytes. Each ORDER_ constant's value is the decimal form of the two hex digits in its name, and
 * those digits are also the suffixes of AbsDevice's Order_ wrappers.
 */
namespace Zalvetia.Core.constants
{
    /// <summary>
    /// 指令常量
    /// </summary>
    internal static class OrderConstants
    {
        /// <summary>
        /// 变换指令头
        /// </summary>
        public const string DATA_GRAM_HEAD = "F1F2F3";

        /// <summary>
        /// 变换指令尾
        /// </summary>
        public const string DATA_GRAM_TAIL = "F4F5F6";

        /// <summary>
        /// Reading the suffix as hex gives the value: ORDER_0A is 10, ORDER_1A is 26 and ORDER_49
        /// is 73. Keeping this rule when adding a code keeps the constant in step with the wrapper
        /// name.
        /// </summary>
        public const int ORDER_00_GET_PLAYLIST = 0;
        public const int ORDER_01_DELETE_PLAYLIST = 1;
        public const int ORDER_02_RENAME_PLAY_LIST = 2;
        public const int ORDER_03_ADJUST_PLAY_LIST = 3;
        public const int ORDER_04_Change_Song = 4;
        public const int ORDER_05_PAUSE_PLAY = 5;
        public const int ORDER_06_START_STOP_DEVICE = 6;
        public const int ORDER_07_ADJUST_VOL = 7;
        public const int ORDER_08_ADJUST_LIGHT = 8;
        public const int ORDER_09_ADJUST_CORN = 9;
        public const int ORDER_0A_SET_AUTOOPEN = 10;
        public const int ORDER_0B_SET_PLAYMODE = 11;
        public const int ORDER_0C_GET_SETTING = 12;
        public const int ORDER_0D_CURRENT_SONG = 13;
        public const int ORDER_0E_SET_BREATH = 14;
        public const int ORDER_0F_RECOVERY_FACTORY = 15;
        public const int ORDER_10_CONNECT_CLOUD = 16;
        public const int ORDER_12_GET_ARM_VERSION = 18;
        public const int ORDER_13_GET_DEVICE_ACCOUNT = 19;
        public const int ORDER_17_WGETOTA_CONFIRM_DOWNLOAD = 23;
        public const int ORDER_18_SET_WIFI_PASSWORD = 24;
        public const int ORDER_19_DOWNLOAD_PERCENT = 25;
        public const int ORDER_1A_SET_WIFI_INFO = 26;
        public const int ORDER_1B_SET_PLAYCOUNT = 27;
        public const int ORDER_1C_SET_ROUTER = 28;
        public const int ORDER_1D_SET_LONG_CONNECT_CLOUD = 29;
        public const int ORDER_1E_GET_PLAYLIST_LOOP = 30;
        public const int ORDER_20_BLUETOOTH_SWITCH = 32;
        public const int ORDER_21_BLUETOOTH_SCAN = 33;
        public const int ORDER_22_CONNECT_BLUETOOTH = 34;
        public const int ORDER_23_ELECTRIC_MOTOR_SPEED = 35;
        public const int ORDER_25_ERROR_MESSAGE = 37;
        public const int ORDER_26_CANCEL_DOWNLOAD = 38;
        public const int ORDER_27_SET_CLOUD_DOMAIN = 39;
        public const int ORDER_28_SET_CLOUD_ACCOUNT_INFO = 40;
        public const int ORDER_29_SET_FAST_STOP = 41;
        public const int ORDER_2B_GET_CLOUD_DOMAIN = 43;
        public const int ORDER_2C_GET_ROUTER = 44;
        public const int ORDER_2D_COMMUNICATION_DEBUG = 45;
        public const int ORDER_2E_IMAGE_MOVE = 46;
        public const int ORDER_2F_GET_WIFI_PWD = 47;
        public const int ORDER_33_ALL_CONTROL = 51;
        /// <summary>
        /// 0x37 is 55. Neither AbsDevice nor AbsMessageHandler has an Order_37 method for it.
        /// </summary>
        public const int ORDER_37_RECEIVE_100PROGRESS = 55;
        public const int ORDER_39_CONTROL_MATCH = 57;
        public const int ORDER_3A_NETWORK_CONTROL = 58;
        public const int ORDER_3B_GET_ERROR_CODE = 59;
        public const int ORDER_3C_CLEAR_ERROR_CODE = 60;
        public const int ORDER_3D_SET_COULD_WARM_COLOR = 61;
        public const int ORDER_3E_GET_COULD_WARM_COLOR = 62;
        public const int ORDER_49_TOGGLE_PLAYLIST = 73;
        public const int ORDER_50_SET_MATRIX_POSITION = 80;
        public const int ORDER_51_GET_MATRIX_POSITION = 81;
        public const int ORDER_52_SET_ORIENTATION = 82;
        public const int ORDER_53_CLEAR_MATRIX_POSITION = 83;
        public const int ORDER_54_TWINKLE_BREATH_LIGHT = 84;
        public const int ORDER_55_GET_ORIENTATION = 85;
        /// <summary>
        /// 0xF1 is 241, the only code above 0x55 with an AbsDevice wrapper.
        /// </summary>
        public const int ORDER_F1_HEART_BEAT = 241;
        /// <summary>
        /// 0xF2 (242) and the login code 0xFF (255) below have no Order_ wrapper.
        /// </summary>
        public const int ORDER_F2_FILESOCKET_HEART_BEAT = 242;
        /// <summary>
        /// 设备登录
        /// </summary>
        public const int ORDER_FF_DEVICE_LOGIN = 255;

        /// <summary>
        /// This is the byte form of DATA_GRAM_HEAD. static readonly fixes only the array reference,
        /// and nothing in the type stops writing to an element, which would change the header for
        /// every user in the assembly.
        /// </summary>
        public static readonly byte[] DATA_GRAM_HEAD_ARR = new byte[] { 0xF1, 0xF2, 0xF3 };

        /// <summary>
        /// The byte form of DATA_GRAM_TAIL, the counterpart of DATA_GRAM_HEAD_ARR, with the same
        /// shared-array caveat.
        /// </summary>
        public static readonly byte[] DATA_GRAM_TAIL_ARR = new byte[] { 0xF4, 0xF5, 0xF6 };
    }
}
