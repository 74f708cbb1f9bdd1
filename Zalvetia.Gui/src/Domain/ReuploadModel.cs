/*
 * Data holder for a re-upload entry: grid size, device type, video base path and name, URL, zip
 * name, and a 64-bit time and size. It has no logic.
 */
namespace Zalvetia.Gui.Domain
{
    public class ReuploadModel
    {
        public int Gw { get; set; }

        public int Gh { get; set; }

        public string DeviceType { get; set; }

        public string MatrixVideoBasePath { get; set; }

        public string VideoName { get; set; }

        public string Url { get; set; }

        public string ZipName { get; set; }

        public long Time { get; set; }

        public long Size { get; set; }
    }
}
