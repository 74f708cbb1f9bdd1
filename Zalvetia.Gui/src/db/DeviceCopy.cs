/*
 * Plain data record for a device: number, type, id, master flag, wired state, sync id, mode, grid
 * size and position. It has no logic.
 */
namespace Zalvetia.Gui.db
{
    public class DeviceCopy
    {
        public string DeviceNo { get; set; }
        public string DeviceType { get; set; }
        public int Id { get; set; }
        public int Master { get; set; }
        public int Wired { get; set; } //当前设备有线状态
        public int SyncId { get; set; } //当前设备的同步ID
        public int Mode { get; set; } //1-同步模式；2-独立模式
        public int Gw { get; set; }
        public int Gh { get; set; }
        public int PositionW { get; set; }
        public int PositionH { get; set; }
    }
}
