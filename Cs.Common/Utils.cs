namespace Cs.Common
{
    public static class Utils
    {
        /// <summary>
        /// The name a video has on a device: the file name with ".mp4" in place of its extension,
        /// e.g. "clip.mov" gives "clip.mp4".
        /// </summary>
        public static string GetVideoName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName) + ".mp4";
        }

        public static string GetVideoNameWithSuffix(string name)
        {
            return name + ".mp4";
        }

        public static string GetSampleUUID()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static long LocalTimestampSecond()
        {
            return DateTimeOffset.Now.ToUnixTimeSeconds();
        }
    }
}
