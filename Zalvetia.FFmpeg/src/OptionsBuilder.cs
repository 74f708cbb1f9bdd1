/*
 * Builds the option objects for transcode and matrix-crop jobs and composes the folder and file
 * paths they and their callers use. Each path is built from fixed folder segments held in private
 * static fields. Most locations come in pairs: an absolute path rooted at
 * AppDomain.CurrentDomain.BaseDirectory and a relative path with the same segments. The builders
 * set videoName first, because videoNameWithoutSuffix is read from it to name the job folder. They
 * then set baseDire, from which the output, thumbnail, audio and crop paths are derived.
 */
using System;

namespace Zalvetia.FFmpeg
{
    public class OptionsBuilder
    {
        /// <summary>
        /// These folder segments are shared by every path below; changing one moves the absolute
        /// and relative locations together.
        /// </summary>
        private static string audioDir = "audio";
        private static string videoDir = "video";
        private static string transcodeDir = "transcode";
        private static string matrixDir = "matrix";
        private static string matrixMaskDir = "mask";
        private static string matrixCropDir = "crop";
        private static string DownloadTmpDir = "tmp";
        public static TranscodeOptions buildTranscodeOptions(int w, int h, string srcPath, string fileName, string deviceType, int videoRatio)
        {
            TranscodeOptions options = new TranscodeOptions();
            options.resolutionW = w;
            options.resolutionH = h;
            options.srcPath = srcPath;
            options.VideoRatio = videoRatio;
            // uuid is always "video", so each transcode job writes video.mp4, video.png and
            // video.wav inside its own folder.
            options.uuid = "video";
            options.videoName = Cs.Common.Utils.GetVideoName(fileName);
            // For device A, video name clip.mp4 and ratio 2, the folder is
            // <base>/video/transcode/A_clip_2_video, and relativeDir is the same path without
            // <base>.
            options.baseDire = TranscodeVideoSaveDir(options.videoNameWithoutSuffix, deviceType, videoRatio, options.uuid);
            options.relativeDir = TranscodeVideoRelativeDir(options.videoNameWithoutSuffix, deviceType, videoRatio, options.uuid);
            options.targetPath = TranscodeTargetPath(options.baseDire, options.uuid);
            options.thumbnailPath = TranscodeThumbnailPath(options.baseDire, options.uuid);
            options.audioPath = TranscodeAudioPath(options.baseDire, options.uuid);
            return options;
        }
        public static CropOptions buildMatrixOptions(int w, int h, int matrixW, int matrixH, string srcPath, string fileName, string deviceType, int videoRatio, int overlay = 20, int motorMode = 0)
        {
            CropOptions options = new CropOptions();
            options.VideoRatio = videoRatio;
            options.deviceType = deviceType;
            options.resolutionW = w;
            options.resolutionH = h;
            options.matrixW = matrixW;
            options.matrixH = matrixH;
            options.srcPath = srcPath;
            // videoName is set before anything else because every path below reads
            // videoNameWithoutSuffix, which throws while videoName is null.
            options.videoName = Cs.Common.Utils.GetVideoName(fileName);
            // With device A, video name clip.mp4, a 3x3 matrix and ratio 2, relativeDir is
            // video/matrix/A_clip_3x3_2. baseDire is the same folder under the application base,
            // and the mp4, png and wav inside it are named clip.
            options.relativeDir = MatrixVideoRelativeDir(options.videoNameWithoutSuffix, matrixW, matrixH, deviceType, videoRatio);
            options.baseDire = MatrixVideoSaveDir(options.videoNameWithoutSuffix, matrixW, matrixH, deviceType, videoRatio);
            options.targetPath = MatrixTargetPath(options.baseDire, options.videoNameWithoutSuffix);
            options.thumbnailPath = MatrixThumbnailPath(options.baseDire, options.videoNameWithoutSuffix);
            options.audioPath = MatrixAudioPath(options.baseDire, options.videoNameWithoutSuffix);
            options.matrixMaskDir = MatrixMaskDir();
            options.matrixCropDir = MatrixCropDir(options.baseDire);
            return options;
        }

        #region 基础
        private static string GetAppDomainBaseDire()
        {
            // Every absolute path in this class starts from the application's base folder.
            return AppDomain.CurrentDomain.BaseDirectory;
        }
        #endregion

        #region 转码
        public static string GetTranscodeVideoDir()
        {
            // Parent folder of every transcode job folder built by TranscodeVideoSaveDir.
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, transcodeDir);
        }

