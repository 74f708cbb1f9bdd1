namespace Zalvetia.FFmpeg
{
    /// <summary>
    /// These paths are process-wide and shared by every helper call. init must run before the first
    /// probe, or starting the process throws.
    /// </summary>
    public static class FFmpegOptions
    {
        /// <summary>
        /// ffmpeg可执行暗转。
        /// </summary>
        public static string ffmpegPath;
        /// <summary>
        /// ffprobe可执行安装。
        /// </summary>
        public static string ffprobePath;
        /// <summary>
        /// 初始化路径。
        /// </summary>
        /// <param name="ffmpegBinaryPath">ffmpeg可执行暗转。</param>
        /// <param name="ffprobeBinaryPath">ffprobe可执行安装。</param>
        public static void init(string ffmpegBinaryPath, string ffprobeBinaryPath)
        {
            ffmpegPath = ffmpegBinaryPath;
            ffprobePath = ffprobeBinaryPath;
        }
    }
}
