namespace Zalvetia.Gui.Domain
{
    /// <summary>
    /// A crop found under video/matrix, from its folder name {type}_{name}_{W}x{H}_{ratio}.
    /// </summary>
    public class CuttedVideoModel
    {
        public string DeviceType { get; set; }

        public string VideoNameWithoutSuffix { get; set; }

        public string MatrixVideoSaveDir { get; set; }

        public int VideoRatio { get; set; }

        public string RelativeDir { get; set; }

        public string VideoName => VideoNameWithoutSuffix + ".mp4";

        public string ThumbnailName => VideoNameWithoutSuffix + ".png";
    }
}
