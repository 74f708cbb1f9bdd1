using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Media;

namespace Zalvetia.Gui.db
{
    /// <summary>
    /// One cell of a stored matrix. Id is the device's id inside the matrix (0 the master cell, -1
    /// none), so the row has a key of its own; the rest below the mapped columns is screen state.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class DeviceModel
    {
        [Key]
        public int DeviceModelId { get; set; }

        public int MatrixId { get; set; }

        public string? DeviceNo { get; set; }

        public string? DeviceType { get; set; }

        public int Id { get; set; }

        public int Master { get; set; }

        public int Wired { get; set; }

        public int SyncId { get; set; }

        public int Mode { get; set; }

        public int Gw { get; set; }

        public int Gh { get; set; }

        public int PositionW { get; set; }

        public int PositionH { get; set; }

        [NotMapped]
        public int Index { get; set; }

        [NotMapped]
        public int SetPositionTryTime { get; set; }

        [NotMapped]
        public long SetPositionDueTime { get; set; }

        [NotMapped]
        public bool IsSettingPosition { get; set; }

        [NotMapped]
        public bool IsSetPosition { get; set; }

        [NotMapped]
        public SolidColorBrush BorderSolidColorBrush { get; set; }
    }
}