        //上传文升成的音频讯文件
        public static string GetAudioDir()
        {
            // The audio folder sits beside transcode under video, not inside any job folder.
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, audioDir);
        }

        /// <summary>
        /// A rooted audioName makes Path.Combine drop the base folders and return audioName alone.
        /// </summary>
        public static string GetAudioSavePath(string audioName)
        {
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, audioDir, audioName);
        }
        /// <summary>
        /// The folder name joins deviceType, the suffix-free name, ratio and uuid with underscores.
        /// TranscodeVideoRelativeDir must build the same name, or the absolute and relative paths
        /// stop matching.
        /// </summary>
        private static string TranscodeVideoSaveDir(string videoNameWithoutSuffix, string deviceType, int videoRatio, string uuid)
        {
            ///video/transcode/IphoneX_10240_0000000000
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, transcodeDir, $"{deviceType}_{videoNameWithoutSuffix}_{videoRatio}_{uuid}");
        }
        public static string TranscodeVideoRelativeZipPath(string relativeDir, string zipName)
        {
            return System.IO.Path.Combine(relativeDir, zipName);
        }
        private static string TranscodeVideoRelativeDir(string videoNameWithoutSuffix, string deviceType, int videoRatio, string uuid)
        {
            ///video/transcode/IphoneX_10240_0000000000
            return System.IO.Path.Combine(videoDir, transcodeDir, $"{deviceType}_{videoNameWithoutSuffix}_{videoRatio}_{uuid}");
        }
        /// <summary>
        /// name is the uuid, so for options from the builder the target is
        /// &lt;baseDir&gt;/video.mp4.
        /// </summary>
        private static string TranscodeTargetPath(string baseDir, string name)
        {
            /// video/transcode/{name}/0000000000.mp4
            return System.IO.Path.Combine(baseDir, name + ".mp4");
        }
        private static string TranscodeThumbnailPath(string baseDir, string name)
        {
            /// video/transcode/{name}/0000000000.png
            return System.IO.Path.Combine(baseDir, name + ".png");
        }
        public static string TranscodeAudioPath(string baseDir, string name)
        {
            /// video/transcode/{name}/0000000000.wav
            return System.IO.Path.Combine(baseDir, name + ".wav");
        }

        public static string GetTranscodeZipPath(string baseDir, string zipName)
        {
            return System.IO.Path.Combine(baseDir, zipName);
        }

        #endregion


        #region 矩阵
        //正常来说分析不会用到下面四个.获取矩阵的相关裁剪视频请使用下面的来替代
        //不允许某个类里获得另一个类的私有静态变量
        public static string GetMatrixVideoBaseDir()
        {
            // Parent folder of every matrix job folder and of the shared mask folder.
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, matrixDir);
        }
        /// <summary>
        /// The folder name joins deviceType, the suffix-free name, the WxH label and ratio;
        /// MatrixVideoRelativeDir must produce the same name.
        /// </summary>
        private static string MatrixVideoSaveDir(string videoNameWithoutSuffix, int matrixW, int matrixH, string deviceType, int videoRatio)
        {
            string matrix = GetMatrixSizeLabel(matrixW, matrixH);
            ///video/matrix/IphoneX_10240_3x3_0000000000
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, matrixDir, $"{deviceType}_{videoNameWithoutSuffix}_{matrix}_{videoRatio}");
        }
        private static string MatrixVideoRelativeDir(string videoNameWithoutSuffix, int matrixW, int matrixH, string deviceType, int videoRatio)
        {
            string matrix = GetMatrixSizeLabel(matrixW, matrixH);
            ///video/matrix/IphoneX_10240_3x3_0000000000
            return System.IO.Path.Combine(videoDir, matrixDir, $"{deviceType}_{videoNameWithoutSuffix}_{matrix}_{videoRatio}");
        }
        /// <summary>
        /// Joins matrix, videoSaveDir and a zip named h_w, so w 1920 and h 1080 give
        /// matrix/&lt;videoSaveDir&gt;/1080_1920.zip.
        /// </summary>
        public static string MatrixVideoRelativePath(string videoSaveDir, int w, int h)
        {
            ///matrix/IphoneX_10240_3x3_0000000000/16_9.zip
            return System.IO.Path.Combine(matrixDir, videoSaveDir, $"{h}_{w}.zip");
        }
        /// <summary>
        /// Puts matrixW first, so 3 wide and 2 high gives "3x2", which becomes part of each matrix
        /// job's folder name.
        /// </summary>
        public static string GetMatrixSizeLabel(int matrixW, int matrixH)
        {
            return $"{matrixW}x{matrixH}";
        }
        private static string MatrixTargetPath(string baseDire, string videoNameWithoutSuffix)
        {
            ///video/matrix/IphoneX_10240_3x3_0000000000/IphoneX_10240_3x3_0000000000.mp4
            return System.IO.Path.Combine(baseDire, videoNameWithoutSuffix + ".mp4");
        }
        private static string MatrixThumbnailPath(string baseDire, string videoNameWithoutSuffix)
        {
            ///video/matrix/IphoneX_10240_3x3_0000000000/IphoneX_10240_3x3_0000000000.png
            return System.IO.Path.Combine(baseDire, videoNameWithoutSuffix + ".png");
        }
        public static string MatrixAudioPath(string baseDire, string videoNameWithoutSuffix)
        {
            ///video/matrix/IphoneX_10240_3x3_0000000000/IphoneX_10240_3x3_0000000000.wav
            return System.IO.Path.Combine(baseDire, videoNameWithoutSuffix + ".wav");
        }
        /// <summary>
        /// This path takes no per-video input, so all matrix jobs share one mask folder.
        /// </summary>
        private static string MatrixMaskDir()
        {
            ///video/matrix/mask
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, matrixDir, matrixMaskDir);
        }
        /// <summary>
        /// Crop videos from GetMatrixCropVideoPath land in this folder as crop/h_w.mp4.
        /// </summary>
        private static string MatrixCropDir(string baseDire)
        {
            ///video/matrix/IphoneX_10240_3x3_0000000000/crop
            return System.IO.Path.Combine(baseDire, matrixCropDir);
        }
        /// <summary>
        /// 拼接zip的地址
        /// </summary>
        /// <param name="baseDire">CropOptions baseDire</param>
        public static string GetMatrixCropZipPath(string baseDire, int w, int h)
        {
            ///匹配矩阵视频剪切
            ////video/matrix/IphoneX_10240_3x3_0000000000/16_9.zip
            return System.IO.Path.Combine(baseDire, $"{h}_{w}.zip");
        }
        /// <summary>
        /// Uses the same h_w zip name as GetMatrixCropZipPath and GetCropZipName. All three must
        /// change together so the relative and absolute zip paths name the same file.
        /// </summary>
        public static string GetMatrixCropRelativePath(string relativeDir, int w, int h)
        {
            return System.IO.Path.Combine(relativeDir, $"{h}_{w}.zip");
        }
        /// <summary>
        /// Prefixes video/matrix, so the argument should be the job folder name alone. Passing a
        /// CropOptions.relativeDir, which already starts with those segments, would repeat them.
        /// </summary>
        public static string GetMatrixCropRelativeDir(string relativeDir)
        {
            return System.IO.Path.Combine(videoDir, matrixDir, relativeDir);
        }
        /// <summary>
        /// 获得剪切好的视频
        /// </summary>
        /// <param name="baseDire">CropOptions baseDire</param>
        public static string GetMatrixCropVideoPath(string baseDire, int w, int h)
        {
            ////video/matrix/IphoneX_10240_3x3_0000000000/crop/16_9.mp4
            return System.IO.Path.Combine(baseDire, matrixCropDir, $"{h}_{w}.mp4");
        }

        #endregion

        #region


        /// <summary>
        /// 视频下载的 临时目录 用于存储目录下载之后的文件
        /// </summary>
        public static string GetVideoTmpDir()
        {
            //"video/tmp"
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, DownloadTmpDir);
        }

        /// <summary>
        /// Absolute counterpart of GetVideoTmpRelativePath for the same file name under video/tmp.
        /// </summary>
        public static string GetDownloadTmpPath(string name)
        {
            //"video/tmp/basedownload.mp4"
            return System.IO.Path.Combine(GetAppDomainBaseDire(), videoDir, DownloadTmpDir, name);
        }
        public static string GetVideoTmpRelativePath(string name)
        {
            return System.IO.Path.Combine(videoDir, DownloadTmpDir, name);
        }
        #endregion
        /// <summary>
        /// 拼接zip的文件名
        /// </summary>
        public static string GetCropZipName(int w, int h)
        {
            //16_9.zip
            return $"{h}_{w}.zip";
        }

    }
}
