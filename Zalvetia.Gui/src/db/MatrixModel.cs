using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Zalvetia.Gui.db
{
    /// <summary>
    /// A stored grid of devices. Master is the DeviceNo of the master device.
    /// </summary>
    public class MatrixModel
    {
        [Key]
        public int MatrixId { get; set; }

        public string? MatrixName { get; set; }

        public string? Master { get; set; }

        public string? DeviceType { get; set; }

        public int Gw { get; set; }

        public int Gh { get; set; }

        public int SyncId { get; set; }

        public int Wired { get; set; }

        public int Mode { get; set; }

        [ForeignKey(nameof(DeviceModel.MatrixId))]
        public virtual IList<DeviceModel> Devices { get; set; }
    }
}
