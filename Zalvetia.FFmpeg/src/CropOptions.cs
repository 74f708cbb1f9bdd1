/*
 * Holds one matrix-crop job's settings: output resolution, grid counts, source file, the job
 * folder with its mp4, png, wav and zip paths, the mask and crop folders, and layout flags. fps
 * and imageToVideoTime are plain fields that default to 24 and 15.
 */
using System;

namespace Zalvetia.FFmpeg
{
    public class CropOptions
    {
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
        public string zipPath { get; set; }
        public int VideoRatio { get; set; }
        public string deviceType { get; set; }

        public int matrixW { get; set; }
        public int matrixH { get; set; }
        /// <summary>
        /// Replace drops every case-sensitive ".mp4", so "a.mp4.mp4" gives "a" and "A.MP4" stays as
        /// it is; reading this while videoName is null throws NullReferenceException.
        /// </summary>
        public string videoNameWithoutSuffix { get { return videoName.Replace(".mp4", ""); } }
        public string videoName { get; set; }
        public string matrixMaskDir { get; set; }
        public string matrixCropDir { get; set; }
        public int overlay { get; set; }
        public int motorMode { get; set; }

        //是否全屏
        public bool isFullScreen { get; set; }

        //是否拉伸
        public bool isStretch { get; set; }


    }
}
