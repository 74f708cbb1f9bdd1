namespace Zalvetia.Gui.db
{
    /// <summary>
    /// A matrix as exported to and imported from JSON.
    /// </summary>
    public class MatrixCopy
    {
        public string MatrixName { get; set; }

        public string Master { get; set; }

        public string DeviceType { get; set; }

        public int Gw { get; set; }

        public int Gh { get; set; }

        public int SyncId { get; set; }

        public int Wired { get; set; }

        public int Mode { get; set; }

        public IList<DeviceCopy> Devices { get; set; }
    }
}
