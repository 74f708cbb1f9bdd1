/*
 * Holds static per-model device data and turns a model's colour-temperature table into a text
 * payload. deviceConfigs lists each model with its capability flags and image dimensions.
 * getToneData first filters that list for models with IsSupportTone, then looks up the table for
 * the model and colour state in toneDictionary and writes each table row as an r/g/b/l object. All
 * fields are static and mutable, shared by every caller in the assembly. toneDictionary depends on
 * the tone arrays declared above it being initialized first.
 */
using Zalvetia.Core.entity;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetia.Core.constants
{
    /// <summary>
    /// 一些设备的状态等记录
    /// </summary>
    internal static class AppConfigCache
    {
        /// <summary>
        /// 获取色温数据
        /// </summary>
        /// <param name="deviceType">设备类型</param>
        /// <param name="colorstate">设备冷暖状态</param>
        /// <returns>cmd指令</returns>
        public static string? getToneData(string deviceType, string colorstate)
        {
            // The supporting models are recomputed from deviceConfigs on every call. With the
            // current entries they are X50, P65, X56, G65, P100, M80, G50 and C80, the same eight
            // models that have keys in toneDictionary.
            List<string> support_tone_device_types = deviceConfigs.Where(config => config.IsSupportTone).Select(config => config.deviceType).ToList();
            // The input is upper-cased before comparing, so "g65" matches the stored "G65". A null
            // deviceType throws NullReferenceException at ToUpper rather than returning null. An
            // unsupported model such as X65 returns null without touching toneDictionary.
            if (!support_tone_device_types.Contains(deviceType.ToUpper()))
            {
                return null;
            }
            // colorstate is used as given, not upper-cased or trimmed. toneDictionary has only
            // "_0" and "_1" keys, so deviceType "p65" with colorstate "1" gives "P65_1", while
            // colorstate "2" finds no entry.
            string key = deviceType.ToUpper() + "_" + colorstate;
            // GetValueOrDefault yields null for an absent key instead of throwing, and the next
            // check turns that into a null result.
            var toneDatas = toneDictionary.GetValueOrDefault(key);
            if (toneDatas == null)
            {
                return null;
            }
            // The payload starts with a header object, with colorstate inserted verbatim between
            // the quotes.
            var jsonBuilder = new System.Text.StringBuilder("{\"color\":\"");
            jsonBuilder.Append(colorstate).Append("\"}");
            // GetLength(0) is the row count, which is ten for every table, and the loop index
            // doubles as the level number l. For "G65_1" the output starts
            // {"color":"1"},{"r":"64","g":"47","b":"32","l":"0"},{"r":"64",... and ends with l
            // "9". The objects are joined only by commas, with no enclosing brackets.
            for (var i = 0; i < toneDatas.GetLength(0); i++)
            {
                jsonBuilder.Append(",{\"r\":\"").Append(toneDatas[i, 0]).Append("\",\"g\":\"")
                    .Append(toneDatas[i, 1]).Append("\",\"b\":\"").Append(toneDatas[i, 2])
                    .Append("\",\"l\":\"").Append(i).Append("\"}");
            }
            // With the current tables, a non-null result always holds the header plus ten level
            // objects.
            return jsonBuilder.ToString();
        }

        /// <summary>
        /// This field is internal, static and not readonly, so any code in the assembly can
        /// reassign it, and every later reader sees the new value.
        /// </summary>
        internal static int loopGetPlayListVersion = 142;

        /// <summary>
        /// This is also a mutable static shared across the assembly. Unlike
        /// DeviceConstants.DevicePort, it is not read from an environment variable.
        /// </summary>
        internal static int cloudTcpPort = 4126;

        /// <summary>
        /// Thirteen models with ids 0 through 12 in list order. Names are stored upper-case, which
        /// the ToUpper comparison in getToneData relies on. In every entry ImageCenterX and
        /// ImageCenterY are half of ImageMaxX and ImageMaxY (512/256, 88/44, 720/360, 240/120,
        /// 56/28). A model given IsSupportTone also needs both "_0" and "_1" keys in
        /// toneDictionary, or getToneData returns null for it.
        /// </summary>
        internal static List<DeviceConfig> deviceConfigs = new List<DeviceConfig>
        {
            new DeviceConfig(0, "X50", 512, 360)
            {
                // The object initializer runs after the constructor, so these assignments
                // overwrite whatever the constructor call set for the same properties. Properties
                // not listed keep the values DeviceConfig gives them.
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportMoveImage = true,
                ImageMaxX = 512,
                ImageMaxY = 88,
                ImageCenterX = 256,
                ImageCenterY = 44
            },
            new DeviceConfig(1, "X65", 720, 360)
            {
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 720,
                ImageMaxY = 240,
                ImageCenterX = 360,
                ImageCenterY = 120

            },
            new DeviceConfig(2, "P65", 1024, 2160)
            {
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportControllMatch = true,
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportMoveImage = true,
                IsSupportSetOrientation = true,
                IsSupportMatrixPosition = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                IsSupportWireless = true,
                ImageMaxX = 56,
                ImageMaxY = 56,
                ImageCenterX = 28,
                ImageCenterY = 28
            },
            new DeviceConfig(3, "X56", 512, 960)
            {
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportMatrix = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 512,
                ImageMaxY = 88,
                ImageCenterX = 256,
                ImageCenterY = 44
            },
            new DeviceConfig(4, "P80", 720, 1200)
            {
                IsSupportAllMatch = true,
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 720,
                ImageMaxY = 240,
                ImageCenterX = 360,
                ImageCenterY = 120

            },
            new DeviceConfig(5, "G65", 512, 960)
            {
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                IsSupportMoveImage = true,
                 ImageMaxX = 512,
                ImageMaxY = 88,
                ImageCenterX = 256,
                ImageCenterY = 44
            },
            new DeviceConfig(6, "G80", 720, 1200)
            {
                IsSupportAllMatch = true,
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 720,
                ImageMaxY = 240,
                ImageCenterX = 360,
                ImageCenterY = 120

            },
            new DeviceConfig(7, "A80", 720, 1200)
            {
                IsSupportAllMatch = true,
                IsSupportControllMatch = true,
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 720,
                ImageMaxY = 240,
                ImageCenterX = 360,
                ImageCenterY = 120

            },
            new DeviceConfig(8, "P100", 1024, 1200)
            {
                IsSupportMatrix = true,
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportControllMatch = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 56,
                ImageMaxY = 56,
                ImageCenterX = 28,
                ImageCenterY = 28
            },
            new DeviceConfig(9, "C65", 512, 960)
            {
                IsSupportAllMatch = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 512,
                ImageMaxY = 88,
                ImageCenterX = 256,
                ImageCenterY = 44
            },
            new DeviceConfig(10, "M80", 1024, 2160)
            {
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportControllMatch = true,
                IsSupportMatrix = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportMoveImage = true,
                IsSupportSetOrientation = true,
                IsSupportMatrixPosition = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                IsSupportWireless = true,
                ImageMaxX = 56,
                ImageMaxY = 56,
                ImageCenterX = 28,
                ImageCenterY = 28
            },
            new DeviceConfig(11, "G50", 512, 360)
            {
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportChangeSpeed = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                ImageMaxX = 512,
                ImageMaxY = 88,
                ImageCenterX = 256,
                ImageCenterY = 44
            },
            new DeviceConfig(12, "C80", 1024, 2160)
            {
                IsSupportTone = true,
                IsSupportAllMatch = true,
                IsSupportControllMatch = true,
                IsSupportFastStop = true,
                IsSupportChangeSpeed = true,
                IsSupportMoveImage = true,
                IsSupportSetOrientation = true,
                IsSupportMatrixPosition = true,
                IsSupportBluetooth = true,
                IsSupportModifyPwd = true,
                IsSupportModifyRouterWifi = true,
                ImageMaxX = 56,
                ImageMaxY = 56,
                ImageCenterX = 28,
                ImageCenterY = 28
            }
        };
        /// <summary>
        /// color and temperature
        /// </summary>
        private static string[,] G65_COLD =
            new[,]
            {
                     {"60", "45", "40"},
                     {"75", "55", "50"},
                     {"90", "65", "60"},
                     {"100", "80", "80"},
                     {"125", "110", "110"},
                     {"130", "130", "130"},
                     {"145", "145", "140"},
                     {"165", "170", "160"},
                     {"175", "180", "170"},
                     {"187", "193", "182"},
            };
        /// <summary>
        /// Warm table for G65, stored under key "G65_1". Each row is r, g, b as strings copied into
        /// the payload unchanged, and the row index is the level. The first two rows are equal, so
        /// levels 0 and 1 give the same colour.
        /// </summary>
        private static string[,] G65_WARN =
             new[,]
             {
                    {"64", "47", "32"},
                    {"64", "47", "32"},
                    {"88", "71", "40"},
                    {"112", "95", "48"},
                    {"136", "119", "56"},
                    {"160", "143", "64"},
                    {"184", "167", "72"},
                    {"208", "191", "80"},
                    {"232", "215", "88"},
                    {"255", "239", "96"},
             };
        /// <summary>
        /// Same values as G65_COLD but a separate array instance, so writing to one does not change
        /// the other.
        /// </summary>
        private static string[,] X56_COLD =
            new[,]
            {
                     {"60","45","40"},
                     {"75","55","50"},
                     {"90","65","60"},
                     {"100","80","80"},
                     {"125","110","110"},
                     {"130","130","130"},
                     {"145","145","140"},
                     {"165","170","160"},
                     {"175","180","170"},
                     {"187","193","182"},
            };
        /// <summary>
        /// Same values as G65_WARN and X50_WARN, each a distinct array.
        /// </summary>
        private static string[,] X56_WARN =
             new[,]
             {
                    {"64","47","32"},
                    {"64","47","32"},
                    {"88","71","40"},
                    {"112","95","48"},
                    {"136","119","56"},
                    {"160","143","64"},
                    {"184","167","72"},
                    {"208","191","80"},
                    {"232","215","88"},
                    {"255","239","96"},
             };
        /// <summary>
        /// Cold table for X50, under key "X50_0". Unlike the other cold tables, its r and g columns
        /// are equal in every row.
        /// </summary>
        private static string[,] X50_COLD =
             new[,]
             {
                     {"21","21","16"},
                     {"32","32","19"},
                     {"48","48","31"},
                     {"64","64","37"},
                     {"87","87","79"},
                     {"112","112","86"},
                     {"135","135","90"},
                     {"160","160","107"},
                     {"183","183","173"},
                     {"207","207","140"},
             };
        /// <summary>
        /// Warm table for X50, with the same values as X56_WARN and G65_WARN.
        /// </summary>
        private static string[,] X50_WARN =
             new[,]
             {
                    {"64","47","32"},
                    {"64","47","32"},
                    {"88","71","40"},
                    {"112","95","48"},
                    {"136","119","56"},
                    {"160","143","64"},
                    {"184","167","72"},
                    {"208","191","80"},
                    {"232","215","88"},
                    {"255","239","96"},
             };
        /// <summary>
        /// From here on, each table repeats one row ten times, so getToneData emits the same r, g,
        /// b at every level and only l differs.
        /// </summary>
        private static string[,] P65_WARN =
             new[,]
             {
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
                    {"25","13","35"},
             };
        /// <summary>
        /// The "P65_0" table. Its single repeated row is the same one M80_WARN and C80_WARN use.
        /// </summary>
        private static string[,] P65_COLD =
            new[,]
            {
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
                     {"33","16","20"},
            };
        /// <summary>
        /// M80_WARN holds the same row as P65_COLD and C80_WARN. The key suffix in toneDictionary,
        /// not the values, decides which colour state an array answers.
        /// </summary>
        private static string[,] M80_WARN =
             new[,]
             {
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
             };
        /// <summary>
        /// Identical values to C80_COLD, stored under "M80_0".
        /// </summary>
        private static string[,] M80_COLD =
            new[,]
            {
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
            };
        private static string[,] C80_WARN =
             new[,]
             {
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
                    {"33","16","20"},
             };
        private static string[,] C80_COLD =
            new[,]
            {
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
                     {"45","16","10"},
            };
        private static string[,] P100_WARN =
             new[,]
             {
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
                    {"26","16","26"},
             };
        /// <summary>
        /// The "P100_0" table, paired with P100_WARN under "P100_1".
        /// </summary>
        private static string[,] P100_COLD =
            new[,]
            {
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
                     {"18","13","32"},
            };
        private static string[,] G50_WARN =
             new[,]
             {
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
                    {"18","16","31"},
             };
        /// <summary>
        /// The "G50_0" table, the last of the eight cold/warm pairs.
        /// </summary>
        private static string[,] G50_COLD =
            new[,]
            {
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
                     {"12","20","31"},
            };

        /// <summary>
        /// Keys are the upper-case model name, an underscore and the colour state: "_0" maps to a
        /// *_COLD array and "_1" to a *_WARN array. Static field initializers run in textual order,
        /// so this dictionary must stay below the arrays it references. Moved above them, it would
        /// store null tables, which getToneData treats like a missing key. The entries hold
        /// references to the arrays themselves, so writing into an array changes what getToneData
        /// returns.
        /// </summary>
        internal static Dictionary<string, string[,]> toneDictionary = new Dictionary<string, string[,]>
        {
            { "G65_0", G65_COLD},
            { "G65_1", G65_WARN },
            { "X56_0", X56_COLD },
            { "X56_1", X56_WARN },
            { "X50_0", X50_COLD },
            { "X50_1", X50_WARN },
            { "P65_0", P65_COLD },
            { "P65_1", P65_WARN },
            { "M80_0", M80_COLD },
            { "M80_1", M80_WARN },
            { "C80_0", C80_COLD },
            { "C80_1", C80_WARN },
            { "P100_0", P100_COLD },
            { "P100_1", P100_WARN },
            { "G50_0", G50_COLD },
            { "G50_1", G50_WARN }
        };

    }
}
