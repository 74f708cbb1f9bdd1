/*
 * Holds one transcode job's output size, source file, job folder and its mp4, png and wav paths.
 * fps and imageToVideoTime are plain fields defaulting to 24 and 15, and videoNameWithoutSuffix
 * throws while videoName is null.
 */
using System;

namespace Zalvetia.FFmpeg
{
    public class TranscodeOptions
    {
        public string uuid { get; set; }
        public int resolutionW { get; set; }
        public int resolutionH { get; set; }
        public int fps = 24;
        public int imageToVideoTime = 15;
        public string relativeDir { get; set; }
        public string srcPath { get; set; }
        public string baseDire { get; set; }
        public string targetPath { get; set; }
        public string thumbnailPath { get; set; }
        public string audioPath { get; set; }
        public int VideoRatio { get; set; }
        public string videoNameWithoutSuffix { get { return videoName.Replace(".mp4", ""); } }
        public string videoName { get; set; }
    }
}
