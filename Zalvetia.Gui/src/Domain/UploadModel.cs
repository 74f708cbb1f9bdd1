/*
 * Data for one upload item: grid position and size, device type, video and zip names and paths,
 * URL, time, size and total count. The constructor sets only position, grid size, device type,
 * video name, total count and base directory. Url, ZipName, Time, Size, VideoPath and ZipPath keep
 * their defaults (null or 0) until other code assigns them.
 */
namespace Zalvetia.Gui.Domain
{
    public class UploadModel
    {
        public int PositionW { get; set; }

        public int PositionH { get; set; }

        public int Gw { get; set; }

        public int Gh { get; set; }

        public string DeviceType { get; set; }

        public string VideoName { get; set; }

        public string Url { get; set; }

        public string ZipName { get; set; }

        public long Time { get; set; }

        public long Size { get; set; }

        public int TotalCount { get; set; }

        public string VideoPath { get; set; }

        public string ZipPath { get; set; }

        public string VideoBaseDir { get; set; }

        public UploadModel(int positionW, int positionH, int gw, int gh, string deviceType, string videoName,
            int totalCount, string videoBaseDir)
        {
            PositionW = positionW;
            PositionH = positionH;
            Gw = gw;
            Gh = gh;
            DeviceType = deviceType;
            VideoName = videoName;
            TotalCount = totalCount;
            VideoBaseDir = videoBaseDir;
        }
    }
}
